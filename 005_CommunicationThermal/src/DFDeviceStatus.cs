using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Communication.Core;
using Communication.Core.Serialization;

namespace Communication.Thermal
{
	/// <summary>
	/// Status urządzenia DF1 (1.0.1).
	/// </summary>
	public struct DFDeviceStatus : IDeviceStatus
	{
		#region Fields

		/// <summary>
		/// A status reply is a 20-character id ended by 0x00, optionally followed by a four-digit
		/// error code between 0x0F and 0x00.
		/// </summary>
		private static readonly Frame frame;
		private static readonly Dictionary<int, string> errorCodes;

		private string id;
		private int error;

		static DFDeviceStatus()
		{
			frame = new Frame(
				new DataField(new StringField(20) { XmlHexSuffix = "00" }), 
				new DataField(new IntField(4) { XmlHexPrefix="0F", XmlHexSuffix="00" }) { Optional = true }
			);
			
			// Error texts come from an embedded resource and are shared by every status instance.
			errorCodes = SerializationHelper.DeserializeIntStringDictionary(typeof(DFDeviceStatus), "ErrorCodes.xml");
		}
		
		#endregion


		/// <summary>
		/// Gets the status
		/// </summary>
		public string Id
		{
			get { return id; }
		}
		
		/// <summary>
		/// Gets the error
		/// </summary>
		public int Error
		{
			get { return error; }
		}

		/// <summary>
		/// Was operation succesful
		/// </summary>
		public bool IsSuccess
		{
			// A missing error field reads as 0, so a reply with only an id counts as success.
			get { return error == 0; }
		}

		public bool IsRemoteLoginActive
		{
			get { return false; }
		}

		/// <summary>
		/// Returns the status description
		/// </summary>
		public override string ToString()
		{
			if (IsSuccess)
			{
				return "OK";
			}
			
			string message;
            // Known codes give their resource text; unknown ones fall back to a text with the id
            // and the code.
            if (errorCodes.TryGetValue(Error, out message))
            {
				return message;
            }
			return string.Format("Was {0}, statusId=0x{1}, errorCode={2}", (IsSuccess ? "OK" : "NOT OK"), Id, Error);
		}
		
		/// <summary>
		/// Does device status can be skipped on protocol read
		/// </summary>
		/// <returns></returns>		
		public bool MaySkipOnRead()
		{
			return false;
		}
		
		/// <summary>
		/// Czy dane przechowują status po poprawnym odczycie.
		/// </summary>
		/// <param name="data">Dane ze statusem urządzenia.</param>
		/// <param name="options">Opcjonalne parametry polecenia wysyłanego do
		/// urządzenia w trakcie identyfikacji.</param>
		/// <returns>
		/// <see langword="true"/> wtw, gdy przekazane dane zawierają status oznaczający
		/// poprawny odczyt.
		/// </returns>
		/// <remarks><para>
		/// W przypadku niezgodności typu danych metoda powinna zwracać
		/// <see langword="false"/>, bez zgłaszania wyjątku.
		/// </para></remarks>
		public static bool IsDeviceStatus(RawData data, IDictionary options)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			
			int ix = data.Index;
			// The whole buffer must be consumed, so trailing bytes make the reply not a status;
			// the position is restored either way.
			bool res = frame.IsValid(data, options) && data.BytesToRead == 0;
			data.Index = ix;
			
			return res;
		}
		
		/// <summary>
		/// Zwraca obiekt reprezentujący status urządzenia odczytany z danych.
		/// </summary>
		/// <param name="data">Dane ze statusem.</param>
		/// <param name="encoding">Kodowanie danych.</param>
		/// <param name="options">Opcjonalne parametry polecenia wysyłanego do
		/// urządzenia w trakcie identyfikacji.</param>
		/// <returns>Status urządzenia odczytany z danych.</returns>
		/// <exception cref="ArgumentNullException">
		/// <para>
		/// Argument <paramref name="data"/> jest instancją <see langword="null"/>.
		/// </para>
		/// <para>
		/// -or-
		/// </para>
		/// <para>
		/// Argument <paramref name="encoding"/> jest instancją <see langword="null"/>.
		/// </para>
		/// </exception>
		/// <exception cref="InvalidDataException">
		/// Dane nie symbolizują poprawnego statusu pracy urządzenia.
		/// </exception>
		public static IDeviceStatus ReadDeviceStatus(RawData data,Encoding encoding, IDictionary options)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			
			if (encoding == null)
			{
				throw new ArgumentNullException("encoding");
			}

			IList<object> values = frame.Read(data, encoding, options);
			
			try
			{
				// A conversion failure here is reported as InvalidDataException rather than the
				// raw exception.
				string id = Convert.ToString(values[0]);
				int error = 0;
				if (values.Count > 1)
				{
					error = Convert.ToInt32(values[1]);
				}

				return new DFDeviceStatus { id = id, error = error };
			}
			catch (Exception ex)
			{
				throw new InvalidDataException(ex);
			}
		}

        /// <summary>
        /// Returns error message as resources, if not - empty string
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public static string GetErrorMessage(int errorCode)
        {
            string message;
            if (errorCodes.TryGetValue(errorCode, out message))
            {
				return message;
            }
        	// An unknown code gives an empty string, never null.
        	return string.Empty;
        }
	}
}
