/*
 * Provides the Thermal101Link-protocol counterpart of ThermalFVEJ101Link. It derives from
 * ThermalFV302ThLink and keeps that chain's framing, checksum, init order and version parsing. It
 * overrides only the name and the supported devices, and Create clones a prototype built once from
 * its resource list.
 */
#region References

using System.Xml.Serialization;

using Communication.Core;
using Communication.Core.Serialization;

#endregion

namespace Communication.Thermal
{
	public class ThermalFVEJ101ThLink : ThermalFV302ThLink
	{
		#region nested types

		/// <summary>
		/// Lists every resource from Thermal101.xml through ThermalFVEJ101Th.xml, including the two
		/// files named for the DF101-based links.
		/// </summary>
		private static readonly string XMLFILE = "Thermal101.xml, Thermal5V203.xml, Thermal401.xml, ThermalFV302.xml, ThermalFV302Th.xml, ThermalFVEJ101.xml, ThermalFVEJ101Th.xml";

		/// <summary>
		/// The type names and version numbers mirror ThermalFVEJ101Link's, without the protocol
		/// argument; the labels differ, so "Thermal 4.1.1 FVEJ" is registered as 5.1.0.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices = new DeviceVersion [] {
			new DeviceVersion("Thermal 4.1.1 FVEJ",DeviceType.Thermal,"THERMAL FV EJ",5,1,0),
			new DeviceVersion("Th94+ FVEJ USB 6.1.1",DeviceType.Thermal,"THERMAL EJ FV",6,1,0),
			new DeviceVersion("Thermal 4.2.2 FVEJ",DeviceType.Thermal,"THERMAL FV EJ",5,2,0),
			new DeviceVersion("Th94+ FVEJ USB 6.2.2",DeviceType.Thermal,"THERMAL EJ FV",6,2,0),
			new DeviceVersion("Thermal 1.1.1 FVEJ",DeviceType.Thermal,"THERMAL HS FV EJ",1,1,0),
			new DeviceVersion("Th94+ FVEJ FS 7.1.1",DeviceType.Thermal,"THERMAL EJ FV PS 3000",7,1,0),
			new DeviceVersion("Thermalhs 1.1.1",DeviceType.Thermal,"THERMAL HS FV EJ",1,1,0),
			new DeviceVersion("ND72F USB FVEJ 2.3.3",DeviceType.Thermal,"ND77",3,3,0),
		};

		#endregion

		#region statics

		/// <summary>
		/// Separate from the parent's cache, so this class's clones come from its own resource
		/// list.
		/// </summary>
		private static ThermalFVEJ101ThLink prototype;
		
		#endregion

		#region Construct & Destroy

		protected ThermalFVEJ101ThLink()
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
				return "ThermalFVEJ101Th";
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

		public static ThermalFVEJ101ThLink Create()
		{
			if (prototype == null)
			{
				prototype = (ThermalFVEJ101ThLink)LoadLinkFromBaseAndResource(XMLFILE,typeof(ThermalFVEJ101ThLink));
			}
			return (ThermalFVEJ101ThLink)prototype.Clone();
		}

		public static Link Create(XmlSerializer serializer)
		{
			if (prototype == null)
			{
				prototype = (ThermalFVEJ101ThLink)LoadLinkFromBaseAndResource(XMLFILE,typeof(ThermalFVEJ101ThLink),serializer);
			}
			return (Link)prototype.Clone();
		}

		#endregion
	}
}
