/*
 * Defines the XML-serializable file manifest: a Files element of File entries, each holding its
 * relative path, hash and config-file flag as attributes.
 */
using System;
using System.Xml.Serialization;

namespace ApplicationUpdate {
	[Serializable]
	public class ApplicationDescription {
		[XmlArray(ElementName="Files")]
		[XmlArrayItem(ElementName="File")]
		public FileDescription[] Files {get;set;}
	}

	[Serializable]
	public class FileDescription {
		[XmlAttribute]
		public string FilePath;
		[XmlAttribute]
		public string Hash;
		[XmlAttribute]
		public bool IsConfigFile;

		public override string ToString()
		{
			return FilePath + "(" + Hash +")";
		}
	}
}
