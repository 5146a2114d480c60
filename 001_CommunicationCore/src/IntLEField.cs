/*
 * Writes an integer as Width raw bytes, least significant first, and reads them back the same way.
 * The base and letter case do not change these bytes; they only shape FormatString's display width
 * of about 2.5 decimal or 2 hex digits per byte.
 */
using System;
using System.Text;

namespace Communication.Core
{
	//Int value written little endian (only supported in binary!)
	public class IntLEField : IntField
	{
		protected override string FormatString
		{
			get
			{
				if (IntBase == 10 && !LeadingZeros)
					return string.Format("{{0,{0}:D}}", Math.Ceiling(2.5 * Width));
				else if (IntBase == 10 && LeadingZeros)
					return string.Format("{{0:D{0}}}", Math.Ceiling(2.5 * Width));
				else
					return string.Format("{{0:X{0}}}", Width * 2);
			}
		}

		protected override byte[] GetWriteBytes(object value, Encoding encoding)
		{
			int intValue = (int)ConvertToFieldType(value);
			byte[] bytes = new byte[Width];
			for (int i = 0; i < Width; i++)
			{
				// Example: 0x1234 with Width 2 gives 0x34 0x12. Bits beyond Width bytes are
				// dropped.
				bytes[i] = (byte)(intValue & 0xFF);
				intValue >>= 8;
			}
			return bytes;
		}

		protected override object GetReadValue(byte[] bytes, Encoding encoding)
		{
			int value = 0;
			// Reading starts at the last available byte, so a short input still yields its
			// low-order value.
			for (int i = Math.Min(Width, bytes.Length) - 1; i >= 0; i--)
			{
				value <<= 8;
				value |= bytes[i];
			}
			return value;
		}
	}
}
