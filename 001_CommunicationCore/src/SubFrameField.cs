/*
 * Nests a group of fields inside one raw value. InnerFields are encoded into a separate RawData,
 * which SubFrame then writes as a single value. On read, SubFrame's decoded RawData is handed to
 * InnerFields, which add their results to the same values list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace Communication.Core
{
	public class SubFrameField : FieldBase
	{
		private RawDataField subFrame;
		private FieldBase innerFields;

		public RawDataField SubFrame
		{
			get { return subFrame; }
			set { subFrame = value; }
		}

		public FieldBase InnerFields
		{
			get { return innerFields; }
			set { innerFields = value; }
		}

		protected override void InternalWrite(RawData data, IEnumerator value, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			RawData innerData = new RawData(512);
			innerFields.Write(innerData, value, values, encoding, options);
			subFrame.Write(data, innerData, encoding);
		}

		protected override void InternalRead(RawData data, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			RawData innerData = (RawData)subFrame.Read(data, encoding);
			innerFields.Read(innerData, values, encoding, options);
		}

		protected override bool InternalIsValid(RawData data, IDictionary options, int no)
		{
			// SubFrame.IsValid can move the index, so it is rewound before the inner bytes are
			// read with UTF-8 and validated against InnerFields.
			int startIndex = data.Index;
			if (!subFrame.IsValid(data))
				return false;
			data.Index = startIndex;
			RawData innerData = (RawData)subFrame.Read(data, Encoding.UTF8);
			return innerFields.IsValid(innerData, options);
		}

		protected override void InternalToFormattedString(IEnumerator input, IList<object> inputs, IList<string> outputs, int no)
		{
			innerFields.ToFormattedString(input, inputs, outputs);
		}
	}
}
