/*
 * Writes the inherited constant bytes. On read and validation it accepts whatever value RawField
 * decodes at that position and discards it, adding nothing to values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Communication.Core
{
	[Serializable]
	public class IgnoreField : ConstField
	{
		private RawField rawField;
		
		public RawField RawField
		{
			get { return rawField; }
			set { rawField = value; }
		}

		protected override void InternalRead(RawData data, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			object value = RawField.Read(data, encoding);
			Log.DebugFormat("Ignore field read {0}", value == null ? "null" : value);
		}

		protected override bool InternalIsValid(RawData data, IDictionary options, int no)
		{
			return RawField.IsValid(data);
		}
	}
}
