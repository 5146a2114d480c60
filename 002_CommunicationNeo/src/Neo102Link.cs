/*
 * Supplies the link for NEO 1.02 and COMBO 1.02 devices on top of Neo101Link, with its command
 * description taken from Neo102.xml. Create loads that description once into a cached prototype
 * and returns clones of it. Neo103Link and the later links derive from this class.
 */
using System.Xml.Serialization;
using Communication.Core;

namespace Communication.Neo
{
  /// <summary>
  /// Klasa implementujaca zestaw komend dla urzadzen pomiarowych Neo 1.02
  /// oraz Combo 1.02
  /// </summary>
  public class Neo102Link : Neo101Link
  {
    #region Fields -----------------------------------------------------------

    private static readonly string XMLFILE = "Neo102.xml";
    /// <summary>
    /// Holds two entries for version 1.02, one for the "NEO" family and one for "COMBO".
    /// </summary>
    private static readonly DeviceVersion[] supportedDevices = new []
    {
      new DeviceVersion("NEO 1.02", DeviceType.Neo, "NEO", 1, 2),
      new DeviceVersion("COMBO 1.02", DeviceType.Neo, "COMBO", 1, 2),
    };

    private static Neo102Link prototype = null;

    #endregion Fields --------------------------------------------------------

    #region Properties -------------------------------------------------------

    [XmlIgnore]
    public override string Name { get { return "NEO 1.02"; } }

    [XmlIgnore]
    public override DeviceVersion[] SupportedDevices { get { return supportedDevices; } }

    #endregion Properties-----------------------------------------------------

    /// <summary>
    /// The protected constructor lets subclasses chain through base() while outside code goes
    /// through Create.
    /// </summary>
    protected Neo102Link() : base() { }

    /// <summary>
    /// Tworzy nowy obiekt typu Neo102Link
    /// </summary>
    /// <returns>Obiekt do obsługi komunikacji z Neo102</returns>
    public static new Neo102Link Create()
    {
      // The static new Create hides Neo101Link.Create, so calling Neo102Link.Create yields a
      // Neo102Link loaded from Neo102.xml.
      if (prototype == null)
        prototype = (Neo102Link)Link.LoadLinkFromBaseAndResource(XMLFILE, typeof(Neo102Link));
      return (Neo102Link)prototype.Clone();
    }
  }
}
