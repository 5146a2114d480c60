/*
 * Adds one high-speed device on top of ThermalAEJ401ThLink, inheriting the whole Thermal101Link
 * chain and overriding only the name and the supported devices. Its prototype comes from the
 * parent's resource list plus its own file, and each Create call returns a clone of it.
 */
#region References

using System.Xml.Serialization;

using Communication.Core;
using Communication.Core.Serialization;

#endregion

namespace Communication.Thermal
{
	public class ThermalHSTFEJ101ThLink : ThermalAEJ401ThLink
	{
		#region nested types

		private static readonly string XMLFILE = "Thermal101.xml, Thermal5V203.xml, Thermal401.xml, ThermalFVEJ101.xml, ThermalFVEJ101Th.xml, ThermalAEJ401Th.xml, ThermalHSTFEJ101Th.xml";

		/// <summary>
		/// The single entry's type, "THERMAL HS TF EJ", is among the names the inherited version
		/// parser accepts; its label reads 5.1.1, while the registered version is 1.1.0.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices = new DeviceVersion [] {
			new DeviceVersion("Thermal HS TFEJ 5.1.1", DeviceType.Thermal, "THERMAL HS TF EJ", 1, 1, 0),
		};

		#endregion

		#region statics

		private static ThermalHSTFEJ101ThLink prototype;
		
		#endregion

		#region Construct & Destroy

		protected ThermalHSTFEJ101ThLink()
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
				return "ThermalHSTFEJ101Th";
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

		public static ThermalHSTFEJ101ThLink Create()
		{
			if (prototype == null)
			{
				prototype = (ThermalHSTFEJ101ThLink)LoadLinkFromBaseAndResource(XMLFILE,typeof(ThermalHSTFEJ101ThLink));
			}
			return (ThermalHSTFEJ101ThLink)prototype.Clone();
		}

		/// <summary>
		/// The serializer given here is used only when this overload triggers the first load of the
		/// prototype.
		/// </summary>
		public static Link Create(XmlSerializer serializer)
		{
			if (prototype == null)
			{
				prototype = (ThermalHSTFEJ101ThLink)LoadLinkFromBaseAndResource(XMLFILE,typeof(ThermalHSTFEJ101ThLink),serializer);
			}
			return (Link)prototype.Clone();
		}

		#endregion
	}
}
