using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace Communication.Core
{
	/// <summary>
	/// Picks a case by matching the start of the incoming data against each case value in order, so
	/// the first match wins. Writing takes the case index from the input, as read stores it.
	/// </summary>
	public class SwitchForwardFrame : SwitchFrameBase
	{
		protected override void InternalWrite(RawData data, IEnumerator value, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			if (!value.MoveNext())
			{
				Log.Error("Not enough data");
				throw new InvalidDataException();
			}
			int val = Convert.ToInt32(value.Current);
			// A negative index means no case matched and the default frame is used.
			var field = val >= 0 ? CaseFields[val] : DefaultField;
			if (field != null)
				field.Write(data, value, values, encoding, options);
		}
		protected override Frame GetSwitchFrame(RawData data, object lastValue, IList<object> values)
		{
			for (int i = 0; i < CaseValues.Length; i++)
			{
				if (data.StartsWith(Encoding.UTF8.GetBytes(CaseValues[i])))
				{
					// The chosen case index, or -1 when none match, is stored so formatting can
					// pick the same branch later.
					values.Add(i);
					return CaseFields[i];
				}
			}
			values.Add(-1);
			return null;
		}
		protected override void InternalToFormattedString(IEnumerator input, IList<object> inputs, IList<string> outputs, int no)
		{
			if (!input.MoveNext())
				return;
			int val = Convert.ToInt32(input.Current);
			// A negative index means no case matched and the default frame is used.
			var field = val >= 0 ? CaseFields[val] : DefaultField;
			if (field != null)
				field.ToFormattedString(input, inputs, outputs);
		}
	}
}
