/*
 * Reads and writes a date as ten characters in yyyy-MM-dd form. Input strings with '/', '-' or '.'
 * between year, month and day are rewritten to dashes by a regex, then parsed with the invariant
 * culture.
 */
using System;
using System.Text;
using RegEx = System.Text.RegularExpressions.Regex;

namespace Communication.Core
{
	public class DateField : RawField
	{
		protected static string pattern = @"(\d{4})[/\-\.](\d{2})[/\-\.](\d{2})";
		protected static string replacement = "$1-$2-$3";
		protected static string sendFormat = "yyyy-MM-dd";

		public DateField()
			: base(10)
		{ }

		protected override string FormatString
		{
			get { return "{0:yyyy-MM-dd}"; }
		}

		protected override byte[] GetWriteBytes(object value, Encoding encoding)
		{
			object dateValue = ConvertToFieldType(value);
			return encoding.GetBytes(((System.DateTime)dateValue).ToString(sendFormat,
				System.Globalization.CultureInfo.InvariantCulture));
		}

		protected override object GetReadValue(byte[] bytes, Encoding encoding)
		{
			string stringValue = encoding.GetString(bytes);
			return ConvertToFieldType(stringValue);
		}

		public override object ConvertToFieldType(object value)
		{
			try
			{
				// Example: a trimmed value in the form yyyy.MM.dd becomes yyyy-MM-dd. Text that
				// does not match the pattern reaches Parse unchanged, and any parse failure is
				// wrapped as InvalidDataException.
				if (value is string)
					return System.DateTime.Parse(RegEx.Replace(((string)value).Trim(), pattern, replacement),
						System.Globalization.CultureInfo.InvariantCulture);
				else
					return System.Convert.ToDateTime(value);
			}
			catch (Exception e)
			{
				throw InvalidDataException.LogAndWrap(Log, e);
			}
		}
	}
}
