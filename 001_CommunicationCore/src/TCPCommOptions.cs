using System;
using System.Net;

namespace Communication.Core
{
  /// <summary>
  /// Parametry komunikatora dla TCP
  /// </summary>
  public class TCPCommOptions : CommOptions
  {
    #region Members
    /// <summary>
    /// Nagle's algorithm is disabled by default so that short frames are sent at once.
    /// </summary>
    private bool _tcpNoDelay = true;

    #endregion

    #region Constructors

    #endregion

    #region Properties
    /// <summary>
    /// Must be set to an IPv4 address before Open, because the socket is created for InterNetwork.
    /// </summary>
    public IPAddress IPAddress { get; set; }
    public int Port { get; set; }

    public bool TcpNoDelay
    {
      get { return _tcpNoDelay; }
      set { _tcpNoDelay = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Default implementation
    /// </summary>
    /// <returns>Returns the implementation <see cref="TCPCommImp"/></returns>
    public override CommImp DefaultImplementation()
    {
      return new TCPCommImp(this);
    }

    public override object Clone()
    {
      // A shallow copy; the IPAddress instance is shared with the original.
      return MemberwiseClone();
    }

    /// <summary>
    /// Returns a <see cref="T:System.String"></see> that represents the TCP communication options.
    /// </summary>
    /// <returns>
    /// A <see cref="T:System.String"></see> that represents the TCP communication options.
    /// </returns>
    public override string ToString()
    {
      return
        string.Format(
          "TCPCommOptions IP={0}, Port={1}, ReadT={2}, WriteT={3}, NoDelay={4}",
          IPAddress, Port, ReadTimeout, WriteTimeout, TcpNoDelay);
    }


    #endregion
  }
}
