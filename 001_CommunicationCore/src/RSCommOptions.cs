/*
 * Holds serial-port settings, starting at COM1, 19200 baud, 8 data bits, one stop bit and
 * 4096-byte buffers. DefaultImplementation builds an RSCommImp whose constructor copies these
 * values into a SerialPort, so later edits here don't reach that port; only ReadTimeout is written
 * back from the port. The two static factories preset XOn/XOff or RTS handshaking.
 */
using System;
using System.IO.Ports;

namespace Communication.Core
{
  /// <summary>
  /// Parametry komunikatora dla COM
  /// </summary>
  public class RSCommOptions : CommOptions
  {
    #region Members

    private string portName = "COM1";
    private int baudRate = 19200;
    private int dataBits = 8;
    /// <summary>
    /// Left at the enum default, so handshake and parity are None unless set.
    /// </summary>
    private Handshake handshake;
    private Parity parity;
    private StopBits stopBits = StopBits.One;
    private int readBufferSize = 4096;
    private int writeBufferSize = 4096;

    #endregion

    #region Constructors

    #endregion

    #region Properties

    public string PortName
    {
      get { return portName; }
      set { portName = value; }
    }

    public int BaudRate
    {
      get { return baudRate; }
      set { baudRate = value; }
    }

    public int DataBits
    {
      get { return dataBits; }
      set { dataBits = value; }
    }

    public Handshake Handshake
    {
      get { return handshake; }
      set { handshake = value; }
    }

    public Parity Parity
    {
      get { return parity; }
      set { parity = value; }
    }

    public StopBits StopBits
    {
      get { return stopBits; }
      set { stopBits = value; }
    }

    public int ReadBufferSize
    {
      get { return readBufferSize; }
      set { readBufferSize = value; }
    }

    public int WriteBufferSize
    {
      get { return writeBufferSize; }
      set { writeBufferSize = value; }
    }

    #endregion

    #region Methods

    ///<summary>
    /// Default implementation
    ///</summary>
    ///<returns>Returns the implementation <see cref="RSCommImp"/></returns>
    public override CommImp DefaultImplementation()
    {
      // Passes this instance itself, not a copy; the implementation's ReadTimeout setter writes
      // into it, so Clone first if the options must stay unchanged.
      return new RSCommImp(this);
    }

    /// <summary>
    /// Returns a <see cref="T:System.String"></see> that represents the RS communication options.
    /// </summary>
    /// <returns>
    /// A <see cref="T:System.String"></see> that represents the RS communication options.
    /// </returns>
    public override string ToString()
    {
      // ReadTimeout and WriteTimeout come from the base options; RSCommImp.Open logs this string
      // after opening the port.
      return
        string.Format(
          "RSOptions COM={0}, Baud={1}, DBits={2}, Hshake={3}, Parity={4}, SBits={5}, ReadT={6}, WriteT={7}, " +
          "RB={8}, WB={9}",
          PortName, BaudRate, DataBits, Handshake, Parity, StopBits,
          ReadTimeout, WriteTimeout,
          ReadBufferSize, WriteBufferSize);
    }

    /// <summary>
    /// Gets the instance with Handshake=System.IO.Ports.Handshake.XOnXOff/DataBits=8/Parity=System.IO.Ports.Parity.None/StopBits=System.IO.Ports.StopBits.One
    /// </summary>
    public static RSCommOptions GetXOnXOffDefaults()
    {
      // Port name, baud rate and buffer sizes keep the field defaults (COM1, 19200, 4096).
      return new RSCommOptions { Handshake = Handshake.XOnXOff, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One };
    }

    /// <summary>
    /// Gets the instance with Handshake=System.IO.Ports.Handshake.RTS/DataBits=8/Parity=System.IO.Ports.Parity.None/StopBits=System.IO.Ports.StopBits.One
    /// </summary>
    public static RSCommOptions GetRTSDefaults()
    {
      // Same as the XOn/XOff preset except the handshake is RTS line control.
      return new RSCommOptions { Handshake = Handshake.RequestToSend, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One };
    }


    public override object Clone()
    {
      // A shallow copy, but every field declared here is a string or value type, so changing the
      // copy leaves the original unchanged.
      return MemberwiseClone();
    }

    #endregion
  }
}
