namespace Communication.Core
{
  /// <summary>
  /// Result of the communication.
  /// </summary>
  public enum CommResultEnum
  {
    /// <summary>
    /// Numeric values may be persisted or compared, so existing numbers should not be changed.
    /// </summary>
    Success = 0,
    DeviceStatus = 1,
    Timeout = 2,
    Exception = 3,
    InvalidChecksum = 4,
    UserInterrupt = 5,
    OtherError = 6
  }
}
