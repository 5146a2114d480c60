using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

using Communication.Core.Serialization;

namespace Communication.Core
{
	/// <summary>
	/// Frame made of named fields, read in any order.
	/// </summary>
	[Serializable]
	public class DFFrame : FieldBase
	{
		#region Fields

		/// <summary>
		/// Option key holding the token.
		/// </summary>
		public const string TokenOption = "Token";

		/// <summary>
		/// Optional token field.
		/// </summary>
		protected static FieldBase TokenField;

		/// <summary>
		/// Field holding the name of the following field.
		/// </summary>
		protected static RawField NameField;

		/// <summary>
		/// Parallel to fields: fieldNames[i] is the wire name of fields[i], so both arrays must
		/// keep the same length and order.
		/// </summary>
		private string[] fieldNames = new string[0];

		private FieldBase[] fields = new FieldBase[0];

		#endregion


		/// <summary>
		/// Constructor
		/// </summary>
		public DFFrame()
		{
		}

		/// <summary>
		/// Shared by every frame instance: an optional token written as four zero-padded digits
		/// behind a 0x0E byte, and a two-character name before each field.
		/// </summary>
		static DFFrame()
		{
			ControlField token = new ControlField();
			token.DefaultValue = string.Empty;
			token.Name = TokenOption;
			IntField tokenValue = new IntField(4);
			tokenValue.LeadingZeros = true;
			tokenValue.Prefix = Encoding.UTF8.GetBytes("\u000E");
			token.RawField = tokenValue;
			TokenField = token;
			NameField = new StringField(2);
		}


		#region Properties

		/// <summary>
		/// Names of the fields.
		/// </summary>
		[XmlIgnore]
		public string[] FieldNames
		{
			get { return fieldNames; }
			set { fieldNames = value; }
		}

		/// <summary>
		/// Names of the fields as a comma separated list.
		/// </summary>
		[XmlElement(ElementName = "FieldNames")]
		public string XmlFieldNames
		{
			get { return string.Join(",", fieldNames); }
			// Split keeps empty entries, so an empty or trailing-comma list yields empty names
			// that no reply can match.
			set { fieldNames = value.Trim().Split(','); }
		}

		/// <summary>
		/// Fields of the frame.
		/// </summary>
		[XmlIgnore]
		public FieldBase[] Fields
		{
			get { return fields; }
			set { fields = value; }
		}

		/// <summary>
		/// Field definitions used in serialization.
		/// </summary>
		[XmlArray(ElementName = "Fields")]
		[XmlArrayItem(ElementName = "FieldDef")]
		public XmlFieldDefinition[] XmlFields
		{
			get { return FieldCache.GetDefinitions(fields); }
			set { fields = FieldCache.GetFieldsArray(value); }
		}

		#endregion


		#region Methods

		/// <summary>
		/// Writes the token (if given) and all named fields.
		/// </summary>
		protected override void InternalWrite(RawData data, IEnumerator value, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			// The token is written only when the caller put the Token key into options, whatever
			// its value.
			if (options.Contains(TokenOption))
			{
				Log.Debug("Writing token");
				TokenField.Write(data, value, values, encoding, options);
			}

			for (int i = 0; i < fields.Length; i++)
			{
				Log.DebugFormat("Writing field {0}", fieldNames[i]);
				NameField.Write(data, fieldNames[i], encoding);
				fields[i].Write(data, value, values, encoding, options);
			}
		}

		/// <summary>
		/// Finds the index of the field with the given name, starting at the given position.
		/// </summary>
		/// <param name="name">Field name.</param>
		/// <param name="start">Start position.</param>
		/// <returns>Index of the field or -1.</returns>
		protected int FindName(string name, int start)
		{
			int count = fieldNames.Length;
			// Searches cyclically from start, so in-order replies match on the first try while
			// reordered ones still resolve. Example with four names and start 3: indices 3, 0, 1,
			// 2 are checked.
			for (int i = start; i < start + count; i++)
			{
				// count of zero would make this a modulo by zero, but the loop body is never
				// reached then.
				int index = i % count;
				if (fieldNames[index].Equals(name))
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Reads the named fields and returns their values in the field order.
		/// </summary>
		protected override void InternalRead(RawData data, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			List<object>[] fieldValues = new List<object>[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				fieldValues[i] = new List<object>(1);
			}

			int count = 0;
			int start = 0;
			// Stops after as many fields as defined or when the data runs out, so a short reply
			// yields fewer values rather than an error.
			while (count < fields.Length && data.BytesToRead > 0)
			{
				// The token check consumes bytes even when it fails, so the position is saved
				// here and restored before the token, if any, is read.
				int index = data.Index;
				bool hasToken = TokenField.IsValid(data, options);
				data.Index = index;
				if (hasToken)
				{
					Log.Debug("Reading token");
					TokenField.Read(data, values, encoding, options);
				}

				string name = (string) NameField.Read(data, encoding);
				if (string.IsNullOrEmpty(name))
				{
					Log.Error("Empty field name");
					throw new CommunicationException("Invalid frame");
				}

				Log.DebugFormat("Reading field {0}", name);
				int fieldIndex = FindName(name, start);
				if (fieldIndex < 0)
				{
					Log.Error("Unknown field name: " + name);
					throw new CommunicationException("Invalid frame");
				}

				// A name repeated in one reply reads into the same list again, adding a second
				// value for that field.
				fields[fieldIndex].Read(data, fieldValues[fieldIndex], encoding, options);
				count++;
				start++;
			}

			// Every field slot is copied in definition order; a field not received adds nothing.
			for (int i = 0; i < fields.Length; i++)
			{
				foreach (object fieldValue in fieldValues[i])
				{
					// Null values become empty strings so callers can index and convert every
					// position.
					values.Add(fieldValue ?? string.Empty);
				}
			}
		}

		/// <summary>
		/// The frame is always valid.
		/// </summary>
		protected override bool InternalIsValid(RawData data, IDictionary options, int no)
		{
			return true;
		}

		/// <summary>
		/// Formats all fields of the frame.
		/// </summary>
		protected override void InternalToFormattedString(IEnumerator input, IList<object> inputs, IList<string> outputs, int no)
		{
			foreach (FieldBase field in fields)
			{
				field.ToFormattedString(input, inputs, outputs);
			}
		}

		#endregion
	}
}
