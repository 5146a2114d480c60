/*
 * Writes a value computed from how many entries values holds at write time, and discards the value
 * it reads. It consumes no input value.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using Communication.Core.Serialization;
using System.ComponentModel;

namespace Communication.Core
{
	public class FieldCountField : Field
	{
		private int decreaseBy;
		private int divideBy = 1;

		[XmlAttribute, DefaultValue(0)]
		public int DecreaseBy
		{
			get { return decreaseBy; }
			set { decreaseBy = value; }
		}

		[XmlAttribute, DefaultValue(1)]
		public int DivideBy
		{
			get { return divideBy; }
			set { divideBy = value; }
		}

		#region implemented abstract members of Field
		protected override object GetData(RawData data, IEnumerator value, IList<object> values, 
		                                  IDictionary options, int no)
		{
			// This is integer division: with 7 values, DecreaseBy 1 and DivideBy 2, the written
			// value is (7 - 1) / 2 = 3. DivideBy 0 throws DivideByZeroException.
			int count = (values.Count - decreaseBy) / divideBy;
			Log.DebugFormat("FieldCountField count={0} set={1}", values.Count, count);
			return count;
		}
		protected override void SetData(object value, RawData data, IList<object> values, 
		                                IDictionary options, int no)
		{
			// The read value is only logged, so reading adds nothing to values.
			Log.DebugFormat("FieldCountField set {0}", value);
		}

		protected override void InternalToFormattedString(IEnumerator input, IList<object> inputs, 
		                                                  IList<string> outputs, int no)
		{
		}
		#endregion
	}
}
