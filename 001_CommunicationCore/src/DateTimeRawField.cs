using System;
using System.Text;
using System.Globalization;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Communication.Core
{
	/// <summary>
	/// 	Raw field for date/time composed of different raw values (derrived by a specified format string)
	/// </summary>
	[Serializable]
	public class DateTimeRawField : RawField
	{
		/// <summary>
		/// Default layout: year, month, day, hour and minute as separate sub-fields, in that order.
		/// </summary>
		private string[] formatStrings = "yyyy|MM|dd|HH|mm".Split('|');

		private RawField rawField;
		private RawField lastRawField;
		private RawField yearRawField;
		private bool lastFieldSuffix = true;

		protected string[] FormatStrings
		{
			get { return formatStrings; }
			set { formatStrings = value; }
		}

		/// <summary>
		/// 	Array of formatstrings for each component composing the date, separated by '|'. 
		/// </summary>
		/// <example>
		///		yyyy = year, MM = month, dd = day,
		///		HH = hour, mm = minute, ss = second
		///	</example>
		[XmlAttribute(AttributeName = "FieldFormat")]
		[DefaultValue("yyyy|MM|dd|HH|mm")]
		public string XmlFieldsFormatString
		{
			get { return string.Join("|", formatStrings); }
			// Changing this string changes how many sub-fields are read and written and which
			// converter each one gets.
			set { formatStrings = value.Split('|'); }
		}

		/// <summary>
		///		Flag stating whether the last field is a suffix
		///	</summary>
		[XmlAttribute]
		[DefaultValue(true)]
		public bool LastFieldSuffix
		{
			get { return lastFieldSuffix; }
			set { lastFieldSuffix = value; }
		}

		/// <summary>
		/// 	raw field for the first n-1 date components
		/// </summary>
		public RawField RawField
		{
			get { return rawField; }
			set { rawField = value; }
		}

		/// <summary>
		/// 	raw field for the last date component (eg. seconds for HH|mm|ss)
		/// </summary>
		public RawField LastRawField
		{
			get { return lastRawField; }
			set { lastRawField = value; }
		}

		/// <summary>
		/// 	raw field for the year component (only needed if a special year format is used)
		/// </summary>
		public RawField YearRawField
		{
			get { return yearRawField; }
			set { yearRawField = value; }
		}

		protected override string FormatString
		{
			get { return "{0:s}"; }
		}

		protected override byte[] GetWriteBytes(object value, Encoding encoding)
		{
			throw new NotSupportedException();
		}

		protected override object GetReadValue(byte[] bytes, Encoding encoding)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Components missing from the format keep defaults of 1 for dates and 0 for times.
		/// </summary>
		protected virtual object ConvertFromArray(object[] values)
		{
			int year = 1, month = 1, day = 1, hour = 0, minutes = 0, seconds = 0;
			for (int index = 0; index < formatStrings.Length; index++)
			{
				// Each sub-field value must already be a boxed int, so the sub-fields used here
				// must read integers.
				int intVal = (int)values[index];
				switch (formatStrings[index])
				{
					case "yyyy":
					case "yy":
						year = intVal;
						break;
					case "MM":
						month = intVal;
						break;
					case "dd":
						day = intVal;
						break;
					case "HH":
					case "hh":
						hour = intVal;
						break;
					case "mm":
						minutes = intVal;
						break;
					case "ss":
						seconds = intVal;
						break;
				}
			}
			// A zero month or day, or a zero four-digit year, is taken as an empty date and returns
			// the minimum date instead of throwing; a two-digit year 00 is the year 2000.
			if ((year == 0 && Array.IndexOf(formatStrings, "yy") < 0) || month == 0 || day == 0)
				return new DateTime(1, 1, 1);

			// Two-digit years pivot at 70: 0 to 69 become 2000 to 2069, and 70 to 99 become 1970
			// to 1999.
			if (year < 70)
				year += 2000;
			// Runs after the step above, so years already moved into the 2000s are not changed
			// again.
			if (year < 100)
				year += 1900;

			return new DateTime(year, month, day, hour, minutes, seconds);
		}

		protected virtual object[] ConvertToArray(object value)
		{
			object[] values = new object[FormatStrings.Length];
			DateTime dateTime = (DateTime)value;
			for (int index = 0; index < formatStrings.Length; index++)
			{
				// Each component is formatted with its own pattern and turned back into a number,
				// e.g. "yy" for 2015 gives 15.
				values[index] = System.Convert.ToInt32(dateTime.ToString(
					formatStrings[index], CultureInfo.InvariantCulture));
			}
			return values;
		}

		/// <summary>
		/// The year field takes precedence over the last field when both apply; otherwise the
		/// general RawField is used, so it must be set.
		/// </summary>
		protected RawField GetRawField(int i)
		{
			if (yearRawField != null)
			{
				if (formatStrings[i] == "yy" || formatStrings[i] == "yyyy")
					return yearRawField;
			}
			if (lastRawField != null)
			{
				if (i == formatStrings.Length - 1)
					return lastRawField;
			}

			return rawField;
		}

		public override object Read(RawData data, Encoding encoding)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			if (encoding == null)
				throw new ArgumentNullException("encoding");

			object[] values = new object[formatStrings.Length];

			// Sub-fields are read in the order of the format strings, each consuming its own bytes
			// from the buffer.
			for (int i = 0; i < values.Length; i++)
			{
				RawField rf = GetRawField(i);
				values[i] = rf.Read(data, encoding);
			}

			return ConvertFromArray(values);
		}

		public override void Write(RawData data, object value, Encoding encoding)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			if (value == null)
				throw new ArgumentNullException("value");
			if (encoding == null)
				throw new ArgumentNullException("encoding");

			// The value is normalised to a DateTime first so strings and other convertible values
			// are accepted.
			value = ConvertToFieldType(value);
			object[] values = ConvertToArray(value);

			for (int i = 0; i < formatStrings.Length; i++)
			{
				RawField rf = GetRawField(i);
				rf.Write(data, values[i], encoding);
			}
		}

		public override object ConvertToFieldType(object value)
		{
			try
			{
				if (value is string)
					return DateTime.Parse(((string)value).Trim(), CultureInfo.InvariantCulture);
				else
					return System.Convert.ToDateTime(value);
			}
			catch (Exception e)
			{
				throw InvalidDataException.LogAndWrap(Log, e);
			}
		}
	}

	public class DateRawField : DateTimeRawField
	{
		public DateRawField()
		{
			XmlFieldsFormatString = "yyyy|MM|dd";
		}

		protected override string FormatString
		{
			get { return "{0:yyyy-MM-dd}"; }
		}
	}

	public class TimeRawField : DateTimeRawField
	{
		public TimeRawField()
		{
			XmlFieldsFormatString = "HH|mm";
		}

		protected override string FormatString
		{
			get { return "{0:HH:mm:ss}"; }
		}
	}
}
