/*
 * Defines the base link for a family of thermal printers. It wraps the packets it reads and writes
 * between a fixed prefix and suffix, and uses an XOR checksum written as two uppercase hex digits.
 * Before each order whose type lacks the AutoInit flag, it sends a one-character init order.
 * Device status tests, status decoding and error texts are delegated to ThermalDeviceStatus, and
 * the version reply is matched against the name constants to build a DeviceVersion. Instances come
 * from Create, which loads a prototype once from an embedded XML resource and hands out clones of
 * it.
 */
#region References

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

using Communication.Core;

#endregion

namespace Communication.Thermal
{
    [ Serializable ]
	public class Thermal101Link : Link
	{
        #region nested types

		/// <summary>
		/// Embedded resource that Create loads to build the prototype; each subclass declares its
		/// own list, which starts with this file.
		/// </summary>
		private static readonly string XMLFILE = "Thermal101.xml";

		private static readonly byte[] framePrefix = new byte [] { 0x1b, 0x50 }; // ESC P
		private static readonly byte[] frameSuffix = new byte [] { 0x1b, 0x5C }; // ESC \
		
		/// <summary>
		/// Returned by SupportedDevices; each subclass overrides that property with its own array,
		/// so these entries are not inherited by the subclasses.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices = new DeviceVersion [] {
			new DeviceVersion("TALME-NL662", DeviceType.Thermal, "THERMAL", 1, 1, 0),
			new DeviceVersion("ND61", DeviceType.Thermal, "TEMO", 1, 1, 0),
			new DeviceVersion("ND61", DeviceType.Thermal, "TEMO", 1, 2, 0),
		};

		#region constants

		/// <summary>
		/// Every constant in this region is one of the names InternalGetDeviceVersion accepts after
		/// it normalizes the reported device name; several of them share the value "THERMAL".
		/// </summary>
		public const string THERMAL_TYPE_TEMO = "TEMO";

		/// <summary>
		/// Zonerich's TERMAL
		/// </summary>
		public const string THERMAL_TYPE_THERMAL = "THERMAL";

        /// <summary>
        /// Zonerich's pinpad THERMAL5V203
        /// </summary>
        public const string THERMAL_TYPE_THERMAL5V = "THERMAL";

		/// <summary>
		/// New Zonerich's termal FV
		/// </summary>
		public const string THERMAL_TYPE_THERMALFV = "THERMAL FV";

		/// <summary>
		/// Zonerich's TERMAL printer
		/// </summary>
		public const string THERMAL_TYPE_ND77 = "ND77";

		/// <summary>
		/// Zonerich's termal FV
		/// </summary>
		public const string THERMAL_TYPE_ND77FV = "ND77 FV";

		/// <summary>
		/// Zonerich's termal EJ
		/// </summary>
		public const string THERMAL_TYPE_THERMALFVEJ = "THERMAL FV EJ";

		/// <summary>
		/// Zonerich's highspeed EJ
		/// </summary>
		public const string THERMAL_TYPE_THERMALHSFVEJ = "THERMAL HS FV EJ";

		/// <summary>
		/// Zonerich's highspeed termal
		/// </summary>
		public const string THERMAL_TYPE_THERMALHSFV = "THERMAL";

		/// <summary>
		/// New Zonerich's termal FV 203
		/// </summary>
		public const string THERMAL_TYPE_THERMALAEJ = "THERMAL-A EJ";

		/// <summary>
		/// Zonerich's highspeed termal 401
		/// </summary>
		public const string THERMAL_TYPE_THERMALAHSEJ = "THERMAL-A";

		/// <summary>
		/// TEMO's highspeed termal
		/// </summary>
		public const string THERMAL_TYPE_TEMOHSFVEJ = "TEMO HS FV EJ";

        /// <summary>
        /// Nixdorf's highspeed termal
        /// </summary>
        public const string THERMAL_TYPE_NIXDORFTHFVEJ = "TH230+ FV EJ";

        /// <summary>
        /// Thermal 4610 highspeed termal
        /// </summary>
        public const string THERMAL_TYPE_4610NRFVEJ = "4610-1NR FV EJ";

		/// <summary>
		/// Zonerich's high speed thermal with TF NVRAM. 
		/// </summary>
		public const string THERMAL_TYPE_THERMALHSTFEJ = "THERMAL HS TF EJ";

		#endregion

        #endregion

		#region statics

