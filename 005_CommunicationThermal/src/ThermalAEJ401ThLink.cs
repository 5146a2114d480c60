/*
 * Extends ThermalFVEJ101ThLink with another device family, overriding only the name and the
 * supported devices. Its prototype is built from a longer chain of XML resources. Create loads
 * that prototype once for this class and returns clones of it.
 */
#region References

using System.Xml.Serialization;

using Communication.Core;
using Communication.Core.Serialization;

#endregion

namespace Communication.Thermal
{
	public class ThermalAEJ401ThLink : ThermalFVEJ101ThLink
	{
		#region nested types

		/// <summary>
		/// The resources run from the Thermal101 file to this class's own file and are passed as
		/// one comma-separated string.
		/// </summary>
		private static readonly string XMLFILE = "Thermal101.xml, Thermal5V203.xml, Thermal401.xml, ThermalFVEJ101.xml, ThermalFVEJ101Th.xml, ThermalAEJ401Th.xml";

		/// <summary>
		/// Both "THERMAL-A" and "THERMAL-A EJ" appear here, and both are among the names the
		/// inherited InternalGetDeviceVersion accepts; the label numbers and the registered
		/// versions differ, so "Thermal 3.3.1 AEJ" is registered as 3.1.0.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices = new DeviceVersion [] {
			new DeviceVersion("Thermal 3.3.1 AEJ", DeviceType.Thermal, "THERMAL-A EJ", 3, 1, 0),
			new DeviceVersion("Thermal 2.2.2 AEJ", DeviceType.Thermal, "THERMAL-A EJ", 2, 2, 0),
			new DeviceVersion("Thermal 4.1.1 AEJ", DeviceType.Thermal, "THERMAL-A", 4, 1, 0),
			new DeviceVersion("ND712 AEJ USB 4.1", DeviceType.Thermal, "THERMAL-A EJ", 4, 2, 0),
		};


		#endregion

		#region statics

		private static ThermalAEJ401ThLink prototype;
		
		#endregion

		#region Construct & Destroy

		protected ThermalAEJ401ThLink()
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
				return "ThermalAEJ401Th";
			}
		}

		[ XmlIgnore ]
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

		public static ThermalAEJ401ThLink Create()
		{
			if (prototype == null)
			{
				prototype = (ThermalAEJ401ThLink)LoadLinkFromBaseAndResource(XMLFILE,typeof(ThermalAEJ401ThLink));
			}
			return (ThermalAEJ401ThLink)prototype.Clone();
		}

		public static Link Create(XmlSerializer serializer)
		{
			if (prototype == null)
			{
				prototype = (ThermalAEJ401ThLink)LoadLinkFromBaseAndResource(XMLFILE,typeof(ThermalAEJ401ThLink),serializer);
			}
			return (Link)prototype.Clone();
		}

		#endregion
	}
}
