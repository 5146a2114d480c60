using System;
using System.IO;
using System.IO.Ports;
using log4net;

namespace Communication.Core
{
  /// <summary>
  /// Implementacja komunikatora dla portu szeregowego.
  /// </summary>
  public class RSCommImp : CommImp
  {
    #region Members

    protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    #endregion

    #region Members
    protected RSCommOptions options;
    protected SerialPort port;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="options">The options.</param>
    public RSCommImp(RSCommOptions options)
    {
      // These settings take effect only when the port is opened; changing options afterwards does
      // not update this port.
      port = new SerialPort(options.PortName, options.BaudRate, options.Parity, options.DataBits, options.StopBits)
               {
                 Handshake = options.Handshake,
                 ReadTimeout = options.ReadTimeout,
                 WriteTimeout = options.WriteTimeout,
                 ReadBufferSize = options.ReadBufferSize,
                 WriteBufferSize = options.WriteBufferSize
               };
      this.options = options;
    }

    /// <summary>
    /// Konstruktor.
    /// </summary>
    /// <param name="port">Port rs</param>
    /// <param name="options">Parametry komunikacji</param>
    public RSCommImp(SerialPort port, RSCommOptions options)
    {
      // The port is taken as given, so its settings may differ from options, and ToString reports
      // options.
      this.port = port;
      this.options = options;
    }

    #endregion

    #region CommImp Members

    /// <summary>
    /// Gets whether the port is open
    /// </summary>
    /// <value></value>
    public override bool IsOpen
    {
      get { return port.IsOpen; }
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
        return port.ReadTimeout;
      }

      set
      {
        port.ReadTimeout = value;
        // Options are read back from the port so that they hold the value the port accepted.
        options.ReadTimeout = port.ReadTimeout;
      }
    }

    /// <summary>
    /// Opens this instance.
    /// </summary>
    /// <exception cref="CommunicationException">The port cannot be opened.</exception>
    public override void Open()
    {
      try
      {
        // Opening is skipped when the port is already open, so calling Open twice is harmless.
        if (IsOpen)
          return;

        Log.Debug("Opening port");

        port.Open();

        Log.DebugFormat("Port opened. {0}", Options);
      }
      catch (IOException ex)
      {
        Log.Error(ex);
        // The three failure types of SerialPort.Open are mapped to one CommunicationException,
        // each with its own message.
        throw new CommunicationException("Nie mogę otworzyć portu COM.", ex);
      }
      catch (UnauthorizedAccessException ex)
      {
        Log.Error(ex);
        throw new CommunicationException("Brak uprawnień do portu COM.", ex);
      }
      catch (ArgumentException ex)
      {
        Log.Error(ex);
        throw new CommunicationException("Nieprawidłowy port COM.", ex);
      }
    }

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public override void Close()
    {
      if (!IsOpen)
        return;

      Log.Debug("Closing port.");
      port.Close();
      Log.Debug("Port closed.");
    }

    /// <summary>
    /// Interrupts this instance.
    /// </summary>
    public override void Interrupt()
    {
      if (!IsOpen)
        return;

      Log.Debug("Interrupting COM");
      // Interrupt closes the port, so a read or write blocked on another thread fails and surfaces
      // as CommClosedException.
      port.Close();
      Log.Debug("COM Interrupted");
    }

    /// <summary>
    /// Discard the buffer.
    /// </summary>
    public override void DiscardInBuffer()
    {
      if (IsOpen)
      {
        port.DiscardInBuffer();
      }
    }
    /// <summary>
    /// Reads a number of characters from the input buffer synchronously.
    /// </summary>
    /// <param name="buffer">An array of characters. When this method returns, this buffer contains the specified character array with the values between offset and (offset + count - 1) replaced by the characters read from the data source.</param>
    /// <param name="offset">The index of buffer at which to begin reading.</param>
    /// <param name="count">The number of characters to read.</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException">buffer is null.</exception>
    /// <exception cref="ArgumentOutOfRangeException">The index plus count specifies a position that is not within buffer given the length of buffer.-or-offset or count is negative.</exception>
    /// <exception cref="InvalidOperationException">The stream is currently in use by a previous read operation.-or-The port is not open. </exception>
    /// <exception cref="System.IO.IOException">An I/O error occurred, such as specifying that the end of the file has been reached. </exception>
    protected override int RawRead(byte[] buffer, int offset, int count)
    {
      try
      {
        // Returns as soon as any bytes arrive, possibly fewer than count; TimeoutException passes
        // through uncaught.
        return port.Read(buffer, offset, count);
      }
      catch (InvalidOperationException ex)
      {
        // InvalidOperationException is raised when the port is not open, for example after
        // Interrupt has closed it, so it is reported as a closed link.
        Log.Error("RS Port is not open", ex);
        throw new CommClosedException(ex);
      }
      catch (IOException ex)
      {
        Log.Error("RS Read Exception", ex);
        throw new CommClosedException(ex);
      }
    }

    /// <summary>
    /// Writes a specified number of bytes to the serial port using data from a buffer.
    /// </summary>
    /// <param name="buffer">The byte array that contains the data to write to the port.</param>
    /// <param name="offset">The zero-based byte offset in the buffer parameter at which to begin copying bytes to the port.</param>
    /// <param name="count">The number of bytes to write.</param>
    /// <exception cref="InvalidOperationException">The specified port is not open.</exception>
    /// <exception cref="ArgumentNullException">buffer is null.</exception>
    /// <exception cref="ArgumentOutOfRangeException">offset or count parameters are outside a valid region of the buffer being passed. Valid regions are from 0 to buffer.Length.-or-offset or count is less than zero.</exception>
    /// <exception cref="ArgumentException">offset plus count is greater than the length of the buffer.</exception>
    /// <exception cref="TimeoutException">The operation did not complete before the time-out period ended.-or-No bytes were written. </exception>
    /// <exception cref="SecurityException">The caller does not have the required permission.</exception>
    ///<exception cref="IOException"></exception>
    protected override void RawWrite(byte[] buffer, int offset, int count)
    {
      try
      {
        port.Write(buffer, offset, count);
      }
      catch (InvalidOperationException ex)
      {
        Log.Error ("RS Port is not open", ex); 
        throw new CommClosedException (ex); 
      }
      catch (IOException ex)
      {
        Log.Error ("RS Write Exception", ex); 
        throw new CommClosedException (ex);
      }
      catch (TimeoutException ex)
      {
        Log.Error ("RS Write Timeout", ex);
        // A write timeout is rethrown as TimeoutException rather than reported as a closed link,
        // so callers can tell the two apart.
        throw;
      }
   }
    #endregion
  }
}
