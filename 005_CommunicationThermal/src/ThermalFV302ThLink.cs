/*
 * Offers device entries with the same type names and version numbers as ThermalFV302Link, but on
 * the Thermal101Link protocol reached through Thermal401Link, so it inherits that framing,
 * checksum and init order. Only the name, the supported devices and the resource list change, and
 * Create clones a prototype cached for this class.
 */
#region References

using System.Xml.Serialization;

using Communication.Core;
using Communication.Core.Serialization;

#endregion

namespace Communication.Thermal
{
	public class ThermalFV302ThLink : Thermal401Link
	{
		#region nested types

		/// <summary>
		/// Includes ThermalFV302.xml, the resource of the DF101-based link, alongside the
		/// Thermal101 chain and this class's own file.
		/// </summary>
		private static readonly string XMLFILE = "Thermal101.xml, Thermal5V203.xml, Thermal401.xml, ThermalFV302.xml, ThermalFV302Th.xml";

		/// <summary>
		/// The labels differ from ThermalFV302Link's, and these entries use the six-argument form
		/// without a protocol value.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices = new DeviceVersion [] {
			new DeviceVersion("ND72F 2.3.2",DeviceType.Thermal,"ND77",3,2,0),
			new DeviceVersion("ND72F USB 4.2.2 FV",DeviceType.Thermal,"THERMAL",4,2,0)
		};		

		#endregion

		#region statics

		private static ThermalFV302ThLink prototype;
		
		#endregion

		#region Construct & Destroy

		protected ThermalFV302ThLink()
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
				return "ThermalFV302Th";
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

		public static ThermalFV302ThLink Create()
		{
			if (prototype == null)
			{
				prototype = (ThermalFV302ThLink)LoadLinkFromBaseAndResource(XMLFILE,typeof(ThermalFV302ThLink));
			}
			return (ThermalFV302ThLink)prototype.Clone();
		}

		public static Link Create(XmlSerializer serializer)
		{
			if (prototype == null)
			{
				prototype = (ThermalFV302ThLink)LoadLinkFromBaseAndResource(XMLFILE,typeof(ThermalFV302ThLink),serializer);
			}
			return (Link)prototype.Clone();
		}

		#endregion
	}
}
