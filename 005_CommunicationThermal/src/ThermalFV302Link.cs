/*
 * Defines a thermal link on the DF101Link protocol rather than the Thermal101Link one, so framing,
 * checksum and version handling come from that base. This class supplies only its name, its
 * supported devices and the resources for its prototype. Create builds the prototype once and
 * returns clones.
 */
#region References

using System;
using System.Xml.Serialization;

using Communication.Core;
using Communication.Core.Serialization;

#endregion

namespace Communication.Thermal
{
	[ Serializable ]
    public class ThermalFV302Link : DF101Link
	{
		#region nested types

        private static readonly string XMLFILE = "DF101.xml, ThermalFV302.xml";

        /// <summary>
        /// Each entry passes DF_VERSION_PROTOCOL as a seventh argument, unlike the Thermal101Link
        /// family, whose entries use the six-argument form.
        /// </summary>
        private static readonly DeviceVersion[] supportedDevices = new DeviceVersion[] {
            new DeviceVersion("ND72F 2.3.2",DeviceType.Thermal,"ND77",3,2,0,DF_VERSION_PROTOCOL),
            new DeviceVersion("Thermal 4.2.2FV",DeviceType.Thermal,"THERMAL",4,2,0,DF_VERSION_PROTOCOL)
        };

		#endregion

		#region statics

		/// <summary>
		/// This class's own cache, separate from DF101Link's and filled from DF101.xml plus
		/// ThermalFV302.xml.
		/// </summary>
		private static ThermalFV302Link prototype;
		
		#endregion

		#region Construct & Destroy

		protected ThermalFV302Link()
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
                return "ThermalFV302";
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

		public static ThermalFV302Link Create()
		{
			if (prototype == null)
			{
                prototype = (ThermalFV302Link)LoadLinkFromBaseAndResource(XMLFILE, typeof(ThermalFV302Link));
			}
			return (ThermalFV302Link)prototype.Clone();
		}

		public static Link Create(XmlSerializer serializer)
		{
			if (prototype == null)
			{
                prototype = (ThermalFV302Link)LoadLinkFromBaseAndResource(XMLFILE, typeof(ThermalFV302Link), serializer);
			}
			return (Link)prototype.Clone();
		}

		#endregion
	}
}
