using System;
using System.Text;
using log4net;

namespace Communication.Core
{
  /// <summary>
  /// Represenation of raw field that string value.
  /// </summary>
  public class StringField : RawField
  {
    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public StringField()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="width">Byte length</param>
    public StringField(int width)
      : base(width)
    {}

    #endregion

    #region Properties

    /// <summary>
    /// Stringpresentation of the value
    /// </summary>
    protected override string FormatString
    {
      // The result is a left-aligned format padded to Width; for example, Width 5 gives "{0,-5}",
      // so "ab" becomes "ab   ".
      get { return string.Format("{{0,-{0}}}", Width); }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Converts the value to array bytes.
    /// </summary>
    /// <param name="value">The value to convert</param>
    /// <param name="encoding">The encoding</param>
    /// <returns>Array bytes</returns>
    protected override byte[] GetWriteBytes(object value, Encoding encoding)
    {
      Log.DebugFormat("StringField write convert {0}", value);
      object valueConverted = ConvertToFieldType(value);
      // The result may be longer than Width; RawField.Write rejects that after encoding.
      // Multi-byte encodings count bytes, not characters.
      return encoding.GetBytes((string) valueConverted);
    }

    /// <summary>
    /// Converts the bytes to value.
    /// </summary>
    /// <param name="bytes">The bytes</param>
    /// <param name="encoding">The encoding</param>
    /// <returns>The value</returns>
    protected override object GetReadValue(byte[] bytes, Encoding encoding)
    {
      string strval = encoding.GetString(bytes);
      return ConvertToFieldType(strval);
    }

    /// <summary>
    /// Converts the value to string
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The string</returns>
    public override object ConvertToFieldType(object value)
    {
      // Convert.ToString returns an empty string for null rather than throwing.
      return Convert.ToString(value);
    }

    #endregion
  }
}
