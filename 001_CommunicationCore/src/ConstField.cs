/*
 * Describes a fixed byte sequence in a frame. Writing appends the constant bytes without consuming
 * an input value. Reading throws unless data.SkipData accepts those bytes at the current position,
 * and validation returns the same check. Nothing is added to values or outputs. The bytes can be
 * set directly, or from XML as text or hex through SerializationHelper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using Communication.Core.Serialization;

namespace Communication.Core
{
	[Serializable]
	public class ConstField : FieldBase
	{
		private byte[] value;
		
		[XmlIgnore]
		public byte[] Value
		{
			get { return value; }
			// A null assignment becomes an empty array, so the field then writes zero bytes.
			set { this.value = value ?? new byte[0]; }
		}

		[XmlAttribute(AttributeName = "Value")]
		public string XmlStringValue
		{
			get { return SerializationHelper.ByteArrayToString(value); }
			set { this.value = SerializationHelper.StringToByteArray(value); }
		}

		/// <summary>
		/// Both XML attributes fill the same byte array, so whichever setter runs last decides the
		/// constant.
		/// </summary>
		[XmlAttribute(AttributeName = "HexValue")]
		public string XmlHexValue
		{
			get { return SerializationHelper.ByteArrayToHex(value); }
			set { this.value = SerializationHelper.HexToByteArray(value); }
		}

		public ConstField()
		{
		}

		public ConstField(string value) : this()
		{
			XmlStringValue = value;
		}

		#region implemented abstract members of FieldBase
		protected override void InternalWrite(RawData data, IEnumerator value, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			data.Append(this.value);
		}

		protected override void InternalRead(RawData data, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			if (!data.SkipData(value))
			{
				Log.Error("Const not found");
				throw new InvalidDataException();
			}
		}

		protected override bool InternalIsValid(RawData data, IDictionary options, int no)
		{
			return data.SkipData(value);
		}

		protected override void InternalToFormattedString(IEnumerator input, IList<object> inputs, IList<string> outputs, int no)
		{
			// Nie robimy nic
		}
		#endregion
	}
}
