/*
 * Stores a boolean as the one-character text "1" or "0" in the given encoding. Reading and
 * conversion accept those, plus T/t/Y/y for true and N/n for false, before falling back to
 * Convert.ToBoolean.
 */
using System;
using System.Text;

namespace Communication.Core
{
	[Serializable]
	public class BoolField : RawField
	{
		#region TRUE/FALSE Values

		private const string TRUE_VALUE = "1";
		private const string FALSE_VALUE = "0";
		private static readonly string[] TRUE_VALUES = new string[] { TRUE_VALUE, "T", "t", "Y", "y" };
		private static readonly string[] FALSE_VALUES = new string[] { FALSE_VALUE, "N", "n" };

		#endregion

		public BoolField()
		{
			Width = 1;
		}

		protected override string FormatString
		{
			get { return "{0}"; }
		}

		protected override byte[] GetWriteBytes(object value, Encoding encoding)
		{
			// Conversion runs first, so invalid input throws before any bytes are produced.
			string byteValue = (bool)ConvertToFieldType(value) ? TRUE_VALUE : FALSE_VALUE;
			return encoding.GetBytes(byteValue);
		}

		protected override object GetReadValue(byte[] bytes, Encoding encoding)
		{
			string stringValue = encoding.GetString(bytes).Trim();
			return ConvertToFieldType(stringValue);
		}

		public override string ToFormattedString(object value)
		{
			if (value == null) throw new ArgumentNullException("value");
			return ((bool)ConvertToFieldType(value)) ? TRUE_VALUE : FALSE_VALUE;
		}

		public override object ConvertToFieldType(object value)
		{
			// test string against true/false strings
			if (value is string)
			{
				value = ((string)value).Trim();
				// A string in neither list, such as "true", falls through to Convert.ToBoolean;
				// any other string, such as "2", throws there and is wrapped.
				if (Array.IndexOf(TRUE_VALUES, (string)value) >= 0)
					return true;
				else if (Array.IndexOf(FALSE_VALUES, (string)value) >= 0)
					return false;
			}

			try
			{
				return System.Convert.ToBoolean(value);
			}
			catch (Exception e)
			{
				throw InvalidDataException.LogAndWrap(Log, e);
			}
		}
	}
}
