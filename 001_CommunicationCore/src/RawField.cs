using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Communication.Core.Serialization;
using log4net;

namespace Communication.Core
{
  /// <summary>
  /// Represenation of raw field.
  /// </summary>
  [Serializable]
  public abstract class RawField : ICloneable
  {
    #region Members

    private int width = 1;
    private Alignment alignment;
    private byte fillByte;
    private byte[] prefix = new byte[0];
    private byte[] suffix = new byte[0];

    protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public RawField()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="width">Byte length</param>
    public RawField(int width) : this()
    {
      this.width = width;
    }

    #endregion

    #region Methods

    protected abstract string FormatString { get; }

    

    /// <summary>
    /// Writes value to raw data.
    /// </summary>
    /// <param name="data">Raw data.</param>
    /// <param name="value">Format Value.</param>
    /// <param name="encoding">Encoding.</param>
    public virtual void Write(RawData data, object value, Encoding encoding)
    {
      if (data == null)
        throw new ArgumentNullException("data");
      if (value == null)
        throw new ArgumentNullException("value");
      if (encoding == null)
        throw new ArgumentNullException("encoding");

      byte[] bytes;
      try
      {
        bytes = GetWriteBytes(value, encoding);
      }
      catch (Exception ex)
      {
        throw InvalidDataException.LogAndWrap(Log, ex);
      }

      // Width is a limit in bytes, checked after encoding; shorter values are padded by
      // RawData.Write according to alignment and fillByte.
      if (bytes.Length > Width)
      {
        Log.ErrorFormat("Data too long. {0} should be {1}", bytes.Length, Width);
        throw new InvalidDataException();
      }

      // write prefix if exists
      if (HasPrefix)
        data.Append(prefix);

      // write value
      data.Write(bytes, alignment, width, fillByte);

      if (HasSuffix)
        data.Append(suffix);
    }

    /// <summary>
    /// Reads value from raw data.
    /// </summary>
    /// <param name="data">Raw data.</param>
    /// <param name="encoding">Encoding.</param>
    /// <returns>Object that have been read.</returns>
    public virtual object Read(RawData data, Encoding encoding)
    {
      if (data == null)
        throw new ArgumentNullException("data");
      if (encoding == null)
        throw new ArgumentNullException("encoding");

      // prefix must exist if it have been specified
      if (HasPrefix &&
          !data.SkipData(prefix))
      {
        // A missing prefix is tolerated only when at most width bytes remain, which is taken as a
        // final field sent without its prefix.
        if (data.BytesToRead <= width)
        {
          Log.DebugFormat("No prefix found, assuming length {0}/{1}", data.BytesToRead, width);
        }
        else
        {
          Log.ErrorFormat("Prefix {0} not found in {1}", LoggerHelper.ToString(Prefix), data);
          throw new InvalidDataException();
        }
      }

      int dataIndex = -1;
      if (HasSuffix)
      {
        dataIndex = data.IndexOf(suffix);

        // remove field as the last filed
        if (dataIndex < 0)
        {
          if (data.BytesToRead <= width)
          {
            Log.DebugFormat("No suffix found, assuming length {0}/{1}", data.BytesToRead, width);
            // With no suffix, the value is taken to run to the end of the data.
            dataIndex = data.Count;
          }
          else
          {
            Log.ErrorFormat("Suffix {0} not found in {1}", LoggerHelper.ToString(Suffix), data);
            throw new InvalidDataException();
          }
        }

        // This turns the absolute suffix position into a value length from the current read
        // position.
        dataIndex -= data.Index;
        if (dataIndex > Width)
        {
          Log.ErrorFormat("Data too long ({0} should be {1}) in {2}", dataIndex, Width, data);
          throw new InvalidDataException();
        }
      }
      else
      {
        // Fixed-width field; with Alignment.None a shorter remainder is allowed to be read.
        dataIndex = width;
        if (dataIndex > data.BytesToRead && alignment != Alignment.None)
        {
          Log.ErrorFormat("Too few data ({0} should be {1}) in {2}", data.BytesToRead, dataIndex, data);
          throw new InvalidDataException();
        }
      }

      // read the value
      byte[] readValueBytes = data.Read(alignment, dataIndex, fillByte);

      object valueRead;
      try
      {
        valueRead = GetReadValue(readValueBytes, encoding);
      }
      catch (Exception ex)
      {
        throw InvalidDataException.LogAndWrap(Log, ex);
      }

      // suffix must exist if it have been specified
      if (HasSuffix)
        data.Read(suffix.Length);

      return valueRead;
    }

    /// <summary>
    /// Checks whether subsequent data is correct for the field.
    /// </summary>
    /// <param name="data">Raw data.</param>
    /// <returns>True if data are correct.</returns>
    public bool IsValid(RawData data)
    {
      if (data == null)
        throw new ArgumentNullException("data");

      // check if it has prefix
      if (HasPrefix && !data.SkipData(prefix))
        return false;

      if (HasSuffix)
      {
        int dataIndex = data.IndexOf(suffix);
        if (dataIndex < 0)
          return false;

        dataIndex -= data.Index;
        if (dataIndex > Width)
          return false;
        
        data.Read(dataIndex + suffix.Length);
        return true;
      }

      // This assumes data.Read(int) returns the number of bytes consumed; Alignment.None accepts a
      // shorter remainder.
      return width <= data.Read(width) || alignment == Alignment.None;
    }

