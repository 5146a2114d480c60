using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Communication.Core;

namespace Communication.Thermal
{
	/// <summary>
	/// Link DF101
	/// </summary>
	[Serializable]
	public class DF101Link : Link
	{
		#region Members

		/// <summary>
		/// Typ urządzenia ComboDF z zainstalowaną firmware (Fiskalno Validation).
		/// </summary>
		public const string DF_TYPE_COMBOFV = "COMBO DF FV";

		/// <summary>
		/// Typ urządzenia Drukarki termicznej z zainstalowaną firmware (EJ Validation).
		/// </summary>
		public const string DF_TYPE_THERMALFVEJ = "THERMAL FV EJ";
		
		/// <summary>
		/// Typ urządzenia Drukarki termicznej z zainstalowaną firmware (High Speed && EJ Validation).
		/// </summary>
		public const string DF_TYPE_THERMALHSFVEJ = "THERMAL HS FV EJ";
		
		/// <summary>
		/// Typ urządzenia Drukarki termicznej z zainstalowaną firmware (High Speed Fiskalno Validation).
		/// </summary>
		public const string DF_TYPE_THERMALHSFV = "THERMAL";

		/// <summary>
		/// Typ urządzenia Drukarki termicznej z zainstalowaną firmware (Fiskalno Validation).
		/// </summary>
		public const string DF_TYPE_THERMALFV = "THERMAL FV";
		
		/// <summary>
		/// Typ urządzenia TemoPrinter z zainstalowaną firmware (High Speed Validation & EJ Validation).
		/// </summary>
		public const string DF_TYPE_TEMOHSFVEJ = "TEMO HS FV EJ";
		
		/// <summary>
		/// Typ urządzenia TH230+ Version with EJ Validation HIGH Speed & Fiscal Validation
		/// </summary>
		public const string DF_TYPE_NIXDORFTHFVEJ = "NIXDORF TH230+ FV EJ";
		
		/// <summary>
		/// Typ urzadzenia 4610-1NR Version with EJ Validation HIGH Speed, Fiscal Validation & NonRealTime
		/// </summary>
		public const string DF_TYPE_4610NRFVEJ = "4610-1NR FV EJ";
		
		/// <summary>
		/// Wersja protokołu.
		/// </summary>
		public const int DF_VERSION_PROTOCOL = 262401;

		#endregion
		
		
		#region calculations
		
		private CheckSum checkSum;

		#endregion

		private static DF101Link prototype;


		/// <summary>
		/// Constructor
		/// </summary>
		protected DF101Link()
		{
			// Checksum is four hexadecimal digits behind an asterisk, computed as CRC-16/CCITT.
			IntField intField = new IntField(4);
			intField.IntBase = 16;
			intField.LeadingZeros = true;
			intField.Prefix = System.Text.Encoding.UTF8.GetBytes("*");
			
			checkSum = new CRC16CCITT(intField);

		}
		
		#region Properties

		/// <summary>
		/// Resource name of the embedded command set definition for this link.
		/// </summary>
		private static readonly string XMLFILE =
			typeof(DF101Link).Namespace + ".Communication.DF101.DF1.0.1.xml";
		
		/// <summary>
		/// Prefiks ramki komunikacyjnej.
		/// </summary>
		private static readonly byte[] framePrefix = new byte[] { 0x02 };
		
		/// <summary>
		/// Sufiks ramki komunikacyjnej.
		/// </summary>
		private static readonly byte[] frameSuffix = new byte[] { 0x03 };

		/// <summary>
		/// Obsługiwane urządzenia.
		/// </summary>
		private static readonly DeviceVersion[] supportedDevices =
		{
			// GalvarenCassette 1.1
			new DeviceVersion("GalvarenCassette 1.1", DeviceType.GalvarenCasseteV11, "THERMAL", 1, 1, 0, DF_VERSION_PROTOCOL),
		};

		/// <summary>
		/// Pełna nazwa urządzenia.
		/// </summary>
		[XmlIgnore]
		public override string Name
		{
			get { return "THERMAL"; }
		}
		
		/// <summary>
		/// Pobiera domyślne kodowanie danych urządzenia.
		/// </summary>
		/// <value>Domyślne kodowanie danych urządzenia.</value>
		[XmlIgnore]
		public override System.Text.Encoding GetDefaultEncoding
		{
			// Code page 1250 is used to convert text to and from printer bytes.
			get { return System.Text.Encoding.GetEncoding(1250); }
		}
		
