using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using Communication.Core;

namespace Communication.Neo
{
  /// <summary>
  /// Struktura opisujaca odpowiedź Neo na akceptacje sekwencji złożonej
  /// </summary>
  public struct NeoAcceptStatus : IDeviceStatus
  {
    /// <summary>
    /// parametr statusu: nr wykonanej komendy
    /// </summary>
    private int cmdID;
    /// <summary>
    /// opis formatu wiadomości potwierdzającej wykonanie akceptacji
    /// </summary>
    private static Frame StatusFrame = new Frame(
      new ConstField() { XmlHexValue = "01000100" },
      new DataField(new IntLEField() { Width = 2, XmlHexPrefix = "56" })
     );

    /// <summary>
    /// zwraca nr odebranego potwierdzenia akceptacji sekwencji złożonej
    /// </summary>
    public int CmdID { get { return cmdID; } }

    /// <summary>
    /// Matching the frame is itself the acceptance, so a parsed status always reports success.
    /// </summary>
    public bool IsSuccess { get { return true; } }

    /// <summary>
    /// An acceptance reply is never skipped while reading.
    /// </summary>
    public bool MaySkipOnRead() { return false; }

    public bool IsRemoteLoginActive { get { return false; } }

    public override string ToString()
    {
      return String.Format("Akceptacja sekwencji złożonej: {0}", cmdID);
    }

    /// <summary>
    /// sprawdza czy pierwszy odebrany komunikat jest statusem akceptacji sekwencji złożonej
    /// </summary>
    /// <param name="data"></param>
    /// <param name="options"></param>
    /// <returns>wartość logiczna</returns>
    public static bool IsDeviceStatus(RawData data, IDictionary options)
    {
      if (data == null) throw new ArgumentNullException("data");
      // Remember the position so the check consumes nothing.
      int index = data.Index;
      // The frame must fill the whole message. Any trailing byte means it is not an acceptance
      // status.
      bool result = StatusFrame.IsValid(data, options) && (data.BytesToRead == 0);
      // Restored after every check, so the caller can try other status types on the same data.
      data.Index = index;
      return result;
    }

    /// <summary>
    /// Odczytuje status akceptacji sekwencji złożonej
    /// </summary>
    /// <param name="data">bufor z danymi</param>
    /// <param name="encoding">kodowanie</param>
    /// <param name="options">inne opcje</param>
    /// <returns>odczytany status</returns>
    public static IDeviceStatus ReadDeviceStatus(RawData data, Encoding encoding, IDictionary options)
    {
      if (data == null) throw new ArgumentNullException("data");
      if (encoding == null) throw new ArgumentNullException("encoding");

      IList<object> result = StatusFrame.Read(data, encoding, options);
      // Any conversion failure, including an empty result, surfaces as InvalidDataException.
      try
      {
        // The number is little-endian. For example, bytes 34 12 give 0x1234, which is 4660.
        int cmdID = Convert.ToInt32(result[0]);
        return new NeoAcceptStatus() { cmdID = cmdID };
      }
      catch (Exception exception) { throw new InvalidDataException(exception); }
    }
  }
}
