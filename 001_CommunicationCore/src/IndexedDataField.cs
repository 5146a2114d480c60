/*
 * Reads and writes a fixed position in the shared values list, offset by the repetition number no.
 * It touches neither the input enumerator nor the end of values.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Communication.Core
{
	/// <summary>
	/// Klasa do tworzenia pól indeksowanych, w odróżnieniu od EnumeratorField brana jest określona wartość z kolekcji
	/// a nie z pętli.
	/// </summary>
	[Serializable]
	public class IndexedDataField : Field
	{
		private int index;
		
		[XmlAttribute, DefaultValue(0)]
		public int Index
		{
			get { return index; }
			set { index = Math.Max(0, value); }
		}

		protected override object GetData(RawData data, IEnumerator value, IList<object> values, IDictionary options, int no)
		{
			// With Index 2 and no 1 the position is 3. An out-of-range position gives null for an
			// optional field, which Field.InternalWrite then skips, and throws otherwise.
			int i = index + no;
			if (i < values.Count)
			{
				var val = values[i];
				Log.DebugFormat("IndexedDataField get {0} from {1}", val, i);
				return val;
			}
			if (Optional)
			{
				Log.DebugFormat("Skipping read IndexedDataField {0}", i);
				return null;
			}
			Log.Error("Za mało danych");
			throw new InvalidDataException();
		}

		protected override void SetData(object value, RawData data, IList<object> values, IDictionary options, int no)
		{
			int i = index + no;
			if (i < values.Count)
			{
				// A read value replaces an existing entry rather than being appended, so values
				// must already hold position i.
				values[i] = value;
				Log.DebugFormat("IndexedDataField set {0} at {1}", value, i);
				return;
			}
			if (Optional)
			{
				Log.DebugFormat("Skipping set IndexedDataField {0}", i);
				return;
			}
			Log.Error("Za mało danych");
			throw new InvalidDataException();
		}

		protected override void InternalToFormattedString(IEnumerator input, IList<object> inputs, IList<string> outputs, int no)
		{
			int i = index + no;
			// Formatting overwrites outputs[i] in place, so outputs must already contain an entry
			// at that position, as must inputs.
			if (i < inputs.Count && i < outputs.Count)
			{
				if (Log.IsDebugEnabled)
					Log.DebugFormat("IndexedDataField ({0}) formatting {1}", i, inputs[i]);
				outputs[i] = RawField.ToFormattedString(inputs[i]);
				return;
			}
			if (Optional)
			{
				Log.DebugFormat("Skipping format IndexedDataField {0}", i);
				return;
			}
			Log.Error("Za mało danych");
			throw new InvalidDataException();
		}
	}
}