		/// <summary>
		/// Pobiera domyślne opcje portu szeregowego.
		/// </summary>
		/// <value>Domyślne opcje portu szeregowego.</value>
		[XmlIgnore]
		public override RSCommOptions GetDefaultRSOptions
		{
			get { return RSCommOptions.GetRTSDefaults(); }
		}
        
        /// <summary>
        /// Pobiera prefiks ramki komunikacyjnej.
        /// </summary>
        /// <value>Prefiks ramki komunikacyjnej.</value>
        [XmlIgnore]
        public byte[] FramePrefix
        {
            get { return DF101Link.framePrefix; }
        }
        
        /// <summary>
        /// Pobiera sufiks ramki komunikacyjnej.
        /// </summary>
        /// <value>Sufiks ramki komunikacyjnej.</value>
        [XmlIgnore]
        public byte[] FrameSuffix
        {
        	get { return DF101Link.frameSuffix; }
        }
		
		/// <summary>
		/// Lista urządzeń obsługiwanych przez łącze.
		/// </summary>
		[XmlIgnore]
		public override DeviceVersion[] SupportedDevices
		{
			get { return supportedDevices; }
		}
		
		/// <summary>
		/// Pobiera nazwę polecenia zwracającego wersję urządzenia.
		/// </summary>
		/// <value>Nazwa polecenia zwracającego wersję.</value>
		/// <seealso cref="DeviceVersion"/>
		protected override string GetVersionOrder
		{
			get { return "version"; }
		}

		/// <summary>
		/// Pobiera wersję protokołu obsługiwanego przez właściwą wersję łącza.
		/// </summary>
		/// <value>Wersja protokołu komunikacyjnego.</value>
		/// <remarks>Protokoły mogą być wspólne dla wielu wersji dokumentu i łącza.</remarks>
		/// <seealso cref="DeviceVersion"/>
		public override int GetVersionProtocol
		{
			get	{ return DF_VERSION_PROTOCOL; }
		}
		
		/// <summary>
		/// Gets check sum calculation for the given link
		/// </summary>
		/// <value>Check sum or null</value>
		[XmlIgnore]
		public override Communication.Core.CheckSum CheckSum
		{
			get { return checkSum; }
		}
		
		/// <summary>
		/// Status word nie jest przed sumą kontrolną
		/// </summary>
		protected override bool StatusBeforeCheckSum
		{
			get { return false; }
		}

		#endregion


		#region Methods

		/// <summary>
		/// Sprawdza poprawność właściwej instancji łącza poprzez wysłanie
		/// polecenia kontroli statusu urządzenia i sprawdzenie otrzymanego
		/// statusu.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="options">Opcjonalne parametry polecenia wysyłanego do
		/// urządzenia w trakcie identyfikacji.</param>
		/// <returns>
		/// <see langword="true"/> wtw, gdy status urządzenia odczytany z danych
		/// symbolizuje poprawny odczyt.
		/// </returns>
		public override bool IsDeviceStatus(RawData data, System.Collections.IDictionary options)
		{
			return DFStatusFactory.IsDeviceStatus(data, options);
		}
        
		/// <summary>
		/// Zwraca obiekt reprezentujący status urządzenia odczytany z danych.
		/// </summary>
		/// <param name="data">Dane ze statusem urządzenia.</param>
		/// <param name="encoding">Kodowanie danych.</param>
		/// <param name="options">Opcjonalne parametry polecenia wysyłanego do
		/// urządzenia w trakcie identyfikacji.</param>
		/// <returns>Status urządzenia odczytany z danych.</returns>
		/// <see cref="IDeviceStatus"/>
		public override IDeviceStatus ReadDeviceStatus(RawData data, System.Text.Encoding encoding, System.Collections.IDictionary options)
		{
			return DFStatusFactory.ReadDeviceStatus(data, encoding, options);
		}

		#endregion


		#region Helper methods
		
