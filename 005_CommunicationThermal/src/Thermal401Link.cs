/*
 * Adds a link for one more thermal device by deriving from Thermal5V203Link. It keeps all the
 * inherited framing, checksum, init and version behavior and changes only the name, the
 * supported-device list and the resources its prototype is built from. Create caches one prototype
 * for this class and hands out clones.
 */
#region References

using System.Xml.Serialization;

using Communication.Core;
using Communication.Core.Serialization;

#endregion

namespace Communication.Thermal
{
	public class Thermal401Link : Thermal5V203Link
	{
		#region nested types

		/// <summary>
		/// A comma-separated resource list given to LoadLinkFromBaseAndResource, in the same order
		/// as the inheritance chain from Thermal101Link down to this class.
		/// </summary>
		private static readonly string XMLFILE = "Thermal101.xml, Thermal5V203.xml, Thermal401.xml";
		
		private static readonly DeviceVersion[] supportedDevices = new DeviceVersion [] {
			new DeviceVersion("ND712 USD 4.1", DeviceType.Thermal, "THERMAL", 4, 1, 0),
		};

		#endregion

		#region statics

		private static Thermal401Link prototype;
		
		#endregion

		#region Construct & Destroy

		protected Thermal401Link()
		{
		}

		#endregion

		#region Overrides

		#region properties

		[ XmlIgnore ]
		public override string Name
		{
			get
			{
				return "Thermal401";
			}
		}
		
		[XmlIgnore]
		public override DeviceVersion[] SupportedDevices
		{
			get
			{
				return supportedDevices;
			}
		}

		#endregion

		#endregion

		#region Public methods

		public static Thermal401Link Create()
		{
			if (prototype == null)
			{
				prototype = (Thermal401Link)LoadLinkFromBaseAndResource(XMLFILE,typeof(Thermal401Link));
			}
			return (Thermal401Link)prototype.Clone();
		}

		public static Link Create(XmlSerializer serializer)
		{
			if (prototype == null)
			{
				prototype = (Thermal401Link)LoadLinkFromBaseAndResource(XMLFILE,typeof(Thermal401Link),serializer);
			}
			return (Link)prototype.Clone();
		}

		#endregion
	}
}
