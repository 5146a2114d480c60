/*
 * Parses and describes the status reply a thermal device sends. A static frame holding an integer
 * code and a two-character ID is read into a small struct whose fields are set only by
 * ReadDeviceStatus. A table of error texts, loaded once from an XML resource, turns codes into
 * messages. The links call IsDeviceStatus to test a reply without consuming it and
 * ReadDeviceStatus to decode it; a code of 0 means success.
 */
#region References

using System;
using System.Collections.Generic;
using System.Text;

using Communication.Core;
using Communication.Core.Serialization;

#endregion

namespace Communication.Thermal
{
	public struct ThermalDeviceStatus : IDeviceStatus
	{
		#region statics

		private static Frame frame;
		private static Dictionary<int,string> errorMessages;
		
		#endregion

		#region Members

		private string id;
		private int errorCode;

		#endregion

		#region Construct & Destroy

		static ThermalDeviceStatus()
		{
			// Layout: a 4-wide integer field with an "h" suffix (hex 68), then a 2-character
			// string.
			frame = new Frame(
				new DataField(new IntField(4){XmlHexSuffix = "68"}),
				new DataField(new StringField(2)));
			errorMessages = SerializationHelper.DeserializeIntStringDictionary(typeof(ThermalDeviceStatus), "ErrorMessages.xml");
		}

		#endregion

		#region Public members

		#region properties

		public string Id
		{
			get
			{
				return id;
			}
		}

		public int ErrorCode
		{
			get
			{
				return errorCode;
			}
		}

		public bool IsSuccess
		{
			get { return ErrorCode == 0; }
		}

		public bool IsRemoteLoginActive
		{
			get { return false; }
		}

		#endregion

		#region methods

		public bool MaySkipOnRead()
		{
			return false;
		}

		/// <summary>
		/// A code of 0 yields "Device ok"; any other code yields its table message, or else a
		/// fallback such as "Device status: Error, device: AB, error: 5", whose first part is
		/// always "Error" because success has already returned.
		/// </summary>
		public override string ToString()
		{
			if (IsSuccess) 
			{
				return "Device ok";
			}
			string errorMessage;
			if (errorMessages.TryGetValue( errorCode, out errorMessage))
			{
				return errorMessage;
			}
			return string.Format("Device status: {0}, device: {1}, error: {2}",  IsSuccess ? "Device ok" : "Error", Id, ErrorCode);
		}

		public static string GetErrorMessage(int errorCode)
		{
			string ret;
			if (errorMessages.TryGetValue(errorCode, out ret))
				return ret;
			return string.Empty;
		}

		#endregion

		#endregion

		#region Public static methods

        public static bool IsDeviceStatus(RawData data, System.Collections.IDictionary options)
		{
			if (data == null) 
				throw new ArgumentNullException("data");
			// The index is restored, so the check never consumes data; a reply counts as a status
			// only if it matches the frame and no bytes remain after it.
			int index = data.Index;
			bool ret = frame.IsValid(data,options) && data.BytesToRead == 0;
			data.Index = index;
			return ret;
		}

		public static IDeviceStatus ReadDeviceStatus(RawData data, Encoding encoding, System.Collections.IDictionary options)
		{
			if (data == null) 
				throw new ArgumentNullException("data");
			if (encoding == null) 
				throw new ArgumentNullException("encoding");

			// Errors thrown by frame.Read propagate unchanged; only the conversions below are
			// wrapped in InvalidDataException.
			IList<object> values = frame.Read(data, encoding, options);
			try 
			{
				int errorCode = Convert.ToInt32(values[0]);
				string id = Convert.ToString(values[1]);
				// A default struct has code 0 and a null Id, so it reports success until its
				// fields are set.
				ThermalDeviceStatus ret = new ThermalDeviceStatus();
				ret.id = id;
				ret.errorCode = errorCode;
				return ret;
			} 
			catch (Exception ex) 
			{
				throw new InvalidDataException(ex);
			}
		}

		#endregion
	}
}
