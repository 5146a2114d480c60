/*
 * Maps a frame field to the next value of the caller's input sequence. Write takes one value from
 * the enumerator, read appends the decoded value to values, and formatting turns the next input
 * into text through RawField.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Communication.Core
{
	[Serializable]
	public class DataField : Field
	{
		public DataField()
		{
		}
		
		public DataField(RawField rawField) : this()
		{
			RawField = rawField;
		}

		protected override object GetData(RawData data, IEnumerator value, IList<object> values, IDictionary options, int no)
		{
			// A null or exhausted enumerator is tolerated only for optional fields. These return
			// null, so Field.InternalWrite writes nothing.
			if (value == null || !value.MoveNext())
			{
				if (Optional)
				{
					Log.Debug("Get Skipping optional field");
					return null;
				}
				Log.Error("Not enough data");
				throw new InvalidDataException();
			}
			var currentValue = value.Current;
			if (Log.IsDebugEnabled)
				Log.DebugFormat("DataField get {0} no: {1}", currentValue, no);
			return currentValue;
		}

		protected override void SetData(object value, RawData data, IList<object> values, IDictionary options, int no)
		{
			values.Add(value);
			if (Log.IsDebugEnabled)
				Log.DebugFormat("DataField set {0} no: {1}", value, no);
		}

		protected override void InternalToFormattedString(IEnumerator input, IList<object> inputs, IList<string> outputs, int no)
		{
			// A missing optional value adds no output entry, so outputs can end up shorter than
			// inputs.
			if (!input.MoveNext())
			{
				if (!Optional)
				{
					Log.Error("Not enough data");
					throw new InvalidDataException();
				}
				if (Log.IsDebugEnabled)
					Log.DebugFormat("DataField Skipping value no: {0}", no);
				return;
			}
			if (Log.IsDebugEnabled)
				Log.DebugFormat("DataField formatting {0} no: {1}", input.Current, no);
			outputs.Add(RawField.ToFormattedString(input.Current));
		}
	}
}