    /// <summary>
    /// Converts to formatted string.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public virtual string ToFormattedString(object value)
    {
      if (value == null)
        throw new ArgumentNullException("value");

      object valueConverted = ConvertToFieldType(value);

      try
      {
        return string.Format(CultureInfo.InvariantCulture, FormatString, valueConverted);
      }
      catch (Exception ex)
      {
        throw InvalidDataException.LogAndWrap(Log, ex);
      }
    }

    /// <summary>
    /// Converts the value to array of bytes.
    /// </summary>
    /// <param name="value">Value to convert.</param>
    /// <param name="encoding">Endocing.</param>
    /// <returns>Array contains bytes of value.</returns>
    protected abstract byte[] GetWriteBytes(object value, Encoding encoding);

    /// <summary>
    /// Gets the value from bytes for debug purpose.
    /// </summary>
    /// <param name="bytes">The bytes.</param>
    /// <param name="encoding">The encoding.</param>
    /// <returns></returns>
    /// <remarks>
    /// Visible for debug purpose and V1 syntax compatibility
    /// </remarks>
    protected abstract object GetReadValue(byte[] bytes, Encoding encoding);

    /// <summary>
    /// Converts the value to type specific for <see cref="RawField"/>.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns></returns>
    public abstract object ConvertToFieldType(object value);

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns>Clone</returns>
    public virtual object Clone()
    {
      // A shallow copy; the prefix and suffix arrays are shared with the source.
      return this.MemberwiseClone();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the alignment.
    /// </summary>
    /// <value>The alignment.</value>
    [XmlAttribute]
    [DefaultValue(Alignment.None)]
    public Alignment Alignment
    {
      get { return alignment; }
      set { alignment = value; }
    }

    /// <summary>
    /// Gets or sets the width in bytes.
    /// </summary>
    /// <value>The width.</value>
    [XmlAttribute]
    [DefaultValue(1)]
    public int Width
    {
      get { return width; }
      // Width is clamped to at least 1, so 0 or a negative value becomes 1. The constructor sets
      // the field directly and does not clamp.
      set { width = Math.Max(1, value); }
    }

    /// <summary>
    /// Gets or sets the fill byte.
    /// </summary>
    /// <value>The fill byte.</value>
    [XmlAttribute]
    [DefaultValue(0)]
    public byte FillByte
    {
      get { return fillByte; }
      set { fillByte = value; }
    }

    /// <summary>
    /// Gets or sets the prefix.
    /// </summary>
    /// <value>The prefix.</value>
    [XmlIgnore]
    public byte[] Prefix
    {
      get { return prefix; }
      set { prefix = value; }
    }

    /// <summary>
    /// Gets or sets the xml hex prefix.
    /// </summary>
    /// <value>The xhml hex prefix.</value>
    [XmlAttribute("Prefix")]
    [DefaultValue("")]
    public string XmlHexPrefix
    {
      get { return SerializationHelper.ByteArrayToHex(prefix); }
      // The prefix is stored in XML as hex; an empty attribute gives an empty array, which means
      // no prefix.
      set { prefix = SerializationHelper.HexToByteArray(value); }
    }

    /// <summary>
    /// Gets whether the field has prefix.
    /// </summary>
    /// <value>True if has prefix.</value>
    [XmlIgnore]
    public bool HasPrefix
    {
      get { return prefix != null && prefix.Length != 0; }
    }

    /// <summary>
    /// Gets or sets the suffix.
    /// </summary>
    /// <value>The suffix.</value>
    [XmlIgnore]
    public byte[] Suffix
    {
      get { return suffix; }
      set { suffix = value; }
    }

    /// <summary>
    /// Gets or sets the xml hex suffix.
    /// </summary>
    /// <value>The xml hex suffix.</value>
    [XmlAttribute("Suffix")]
    [DefaultValue("")]
    public string XmlHexSuffix
    {
      get { return SerializationHelper.ByteArrayToHex(suffix); }
      set { suffix = SerializationHelper.HexToByteArray(value); }
    }

    /// <summary>
    /// Gets whether the field has suffix.
    /// </summary>
    /// <value>True if has suffix.</value>
    [XmlIgnore]
    public bool HasSuffix
    {
      get { return suffix != null && suffix.Length != 0; }
    }

    /// <summary>
    /// Gets the maximum length.
    /// </summary>
    /// <value>The maximum length.</value>
    [XmlIgnore]
    public int MaxLength
    {
      // The longest encoding of this field; for example, Width 4 with a 1-byte prefix and a 2-byte
      // suffix gives 7.
      get { return Width + (HasPrefix ? Prefix.Length : 0) + (HasSuffix ? Suffix.Length : 0); }
    }

    #endregion
  }
}
