/*
 * Defines the Thermal variant of the 4610 NR FV EJ 2.01 link and follows the same pattern as the
 * non-Th class. The first Create call loads a prototype from the NR4610FVEJ201Th.xml resource and
 * caches it, and each call returns a clone of it. Name, the supported-device table and the
 * protocol version are fixed overrides, and ThermalAHD201ThLink derives from this class and
 * inherits its protocol version.
 */
using Communication.Core;
using System;
using System.Xml.Serialization;

namespace Communication.Thermal
{
	[Serializable]
	public class NR4610FVEJ201ThLink : ThermalFVEJ101ThLink
	{
		private static readonly string XMLFILE = "NR4610FVEJ201Th.xml";
		private static NR4610FVEJ201ThLink prototype;
		/// <summary>
		/// Every entry passes DeviceType.Error. The trailing flag is true or false on some entries
		/// and left out on others, so those entries use the DeviceVersion overload that takes fewer
		/// arguments.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices = new DeviceVersion[]
		{
			new DeviceVersion("4610-1NR FV EJ 2.01 (Thermal)", DeviceType.Error, "4610-1NR FV EJ", 2, 1, 0),
			new DeviceVersion("THERMAL HD 2.01 (Thermal)", DeviceType.Error, "THERMAL HD", 10, 0, 0, true),
			new DeviceVersion("THERMAL HD 2.02 (Thermal)", DeviceType.Error, "THERMAL HD", 10, 2, 0, true),
			new DeviceVersion("THERMAL XL 3.01 (Thermal)", DeviceType.Error, "THERMAL XL", 11, 1, 0, true),
			new DeviceVersion("THERMAL XL 3.02 (Thermal)", DeviceType.Error, "THERMAL XL", 11, 2, 0, true),
			new DeviceVersion("THERMAL XL₂ 3.03 (Thermal)", DeviceType.Error, "THERMAL XL2", 13, 3, 0, true),
			new DeviceVersion("TEMO HS 2.01 (Thermal)", DeviceType.Error, "TEMO HS", 2, 1, 0, true),
			new DeviceVersion("TEMO HS 2.02 (Thermal)", DeviceType.Error, "TEMO HS", 2, 2, 0, true),
			new DeviceVersion("POSPAY 1.01 (Thermal)", DeviceType.Error, "POSPAY", 14, 1, 0, false),
			new DeviceVersion("TH230+ FV EJ 1.03 (Thermal)", DeviceType.Error, "TH230+ FV EJ", 7, 3, 0),
			new DeviceVersion("THERMAL FV EJ 1.04 (Thermal)", DeviceType.Error, "THERMAL FV EJ", 5, 4, 0),
			new DeviceVersion("THERMAL FV 3.05 (Thermal)", DeviceType.Error, "THERMAL FV", 3, 5, 0),
			new DeviceVersion("TRIO 1.01 (Thermal)", DeviceType.Error, "TRIO", 12, 1, 0),
			new DeviceVersion("TRIO 1.02 (Thermal)", DeviceType.Error, "TRIO", 12, 2, 0)
		};
		[XmlIgnore]
		public override string Name
		{
			get
			{
				return "4610 NR FV EJ 2.01 (Thermal)";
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

		/// <summary>
		/// Returns a literal instead of a named constant. A subclass that does not override this
		/// property, such as ThermalAHD201ThLink, reports the same value.
		/// </summary>
		public override int GetVersionProtocol
		{
			get
			{
				return 65794;
			}
		}

		protected NR4610FVEJ201ThLink()
		{
		}

		/// <summary>
		/// Hides ThermalFVEJ101ThLink.Create. The static prototype here is separate from the base's
		/// and from ThermalAHD201ThLink's, so each class keeps its own cached template.
		/// </summary>
		public new static NR4610FVEJ201ThLink Create()
		{
			if (prototype == null)
			{
				prototype = (NR4610FVEJ201ThLink)LoadLinkFromBaseAndResource(XMLFILE, typeof(NR4610FVEJ201ThLink));
			}
			return (NR4610FVEJ201ThLink)prototype.Clone();
		}
	}
}