		/// <summary>
		/// Tworzy wersję interpretującą dane odczytane za pomocą polecenia versions.
		/// </summary>
		/// <param name="values">Odczytane wartości po wysłaniu polecenia wersji.</param>
		/// <seealso cref="DeviceVersion"/>
		protected override DeviceVersion InternalGetDeviceVersion(List<IList<object>> values)
		{
			// Only the first reply of the version command is examined; it must hold the model name
			// and the version string.
			IList<object> dataValues = values[0];
			if (dataValues.Count < 2)
			{
				return null;
			}
			
			try
			{
				string model = ((string) dataValues[0]).Trim().ToUpperInvariant();
				string version  = ((string) dataValues[1]).Trim();
				// Only a trailing "FV" is left out of the reported name, so "THERMAL FV" is reported
				// as "THERMAL"; the model itself is compared whole with the constants below.
				string name = model.EndsWith(" FV") ? model.Substring(0, model.Length - 3) : model;
				
				
				if (DF_TYPE_THERMALFV.Equals(model)
				    || DF_TYPE_THERMALHSFV.Equals(model)
				    || DF_TYPE_THERMALFVEJ.Equals(model)
				    || DF_TYPE_THERMALHSFVEJ.Equals(model)
				    || DF_TYPE_COMBOFV.Equals(model)
				    || DF_TYPE_TEMOHSFVEJ.Equals(model)
				    || DF_TYPE_NIXDORFTHFVEJ.Equals(model)
				    || DF_TYPE_4610NRFVEJ.Equals(model))
				{
					// Missing parts stay 0, so "2.3" gives major 2, minor 3, build 0; a
					// non-numeric part throws and ends with null via the catch.
					string[] verParts = version.Split('.');
					int major = 0, minor = 0, build = 0;
					if (verParts.Length > 0)
						major = int.Parse(verParts[0]);
					if (verParts.Length > 1)
						minor = int.Parse(verParts[1]);
					if (verParts.Length > 2)
						build = int.Parse(verParts[2]);
					// Every accepted model is reported with the same device type and protocol
					// version.
					return new DeviceVersion(name + ' ' + version,
					                         DeviceType.GalvarenCasseteV11, name, major, minor, build,
					                         DF_VERSION_PROTOCOL);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			
			return null;
		}
		
		/// <summary>
		/// Dodatkowy odczyt pakietu
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="encoding">The encoding.</param>
		/// <param name="options">The options.</param>
		protected override void ReadPack(RawData data, System.Text.Encoding encoding, System.Collections.IDictionary options)
		{
			// domyślne obsługa pakietu
			int read = this.commImp.ReadPack(data.Data, 0, this.FramePrefix, this.FrameSuffix);
			// The byte count returned by the port becomes the readable length of the buffer.
			data.Count = read; // ustawiam długość odczytanych danych
		}
		
		/// <summary>
		/// Dodatkowy zapis pakietu
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="encoding">The encoding.</param>
		/// <param name="options">The options.</param>
		protected override void WritePack(RawData data, System.Text.Encoding encoding, System.Collections.IDictionary options)
		{
			// domyślne obsługa pakietu
			this.commImp.WritePack(data.Data, 0, data.Count, this.FramePrefix, this.FrameSuffix);
		}

		/// <summary>
		/// Gets error message for given error code
		/// </summary>
		/// <param name="errorCode"></param>
		/// <returns></returns>
		public override string GetErrorMessage(int errorCode)
		{
			return DFDeviceStatus.GetErrorMessage(errorCode);
		}
		
		/// <summary>
		/// Returns prototype instance
		/// </summary>
		/// <returns></returns>
		public static DF101Link Create()
		{
			// The prototype is loaded from the embedded definition once and reused; callers always
			// get a clone, so changes to one link do not reach others.
			if (prototype == null)
				prototype = (DF101Link) LoadLinkFromEmbeededResource(XMLFILE, typeof(DF101Link));
			return (DF101Link) prototype.Clone();
		}
		
		/// <summary>
		/// Returns prototype instance
		/// </summary>
		/// <returns></returns>
		public static Link Create(XmlSerializer serializer)
		{
			// Whichever Create overload runs first fixes the prototype, so a serializer passed
			// later is not used.
			if (prototype == null)
				prototype = (DF101Link) LoadLinkFromEmbeededResource(XMLFILE, typeof(DF101Link), serializer);
			return (Link) prototype.Clone();
		}
		

		#endregion
	}
}
