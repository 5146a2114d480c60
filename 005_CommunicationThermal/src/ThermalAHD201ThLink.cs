/*
 * Defines a Thermal-A HD 2.01 link that keeps NR4610FVEJ201ThLink's behaviour, its protocol
 * version included, but replaces its name, its supported-device table and its XML resource. Create
 * loads ThermalAHD201Th.xml once into a static prototype and returns a clone on each call.
 */
using Communication.Core;
using System;
using System.Xml.Serialization;

namespace Communication.Thermal
{
	[Serializable]
	public class ThermalAHD201ThLink : NR4610FVEJ201ThLink
	{
		private static readonly string XMLFILE = "ThermalAHD201Th.xml";
		private static ThermalAHD201ThLink prototype;
		/// <summary>
		/// Because SupportedDevices is overridden, only these entries are returned; the parent's
		/// table is not added to them.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices = new DeviceVersion[]
		{
			new DeviceVersion("THERMAL HD 2.01 (Apteczna)", DeviceType.Error, "THERMAL HD", 10, 1, 0, true),
			new DeviceVersion("THERMAL HD 2.01 (Wolnocłowy)", DeviceType.Error, "THERMAL HD", 10, 2, 0, true),
			new DeviceVersion("THERMAL XL 3.01 (Apteczna)", DeviceType.Error, "THERMAL XL", 11, 1, 1, true),
			new DeviceVersion("THERMAL XL 3.01 (Wolnocłowy)", DeviceType.Error, "THERMAL XL", 11, 1, 2, true),
			new DeviceVersion("THERMAL XL 3.02 (Apteczna)", DeviceType.Error, "THERMAL XL", 11, 2, 1, true),
			new DeviceVersion("THERMAL XL 3.02 (Wolnocłowy)", DeviceType.Error, "THERMAL XL", 11, 2, 2, true),
			new DeviceVersion("THERMAL XL₂ 3.03 (Apteczna)", DeviceType.Error, "THERMAL XL2", 13, 3, 1, true),
			new DeviceVersion("THERMAL XL₂ 3.03 (Wolnocłowy)", DeviceType.Error, "THERMAL XL2", 13, 3, 2, true)
		};
		[XmlIgnore]
		public override string Name
		{
			get
			{
				return "Thermal-A HD 2.01";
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
		protected ThermalAHD201ThLink()
		{
		}
		/// <summary>
		/// Hides the parent's Create, so NR4610FVEJ201ThLink.Create() still returns the parent type
		/// built from the parent's XML.
		/// </summary>
		public new static ThermalAHD201ThLink Create()
		{
			if (prototype == null)
			{
				prototype = (ThermalAHD201ThLink)LoadLinkFromBaseAndResource(XMLFILE, typeof(ThermalAHD201ThLink));
			}
			return (ThermalAHD201ThLink)prototype.Clone();
		}
	}
}
