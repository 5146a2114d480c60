namespace Communication.Core
{
  /// <summary>
  /// Status of the device.
  /// </summary>
  public interface IDeviceStatus
  {
    /// <summary>
    /// Gets whether the status means success.
    /// </summary>
    bool IsSuccess { get; }

    /// <summary>
    /// Gets whether the remote login is active.
    /// </summary>
    bool IsRemoteLoginActive { get; }

    /// <summary>
    /// Checks whether the status may be skipped on read.
    /// </summary>
    /// <returns>True if it may be skipped</returns>
    bool MaySkipOnRead();
  }
}
