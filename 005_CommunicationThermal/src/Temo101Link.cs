using Communication.Core;
using System.Xml.Serialization;

namespace Communication.Thermal
{
	/// <summary>
	/// Link Temo101Link
	/// </summary>
    public class Temo101Link : Thermal5V203Link
	{
		/// <summary>
		/// Constructor
		/// </summary>
		protected Temo101Link()
		{
		}
		
		
		#region Properties

		/// <summary>
		/// The name Thermal101Link's probe reports for this device.
		/// </summary>
		public const string DF_TYPE_TEMO = "TEMO";

		/// <summary>
		/// This link's own definition is applied on top of the base link's definition.
		/// </summary>
		private static readonly string XMLFILE =
			typeof(Temo101Link).Namespace + ".Communication.DF101.Temo1.0.1.xml";
		
		/// <summary>
		/// Obsługiwane urządzenia.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices =
		{
			// Temo 1.1
			new DeviceVersion("Temo 1.1", DeviceType.ExternalReceipt, DF_TYPE_TEMO, 1, 1, 0)
		};

		/// <summary>
		/// Pełna nazwa urządzenia.
		/// </summary>
		[XmlIgnore]
		public override string Name
		{
			get { return DF_TYPE_TEMO; }
		}

		/// <summary>
		/// Lista urządzeń obsługiwanych przez łącze.
		/// </summary>
		[XmlIgnore]
		public override DeviceVersion[] SupportedDevices
		{
			get { return supportedDevices; }
		}

		#endregion

		private static Temo101Link prototype;


		#region Methods

		/// <summary>
		/// Pobiera domyślną instancję obiektu <see cref="Temo101Link">.
		/// </summary>
		/// <see cref="Link.Create()"/>
		public static Temo101Link Create()
		{
			if (prototype == null)
			{
				prototype = (Temo101Link) LoadLinkFromBaseAndResource(XMLFILE, typeof(Temo101Link));
				// The status_long order is removed from the prototype once, so every clone lacks
				// it.
				prototype.DeleteOrders(new string[] { "status_long" });
			}

			return (Temo101Link) prototype.Clone();
		}
		
		/// <summary>
		/// Shares the prototype with the other Create; whichever runs first decides how it is
		/// loaded.
		/// </summary>
		public static Link Create(XmlSerializer serializer)
		{
			if (prototype == null)
			{
				prototype = (Temo101Link) LoadLinkFromBaseAndResource(XMLFILE, typeof(Temo101Link), serializer);
				prototype.DeleteOrders(new string[] { "status_long" });
			}
			
			return (Link) prototype.Clone();
		}

		#endregion


	}
}
