/*
 * Serializable pairing of a field with an XML alias and a multiplicity.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace Communication.Core.Serialization
{
    [System.Serializable]
    public struct XmlFieldDefinition
    {
        [XmlAttribute]
        public string alias;

        /// <summary>
        /// XmlSerializer skips writing this attribute when its value is 1.
        /// </summary>
        [DefaultValue(1)]
        [XmlAttribute]
        public int multiplicity;

        public FieldBase field;
    }
}
