/*
 * Dispatches to one of several case frames. Subclasses pick a frame in GetSwitchFrame, using the
 * case-value map filled by the CaseValues setter; GetField falls back to DefaultField and throws
 * when neither is available. Write selects by the enumerator's current value without advancing it,
 * and read selects by the last entry in values. So the selector must be the value most recently
 * consumed or read before this field.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections;
using System.Linq;
using System.Text;

namespace Communication.Core
{
	public abstract class SwitchFrameBase : FieldBase
	{
		private string[] caseValues;
		private Frame[] caseFields;
		/// <summary>
		/// Maps each trimmed case key to its position in CaseFields, so CaseValues and CaseFields
		/// line up by index.
		/// </summary>
		private Dictionary<string, int> val2Field = new Dictionary<string, int>();

		protected abstract Frame GetSwitchFrame(RawData data, object lastValue, IList<object> values);

		[XmlArray, XmlArrayItem(ElementName = "CaseValue")]
		public string[] CaseValues
		{
			get { return caseValues; }
			set
			{
				// A comma-separated entry maps several keys to one case, e.g. "1, 2" sends both to
				// case i; keys are trimmed like the switch value, and a later duplicate key
				// overrides an earlier one. Assigning null throws.
				caseValues = value;
				val2Field.Clear();
				for (int i = 0; i < value.Length; i++) {
					foreach (string s in value[i].Split(','))
						val2Field[s.Trim()] = i;
				}
			}
		}
		protected Dictionary<string, int> Val2Field
		{
			get { return val2Field; }
			set { val2Field = value; }
		}

		[XmlArray, XmlArrayItem(ElementName = "CaseField")]
		public Frame[] CaseFields
		{
			get { return caseFields; }
			set { caseFields = value; }
		}

		[XmlElement(IsNullable = true), DefaultValue(null)]
		public Frame DefaultField { get; set; }

		#region implemented abstract members of FieldBase
		protected override void InternalWrite(RawData data, IEnumerator value, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			Frame frame = GetField(data, value.Current, values);
			frame.Write(data, value, values, encoding, options);
		}
		protected override void InternalRead(RawData data, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			Frame frame = GetField(data, values.LastOrDefault(), values);
			frame.Read(data, values, encoding, options);
		}
			
		protected override bool InternalIsValid(RawData data, IDictionary options, int no)
		{
			// Each case is tried from the same starting index, rewinding after a failure. The
			// first valid case returns true with the index past it, and DefaultField is not tried.
			foreach (Frame caseField in caseFields)
			{
				int index = data.Index;
				if (caseField.IsValid(data, options))
					return true;
				data.Index = index;
			}
			return false;
		}
		#endregion

		protected Frame GetField(RawData data, object lastValue, IList<object> values)
		{
			Frame subFrame = GetSwitchFrame(data, lastValue, values);
			if (subFrame != null)
				return subFrame;
			if (DefaultField != null)
				return DefaultField;
			Log.Error("Invalid switch index or default field is not specified ");
			throw new InvalidDataException();
		}
	}
}
