/*
 * Implements a framed link for NEO-family devices on top of the Core Link base class. Write puts
 * an 8-byte header (FLAGS, TOKEN, FLEN) in front of each payload and passes it to the base Write,
 * and WritePack hands buffers to commImp with prefix 0x02, suffix 0x03 and SYN as the escape byte.
 * ReadPack has commImp unwrap an incoming frame, parses the same header back into the options
 * dictionary, and checks the declared length. That options dictionary is the state shared between
 * Write, the header Frame and ReadPack. Instances come from Create, which clones a prototype
 * loaded once from an embedded XML resource, and InternalGetDeviceVersion maps a device code to a
 * DeviceVersion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Communication.Core;
using System.Resources;
using System.Xml.Serialization;

namespace Communication.Neo
{
    public class Neo101Link: Link
    {
        /// <summary>
        /// Name of the embedded XML resource that Create loads the prototype from.
        /// </summary>
        private static readonly string XMLFILE = "Neo101.xml";

        public const string NEO_TYPE_NEO = "NEO";
        public const string NEO_TYPE_COMBO = "COMBO";
        public const string NEO_TYPE_NEOEJ = "NEO EJ";
        public const string NEO_TYPE_NEOXLEJ = "NEO XL EJ";
        public const string NEO_TYPE_REVO = "REVO";
        public const string NEO_TYPE_ERGO = "ERGO";
        public const string NEO_TYPE_BINGOHS = "BINGO HS";
        public const string NEO_TYPE_BINGOHSEJ = "BINGO HS EJ";
        public const string NEO_TYPE_BINGOHSXLEJ = "BINGO HS XL EJ";
        public const string NEO_TYPE_MOBILE = "MOBILE";
        public const string NEO_TYPE_MOBILEHSEJ = "MOBILE HS EJ";
        public const string NEO_TYPE_MOBILEHS = "MOBILE HS";
        public const string NEO_TYPE_FAWAGLITE = "FAWAG LITE";


        protected const byte SYN = 0x10;

        /// <summary>
        /// Header size in bytes: FLAGS (2) + TOKEN (4) + FLEN (2) from the constructor's frame add
        /// up to this 8.
        /// </summary>
        protected const int FLENOffset = 8;
        protected const int CHKLength = 2;
        /// <summary>
        /// Amount subtracted from data.Count in ReadPack before comparing it with the received FLEN
        /// value (6 + 4 + 4 = 14).
        /// </summary>
        protected const int FLENReadOffset = 6 + 4 + 4;

        public const string TOKENOPTION = "TOKEN";
        public const string FLAGSOPTION = "FLAGS";
        public const string FLENOPTION = "FLEN";


        private CheckSum checkSum;

        /// <summary>
        /// Devices this link reports as supported; InternalGetDeviceVersion can recognise many more
        /// codes than these two.
        /// </summary>
        private static readonly DeviceVersion[] supportedDevices = new DeviceVersion[]
            {
                new DeviceVersion("NEO 1.01", DeviceType.AnyDevice, NEO_TYPE_NEO, 1, 1, 0),
                new DeviceVersion("COMBO 1.01", DeviceType.AnyDevice, NEO_TYPE_COMBO, 1, 1, 0),
            };

        private Frame protocolFrame;

        /// <summary>
        /// Source of the per-message TOKEN value that Write sets on a first attempt.
        /// </summary>
        protected Random rand;

        /// <summary>
        /// Lazily loaded template shared by all Create calls; callers get clones, never this
        /// instance.
        /// </summary>
        private static Neo101Link prototype;

        #region Constructor

        /// <summary>
        /// Protected so that instances are obtained through Create or built by subclasses.
        /// </summary>
        protected Neo101Link()
            : base()
        {
            // The checksum is a CRC16-CCITT stored as a 2-byte little-endian integer, matching
            // CHKLength.
            this.checkSum = new CRC16CCITT(new IntLEField() { Width = CHKLength });

            // Header fields are written and read in this order; field names double as keys in the
            // options dictionary, and the defaults apply when an option is not set.
            this.protocolFrame = new Frame(
                new ControlField() { Name = FLAGSOPTION, DefaultValue = "0", RawField = new IntLEField() { Width = 2 } },
                new ControlField() { Name = TOKENOPTION, DefaultValue = "123456", RawField = new IntLEField() { Width = 4 } },
                new ControlField() { Name = FLENOPTION, DefaultValue = "0", RawField = new IntLEField() { Width = 2 } }
            );
            this.rand = new Random();
        }
        #endregion

        /// <summary>
        /// The first call parses the XML resource; every later call only clones the cached
        /// prototype.
        /// </summary>
        public static new Neo101Link Create()
        {
            if (prototype == null)
            {
                prototype = (Neo101Link)LoadLinkFromEmbeededResource(XMLFILE, typeof(Neo101Link));
            }
            return (Neo101Link)prototype.Clone();
        }


        [XmlIgnore]
        public override string Name
        {
            get { return "NEO 1.01"; }
        }

        [XmlIgnore]
        public override Encoding GetDefaultEncoding
        {
            get { return Encoding.GetEncoding(1250); }
        }
        
        [XmlIgnore]
        public override RSCommOptions GetDefaultRSOptions
        {
            get
            {
                return RSCommOptions.GetRTSDefaults();
            }
        }

        [XmlIgnore]
        public byte FramePrefix { get { return 0x02; } }

        [XmlIgnore]
        public byte FrameSuffix { get { return 0x03; } }

        // Constante de acuerdo con protocolo
        public byte EscapeChar { get { return SYN; } }


        [XmlIgnore]
        public override Core.CheckSum CheckSum
        {
            get { return this.checkSum; }
        }

        protected Frame ProtocolFrame
        {
            get { return protocolFrame; }
            set { protocolFrame = value; }
        }

        protected override bool StatusBeforeCheckSum
        {
            get
            {
                return false;
            }
        }

        [XmlIgnore]
        public override DeviceVersion[] SupportedDevices
        {
            get { return Neo101Link.supportedDevices; }
        }

        protected override string GetVersionOrder
        {
            get { return "StatusGet"; }
        }
        protected override string GetRemoteLoginOrder {
            get { return "RemoteLogin"; }
        }

        /// <summary>
        /// Packs 2, 1, 1 into one integer as bytes: (2 &lt;&lt; 16) + (1 &lt;&lt; 8) + 1 = 131072 +
        /// 256 + 1 = 131329, i.e. 0x020101.
        /// </summary>
        public override int GetVersionProtocol
        {
            get { return (0x02 << 16) + (0x01 << 8) + 0x01; }
        }


        /// <summary>
        /// Lee y decodifica el paquete
        /// </summary>
        /// <param name="data"></param>
        /// <param name="encoding"></param>
        /// <param name="options"></param>
        protected override void ReadPack(RawData data, Encoding encoding, IDictionary options)
        {
            // commImp fills data.Data from index 0 using the prefix, suffix and escape byte, and
            // returns the number of bytes it stored.
            int synFound = commImp.ReadPack(data.Data, 0, this.FramePrefix, this.FrameSuffix, this.EscapeChar);

            // Sets the valid length so the header parse below only sees the bytes just received.
            data.Count = synFound;

            Log.InfoFormat("Reading protocol frame");
            // Parses FLAGS, TOKEN and FLEN, storing them in options under their field names; the
            // length check below reads FLEN from there.
            protocolFrame.Read(data, encoding, options);
            Log.DebugFormat("After protocol pack {0}", data);

            // A FLEN of 0 skips the check.
            if ((int)options[FLENOPTION] != 0)
            {
                // Example: FLEN 32 passes only when data.Count is 46 (46 - 14 = 32). A mismatch is
                // only logged; the frame is still accepted.
                if ((int)options[FLENOPTION] != data.Count - FLENReadOffset)
                {
                    Log.ErrorFormat("Invalid frame length {0} should be {1}", data.Count - FLENReadOffset, (int)options[FLENOPTION]);
                }
            }
        }


        /// <summary>
        /// Builds header plus payload in a new buffer so the caller's data is not modified, then
        /// lets the base Write finish sending.
        /// </summary>
        public override void Write(CommImp commImp, RawData data, Encoding encoding, bool hasCheckSum, IDictionary options)
        {
            RawData protocolPack = new RawData();
            // Length is data length + FLENO + CHECKSUM + address length
            options[FLENOPTION] = data.Count + FLENOffset + CHKLength + 2;
             
            // options must hold a RetryMode value here; the unboxing cast fails if it is missing.
            RetryMode retryMode = (RetryMode)options[RetryModeOption];

            // A missing attempt number counts as the first attempt.
            int writeAttempt = options.Contains(WriteAttemptOption) ? (int)options[WriteAttemptOption] : 1;
            // Only a first attempt draws a new token, so retries of the same message keep sending
            // the token already in options.
            if (writeAttempt == 1) options[TOKENOPTION] = rand.Next();

            // Flags become 0x10 only on a retry in Diagnosis mode; a first attempt, or any attempt
            // in another retry mode, sends 0.
            if (writeAttempt == 1 || retryMode != RetryMode.Diagnosis)
                options[FLAGSOPTION] = 0;
            else
                options[FLAGSOPTION] = 0x10;

            // The header must be written first, because the payload is appended right after it.
            this.protocolFrame.Write(protocolPack, new List<object>(), encoding, options);
            protocolPack.Append(data);
            base.Write(commImp, protocolPack, encoding, hasCheckSum, options);
        }

        /// <summary>
        /// Sends the whole buffer from index 0 with the same prefix, suffix and escape byte that
        /// ReadPack expects.
        /// </summary>
        protected override void WritePack(RawData data, Encoding encoding, IDictionary options)
        {
            commImp.WritePack(data.Data, 0, data.Count, this.FramePrefix, this.FrameSuffix, this.EscapeChar);
        }


        #region Status and version
        public override bool IsDeviceStatus(RawData data, IDictionary options)
        {
            return NeoStatusFactory.IsDeviceStatus(data, options);
        }

        public override IDeviceStatus ReadDeviceStatus(RawData data, Encoding encoding, IDictionary options)
        {
            return NeoStatusFactory.ReadDeviceStatus(data, encoding, options);
        }

        /// <summary>
        /// Ayuda a identificar que dispositivo es el que se ha comunicado
        /// </summary>
        protected override DeviceVersion InternalGetDeviceVersion(List<IList<object>> values)
        {
            // Only the first value list is inspected; an empty list yields null.
            IList<object> data = values[0];
            if (data.Count < 1)
            {
                return null;
            }
            try
            {
                // The first value is the device code. Codes not listed here (for example 8, 13 to
                // 22 and 39) return null.
                switch ((int)data[0])
                {
                    case 1: return new DeviceVersion("COMBO 1.01", DeviceType.AnyDevice, NEO_TYPE_COMBO, 1, 1, 0);
                    case 2: return new DeviceVersion("NEO 1.01", DeviceType.AnyDevice, NEO_TYPE_NEO, 1, 1, 0);
                    case 3: return new DeviceVersion("COMBO 1.02", DeviceType.AnyDevice, NEO_TYPE_COMBO, 1, 2, 0);
                    case 4: return new DeviceVersion("NEO 1.02", DeviceType.AnyDevice, NEO_TYPE_NEO, 1, 2, 0);
                    case 5: return new DeviceVersion("BINGO HS 3.02", DeviceType.AnyDevice, NEO_TYPE_BINGOHS, 3, 2, 0);
                    case 6: return new DeviceVersion("COMBO 1.03", DeviceType.AnyDevice, NEO_TYPE_COMBO, 1, 3, 0);
                    case 7: return new DeviceVersion("NEO 1.03", DeviceType.AnyDevice, NEO_TYPE_NEO, 1, 3, 0);
                    case 9: return new DeviceVersion("NEO EJ 1.01", DeviceType.AnyDevice, NEO_TYPE_NEOEJ, 1, 1, 0);
                    case 10: return new DeviceVersion("MOBILE 1.03", DeviceType.AnyDevice, NEO_TYPE_MOBILE, 1, 3, 0);
                    case 11: return new DeviceVersion("BINGO HS EJ 4.01/4.02", DeviceType.AnyDevice, NEO_TYPE_BINGOHSEJ, 4, 1, 0);
                    case 12: return new DeviceVersion("MOBILE 1.04", DeviceType.AnyDevice, NEO_TYPE_MOBILE, 1, 4, 0);
                    case 23: return new DeviceVersion("MOBILE HS EJ 1.01", DeviceType.AnyDevice, NEO_TYPE_MOBILEHSEJ, 1, 1, 0);
                    case 24: return new DeviceVersion("NEO XL EJ 2.01", DeviceType.AnyDevice, NEO_TYPE_NEOXLEJ, 2, 1, 0);
                    case 25: return new DeviceVersion("BINGO HS EJ 4.03", DeviceType.AnyDevice, NEO_TYPE_BINGOHSEJ, 4, 3, 0);
                    case 26: return new DeviceVersion("BINGO HS 3.03", DeviceType.AnyDevice, NEO_TYPE_BINGOHS, 3, 3, 0);
                    case 27: return new DeviceVersion("MOBILE HS EJ 1.02", DeviceType.AnyDevice, NEO_TYPE_MOBILEHSEJ, 1, 2, 0);
                    case 28: return new DeviceVersion("BINGO HS XL EJ 1.01", DeviceType.AnyDevice, NEO_TYPE_BINGOHSXLEJ, 1, 1, 0);

                    // Code 29 is split by its twelfth value: for example, a list of 11 items, or a
                    // data[11] ending in something other than "XL 3.01", gives NEO XL EJ 2.02.
                    case 29: // por compatibilidad con las versiones anteriores del firmware
                        if (data.Count < 12 || !data[11].ToString().EndsWith("XL 3.01"))
                            return new DeviceVersion("NEO XL EJ 2.02", DeviceType.AnyDevice, NEO_TYPE_NEOXLEJ, 2, 2, 0);
                        else
                            return new DeviceVersion("NEO XL EJ 3.01", DeviceType.AnyDevice, NEO_TYPE_NEOXLEJ, 3, 1, 0);
                    case 30: return new DeviceVersion("REVO 1.01", DeviceType.AnyDevice, NEO_TYPE_REVO, 1, 1, 0);
                    case 31: return new DeviceVersion("ERGO 1.01", DeviceType.AnyDevice, NEO_TYPE_ERGO, 1, 1, 0);
                    case 32: return new DeviceVersion("BINGO HS 3.04", DeviceType.AnyDevice, NEO_TYPE_BINGOHS, 3, 4, 0);
                    case 33: return new DeviceVersion("BINGO HS EJ 4.04", DeviceType.AnyDevice, NEO_TYPE_BINGOHSEJ, 4, 4, 0);
                    case 34: return new DeviceVersion("BINGO HS XL EJ 2.01", DeviceType.AnyDevice, NEO_TYPE_BINGOHSXLEJ, 2, 1, 0);
                    case 35: return new DeviceVersion("MOBILE HS 2.01", DeviceType.AnyDevice, NEO_TYPE_MOBILEHS, 2, 1, 0);
                    case 36: return new DeviceVersion("MOBILE 1.05", DeviceType.AnyDevice, NEO_TYPE_MOBILE, 1, 5, 0);
                    case 37: return new DeviceVersion("FAWAG LITE 1.01", DeviceType.AnyDevice, NEO_TYPE_FAWAGLITE, 1, 1, 0);
                    case 38: return new DeviceVersion("MOBILE HS 2.02", DeviceType.AnyDevice, NEO_TYPE_MOBILEHS, 2, 2, 0);
                    case 40: return new DeviceVersion("REVO 1.02", DeviceType.AnyDevice, NEO_TYPE_REVO, 1, 2, 0);
                    case 41: return new DeviceVersion("BINGO HS EJ 4.05", DeviceType.AnyDevice, NEO_TYPE_BINGOHSEJ, 4, 5, 0);
                    case 42: return new DeviceVersion("ERGO 1.02", DeviceType.AnyDevice, NEO_TYPE_ERGO, 1, 2, 0);
                    default: return null;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a first value that is not a boxed int, is logged and
                // reported as an unknown device (null).
                Log.Error(ex);
                return null;
            }
        }
        #endregion

        #region Neo version tools

        /// <summary>
        /// Error texts come from NeoDeviceStatus, so this link adds no codes of its own.
        /// </summary>
        public override string GetErrorMessage(int errorCode)
        {
            return NeoDeviceStatus.GetErrorMessage(errorCode);
        }
        #endregion
    }
}
