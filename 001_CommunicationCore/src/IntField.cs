/*
 * Converts integers to and from text in base 10, 16 or 2, as set by IntBase. With LeadingZeros,
 * writing pads with zeros to Width; without it, writing emits the plain digits. LetterCase is
 * applied afterwards, which matters only for hex letters. Reading parses the trimmed text in
 * IntBase.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Communication.Core
{
	[Serializable]
	public class IntField : RawField
	{
		private int intBase = 10;

		/// <summary>
		///		Base of the numeral system (10 by default for decimal)
		/// </summary>
		[XmlAttribute(AttributeName="Base")]
		[DefaultValue(10)]
		public int IntBase
		{
			get { return intBase; }
			set {
				// Any other base is ignored, and the previous value is kept.
				if (value == 10 || value == 16 || value == 2)
					intBase = value; 
			}
		}
		
		[XmlAttribute]
		public LetterCaseEnum LetterCase
		{
			get { return letterCase; }
			set { letterCase = value; }
		}

		private bool leadingZeros;

		/// <summary>
		///		Flag stating wether to use leading zeros
		/// </summary>
		[XmlAttribute]
		[DefaultValue(false)]
		public bool LeadingZeros
		{
			get { return leadingZeros; }
			set { leadingZeros = value; }
		}
		
		private LetterCaseEnum letterCase = LetterCaseEnum.Upper;

		public IntField()
		{ }

		public IntField(int width)
			: base(width)
		{ }

		protected override string FormatString
		{
			get
			{
				// Example with Width 4 and the value 42: base 10 gives "  42" (space-aligned) or
				// "0042" (zero-padded); every other base falls to hex, "002A", so this property
				// has no binary form.
				if (intBase == 10 && !LeadingZeros)
					return string.Format("{{0,{0}:D}}", Width);
				else if (intBase == 10 && LeadingZeros)
					return string.Format("{{0:D{0}}}", Width);
				else
					return string.Format("{{0:X{0}}}", Width);
			}
		}

		protected override byte[] GetWriteBytes(object value, Encoding encoding)
		{
			value = ConvertToFieldType(value);
			string stringValue;
			if (LeadingZeros)
			{
				// With leading zeros the format string decides the digits; it has no binary form, so
				// base 2 is padded with zeros to the width instead.
				stringValue = IntBase == 2 ? System.Convert.ToString((int)value, 2).PadLeft(Width, '0') : string.Format(FormatString, (int)value);
			}
			else
			{
				// Without leading zeros the digits are not padded: 42 in base 16 gives "2a", and
				// Convert.ToString writes negative numbers in base 2 or 16 as two's-complement
				// digits.
				stringValue = System.Convert.ToString((int)value, IntBase);
			}

			switch (LetterCase)
			{
				case LetterCaseEnum.Upper:
					stringValue = stringValue.ToUpperInvariant();
					break;
				case LetterCaseEnum.Lower:
					stringValue = stringValue.ToLowerInvariant();
					break;
			}

			return encoding.GetBytes(stringValue);
		}

		protected override object GetReadValue(byte[] bytes, Encoding encoding)
		{
			string value = encoding.GetString(bytes);
			return (int)ConvertToFieldType(value);
		}

		public override object ConvertToFieldType(object value)
		{
			try
			{
				// Strings are parsed in IntBase, so "10" reads as 16 when the base is 16; other
				// values are converted numerically, and failures are wrapped as
				// InvalidDataException.
				if (value is string)
					return System.Convert.ToInt32(((string)value).Trim(), IntBase);
				else
					return System.Convert.ToInt32(value);
			}
			catch (Exception e)
			{
				throw InvalidDataException.LogAndWrap(Log, e);
			}
		}
	}
}
