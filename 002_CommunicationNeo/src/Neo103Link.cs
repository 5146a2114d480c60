/*
 * Supplies the link for NEO 1.03 and COMBO 1.03 devices by extending Neo102Link with a command
 * description from Neo103.xml. Create loads it once into a cached prototype and returns clones.
 * Bingo302Link and NeoEJ101Link both derive from this class.
 */
using System.Xml.Serialization;
using Communication.Core;

namespace Communication.Neo
{
  /// <summary>
  /// Klasa implementujaca zestaw komend dla urzadzen pomiarowych Neo 1.03
  /// oraz Combo 1.03
  /// </summary>
  public class Neo103Link : Neo102Link
  {
    #region Fields -----------------------------------------------------------

    private static readonly string XMLFILE = "Neo103.xml";
    /// <summary>
    /// Holds two entries, both at version 1, 3, one for the "NEO" family and one for "COMBO".
    /// </summary>
    private static readonly DeviceVersion[] supportedDevices = new []
    {
      new DeviceVersion("NEO 1.03", DeviceType.Neo, "NEO", 1, 3),
      new DeviceVersion("COMBO 1.03", DeviceType.Neo, "COMBO", 1, 3),
    };

    /// <summary>
    /// Each class in the chain keeps its own private prototype, so this cache holds only the
    /// Neo103.xml object.
    /// </summary>
    private static Neo103Link prototype = null;

    #endregion Fields --------------------------------------------------------

    #region Properties -------------------------------------------------------

    [XmlIgnore]
    public override string Name { get { return "NEO 1.03"; } }

    [XmlIgnore]
    public override DeviceVersion[] SupportedDevices { get { return supportedDevices; } }

    #endregion Properties-----------------------------------------------------

    protected Neo103Link() : base() { }

    /// <summary>
    /// Tworzy nowy obiekt typu Neo103Link
    /// </summary>
    /// <returns>Obiekt do obsługi komunikacji z Neo103</returns>
    public static new Neo103Link Create()
    {
      // The prototype is loaded on the first call only; every call, the first included, returns a
      // clone rather than the cached object.
      if (prototype == null)
        prototype = (Neo103Link)Link.LoadLinkFromBaseAndResource(XMLFILE, typeof(Neo103Link));
      return (Neo103Link)prototype.Clone();
    }
  }
}
