/*
 * Supplies the communication link for BINGO HS 3.02–3.04 and MOBILE 1.03–1.05 devices. It inherits
 * everything from Neo103Link and swaps in its own name, device list and command description from
 * Bingo302.xml. Create loads that description once into a cached prototype and returns a clone of
 * it on every call.
 */
using System.Xml.Serialization;
using Communication.Core;

namespace Communication.Neo
{
  /// <summary>
  /// Klasa implementujaca zestaw komend dla urzadzen pomiarowych Bingo 3.02
  /// oraz Mobile 1.03
  /// </summary>
  public class Bingo302Link : Neo103Link
  {
    #region Fields -----------------------------------------------------------

    private static readonly string XMLFILE = "Bingo302.xml";
    /// <summary>
    /// Each entry gives a display label, the device type, the family name and the major and minor
    /// numbers; for example "MOBILE 1.05" maps to family "MOBILE", version 1, 5.
    /// </summary>
    private static readonly DeviceVersion[] supportedDevices = new []
    {
      new DeviceVersion("BINGO HS 3.02", DeviceType.Neo, "BINGO HS", 3, 2),
      new DeviceVersion("BINGO HS 3.03", DeviceType.Neo, "BINGO HS", 3, 3),
      new DeviceVersion("BINGO HS 3.04", DeviceType.Neo, "BINGO HS", 3, 4),
      new DeviceVersion("MOBILE 1.03", DeviceType.Neo, "MOBILE", 1, 3),
      new DeviceVersion("MOBILE 1.04", DeviceType.Neo, "MOBILE", 1, 4),
      new DeviceVersion("MOBILE 1.05", DeviceType.Neo, "MOBILE", 1, 5),
    };

    /// <summary>
    /// This is a separate field from the prototype fields in the base classes, so each class caches
    /// only its own loaded object.
    /// </summary>
    private static Bingo302Link prototype = null;

    #endregion Fields --------------------------------------------------------

    #region Properties --------------------------------------------------------

    [XmlIgnore]
    public override string Name { get { return "Bingo 3.02"; } }

    [XmlIgnore]
    public override DeviceVersion[] SupportedDevices { get { return supportedDevices; } }

    #endregion Properties-----------------------------------------------------

    /// <summary>
    /// The constructor is protected, so outside code cannot use new and gets instances through
    /// Create.
    /// </summary>
    protected Bingo302Link() : base() { }

    /// <summary>
    /// Tworzy nowy obiekt typu Bingo302Link
    /// </summary>
    /// <returns>Obiekt do obsługi komunikacji z Bingo302</returns>
    public static new Bingo302Link Create()
    {
      // The prototype is filled only on the first call, and later calls reuse it. The cast assumes
      // the loader builds an object of the type passed to it.
      if (prototype == null)
        prototype = (Bingo302Link)Link.LoadLinkFromBaseAndResource(XMLFILE, typeof(Bingo302Link));
      return (Bingo302Link)prototype.Clone();
    }
  }
}
