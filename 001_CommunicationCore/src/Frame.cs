/*
 * Composite field that groups child FieldBase instances and handles them as one unit. Writing,
 * reading, validation and formatting each walk the children in list order and call each child's
 * public method. Because Frame is itself a FieldBase, frames can be nested. For XML serialization
 * the children are exposed through XmlFields and converted by FieldCache, while Fields itself is
 * ignored.
 */
namespace Communication.Core {
	using System;
	using System.Xml;
	using System.Text;
	using System.Reflection;
	using System.Xml.Serialization;
	using System.Collections;
	using System.Collections.Generic;
	using Io = System.IO;
	using Xml = System.Xml;
	//
	using Communication.Core.Serialization;

	#region Frame
	[Serializable]
	public class Frame : FieldBase {
		//--------------------------------
		#region [ Vars ]
		private List<FieldBase> fields = new List<FieldBase>();
		#endregion
		//--------------------------------
		#region [ Construction ]
		public Frame() {
		}
		public Frame(params FieldBase[] fields)
			: this() {
			this.fields.AddRange(fields);
		}
		#endregion
		//--------------------------------
		#region [ Internals ]
		protected override void InternalWrite(RawData data, IEnumerator value, IList<Object> values, Encoding encoding, IDictionary options, Int32 no) {
			// Children consume the shared enumerator and value lists in sequence, so reordering
			// Fields changes the data layout; the no argument is not passed on.
			foreach (FieldBase field in Fields)
				field.Write(data, value, values, encoding, options);
		}
		protected override void InternalRead(RawData data, IList<Object> values, Encoding encoding, IDictionary options, Int32 no) {
			foreach (FieldBase field in Fields)
				field.Read(data, values, encoding, options);
		}
		/// <summary>
		/// Stops at the first invalid child; a frame with no children counts as valid.
		/// </summary>
		protected override Boolean InternalIsValid(RawData data, IDictionary options, Int32 no) {
			foreach (FieldBase fd in fields)
				if (fd.IsValid(data, options) == false)
					return false;

			return true;
		}
		[XmlIgnore]
		public List<FieldBase> Fields {
			get {
				return fields;
			}
			set {
				fields = value;
			}
		}
		[XmlArray(ElementName = "Fields"), XmlArrayItem(ElementName = "FieldDef")]
		public XmlFieldDefinition[] XmlFields {
			get {
				return FieldCache.GetDefinitions(fields);
			}
			set {
				// Appends rather than replaces, so any existing children stay ahead of the
				// deserialized ones.
				fields.AddRange(FieldCache.GetFields(value));
			}
		}
		protected override void InternalToFormattedString(IEnumerator input, IList<Object> inputs, IList<String> outputs, Int32 no) {
			foreach (FieldBase field in Fields)
				field.ToFormattedString(input, inputs, outputs);
		}
		#endregion
	}
	#endregion
}
