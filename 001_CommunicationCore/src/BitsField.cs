/*
 * Packs a small number into part of one byte and unpacks it again. Writing shifts the value left
 * by Shr, keeps only the ValueMask bits and ORs in InitialValue. Reading masks the first byte and
 * shifts it back right. ToFormattedString renders a value as binary digits padded to BitsCount.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Text;

namespace Communication.Core
{
	public class BitsField : RawField
	{
		private byte initialValue;

		[XmlAttribute]
		[DefaultValue(0)]
		public byte InitialValue
		{
			get { return initialValue; }
			set { initialValue = value; }
		}

		private byte valueMask = 0xFF;

		[XmlAttribute]
		[DefaultValue(0xFF)]
		public byte ValueMask
		{
			get { return valueMask; }
			set { valueMask = value; }
		}

		private byte shr;

		[XmlAttribute]
		[DefaultValue(0)]
		public byte Shr
		{
			get { return shr; }
			set { shr = value; }
		}


		private byte bitsCount = 8;

		[XmlAttribute]
		[DefaultValue(8)]
		public byte BitsCount
		{
			get { return bitsCount; }
			set { bitsCount = value; }
		}

		protected override string FormatString
		{
			get { throw new NotSupportedException(); }
		}

		protected override byte[] GetWriteBytes(object value, Encoding encoding)
		{
			Log.DebugFormat("BitsField write convert {0}", value);
			byte byteValue = ConvertToByte(value);
			// Example: value 3, Shr 2, ValueMask 0x0C, InitialValue 0x80 gives 3<<2 = 0x0C, then &
			// 0x0C = 0x0C, then | 0x80 = 0x8C. InitialValue is ORed after masking, so its bits are
			// set even inside the mask, and bits shifted past bit 7 are lost in the byte cast.
			byteValue = (byte)(((byteValue << Shr) & ValueMask) | InitialValue);
			return new byte[] { byteValue };
		}

		protected override object GetReadValue(byte[] bytes, Encoding encoding)
		{
			if (bytes.Length < 1)
			{
				Log.Error("Empty Bits field");
				throw new InvalidDataException();
			}
			// Reading 0x8C with the same settings gives (0x8C & 0x0C) >> 2 = 3; bytes after the
			// first are ignored.
			return (byte)((bytes[0] & ValueMask) >> Shr);
		}

		protected byte ConvertToByte(object value)
		{
			try
			{
				// Strings are read as base-2 digits, so "101" is 5, not 101; other values that are
				// out of byte range make Convert throw, which is wrapped.
				if (value is string)
					return System.Convert.ToByte(((string)value).Trim(), 2);
				else return System.Convert.ToByte(value);
			}
			catch (Exception e)
			{
				throw InvalidDataException.LogAndWrap(Log, e);
			}
		}

		public override object ConvertToFieldType(object value)
		{
			throw new NotSupportedException();
		}

		public override string ToFormattedString(object value)
		{
			string binary = System.Convert.ToString(ConvertToByte(value),2);
			// BitsCount only pads and never truncates: 5 with BitsCount 8 gives "00000101".
			return new String('0', Math.Max(BitsCount - binary.Length,0)) + binary;
		}
	}
}