		/// <summary>
		/// Cached prototype shared by both Create overloads; it is built on the first call and
		/// cloned on that call and every later one.
		/// </summary>
		private static Thermal101Link prototype;
		
		#endregion

		#region Members

		/// <summary>
		/// Set once in the constructor and exposed through the CheckSum override.
		/// </summary>
		private CheckSum checkSum;

		#endregion

		#region Construct & Destroy

		protected Thermal101Link()
		{
			// The checksum is rendered as two zero-padded uppercase hex digits, so an XOR result
			// of 10 is written "0A" and 255 is written "FF".
			IntField field = new IntField();
			field.Width = 2;
			field.IntBase = 16;
			field.LeadingZeros = true;
			field.LetterCase = LetterCaseEnum.Upper;
			checkSum = new XorCheckSum(field);

			// enq
			ExecuteOrder order = new ExecuteOrder();
			order.Name = "INIT";
			// The frame holds a single constant field and no data fields, so the init order needs
			// no inputs, which lets InnerExecute run it with null readers and writers.
			order.SendFrame = new Frame(new FieldBase [] { new ConstField("\u0005")});
			initOrder = order;
		}

		#endregion

		#region Overrides

		#region properties

		/// <summary>
		/// XmlIgnore keeps these computed properties out of XML serialization, so their values
		/// always come from code rather than from the resource file.
		/// </summary>
		[ XmlIgnore ]
		public override string Name
		{
			get
			{
				return "Thermal101";
			}
		}

		[ XmlIgnore ]
		public override Encoding GetDefaultEncoding
		{
			get
			{
				return MazoviaEncoding.Instance;
			}
		}

		[ XmlIgnore ]
		public override RSCommOptions GetDefaultRSOptions
		{
			get
			{
				return RSCommOptions.GetXOnXOffDefaults();
			}
		}

		/// <summary>
		/// ReadPack and WritePack hand these framing arrays to the transport; the getters return
		/// the shared static arrays, not copies.
		/// </summary>
		[XmlIgnore]
		public byte[] FramePrefix
		{
			get
			{
				return framePrefix;
			}
		}

