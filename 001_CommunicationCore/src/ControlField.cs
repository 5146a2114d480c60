/*
 * Links a frame position to the shared options dictionary instead of the input sequence. On write
 * it fetches the value stored under Name, and on read it stores the decoded value under Name. It
 * consumes no input value either way.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Communication.Core
{
	[Serializable]
	public class ControlField : Field
	{
		string name = string.Empty;
		string defaultValue = string.Empty;
		
		[XmlAttribute]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		[XmlAttribute]
		public string DefaultValue
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}

		#region implemented abstract members of Field
		protected override object GetData(RawData data, IEnumerator value, IList<object> values, 
		                                  IDictionary options, int no)
		{
			// A present key wins even if its value is null. Otherwise a required field falls back
			// to DefaultValue, while an optional one returns null so Field.InternalWrite skips it.
			object rtn = null;
			if (options.Contains(Name))
				rtn = options[Name];
			else if (!Optional)
				rtn = DefaultValue;
			Log.DebugFormat("ControlField {0} get {1}", Name, rtn ?? "(null)");
			return rtn;
		}

		protected override void SetData(object value, RawData data, IList<object> values, 
		                                IDictionary options, int no)
		{
			options[Name] = value;
			Log.DebugFormat("ControlField {0} set {1}", Name, value);
		}

		protected override void InternalToFormattedString(IEnumerator input, IList<object> inputs, 
		                                                  IList<string> outputs, int no)
		{
		}
		#endregion
	}
}
