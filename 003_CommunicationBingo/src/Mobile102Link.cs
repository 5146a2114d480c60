/*
 * Defines the link for MOBILE devices 1.01 and 1.02 as a variant of Bingo301Link. It keeps the
 * parent's framing, checksum and status handling and changes only the name, the supported versions
 * and the order set.
 */
using System;
using System.Xml.Serialization;
using Communication.Core;

namespace Communication.Bingo
{
    [Serializable]
    public class Mobile102Link : Bingo301Link
    {
        private static readonly string XMLFILE = "Mobile102.xml";
        private static readonly DeviceVersion[] supportedDevices =
        new[]
		{
			new DeviceVersion("MOBILE 1.01", DeviceType.CASHIER, "MOBILE", 1, 1),
            new DeviceVersion("MOBILE 1.02", DeviceType.CASHIER, "MOBILE", 1, 2)
        };

        private static Mobile102Link prototype;

        [XmlIgnore]
        public override string Name { get { return "Mobile 1.02"; } }
        [XmlIgnore]
        public override DeviceVersion[] SupportedDevices
        {
            get { return supportedDevices; }
        }
        protected Mobile102Link() { }

        /// <summary>
        /// Unlike the other variants, this one deletes no orders, so each clone keeps every order
        /// the loader returned for Mobile102.xml.
        /// </summary>
        public new static Mobile102Link Create()
        {
            if (prototype == null)
            {
                prototype =
                    (Mobile102Link)
                        LoadLinkFromBaseAndResource(XMLFILE, typeof(Mobile102Link));
            }
            return (Mobile102Link)prototype.Clone();
        }
    }
}
