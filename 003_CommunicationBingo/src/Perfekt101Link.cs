/*
 * Defines the link for PERFEKT 1.01 devices as a variant of Bingo301Link.
 * Bingo301Link.InternalGetDeviceVersion reports this family for type code 0 when the version text
 * contains PERFEKT.
 */
using System;
using System.Xml.Serialization;
using Communication.Core;

namespace Communication.Bingo
{
    [Serializable]
    public class Perfekt101Link : Bingo301Link
    {
        private static readonly string XMLFILE = "Perfekt101.xml";

        private static readonly DeviceVersion[] supportedDevices =
        new[]
		{
            new DeviceVersion("PERFEKT 1.01", DeviceType.CASHIER, "PERFEKT", 1, 1)
        };

        private static Perfekt101Link prototype;

        [XmlIgnore]
        public override string Name { get { return "Perfekt 1.01"; } }
        [XmlIgnore]
        public override DeviceVersion[] SupportedDevices
        {
            get { return supportedDevices; }
        }
        protected Perfekt101Link() { }

        /// <summary>
        /// Removes the same five inspection and group orders as Bingo101Link, once on the
        /// prototype, so every clone lacks them.
        /// </summary>
        public new static Perfekt101Link Create()
        {
            if (prototype == null)
            {
                prototype =
                    (Perfekt101Link)LoadLinkFromBaseAndResource(XMLFILE, typeof(Perfekt101Link));
                prototype.DeleteOrders("InspectionRead", "InspectionSend", "GroupRead", "GroupDel", "GroupSend");
            }
            return (Perfekt101Link)prototype.Clone();
        }
    }
}
