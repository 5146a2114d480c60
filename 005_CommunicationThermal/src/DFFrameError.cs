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
	public struct DFFrameError : IDeviceStatus
	{
		#region Fields

		private static readonly Frame frame;

		private int token;
		private int error;
		private string order;
		private string field;

		static DFFrameError()
		{
			// An error reply starts with the constant "EE", then an optional token behind 0x0E, a
			// required four-digit code behind 0x0F, then an optional order name behind 0xAA and an
			// optional field name behind 0xCC.
			frame = new Frame(
				new ConstField("EE"), 
				new ControlField {
					Name = DFFrame.TokenOption,
					RawField = new IntField(4) { XmlHexPrefix="0E" },
					Optional = true
				},
				new DataField(new IntField(4) { XmlHexPrefix="0F", XmlHexSuffix="00" }),
				new DataField(new StringField(20) { XmlHexPrefix="aa", XmlHexSuffix="00" }) { Optional = true },
				new DataField(new StringField(2) { XmlHexPrefix="cc", XmlHexSuffix="00" }) { Optional = true }
			);
		}
		
		#endregion


        /// <summary>
        /// Gets thetoken
        /// </summary>
        public int Token
        {
            get { return token; }
        }
        
        /// <summary>
        /// Gets the error
        /// </summary>
        public int Error
        {
            get { return error; }
        }

        /// <summary>
        /// Gets the order
        /// </summary>
        public string Order
        {
            get { return order; }
        }

        /// <summary>
        /// Gets the entire field
        /// </summary>
        public string Field
        {
            get { return field; }
        }

		/// <summary>
		/// Was operation succesful
		/// </summary>
		public bool IsSuccess
		{
			get { return error == 0; }
		}

		public bool IsRemoteLoginActive
		{
			get { return false; }
		}
		
		/// <summary>
		/// Returns the error description
		/// </summary>
		public override string ToString()
		{
			if (IsSuccess)
			{
				return "OK";
			}
			return string.Format("[{0}]-ERROR reported in order ({1}), in field ({2})",
            error, order, field);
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
			
			// Any earlier token is cleared so the one found below comes only from this reply; this
			// changes the caller's dictionary. options must not be null here.
			if (options.Contains(DFFrame.TokenOption))
			{
				options.Remove(DFFrame.TokenOption);
			}

			IList<object> values = frame.Read(data, encoding, options);
			
			try
			{
				int token = 0;
				// The token control field is expected to store its value in options under "Token"
				// during the read; with no token the value stays 0.
				if (options.Contains(DFFrame.TokenOption))
				{
					token = Convert.ToInt32(options[DFFrame.TokenOption]);
				}
				// values holds only data fields, so index 0 is the error code and the optional
				// order and field names follow.
				int error = Convert.ToInt32(values[0]);
				string order = string.Empty;
				if (values.Count > 1)
				{
					order = Convert.ToString(values[1]);
				}
				string field = string.Empty;
				if (values.Count > 2)
				{
					field = Convert.ToString(values[2]);
				}

				return new DFFrameError { token = token, error = error, order = order, field = field };
			}
			catch (Exception ex)
			{
				throw new InvalidDataException(ex);
			}
		}
	}
}
