/*
 * Defines a thermal link whose first Create call loads a prototype from the NR4610FVEJ201.xml
 * resource through LoadLinkFromBaseAndResource and caches it in a static field. Every Create call,
 * the first one included, returns prototype.Clone() rather than the cached object. The overrides
 * give the link a fixed display name, its own table of supported devices and the protocol version
 * ND_VERSION_PROTOCOL, in place of what ThermalFVEJ101Link returns.
 */
using Communication.Core;
using System;
using System.Xml.Serialization;

namespace Communication.Thermal
{
	[Serializable]
	public class NR4610FVEJ201Link : ThermalFVEJ101Link
	{
		/// <summary>
		/// Resource name read only by this class's Create.
		/// </summary>
		private static readonly string XMLFILE = "NR4610FVEJ201.xml";
		/// <summary>
		/// Null until the first Create call, then kept for the life of the process and shared by
		/// every later Create call, since nothing here resets it.
		/// </summary>
		private static NR4610FVEJ201Link prototype;
		/// <summary>
		/// The device table and GetVersionProtocol both use this constant, so changing it changes
		/// both.
		/// </summary>
		public const int ND_VERSION_PROTOCOL = 262401;
		/// <summary>
		/// Every entry passes the same ND_VERSION_PROTOCOL value, unlike the Th variant's list, which passes
		/// none.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices = new DeviceVersion[]
		{
			new DeviceVersion("4610-1NR FV EJ 2.01", DeviceType.Error, "4610-1NR FV EJ", 2, 1, 0, ND_VERSION_PROTOCOL),
			new DeviceVersion("THERMAL HD 2.01", DeviceType.Error, "THERMAL HD", 10, 1, 0, ND_VERSION_PROTOCOL),
			new DeviceVersion("THERMAL HD 2.02", DeviceType.Error, "THERMAL HD", 10, 2, 0, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("THERMAL HD 2.02 (Biletowa)", DeviceType.Error, "THERMAL HD", 10, 2, 3, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("THERMAL XL 3.01", DeviceType.Error, "THERMAL XL", 11, 1, 0, ND_VERSION_PROTOCOL),
			new DeviceVersion("THERMAL XL 3.02", DeviceType.Error, "THERMAL XL", 11, 2, 0, ND_VERSION_PROTOCOL),
			new DeviceVersion("THERMAL XL₂ 3.03", DeviceType.Error, "THERMAL XL2", 13, 3, 0, ND_VERSION_PROTOCOL),
			new DeviceVersion("TRIO 1.01", DeviceType.Error, "TRIO", 12, 1, 0, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("TRIO 1.01 (Biletowa)", DeviceType.Error, "TRIO", 12, 1, 3, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("TRIO 1.02", DeviceType.Error, "TRIO", 12, 2, 0, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("TRIO 1.02 (Biletowa)", DeviceType.Error, "TRIO", 12, 2, 3, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("TEMO HS 2.01", DeviceType.Error, "TEMO HS", 2, 1, 0, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("TEMO HS 2.02", DeviceType.Error, "TEMO HS", 2, 2, 0, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("POSPAY 1.01", DeviceType.Error, "POSPAY", 14, 1, 0, ND_VERSION_PROTOCOL, false),
			new DeviceVersion("TEMO HS 2.01 (Biletowa)", DeviceType.Error, "TEMO HS", 2, 1, 3, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("TEMO HS 2.02 (Biletowa)", DeviceType.Error, "TEMO HS", 2, 2, 3, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("TH230+ FV EJ 1.03", DeviceType.Error, "NIXDORF TH230+ FV EJ", 7, 3, 0, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("TH230+ FV EJ 1.03 (Biletowa)", DeviceType.Error, "NIXDORF TH230+ FV EJ", 7, 3, 3, ND_VERSION_PROTOCOL, true),
			new DeviceVersion("THERMAL FV EJ 1.04", DeviceType.Error, "THERMAL FV EJ", 5, 4, 0, ND_VERSION_PROTOCOL),
			new DeviceVersion("THERMAL FV 3.05", DeviceType.Error, "THERMAL FV", 3, 5, 0, ND_VERSION_PROTOCOL)
		};
		/// <summary>
		/// XmlIgnore keeps XmlSerializer away from Name, so the value is always the literal below.
		/// </summary>
		[XmlIgnore]
		public override string Name
		{
			get
			{
				return "4610 NR FV EJ 2.01";
			}
		}

		/// <summary>
		/// Returns the same static array on every call, so a change to one of its elements is seen
		/// by every instance.
		/// </summary>
		[XmlIgnore]
		public override DeviceVersion[] SupportedDevices
		{
			get
			{
				return supportedDevices;
			}
		}

		public override int GetVersionProtocol
		{
			get
			{
				return ND_VERSION_PROTOCOL;
			}
		}

		/// <summary>
		/// Protected, so code outside the class hierarchy gets instances through Create.
		/// </summary>
		protected NR4610FVEJ201Link()
		{
		}

		/// <summary>
		/// 'new' hides the base Create instead of overriding it: NR4610FVEJ201Link.Create() yields
		/// this type, while a call written as ThermalFVEJ101Link.Create() still yields the base
		/// type.
		/// </summary>
		public new static NR4610FVEJ201Link Create()
		{
			if (prototype == null)
			{
				// The cast assumes the loader returns an instance of the requested type; any other
				// type makes it throw InvalidCastException.
				prototype = (NR4610FVEJ201Link)LoadLinkFromBaseAndResource(XMLFILE, typeof(NR4610FVEJ201Link));
			}
			return (NR4610FVEJ201Link)prototype.Clone();
		}
	}
}
