/*
 * Reads and writes a date and time to the minute as sixteen characters, yyyy-MM-dd HH:mm. Input
 * strings are normalised by a regex that accepts '/', '-' or '.' between the date parts and 'T',
 * 't', space, ';' or ',' before the time.
 */
using System;
using System.Text;
using RegEx = System.Text.RegularExpressions.Regex;

namespace Communication.Core
{
	public class DateTimeField : RawField
	{
		protected static string pattern = @"(\d{4})[/\-\.](\d{2})[/\-\.](\d{2})[Tt ;,](\d{2}:\d{2})";
		protected static string replacement = "$1-$2-$3T$4";
		protected static string sendFormat = "yyyy-MM-dd HH:mm";

		public DateTimeField()
			: base(16)
		{
		}

		protected override string FormatString
		{
			get { return "{0:s}"; }
		}

		protected override byte[] GetWriteBytes(object value, Encoding encoding)
		{
			object dateTimeValue = ConvertToFieldType(value);
			return encoding.GetBytes(((System.DateTime)dateTimeValue).ToString(sendFormat,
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
				// The replacement joins date and time with 'T' into an ISO-style string that Parse
				// reads with the invariant culture; sendFormat drops any seconds when writing.
				if (value is string)
					return DateTime.Parse(RegEx.Replace(((string)value).Trim(), pattern, replacement),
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
