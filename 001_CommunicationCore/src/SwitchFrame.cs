/*
 * Selects a case from a value already read: SwitchIndex -1 uses the last value, otherwise
 * values[SwitchIndex] is used. The value's trimmed text is looked up in the case map, and no match
 * leaves the choice to DefaultField.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections;

namespace Communication.Core
{
	public class SwitchFrame : SwitchFrameBase
	{
		private int switchIndex = -1;

		[XmlAttribute, DefaultValue(-1)]
		public int SwitchIndex
		{
			get { return switchIndex; }
			set { switchIndex = value; }
		}

		protected override Frame GetSwitchFrame(RawData data, object lastValue, IList<object> values)
		{
			string val = GetSwitchValue(data, lastValue, values);
			int i = Val2Field.ContainsKey(val) ? Val2Field[val] : -1;
			return i < 0 ? null : CaseFields[i];
		}

		protected string GetSwitchValue(RawData data, object lastValue, IList<object> values)
		{
			if (switchIndex >= values.Count)
			{
				Log.ErrorFormat("Switch index out of range {0}/{1}",switchIndex, values.Count);
				throw new InvalidDataException();
			}
			// With SwitchIndex 0 and values[0] equal to " 5 ", the lookup key is "5".
			return switchIndex < 0 ? lastValue.ToString().Trim() : values[switchIndex].ToString().Trim();
		}

		protected override void InternalToFormattedString(IEnumerator input, IList<object> inputs, IList<string> outputs, int no)
		{
			// Formatting selects the case from input.Current without advancing the enumerator. It
			// uses an empty RawData because no bytes are inspected.
			GetField(new RawData(0), input.Current, inputs).ToFormattedString(input, inputs, outputs);
		}
	}
}
