using System;

namespace Communication.Core
{
  /// <summary>
  /// Result of an order: its kind, the device status, the exception and the message.
  /// </summary>
  public class CommResult
  {
    #region Constructors

    public CommResult(CommResultEnum result, IDeviceStatus status, Exception exception, string message)
      : this(result, status, exception, message, -1)
    {
    }

    public CommResult(CommResultEnum result, int exchanges)
      : this(result, null, null, null, exchanges)
    {
    }

    public CommResult(CommResultEnum result, IDeviceStatus status, Exception exception, string message, int exchanges)
    {
      Result = result;
      Status = status;
      Exception = exception;
      Message = message;
      Exchanges = exchanges;
    }

    #endregion

    #region Properties

    public CommResultEnum Result { get; private set; }

    public IDeviceStatus Status { get; private set; }

    public Exception Exception { get; private set; }

    public string Message { get; private set; }

    /// <summary>
    /// Number of exchanges made, -1 when none was recorded.
    /// </summary>
    public int Exchanges { get; internal set; }

    /// <summary>
    /// Holds for Success, and for a device status that means success.
    /// </summary>
    public bool IsSuccess
    {
      get
      {
        return Result == CommResultEnum.Success ||
               (Result == CommResultEnum.DeviceStatus && Status != null && Status.IsSuccess);
      }
    }

    #endregion

    #region Static factories

    public static CommResult GetSuccess()
    {
      return new CommResult(CommResultEnum.Success, null, null, null);
    }

    public static CommResult GetError(string message)
    {
      return new CommResult(CommResultEnum.OtherError, null, null, message);
    }

    public static CommResult GetDeviceStatus(IDeviceStatus status)
    {
      return new CommResult(CommResultEnum.DeviceStatus, status, null, null);
    }

    public static CommResult GetTimeout(TimeoutException exception)
    {
      return GetTimeout(exception, -1);
    }

    public static CommResult GetTimeout(TimeoutException exception, int exchanges)
    {
      return new CommResult(CommResultEnum.Timeout, null, exception, "Przekroczony czas oczekiwania.", exchanges);
    }

    public static CommResult GetException(Exception exception)
    {
      return GetException(exception, -1);
    }

    public static CommResult GetException(Exception exception, int exchanges)
    {
      return GetException(exception.Message, exception, exchanges);
    }

    public static CommResult GetException(string message, Exception exception)
    {
      return GetException(message, exception, -1);
    }

    public static CommResult GetException(string message, Exception exception, int exchanges)
    {
      return new CommResult(CommResultEnum.Exception, null, exception, message, exchanges);
    }

    #endregion

    public override string ToString()
    {
      if (Status != null)
        return string.Format("{0}: {1}", Result, Status);
      if (!string.IsNullOrEmpty(Message))
        return string.Format("{0}: {1}", Result, Message);
      return Result.ToString();
    }
  }
}
