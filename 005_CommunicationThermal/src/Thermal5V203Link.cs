/*
 * Derives directly from Thermal101Link and inherits its framing, checksum, init order and version
 * parsing, overriding only the link name and the supported devices. Its prototype is built from
 * the base resource plus its own file. Each Create overload loads the cached prototype once and
 * returns a clone of it.
 */
#region References

using System.Xml.Serialization;

using Communication.Core;
using Communication.Core.Serialization;

#endregion

namespace Communication.Thermal
{
	public class Thermal5V203Link : Thermal101Link
	{
		#region nested types

		private static readonly string XMLFILE = "Thermal101.xml, Thermal5V203.xml";

		/// <summary>
		/// Replaces the base list rather than adding to it. The label text and the version numbers
		/// are separate arguments: "Thermal 6.2.3" is registered as 2.3.0 and "Thermal 2.1.4" as
		/// 1.4.0.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices = new DeviceVersion [] {
			new DeviceVersion("Thermal 6.2.3", DeviceType.Thermal, "THERMAL", 2, 3, 0),
			new DeviceVersion("Thermal 4.2.2", DeviceType.Thermal, "THERMAL", 2, 2, 0),
			new DeviceVersion("Thermal 2.2.1", DeviceType.Thermal, "THERMAL", 2, 1, 0),
			new DeviceVersion("Thermal 3.1", DeviceType.Thermal, "ND77", 3, 1, 0),
			new DeviceVersion("Thermal 2.1.4", DeviceType.Thermal, "THERMAL", 1, 4, 0),
			new DeviceVersion("Thermal 2.1.2", DeviceType.Thermal, "THERMAL", 1, 2, 0),
			new DeviceVersion("Thermal 2.1.1 FV", DeviceType.Thermal, "THERMAL FV", 2, 1, 0),
			new DeviceVersion("Thermal 2.2.2 FV", DeviceType.Thermal, "THERMAL FV", 2, 2, 0),
		};

		#endregion

		#region statics

		/// <summary>
		/// Separate from the base class's prototype, so each class caches the instance built from
		/// its own resource list.
		/// </summary>
		private static Thermal5V203Link prototype;
		
		#endregion

		#region Construct & Destroy

		protected Thermal5V203Link()
		{
		}

		#endregion

		#region Overrides

		#region properties

		[XmlIgnore]
		public override string Name
		{
			get
			{
				return "Thermal5V203";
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

		public static Thermal5V203Link Create()
		{
			if (prototype == null)
			{
				prototype = (Thermal5V203Link)LoadLinkFromBaseAndResource(XMLFILE,typeof(Thermal5V203Link));
			}
			return (Thermal5V203Link)prototype.Clone();
		}

		public static Link Create(XmlSerializer serializer)
		{
			if (prototype == null)
			{
				prototype = (Thermal5V203Link)LoadLinkFromBaseAndResource(XMLFILE,typeof(Thermal5V203Link),serializer);
			}
			return (Link)prototype.Clone();
		}

		#endregion
	}
}
