using System;
using log4net;

namespace Communication.Core
{
  /// <summary>
  /// Data do not fit the field or the frame.
  /// </summary>
  [Serializable]
  public class InvalidDataException : Exception
  {
    public InvalidDataException()
      : base("Nieprawidłowe dane.")
    {
    }

    public InvalidDataException(Exception innerException)
      : base("Nieprawidłowe dane.", innerException)
    {
    }

    /// <summary>
    /// Logs the exception and returns it wrapped.
    /// </summary>
    public static InvalidDataException LogAndWrap(ILog log, Exception ex)
    {
      log.Error(ex);
      return new InvalidDataException(ex);
    }
  }

  /// <summary>
  /// Error of the connection with the device.
  /// </summary>
  [Serializable]
  public class CommunicationException : Exception
  {
    public CommunicationException(string message)
      : base(message)
    {
    }

    public CommunicationException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    public CommunicationException(Exception innerException)
      : base(innerException.Message, innerException)
    {
    }
  }

  /// <summary>
  /// The connection was closed, by the peer or by an interrupt.
  /// </summary>
  [Serializable]
  public class CommClosedException : CommunicationException
  {
    public CommClosedException(Exception innerException)
      : base(innerException)
    {
    }
  }
}
