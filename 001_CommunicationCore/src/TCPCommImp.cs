using System;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using log4net;

namespace Communication.Core
{
  /// <summary>
  /// Implementacja komunikatora dla TCP.
  /// </summary>
  public class TCPCommImp : CommImp
  {
    #region Members
    protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Socket
    /// </summary>
    protected Socket socket;
    /// <summary>
    /// The link state is tracked here because it is set only by a successful Open and cleared by
    /// Close; a peer that disconnects does not clear it.
    /// </summary>
    private bool connected;
    protected TCPCommOptions options;
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="options">Parametry komunikatora.</param>
    public TCPCommImp(TCPCommOptions options)
    {
      connected = false;

      this.options = options;

      // IPv4 only; an IPv6 address in options will fail in Connect.
      socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
               {
                 ReceiveTimeout = options.ReadTimeout,
                 SendTimeout = options.WriteTimeout,
                 Blocking = true,
                 NoDelay = options.TcpNoDelay
               };

      // DontLinger makes Close return without waiting for unsent data.
      socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, true);
    }

    #endregion

    #region CommImp Members

    /// <summary>
    /// Gets whether the socket is open
    /// </summary>
    /// <value></value>
    public override bool IsOpen
    {
      get { return connected; }
    }

    /// <summary>
    /// Gets the options.
    /// </summary>
    /// <value>The options.</value>
    public override CommOptions Options
    {
      get { return options; }
    }

    /// <summary>
    /// Gets or sets the Receive Timeout.
    /// </summary>
    /// <value>
    /// The timeout in millisecond.
    /// </value>
    public override int ReadTimeout
    {
      get
      {
        return socket.ReceiveTimeout;
      }

      set
      {
        socket.ReceiveTimeout = value;
        options.ReadTimeout = socket.ReceiveTimeout;
      }
    }

    /// <summary>
    /// Opens this instance.
    /// </summary>
    public override void Open()
    {
      try
      {
        // A socket that has been closed cannot reconnect, so Open after Close fails and is wrapped
        // in CommunicationException.
        if (!IsOpen)
        {
          Log.DebugFormat("Opening socket {0}", Options);
          socket.Connect(options.IPAddress, options.Port);
          connected = true;
          Log.Debug("Socket opened.");
        }
      }
      catch (SocketException ex)
      {
        Log.Error(ex);
        throw new CommunicationException(ex);
      }
      catch (Exception ex)
      {
        Log.Error(ex);
        throw new CommunicationException(ex);
      }
    }

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public override void Close()
    {
      try
      {
        if (IsOpen)
        {
          Log.Debug("Closing socket.");
          // Cleared first: an Interrupt's Shutdown wakes the reading thread, whose own Close must
          // then find the socket already closing.
          connected = false;
          // Shutdown before Close signals the peer that both directions are finished.
          socket.Shutdown(SocketShutdown.Both);
          socket.Close();
          Log.Debug("Socket closed.");
        }
      }
      catch (SocketException ex)
      {
        Log.Error(ex);
        throw new CommunicationException(ex);
      }
      catch (Exception ex)
      {
        Log.Error(ex);
        throw new CommunicationException(ex);
      }
    }

    /// <summary>
    /// Interrupts this instance.
    /// </summary>
    public override void Interrupt()
    {
      Log.Debug("Interrupting Socket");
      // Close disposes the socket, so a read blocked on another thread fails and this instance
      // cannot be reopened.
      Close();
      Log.Debug("Socket Interrupted");
    }


    /// <summary>
    /// Discard the buffer.
    /// </summary>
    public override void DiscardInBuffer()
    {
    }

    /// <summary>
    /// Writes a specified number of bytes to the socket using data from a buffer.
    /// </summary>
    /// <param name="buffer">The byte array that contains the data to write to the socket.</param>
    /// <param name="offset">The zero-based byte offset in the buffer parameter at which to begin copying bytes to the socket.</param>
    /// <param name="count">The number of bytes to write.</param>
    /// <exception cref="ArgumentNullException">buffer is null.</exception>
    /// <exception cref="ArgumentOutOfRangeException">offset or count parameters are outside a valid region of the buffer being passed. Valid regions are from 0 to buffer.Length.-or-offset or count is less than zero.</exception>
    /// <exception cref="TimeoutException">Socket error 10060 (10035 under Mono), the operation timed out.</exception>
    ///<exception cref="CommClosedException">Other socket errors, e.g. 10054, connection reset by peer.</exception>
    protected override void RawWrite(byte[] buffer, int offset, int count)
    {
      try
      {
        // Blocking is forced on each call so that the configured send timeout applies.
        socket.Blocking = true;
        socket.Send(buffer, offset, count, SocketFlags.None);
      }
      catch (SocketException ex)
      {
        // ErrorCode 10060 is the Winsock timeout code, and Mono gives 10035 (WouldBlock) for a
        // timed-out socket; both are mapped to TimeoutException to match the serial implementation.
        if (ex.ErrorCode == 10060 || ex.ErrorCode == 10035)
        {
          Log.Error("Timeout", ex);
          throw new TimeoutException(ex.Message, ex);
        }
        else
        {
          Log.Error(ex);
          throw new CommClosedException(ex);
        }
      }
      catch (Exception ex)
      {
        Log.Error("Socket send exception", ex);
        throw new CommClosedException(ex);
      }
    }

    /// <summary>
    /// Reads a number of characters from the input buffer synchronously.
    /// </summary>
    /// <param name="buffer">An array of characters. When this method returns, this buffer contains the specified character array with the values between offset and (offset + count - 1) replaced by the characters read from the data source.</param>
    /// <param name="offset">The index of buffer at which to begin reading.</param>
    /// <param name="count">The number of characters to read.</param>
    /// <returns>Number of readed bytes</returns>
    /// <exception cref="TimeoutException">Socket error 10060 (10035 under Mono), the operation timed out.</exception>
    /// <exception cref="CommClosedException">Other socket errors.</exception>
    /// <exception cref="CommunicationException">Other errors.</exception>
    protected override int RawRead(byte[] buffer, int offset, int count)
    {
      try
      {
        socket.Blocking = true;
        // Returns 0 when the peer closes the connection gracefully; callers must handle a
        // zero-length read.
        return socket.Receive(buffer, offset, count, SocketFlags.None);
      }
      catch (SocketException ex)
      {
        if (ex.ErrorCode == 10060 || ex.ErrorCode == 10035)
        {
          Log.Error("Timeout", ex);
          throw new TimeoutException(ex.Message, ex);
        }
        else
        {
          Log.Error(ex);
          throw new CommClosedException(ex);
        }
      }
      catch (Exception ex)
      {
        // Non-socket errors here become CommunicationException, while RawWrite maps them to
        // CommClosedException.
        Log.Error(ex);
        throw new CommunicationException(ex);
      }
    }

    #endregion
  }
}
