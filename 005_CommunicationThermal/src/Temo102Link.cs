using Communication.Core;
using System.Xml.Serialization;

namespace Communication.Thermal
{
	/// <summary>
	/// Link Temo102Link
	/// </summary>
    public class Temo102Link : Temo101Link
	{
		/// <summary>
		/// Constructor
		/// </summary>
		protected Temo102Link()
		{
		}
		
		
		#region Properties

		public const string DF_TYPE_TEMO_102 = "TEMO 1.02";

		/// <summary>
		/// The 1.0.2 definition is applied on top of the base definition.
		/// </summary>
		private static readonly string XMLFILE = typeof(Temo102Link).Namespace+".Communication.DF101.Temo1.0.2.xml";
		
		/// <summary>
		/// Obsługiwane urządzenia.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices = new DeviceVersion[] {
			// Temo 1.0.2
			new DeviceVersion("Temo 1.2", DeviceType.ExternalReceipt, DF_TYPE_TEMO, 1, 2, 0)
		};

		/// <summary>
		/// Full name of device
		/// </summary>
		[XmlIgnore]
		public override string Name
		{
			get { return DF_TYPE_TEMO_102; }
		}

		/// <summary>
		/// Lista urządzeń obsługiwanych przez łącze.
		/// </summary>
		[XmlIgnore]
		public override DeviceVersion[] SupportedDevices
		{
			get { return Temo102Link.supportedDevices; }
		}

		#endregion

		/// <summary>
		/// A separate prototype from Temo101Link's, so each class caches its own definition.
		/// </summary>
		private static Temo102Link prototype;


		#region Methods

		/// <summary>
		/// Pobiera domyślną instancję obiektu <see cref="Temo102Link">.
		/// </summary>
		/// <see cref="Link.Create()"/>
		public new static Temo102Link Create()
		{
			// Unlike Temo101Link, status_long is not removed here, so this link keeps whatever its
			// definitions give.
			if (prototype == null)
			{
				prototype = (Temo102Link) LoadLinkFromBaseAndResource(XMLFILE, typeof(Temo102Link));
			}

			return (Temo102Link) prototype.Clone();
		}

		/// <summary>
		/// Hides the Temo101Link overload; calling through the base type still builds a
		/// Temo101Link.
		/// </summary>
		public new static Link Create(XmlSerializer serializer)
		{
			if (prototype == null)
			{
				prototype = (Temo102Link) LoadLinkFromBaseAndResource(XMLFILE, typeof(Temo102Link), serializer);
			}

			return (Link) prototype.Clone();
		}

		#endregion
	}
}
