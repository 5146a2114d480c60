/*
 * Sets up a NeoEJ101Link subclass for NEO XL EJ, REVO and ERGO devices, with its own name,
 * supported-device list and XML resource. Create loads a prototype once through
 * LoadLinkFromBaseAndResource and returns clones of it.
 */
using Communication.Core;
using Communication.Neo;
using System.Xml.Serialization;

namespace Communication.Neo
{
    public class NeoXLEJ201Link : NeoEJ101Link
    {
        private static readonly string XMLFILE = "NeoXLEJ201.xml";

        private static NeoXLEJ201Link prototype;

        /// <summary>
        /// Covers NEO XL EJ 2.01 and 3.01, REVO 1.01 and 1.02, and ERGO 1.01 and 1.02.
        /// </summary>
        private static readonly DeviceVersion[] supportedDevices = new DeviceVersion[]
            {
                new DeviceVersion("NEO XL EJ 2.01", DeviceType.AnyDevice, NEO_TYPE_NEOXLEJ, 2, 1, 0),
                new DeviceVersion("NEO XL EJ 3.01", DeviceType.AnyDevice, NEO_TYPE_NEOXLEJ, 3, 1, 0),
                new DeviceVersion("REVO 1.01", DeviceType.AnyDevice, NEO_TYPE_REVO, 1, 1, 0),
                new DeviceVersion("REVO 1.02", DeviceType.AnyDevice, NEO_TYPE_REVO, 1, 2, 0),
                new DeviceVersion("ERGO 1.01", DeviceType.AnyDevice, NEO_TYPE_ERGO, 1, 1, 0),
                new DeviceVersion("ERGO 1.02", DeviceType.AnyDevice, NEO_TYPE_ERGO, 1, 2, 0)
            };

        [XmlIgnore]
        public override string Name
        {
            get { return "NEO XL EJ 2.01"; }
        }


        [XmlIgnore]
        public override Core.DeviceVersion[] SupportedDevices
        {
            get { return NeoXLEJ201Link.supportedDevices; }
        }

        /// <summary>
        /// Protected so that instances are obtained through Create.
        /// </summary>
        protected NeoXLEJ201Link() {

        }

        /// <summary>
        /// The first call loads the prototype from the base definitions and this class's resource;
        /// every later call only clones it.
        /// </summary>
        public static new NeoXLEJ201Link Create()
        {
            if (prototype == null)
            {
                prototype = (NeoXLEJ201Link)LoadLinkFromBaseAndResource(XMLFILE, typeof(NeoXLEJ201Link));
            }
            return (NeoXLEJ201Link)prototype.Clone();
        }
    }
}
