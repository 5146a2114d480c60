/*
 * Implements the Bingo cash register link on top of Link. It supplies a default encoding and
 * serial options, wraps every packet it reads or writes between a fixed two-byte prefix and
 * suffix, uses an XOR checksum, and hands status-frame checks and parsing to BingoDeviceStatus. A
 * DeviceVersion is built from the first value row, using its type code and version text. Create
 * loads one prototype from an embedded XML resource and returns clones of it, and the derived
 * links reuse all of this behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using Communication.Core;

namespace Communication.Bingo
{
    [Serializable]
    public class Bingo301Link : Link
    {
        private static readonly string XMLFILE = "Bingo301.xml";
        private static readonly DeviceVersion[] supportedDevices =
        new[]
		{
            new DeviceVersion("BINGO HS 3.01", DeviceType.CASHIER, "BINGO HS", 3, 1)
        };

        /// <summary>
        /// These family names appear in the DeviceVersion names built below and in the supported
        /// device lists of the derived links.
        /// </summary>
        public const string BINGO_TYPE_ECR = "ECR";
        public const string BINGO_TYPE_BINGOSTD = "BINGO STD";
        public const string BINGO_TYPE_BINGOPLUS = "BINGO PLUS";
        public const string BINGO_TYPE_BINGOHS = "BINGO HS";
        public const string BINGO_TYPE_MOBILE = "MOBILE";
        public const string BINGO_TYPE_PERFEKT = "PERFEKT";

        private byte[] framePrefix = new byte[] { 0x1B, 0x52 };
        private byte[] frameSuffix = new byte[] { 0x1B, 0x5C };
        /// <summary>
        /// The IntField settings render the XOR checksum as two upper-case hex digits with leading
        /// zeros, so a value of 0x0A is written as 0A.
        /// </summary>
        private CheckSum checkSum = new XorCheckSum(new IntField { Width = 2, IntBase = 16, LeadingZeros = true, LetterCase = LetterCaseEnum.Upper });
        private static Bingo301Link prototype;

        [XmlIgnore]
        public override string Name { get { return "Bingo 3.01"; } }
        [XmlIgnore]
        public override Encoding GetDefaultEncoding {get {return MazoviaEncoding.Instance;}}
        [XmlIgnore]
        public override RSCommOptions GetDefaultRSOptions{get {return RSCommOptions.GetXOnXOffDefaults();}}
        [XmlIgnore]
        public byte[] FramePrefix {get {return framePrefix;}}
        [XmlIgnore]
        public byte[] FrameSuffix {get {return frameSuffix;}}
        [XmlIgnore]
        public override CheckSum CheckSum {get {return checkSum;}}
        protected override bool StatusBeforeCheckSum{ get { return true; } }
        [XmlIgnore]
        public override DeviceVersion[] SupportedDevices{get {return supportedDevices;}}
        protected override string GetVersionOrder{get {return "Recognize";}}
        public override string GetErrorMessage(int errorCode)
        {
            return BingoDeviceStatus.GetErrorMessage(errorCode);
        }
        public override int GetVersionProtocol {get { return 197377;} }

        /// <summary>
        /// Builds a link straight from a ready order dictionary, without going through the XML
        /// prototype that Create uses.
        /// </summary>
        public Bingo301Link(Dictionary<string, Order> orders)
        {
            Orders = orders;
        }

        public override bool IsDeviceStatus(RawData data, IDictionary options)
        {
            return BingoDeviceStatus.IsDeviceStatus(data, options);
        }

        public override IDeviceStatus ReadDeviceStatus(RawData data, Encoding encoding, IDictionary options)
        {
            return BingoDeviceStatus.ReadDeviceStatus(data, encoding, options);
        }

        /// <summary>
        /// Reads only the first row, so the values list must hold at least one row. That row needs
        /// at least eight columns: column 0 is the integer type code and column 7 is the version
        /// text. Too few columns, an unknown type code, or any cast or parse failure returns null,
        /// and failures are logged.
        /// </summary>
        protected override DeviceVersion InternalGetDeviceVersion(List<IList<object>> values)
        {
            IList<object> row = values[0];
            if (row.Count < 8)
            {
                return null;
            }
            try
            {
                var type = (int)row[0];
                var fullvername = ((string)row[7]).Trim();

                var vername = fullvername.ToUpper();
                // Keeps only the text after the last space. When there is no space, LastIndexOf
                // returns -1 and the whole string is kept. For example, " BINGO HS 3.01 " trims to
                // "BINGO HS 3.01" and then becomes "3.01".
                fullvername = fullvername.Substring(fullvername.LastIndexOf(' ') + 1);
                
                var fullver = fullvername.Split('.');
                var verMajor = 0;
                var verMinor = 0;
                var verPatch = 0;
                // Parts that are missing stay 0, and "01" parses as 1, so 3.01 gives major 3,
                // minor 1, patch 0.
                if( fullver.Length > 0 )
                {
                    verMajor = Int32.Parse(fullver[0]);
                }
                
                if (fullver.Length > 1)
                {
                    verMinor = Int32.Parse(fullver[1]);
                }
                
                if (fullver.Length > 2)
                {
                    verPatch = Int32.Parse(fullver[2]);
                }

                var fullname = ""; 
                switch (type)
                {
                    // Type code 0 is shared by two families, which are told apart by whether the
                    // upper-cased version text contains PERFEKT.
                    case 0:
                        if (vername.Contains(BINGO_TYPE_PERFEKT))
                        {
                            fullname = BINGO_TYPE_PERFEKT;
                        }
                        else
                        {
                            fullname = BINGO_TYPE_ECR;
                        }
                        break;
                    case 1:
                        fullname = BINGO_TYPE_BINGOSTD;
                        break;
                    case 2:
                    case 0x0a:
                    case 0x0B:
                        fullname = BINGO_TYPE_BINGOPLUS;
                        break;
                    case 0x0C:
                        fullname = BINGO_TYPE_MOBILE;
                        break;
                    case 0x0D:
                        fullname = BINGO_TYPE_BINGOHS;
                        break;
                    default:
                        return null;
                }

                // With type code 0x0D and version 3.01 the name becomes BINGO HS 3.01, which
                // matches this class's supported device entry.
                var deviceVersion = new DeviceVersion(fullname + " " + fullvername, DeviceType.CASHIER, fullname, verMajor, verMinor, verPatch);
                return deviceVersion;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return null;
            }
        }

        protected override void ReadPack(RawData data, Encoding encoding, IDictionary options)
        {
            // The returned byte count is stored in data.Count, so later parsing sees only the
            // bytes that were received.
            int readLength = commImp.ReadPack(data.Data, 0, this.FramePrefix, this.FrameSuffix);
            data.Count = readLength;
        }

        protected override void WritePack(RawData data, Encoding encoding, IDictionary options)
        {
            commImp.WritePack(data.Data, 0, data.Count, this.FramePrefix, this.FrameSuffix);
        }

        protected Bingo301Link()
        {
        }

        /// <summary>
        /// The prototype is loaded once per type and cached, and each call returns a clone of it.
        /// </summary>
        public new static Bingo301Link Create()
        {
            if (prototype == null)
            {
                prototype =
                    (Bingo301Link)
                    LoadLinkFromEmbeededResource(XMLFILE, typeof (Bingo301Link));
            }
            return (Bingo301Link)prototype.Clone();
        }
    }
}
