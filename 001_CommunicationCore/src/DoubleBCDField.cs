/*
 * Stores a fixed-point number as packed BCD, two decimal digits per byte over Width bytes. Writing
 * scales by 10^Precision, rounds and encodes; reading decodes and scales back. Negative values use
 * a hundreds-complement form, and a first byte of 0x50 or more marks them.
 */
using System;
using System.Text;

namespace Communication.Core
{
	public class DoubleBCDField : DoubleField
	{
		protected override string FormatString
		{
			get { return string.Format("{{0,{0}:F{1}}}", Width * 2 + 2, Precision); }
		}

		protected virtual double BCDToDouble(byte[] bytes)
		{
			if (bytes.Length == 0)
				return 0;

			long result = 0;
			bool negative = bytes[0] >= 0x50;

			for (int i = 0; i < Math.Min(Width, bytes.Length); i++)
			{
				result *= 100;
				result += (bytes[i] >> 4) * 10 + (bytes[i] & 0x0F);
			}

			if (negative)
			{
				// Example with Width 2: bytes 0x99 0x99 decode to 9999, and 9999 - 100^2 = -1.
				return result - Math.Pow(100, Width);
			}
			else
			{
				return result;
			}
		}

		protected virtual byte[] DoubleToBCD(double value)
		{
			byte[] bytes = new byte[Width];
			long number = (long)value;
			if (number < 0)
				number += (long)Math.Pow(100, Width);

			for (int i = Width - 1; i >= 0; i--)
			{
				byte twoDigits = (byte)(number % 100);
				number /= 100;
				bytes[i] = (byte)(((twoDigits / 10) << 4) + (twoDigits % 10));
			}
			return bytes;
		}

		protected override byte[] GetWriteBytes(object value, Encoding encoding)
		{
			try
			{
				double doubleValue = (double)ConvertToFieldType(value) * Math.Pow(10, Precision);
				return DoubleToBCD(Math.Round(doubleValue));
			}
			catch (Exception e)
			{
				throw InvalidDataException.LogAndWrap(Log, e);
			}
		}

		protected override object GetReadValue(byte[] bytes, Encoding encoding)
		{
			// With Precision 2, the bytes 0x01 0x23 give 123 / 100 = 1.23.
			return Math.Round(BCDToDouble(bytes) / Math.Pow(10, Precision), Precision);
		}
	}
}
