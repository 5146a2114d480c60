using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;
using log4net;

namespace Communication.Core
{
	/// <summary>
	/// Base of every field and frame: the public calls run the matching Internal* method once per
	/// Multiplicity, with no = 0, 1, ...
	/// </summary>
	[Serializable]
	public abstract class FieldBase : ICloneable
	{
		protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private int multiplicity = 1;

		/// <summary>
		/// Number of times the field repeats in the frame.
		/// </summary>
		[XmlAttribute, DefaultValue(1)]
		public int Multiplicity
		{
			get { return multiplicity; }
			set { multiplicity = value; }
		}

		protected abstract void InternalWrite(RawData data, IEnumerator value, IList<object> values, Encoding encoding, IDictionary options, int no);

		protected abstract void InternalRead(RawData data, IList<object> values, Encoding encoding, IDictionary options, int no);

		protected abstract bool InternalIsValid(RawData data, IDictionary options, int no);

		protected abstract void InternalToFormattedString(IEnumerator input, IList<object> inputs, IList<string> outputs, int no);

		public virtual void Write(RawData data, IEnumerator value, IList<object> values, Encoding encoding, IDictionary options)
		{
			for (int no = 0; no < multiplicity; no++)
				InternalWrite(data, value, values, encoding, options, no);
		}

		/// <summary>
		/// Writes the values in turn.
		/// </summary>
		public void Write(RawData data, IList<object> values, Encoding encoding, IDictionary options)
		{
			if (values == null)
				throw new ArgumentNullException("values");
			Write(data, values.GetEnumerator(), values, encoding, options);
		}

		public virtual void Read(RawData data, IList<object> values, Encoding encoding, IDictionary options)
		{
			for (int no = 0; no < multiplicity; no++)
				InternalRead(data, values, encoding, options, no);
		}

		/// <summary>
		/// Reads the field and returns the values read.
		/// </summary>
		public IList<object> Read(RawData data, Encoding encoding, IDictionary options)
		{
			List<object> values = new List<object>();
			Read(data, values, encoding, options);
			return values;
		}

		public virtual bool IsValid(RawData data, IDictionary options)
		{
			for (int no = 0; no < multiplicity; no++)
				if (!InternalIsValid(data, options, no))
					return false;
			return true;
		}

		public virtual void ToFormattedString(IEnumerator input, IList<object> inputs, IList<string> outputs)
		{
			for (int no = 0; no < multiplicity; no++)
				InternalToFormattedString(input, inputs, outputs, no);
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}
	}
}
