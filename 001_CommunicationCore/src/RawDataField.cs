/*
 * Passes a span of bytes through as a RawData. Writing copies the unread bytes of a RawData value,
 * from its Index to Count, without moving that Index. Reading wraps the given bytes in a new
 * RawData so that sub-fields can be parsed from it.
 */
using System;
using System.Text;

namespace Communication.Core
{
	/// <summary>
	/// 	A field type used to recursively parse sub-fields
	/// </summary>
	public class RawDataField : RawField
	{
		protected override string FormatString
		{
			get { return ""; }
		}

		protected override byte[] GetWriteBytes(object value, Encoding encoding)
		{
			if (!(value is RawData))
			{
				Log.Error("RawDataField value has invalid type");
				throw new InvalidDataException();
			}

			RawData data = (RawData)value;
			byte[] bytes = new byte[data.BytesToRead];
			Buffer.BlockCopy(data.Data, data.Index, bytes, 0, data.BytesToRead);
			
			return bytes;
		}

		protected override object GetReadValue(byte[] bytes, Encoding encoding)
		{
			// The constructor raises any capacity below 128 to 128.
			RawData rawData = new RawData(bytes.Length);
			rawData.Append(bytes);
			return rawData;
		}

		public override object ConvertToFieldType(object value)
		{
			throw new NotSupportedException();
		}
	}
}
