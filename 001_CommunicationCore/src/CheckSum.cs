using System;
using System.Text;

namespace Communication.Core
{
  /// <summary>
  /// Checksum of a packet, written and read through its raw field.
  /// </summary>
  public abstract class CheckSum
  {
    #region Members

    private readonly RawField rawField;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="rawField">Raw field that carries the checksum value.</param>
    protected CheckSum(RawField rawField)
    {
      this.rawField = rawField;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the raw field that carries the checksum value.
    /// </summary>
    public RawField RawField
    {
      get { return rawField; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Evaluates the checksum of the bytes [begin, end).
    /// </summary>
    protected abstract object Evaluate(byte[] data, int begin, int end);

    /// <summary>
    /// Appends the checksum of the bytes [begin, end) to the data.
    /// </summary>
    public void WriteCheckSum(RawData data, int begin, int end, Encoding encoding)
    {
      RawField.Write(data, Evaluate(data.Data, begin, end), encoding);
    }

    /// <summary>
    /// Reads the checksum at data.Index and compares it with the checksum of the bytes [begin, end).
    /// </summary>
    /// <returns>True if both are equal.</returns>
    public bool IsValid(RawData data, int begin, int end, Encoding encoding)
    {
      object expected = Evaluate(data.Data, begin, end);
      try
      {
        return Convert.ToInt64(RawField.Read(data, encoding)) == Convert.ToInt64(expected);
      }
      catch (InvalidDataException)
      {
        return false;
      }
    }

    #endregion
  }
}