		[XmlIgnore]
		public byte[] FrameSuffix
		{
			get
			{
				return frameSuffix;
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

		public override int GetVersionProtocol
		{
			get
			{
				return 0x010101;
			}
		}

		[XmlIgnore]
		public override CheckSum CheckSum
		{
			get
			{
				return checkSum;
			}
		}

		protected override bool StatusBeforeCheckSum
		{
			get
			{
				return true;
			}
		}

		protected override string GetVersionOrder
		{
			get
			{
				return "VERSION";
			}
		}

		#endregion

        /// <summary>
        /// The order that InnerExecute sends ahead of the requested one; it is protected, so
        /// subclasses inherit the same init sequence.
        /// </summary>
        protected Order initOrder;

		#region methods

		/// <summary>
		/// Runs initOrder first when the order's type does not include the AutoInit flag; if that
		/// init fails, its result is returned and the requested order is never sent. When the flag
		/// is set, or the init succeeds, control passes to the base implementation.
		/// </summary>
		public override CommResult InnerExecute(Order order, IDataReader inputs, IDataWriter outputs, CommImp commImp, Encoding encoding, IDictionary options)
		{
			if ((order.Type & OrderType.AutoInit) == 0) 
			{
				CommResult initResult = initOrder.Execute(this, null, null, commImp, encoding, options);
				if (!initResult.IsSuccess) 
				{
					return initResult;
				}
			}
			return base.InnerExecute (order, inputs, outputs, commImp, encoding, options);
		}

        public override bool IsDeviceStatus(RawData data, System.Collections.IDictionary options)
		{
            return ThermalDeviceStatus.IsDeviceStatus(data,options);
		}

		public override IDeviceStatus ReadDeviceStatus(RawData data, Encoding encoding, IDictionary options)
		{
			return ThermalDeviceStatus.ReadDeviceStatus(data,encoding,options);
		}

		/// <summary>
		/// Builds a DeviceVersion from the version reply. Only the first row of values is used, and
		/// it must hold a name and an ID string. The name is upper-cased and trimmed, and the
		/// substrings "THERMAL PRINTER" and "DATA DEVICE CORP." are removed; what remains must
		/// equal one of the name constants, or the method returns null.
		/// </summary>
		protected override DeviceVersion InternalGetDeviceVersion(List<IList<object>> values)
		{
			IList<object> results = values[0];
			if (results.Count < 2)
				return null;
			// A non-string value or a non-numeric ID part throws inside this block; the exception
			// is logged and null is returned, just as for an unknown name.
			try 
			{
				string deviceName = (string)results[0];
				string deviceID = ((string)results[1]).Trim();

				deviceName = deviceName.ToUpperInvariant().Trim();
				deviceName = deviceName.Replace("THERMAL PRINTER", string.Empty).Trim();
				deviceName = deviceName.Replace("DATA DEVICE CORP.", string.Empty).Trim();

				if (deviceName != THERMAL_TYPE_TEMO &&
				    deviceName != THERMAL_TYPE_THERMAL5V &&
				    deviceName != THERMAL_TYPE_THERMAL &&
					deviceName != THERMAL_TYPE_ND77 &&
					deviceName != THERMAL_TYPE_THERMALFV &&
					deviceName != THERMAL_TYPE_ND77FV &&
				    deviceName != THERMAL_TYPE_THERMALFVEJ &&
				    deviceName != THERMAL_TYPE_THERMALHSFVEJ &&
				    deviceName != THERMAL_TYPE_THERMALHSFV &&
					deviceName != THERMAL_TYPE_THERMALAEJ &&
					deviceName != THERMAL_TYPE_THERMALHSTFEJ &&
				    deviceName != THERMAL_TYPE_THERMALAHSEJ &&
				    deviceName != THERMAL_TYPE_TEMOHSFVEJ &&
				    deviceName != THERMAL_TYPE_NIXDORFTHFVEJ &&
				    deviceName != THERMAL_TYPE_4610NRFVEJ
				   )
				{
					return null;
				}
				// The ID is split on dots into major, minor and build, and missing parts stay 0.
				// Example: the name "thermal printer THERMAL FV" becomes "THERMAL FV", and the ID
				// "2.1" gives 2, 1, 0 with the label "THERMAL FV 2.1".
				string[] split = deviceID.Split('.');
				int major = 0;
				int minor = 0;
				int build = 0;
				if (split.Length > 0)
					major = int.Parse(split[0]);
				if (split.Length > 1)
					minor = int.Parse(split[1]);
				if (split.Length > 2)
					build = int.Parse(split[2]);
				return new DeviceVersion(deviceName+" "+deviceID, DeviceType.Thermal, deviceName, major, minor, build);
			} 
			catch (Exception e)
			{
				Log.Error(e);
			}
			return null;
		}

        #region [ FramePack ]

        /// <summary>
        /// Reads one frame bounded by FramePrefix and FrameSuffix into data.Data from offset 0, and
        /// stores the count the transport returns as data.Count.
        /// </summary>
        protected override void ReadPack(RawData data, Encoding encoding, IDictionary options)
		{
            int ret = commImp.ReadPack(data.Data, 0, this.FramePrefix, this.FrameSuffix);
            data.Count = ret;
		}

		/// <summary>
		/// Envía un paquete con formato.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="encoding"></param>
		/// <param name="options">Las opciones de la orden.</param>
		protected override void WritePack(RawData data, Encoding encoding, IDictionary options)
		{
            // Sends the first data.Count bytes of data.Data and passes the prefix and suffix to
            // the transport's WritePack along with them.
            commImp.WritePack(data.Data, 0, data.Count, this.FramePrefix, this.FrameSuffix);
		}
		#endregion

		/// <summary>
		/// Returns an empty string when the code has no entry in the error-message table.
		/// </summary>
		public override string GetErrorMessage(int errorCode)
		{
			return ThermalDeviceStatus.GetErrorMessage(errorCode);
		}

		#endregion

		#endregion

		#region Public methods

		/// <summary>
		/// Loads the prototype from the embedded resource only on the first call, then returns a
		/// clone, so callers get their own instance and never the cached one.
		/// </summary>
		public static Thermal101Link Create()
		{
			if (prototype == null)
			{
				prototype = (Thermal101Link)LoadLinkFromEmbeededResource(XMLFILE,typeof(Thermal101Link));
			}
			return (Thermal101Link)prototype.Clone();
		}

		/// <summary>
		/// Shares the prototype field with the parameterless overload, so the serializer given here
		/// is used only when this overload performs the first load.
		/// </summary>
		public static Link Create(XmlSerializer serializer)
		{
			if (prototype == null)
			{
				prototype = (Thermal101Link)LoadLinkFromEmbeededResource(XMLFILE,typeof(Thermal101Link),serializer);
			}
			return (Link)prototype.Clone();
		}

		#endregion
	}
}
