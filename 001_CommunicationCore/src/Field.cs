/*
 * Base for fields that pair a RawField, which encodes and decodes the bytes, with a
 * subclass-defined source and sink. GetData supplies the value to write and SetData receives the
 * value read. Optional fields are skipped on write when GetData yields null, and on read when
 * RawField does not validate at the current position.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Communication.Core
{
	[Serializable]
	public abstract class Field : FieldBase
	{
		private bool optional;
		private RawField rawField;

		protected abstract object GetData(RawData data, IEnumerator value, IList<object> values, IDictionary options, int no);

		protected abstract void SetData(object value, RawData data, IList<object> values, IDictionary options, int no);
		
		[XmlAttribute, DefaultValue(false)]
		public bool Optional
		{
			get { return optional; }
			set { optional = value; }
		}
		
		public RawField RawField
		{
			get { return rawField; }
			set { rawField = value; }
		}
 
		protected override void InternalWrite(RawData data, IEnumerator value, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			object retVal = GetData(data, value, values, options, no);
			if (retVal == null)
			{
				if (optional)
				{
					Log.Debug("Write Skipping optional field");
					return;
				}
				Log.Error("Null data");
				throw new InvalidDataException();
			}
			RawField.Write(data, retVal, encoding);
		}

		protected override void InternalRead(RawData data, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			if (optional)
			{
				// Validity is probed first and the position restored either way, because IsValid
				// can advance the index and Read must start at the field's beginning.
				int index = data.Index;
				bool isValid = RawField.IsValid(data);
				data.Index = index;
				if (!isValid)
				{
					Log.Debug("Read Skipping optional field");
					return;
				}
			}
			object retVal = RawField.Read(data, encoding);
			if (retVal == null)
			{
				Log.Error("Null data");
				throw new InvalidDataException();
			}
			SetData(retVal, data, values, options, no);
		}

		protected override bool InternalIsValid(RawData data, IDictionary options, int no)
		{
			if (!optional)
				return RawField.IsValid(data);
			// An optional field always counts as valid. A mismatch rewinds so the next field
			// checks the same bytes, while a match leaves the index past this field.
			int startIndex = data.Index;
			if (!RawField.IsValid(data))
				data.Index = startIndex;
			return true;
		}
	}
}
