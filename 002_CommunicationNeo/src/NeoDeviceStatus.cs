using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Communication.Core;
using Communication.Core.Serialization;

namespace Communication.Neo
{
  /// <summary>
  /// Implements the <see cref="IDeviceStatus"/> for the Neo device.
  /// </summary>
  public struct NeoDeviceStatus : IDeviceStatus
  {
    /// <summary>
    /// A constant header followed by four two-byte little-endian integers. The frame fields are
    /// read in order as command, transmission error, execution error and additional code, which is
    /// the index order used in ReadDeviceStatus.
    /// </summary>
    private static readonly Frame StatusFrame = new Frame(new FieldBase[]
      {
        new ConstField {XmlHexValue = "04000000"},
        new DataField(new IntLEField {Width = 2, XmlHexPrefix = "56"}) {Multiplicity = 4}
      });

    /// <summary>
    /// Loaded once when the type is initialized and keyed by execution error code. ToString and
    /// GetErrorMessage share it.
    /// </summary>
    private static readonly Dictionary<int, string> Messages = SerializationHelper.DeserializeIntStringDictionary(typeof (NeoDeviceStatus), "NeoDeviceStatus.xml");

    /// <summary>
    /// Gets the command ID.
    /// </summary>
    public int CmdId
    {
      get { return cmdId; }
    }
    private int cmdId;

    /// <summary>
    /// Gets the transmission error code.
    /// </summary>
    public int TransmError
    {
      get { return transmError; }
    }
    private int transmError;

    /// <summary>
    /// Gets the execution error code.
    /// </summary>
    public int ExecError
    {
      get { return execError; }
    }
    private int execError;

    /// <summary>
    /// Gets the additional code.
    /// </summary>
    public int Additional
    {
      get { return additional; }
    }
    private int additional;

    #region IDeviceStatus Members

    /// <summary>
    /// <c>True</c> if the device status indicates success.
    /// </summary>
    public bool IsSuccess
    {
      // A transmission error always means failure. The execution codes 975, 801 and 802 count as
      // success just like 0.
      get { return TransmError == 0 && (ExecError == 0 || ExecError == 975 || ExecError == 801 || ExecError == 802); }
    }

    /// <summary>
    /// Gets a value indicating whether remote login is active.
    /// </summary>
    public bool IsRemoteLoginActive
    {
      get { return TransmError == 0 && ExecError == 840; }
    }

    public bool MaySkipOnRead()
    {
      // Applies only when there is no transmission error. Code 903 qualifies for any command,
      // while 720 qualifies only for command 325.
      return TransmError == 0 && (ExecError == 903 || (CmdId == 325 && TransmError == 0 && ExecError == 720));
    }

    /// <summary>
    /// Creates the device specific message that describes the status of the device.
    /// </summary>
    /// <returns>
    /// The device specific message that describes the status of the device.
    /// </returns>
    public override string ToString()
    {
      // Success is checked first, so the accepted non-zero execution codes never reach the message
      // lookup. A transmission error takes precedence over any execution error text.
      if(IsSuccess)
        return "Sukces";
      if(TransmError != 0)
        return string.Format("Błąd transmisji {0}", TransmError);
      string message;
      if(Messages.TryGetValue(ExecError, out message))
        return message;
      // Reached only when the execution code has no message, so all four raw codes are shown.
      return string.Format("{0} Rozkaz: {1} Błąd transmisji: {2} Błąd wykonania: {3} ({4})", IsSuccess ? "Sukces" : "Niepowodzenie", cmdId, transmError, execError, additional);
    }

    /// <summary>
    /// Obtains a textual description of an error code.
    /// </summary>
    /// <param name="errorCode">The error code.</param>
    /// <returns>
    /// The description of the specified error code, or an empty string if no description exists.
    /// </returns>
    public static string GetErrorMessage(int errorCode)
    {
      string message;
      if(Messages.TryGetValue(errorCode, out message))
        return message;

      return string.Empty;
    }

    /// <summary>
    /// Checks whether the local buffer can be interpreted as a status message.
    /// </summary>
    /// <returns>
    /// <c>True</c> if the local raw data can be interpreted as a status message; otherwise, <c>false</c>.
    /// </returns>
    /// <remarks>
    /// This method preserves the raw data local buffer.
    /// </remarks>
    public static bool IsDeviceStatus(RawData data, IDictionary options)
    {
      if(data == null)
        throw new ArgumentNullException("data");

      // Restoring the index keeps the check from consuming data. A later ReadDeviceStatus call
      // starts from the same position.
      var index = data.Index;
      // Trailing bytes after the frame reject the buffer, so the status must fill it exactly.
      var result = StatusFrame.IsValid(data, options) && data.BytesToRead == 0;
      data.Index = index;
      return result;
    }

    /// <summary>
    /// Read the device status, if it is available.
    /// </summary>
    /// <param name="data">The raw data that holds the status information.</param>
    /// <param name="encoding">The encoding to interpret the raw data.</param>
    /// <param name="options">A dictionary of user defined options to use when reading the data.</param>
    /// <returns>
    /// The read device status.
    /// </returns>
    /// <exception cref="InvalidDataException">
    /// Cannot read the device status.
    /// </exception>
    public static IDeviceStatus ReadDeviceStatus(RawData data, Encoding encoding, IDictionary options)
    {
      if(data == null)
        throw new ArgumentNullException("data");
      if(encoding == null)
        throw new ArgumentNullException("encoding");

      var fields = StatusFrame.Read(data, encoding, options);

      try
      {
        return new NeoDeviceStatus
          {
            cmdId = Convert.ToInt32(fields[0]),
            transmError = Convert.ToInt32(fields[1]),
            execError = Convert.ToInt32(fields[2]),
            additional = Convert.ToInt32(fields[3])
          };
      }
      catch(Exception ex)
      {
        // Any conversion failure surfaces as InvalidDataException, as documented.
        throw new InvalidDataException(ex);
      }
    }

    #endregion
  }
}
