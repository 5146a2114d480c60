using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using Communication.Core;

namespace Communication.Neo
{
  /// <summary>
  /// Struktura opisujaca odpowiedź Neo na wysłana komendę
  /// </summary>
  public struct NeoACKStatus : IDeviceStatus
  {
    /// <summary>
    /// parametr statusu: nr wykonanej komendy
    /// </summary>
    private int cmdID;
    /// <summary>
    /// opis formatu wiadomości potwierdzającej wykonanie komendy
    /// </summary>
    private static Frame StatusFrame = new Frame(
      new ConstField() { XmlHexValue = "0000" },
      new DataField(new IntLEField() { Width = 2 })
     );

    /// <summary>
    /// zwraca nr potwierdzonej komendy
    /// </summary>
    public int CmdID { get { return cmdID; } }

    /// <summary>
    /// Matching the frame is itself the confirmation, so a parsed status always reports success.
    /// </summary>
    public bool IsSuccess { get { return true; } }

    /// <summary>
    /// A command confirmation is never skipped while reading.
    /// </summary>
    public bool MaySkipOnRead() { return false;  }

    public bool IsRemoteLoginActive { get { return false; } }

    public override string ToString()
    {
      // The text does not include the confirmed command number.
      return "Sukces";
    }

    /// <summary>
    /// sprawdza czy pierwszy odebrany komunikat jest potwierdzeniem wykonania komendy
    /// </summary>
    /// <param name="data"></param>
    /// <param name="options"></param>
    /// <returns>wartość logiczna</returns>
    public static bool IsDeviceStatus(RawData data, IDictionary options)
    {
      if (data == null) throw new ArgumentNullException("data");
      // Remember the position so the check consumes nothing.
      int index = data.Index;
      // The frame must fill the whole message. A reply with extra bytes is not treated as a
      // confirmation.
      bool result = StatusFrame.IsValid(data, options) && (data.BytesToRead == 0);
      // Restored after every check, so the caller can try other status types on the same data.
      data.Index = index;
      return result;
    }

    /// <summary>
    /// Odczytuje status wykonania komendy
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
        // The number is little-endian. For example, bytes 05 00 give command 5.
        int cmdID = Convert.ToInt32(result[0]);
        return new NeoACKStatus() { cmdID = cmdID };
      }
      catch (Exception exception) { throw new InvalidDataException(exception); }
    }
  }
}
