/*
 * Converts doubles to and from text in one of two forms, chosen by Separator. With no separator
 * the value is written as an integer scaled by 10^Precision with an implied decimal point. With a
 * separator it is fixed-point text whose '.' is replaced by that separator. Reading reverses the
 * chosen form, and parsing always uses the invariant culture.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Communication.Core
{
	[Serializable]
	public class DoubleField : RawField
	{
		private int precision = 2;
		private string separator = string.Empty;

		/// <summary>
		/// 	Precision of the double field
		/// </summary>
		[XmlAttribute]
		[DefaultValue(2)]
		public int Precision
		{
			get { return precision; }
			// A negative precision is clamped to 0.
			set { precision = Math.Max(0, value); }
		}

		/// <summary>
		/// 	Separator for double value
		/// </summary>
		[XmlAttribute]
		[DefaultValue("")]
		public string Separator
		{
			get { return separator; }
			// Null becomes empty, which selects the implied-decimal form.
			set { separator = value == null ? string.Empty : value; }
		}

		protected override string FormatString
		{
			get
			{
				return string.Format("{{0,{0}:F{1}}}",
					Width - Separator.Length + 1, Precision);
			}
		}

		protected override byte[] GetWriteBytes(object value, Encoding encoding)
		{
			try
			{
				string stringValue;
				double doubleValue = (double)ConvertToFieldType(value);

				if (string.IsNullOrEmpty(Separator))
				{
					// Example: 1.5 with Precision 2 becomes 150 and is written as "150";
					// Math.Round rounds midpoints to even.
					stringValue = (Math.Round(doubleValue * Math.Pow(10, Precision))).ToString();
				}
				else
				{
					stringValue = string.Format(
						System.Globalization.CultureInfo.InvariantCulture,
						string.Format("{{0:F{0}}}", Precision), doubleValue);
					// Example: 1.5 with Precision 2 and Separator "," gives "1.50", then "1,50".
					stringValue = stringValue.Replace(".", Separator);
				}

				return encoding.GetBytes(stringValue);
			}
			catch (Exception e)
			{
				throw InvalidDataException.LogAndWrap(Log, e);
			}
		}

		protected override object GetReadValue(byte[] bytes, Encoding encoding)
		{
			string stringValue = encoding.GetString(bytes);

			if (!string.IsNullOrEmpty(Separator))
			{
				// The separator is turned back into '.' so the invariant-culture parse accepts it.
				stringValue = stringValue.Replace(Separator, ".");
			}

			double doubleValue = (double)ConvertToFieldType(stringValue);

			if (string.IsNullOrEmpty(Separator))
			{
				// Only the implied-decimal form is unscaled: "150" with Precision 2 reads as 1.5.
				doubleValue /= Math.Pow(10, Precision);
			}

			return doubleValue;
		}

		public override object ConvertToFieldType(object value)
		{
			try
			{
				if (value is string)
					value = ((string)value).Trim();
				return System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				throw InvalidDataException.LogAndWrap(Log, e);
			}
		}
	}
}
