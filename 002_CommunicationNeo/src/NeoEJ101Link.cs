/*
 * Supplies the link for the single NEO EJ 1.01 device, derived from Neo103Link and using its own
 * command description from NeoEJ101.xml. Create loads that description once into a cached
 * prototype and returns a clone of it on each call.
 */
using System.Xml.Serialization;
using Communication.Core;

namespace Communication.Neo
{
  /// <summary>
  /// Klasa implementuje zestaw komend dla urzadzenia Neo EJ 1.01
  /// </summary>
  public class NeoEJ101Link : Neo103Link
  {

    #region Fields -----------------------------------------------------------

    private static readonly string XMLFILE = "NeoEJ101.xml";
    /// <summary>
    /// Holds one entry: family "NEO EJ", version 1, 1.
    /// </summary>
    private static readonly DeviceVersion[] supportedDevices = new[]
    {
      new DeviceVersion("NEO EJ 1.01", DeviceType.Neo, "NEO EJ", 1, 1),
    };

    private static NeoEJ101Link prototype = null;

    #endregion Fields --------------------------------------------------------

    #region Properties -------------------------------------------------------

    [XmlIgnore]
    public override string Name { get { return "NEO EJ 1.01"; } }

    [XmlIgnore]
    public override DeviceVersion[] SupportedDevices { get { return supportedDevices; } }

    #endregion Properties-----------------------------------------------------
    /// <summary>
    /// Construction chains through base() to Neo103Link, Neo102Link and Neo101Link.
    /// </summary>
    protected NeoEJ101Link() : base() { }

    /// <summary>
    /// Tworzy nowy obiekt typu NeoEJ101Link
    /// </summary>
    /// <returns>Obiekt do obsługi komunikacji z Neo EJ 1.01</returns>
    public static new NeoEJ101Link Create()
    {
      // The prototype is loaded lazily on the first call. The cast expects the loader to return a
      // NeoEJ101Link.
      if (prototype == null)
        prototype = (NeoEJ101Link)Link.LoadLinkFromBaseAndResource(XMLFILE, typeof(NeoEJ101Link));
      return (NeoEJ101Link)prototype.Clone();
    }
  }
}
