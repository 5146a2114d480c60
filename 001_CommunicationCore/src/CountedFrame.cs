/*
 * Encodes a repeated group prefixed by its count. On write the first input value is the count,
 * written through MultiplicityField before the items. On read the decoded count is appended to
 * values before the items, so values keeps the same count-then-items order that Write and
 * ToFormattedString expect. Each repetition calls the per-item step with the iteration number as
 * no, and all repetitions share one enumerator, so items are consumed in sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Communication.Core
{
	public class CountedFrame : Frame
	{
		private RawField multiplicityField;

		public RawField MultiplicityField
		{
			get { return multiplicityField; }
			set { multiplicityField = value; }
		}

		public override void Write(RawData data, IEnumerator value, IList<object> values, Encoding encoding, IDictionary options)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			if (value == null)
				throw new ArgumentNullException("value");
			if (values == null)
				throw new ArgumentNullException("values");
			if (encoding == null)
				throw new ArgumentNullException("encoding");
			if (!value.MoveNext())
			{
				Log.Error("Not enough data");
				throw new InvalidDataException();
			}
			// The unboxing cast requires ConvertToFieldType to return a boxed int. For input 2, x,
			// y the count 2 is written, then the items run with no 0 and 1.
			int count = (int) multiplicityField.ConvertToFieldType(value.Current);
			multiplicityField.Write(data, value.Current, encoding);
			for (int i = 0; i < count; i++)
				InternalWrite(data, value, values, encoding, options, i);
		}

		public override void Read(RawData data, IList<object> values, Encoding encoding, IDictionary options)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			if (values == null)
				throw new ArgumentNullException("values");
			if (encoding == null)
				throw new ArgumentNullException("encoding");
			int count = (int) multiplicityField.Read(data, encoding);
			values.Add(count);
			for (int i = 0; i < count; i++)
				InternalRead(data, values, encoding, options, i);
		}

		public override bool IsValid(RawData data, IDictionary options)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			if (options == null)
				throw new ArgumentNullException("options");
			try
			{
				// Any failure while reading the count or the items counts as invalid. data.Index
				// is left where checking stopped, not rewound.
				int count = (int) multiplicityField.Read(data, Encoding.UTF8);
				for (int i = 0; i < count; i++)
				{
					if (!InternalIsValid(data, options, i))
						return false;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override void ToFormattedString(IEnumerator input, IList<object> inputs, IList<string> outputs)
		{
			if (input == null)
				throw new ArgumentNullException("input");
			if (inputs == null)
				throw new ArgumentNullException("inputs");
			if (outputs == null)
				throw new ArgumentNullException("outputs");
			if (!input.MoveNext())
			{
				Log.Error("Not enough data");
				throw new InvalidDataException();
			}
			int count = (int) multiplicityField.ConvertToFieldType(input.Current);
			outputs.Add(multiplicityField.ToFormattedString(count));
			for (int i = 0; i < count; i++)
				InternalToFormattedString(input, inputs, outputs, i);
		}
	}
}
