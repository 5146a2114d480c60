/*
 * Extends ThermalFV302Link, and through it the DF101Link protocol, with a wider set of devices. It
 * overrides only the name and the supported devices and adds its own XML file to the resource
 * list. Either Create overload loads the prototype once for this class, and every call returns a
 * clone of it.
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
    public class ThermalFVEJ101Link : ThermalFV302Link
	{
		#region nested types

		/// <summary>
		/// Built from DF101.xml and ThermalFV302.xml with this class's own file last, matching its
		/// parent chain.
		/// </summary>
		private static readonly string XMLFILE = "DF101.xml, ThermalFV302.xml, ThermalFVEJ101.xml";

        /// <summary>
        /// These entries take DF_VERSION_PROTOCOL as a seventh argument. Two entries share the type
        /// "THERMAL HS FV EJ" at 1.1.0 under different labels, and the last one maps "4.3.3 FVEJ"
        /// to ND77 at 3.3.0.
        /// </summary>
        private static readonly DeviceVersion[] supportedDevices = new DeviceVersion[] {
			new DeviceVersion("Thermal 5.1.1 FVEJ",DeviceType.Thermal,"THERMAL FV EJ",5,1,0,DF_VERSION_PROTOCOL),
			new DeviceVersion("Thermal 6.1.1 FVEJ",DeviceType.Thermal,"THERMAL EJ FV",6,1,0,DF_VERSION_PROTOCOL),
			new DeviceVersion("Thermal 5.2.2 FVEJ",DeviceType.Thermal,"THERMAL FV EJ",5,2,0,DF_VERSION_PROTOCOL),
			new DeviceVersion("Thermal 6.2.2 FVEJ",DeviceType.Thermal,"THERMAL EJ FV",6,2,0,DF_VERSION_PROTOCOL),
			new DeviceVersion("Thermalhs 1.1.1 FVEJ",DeviceType.Thermal,"THERMAL HS FV EJ",1,1,0,DF_VERSION_PROTOCOL),
			new DeviceVersion("TE-EJ-FV 7.1.1",DeviceType.Thermal,"THERMAL EJ FV PS 3000",7,1,0,DF_VERSION_PROTOCOL),
			new DeviceVersion("ThermalHS 1.1.1",DeviceType.Thermal,"THERMAL HS FV EJ",1,1,0,DF_VERSION_PROTOCOL),
            new DeviceVersion("4.3.3 FVEJ", DeviceType.Thermal, "ND77", 3,3,0, DF_VERSION_PROTOCOL),
		};


		#endregion

		#region statics

		/// <summary>
		/// A cache for this class alone, not shared with ThermalFV302Link.
		/// </summary>
		private static ThermalFVEJ101Link prototype;
		
		#endregion

		#region Construct & Destroy

		protected ThermalFVEJ101Link()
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
                return "ThermalFVEJ101";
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

		public static ThermalFVEJ101Link Create()
		{
			if (prototype == null)
			{
                prototype = (ThermalFVEJ101Link)LoadLinkFromBaseAndResource(XMLFILE, typeof(ThermalFVEJ101Link));
			}
			return (ThermalFVEJ101Link)prototype.Clone();
		}

		public static Link Create(XmlSerializer serializer)
		{
			if (prototype == null)
			{
                prototype = (ThermalFVEJ101Link)LoadLinkFromBaseAndResource(XMLFILE, typeof(ThermalFVEJ101Link), serializer);
			}
			return (Link)prototype.Clone();
		}

		#endregion
	}
}
