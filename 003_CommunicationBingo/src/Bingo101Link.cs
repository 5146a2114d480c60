/*
 * Defines two variants of Bingo301Link, Bingo101Link and Bingo201Link. Both keep the parent's
 * framing, checksum and status handling and change only the display name, the device versions they
 * claim and the set of orders. Each one loads a prototype from its own XML file through
 * LoadLinkFromBaseAndResource, deletes named orders from it, and then returns a clone on every
 * Create call.
 */
using System;
using System.Xml.Serialization;
using Communication.Core;

namespace Communication.Bingo
{
    [Serializable]
    public class Bingo101Link : Bingo301Link
    {
        private static readonly string XMLFILE = "Bingo101.xml";
        /// <summary>
        /// Entries use the family names and major/minor numbers that
        /// Bingo301Link.InternalGetDeviceVersion produces. For example, type code 1 with version
        /// text ending in 1.02 gives BINGO STD 1.02.
        /// </summary>
        private static readonly DeviceVersion[] supportedDevices =
        new[]
		{
            new DeviceVersion("BINGO STD 1.01", DeviceType.CASHIER, "BINGO STD", 1, 1),
            new DeviceVersion("BINGO STD 1.02", DeviceType.CASHIER, "BINGO STD", 1, 2),
            new DeviceVersion("ECR 1.01", DeviceType.CASHIER, "ECR", 1, 1)
        };
        private static Bingo101Link prototype;

        [XmlIgnore]
        public override string Name { get { return "Bingo 1.01";} }
        [XmlIgnore]
        public override DeviceVersion[] SupportedDevices          {get {       return supportedDevices; }}
        protected Bingo101Link() { }

        /// <summary>
        /// Hides the base Create. The five orders are deleted only once, on the cached prototype,
        /// so every later clone inherits the deletion.
        /// </summary>
        public new static Bingo101Link Create()
        {
            if (prototype == null)
            {
                prototype =
                    (Bingo101Link)
                    LoadLinkFromBaseAndResource(XMLFILE, typeof (Bingo101Link));
                prototype.DeleteOrders("InspectionRead", "InspectionSend", 
                    "GroupRead", "GroupDel", "GroupSend");
            }
            return (Bingo101Link) prototype.Clone();
        }
    }

    [Serializable]
    public class Bingo201Link : Bingo301Link
    {
        private static readonly string XMLFILE = "Bingo201.xml";
        private static readonly DeviceVersion[] supportedDevices =
                    new[]
		{

            new DeviceVersion("BINGO PLUS 2.01", DeviceType.CASHIER, "BINGO PLUS", 2, 1)
        };
        private static Bingo201Link prototype;

        [XmlIgnore]
        public override string Name {get {return "Bingo 2.01";}}
        [XmlIgnore]
        public override DeviceVersion[] SupportedDevices{ get { return supportedDevices; }}
        protected Bingo201Link() { }

        public new static Bingo201Link Create()
        {
            if (prototype == null)
            {
                prototype =
                    (Bingo201Link)
                    LoadLinkFromBaseAndResource(XMLFILE, typeof (Bingo201Link));
                // Only the two inspection orders are removed here, so the group orders that
                // Bingo101Link drops stay available.
                prototype.DeleteOrders("InspectionRead", "InspectionSend");
            }
            return (Bingo201Link)prototype.Clone();
        }
    }
}
