using System;
using System.Collections;
using System.Text;
using Communication.Core;

namespace Communication.Neo
{
  /// <summary>
  /// A static factory class to create Neo status objects.
  /// </summary>
  public static class NeoStatusFactory
  {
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

      // The first matching format wins. The generic Neo status is tried last.
      return NeoACKStatus.IsDeviceStatus(data, options) || NeoAcceptStatus.IsDeviceStatus(data, options) || NeoDeviceStatus.IsDeviceStatus(data, options);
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

      // The same order as IsDeviceStatus is used, so the reader always matches the format that was
      // detected.
      if(NeoACKStatus.IsDeviceStatus(data, options))
        return NeoACKStatus.ReadDeviceStatus(data, encoding, options);
      if(NeoAcceptStatus.IsDeviceStatus(data, options))
        return NeoAcceptStatus.ReadDeviceStatus(data, encoding, options);
      if(NeoDeviceStatus.IsDeviceStatus(data, options))
        return NeoDeviceStatus.ReadDeviceStatus(data, encoding, options);
      // None of the three formats matched. This is reported as a communication error, not
      // InvalidDataException.
      throw new CommunicationException("Invalid status Neo");
    }
  }
}
