/*
 * Supplies the link for the MOBILE HS EJ, BINGO HS EJ, BINGO HS XL EJ, MOBILE HS 2.0x and FAWAG
 * LITE 1.01 devices. It builds on Bingo302Link, which builds on the Neo103Link and Neo102Link
 * chain. Its own command description comes from MobileHSEJ101.xml and is loaded once by Create
 * into a cached prototype. Each call to Create returns a clone of that prototype.
 */
using System.Xml.Serialization;
using Communication.Core;

namespace Communication.Neo
{
  /// <summary>
  /// Klasa implementuje zestaw komend dla urzadzen pomiarowych MOBILE HS EJ 1.01
  /// </summary>
  public class MobileHSEJ101Link : Bingo302Link
  {
    #region Fields -----------------------------------------------------------

    private static readonly string XMLFILE = "MobileHSEJ101.xml";
    /// <summary>
    /// Entries are matched by family and version numbers, not by label. "BINGO HS EJ 4.01/4.02"
    /// names two versions but is stored as major 4, minor 1.
    /// </summary>
    private static readonly DeviceVersion[] supportedDevices = new[]
    {
      new DeviceVersion("MOBILE HS EJ 1.01", DeviceType.Neo, "MOBILE HS EJ", 1, 1),
      new DeviceVersion("MOBILE HS EJ 1.02", DeviceType.Neo, "MOBILE HS EJ", 1, 2),
      new DeviceVersion("BINGO HS EJ 4.01/4.02", DeviceType.Neo, "BINGO HS EJ", 4, 1),
      new DeviceVersion("BINGO HS EJ 4.03", DeviceType.Neo, "BINGO HS EJ", 4, 3),
      new DeviceVersion("BINGO HS EJ 4.04", DeviceType.Neo, "BINGO HS EJ", 4, 4),
      new DeviceVersion("BINGO HS EJ 4.05", DeviceType.Neo, "BINGO HS EJ", 4, 5),
      new DeviceVersion("BINGO HS XL EJ 1.01", DeviceType.Neo, "BINGO HS XL EJ", 1, 1),
      new DeviceVersion("BINGO HS XL EJ 2.01", DeviceType.Neo, "BINGO HS XL EJ", 2, 1),
      new DeviceVersion("MOBILE HS 2.01", DeviceType.Neo, "MOBILE HS", 2, 1),
      new DeviceVersion("MOBILE HS 2.02", DeviceType.Neo, "MOBILE HS", 2, 2),
      new DeviceVersion("FAWAG LITE 1.01", DeviceType.Neo, "FAWAG LITE", 1, 1),
    };

    /// <summary>
    /// Shadows nothing in Bingo302Link, whose prototype is private; the two Create methods
    /// therefore cache separate objects loaded from different XML files.
    /// </summary>
    private static MobileHSEJ101Link prototype = null;

    #endregion Fields --------------------------------------------------------

    #region Properties --------------------------------------------------------

    [XmlIgnore]
    public override string Name { get { return "Mobile HS EJ 1.01"; } }

    [XmlIgnore]
    public override DeviceVersion[] SupportedDevices { get { return supportedDevices; } }

    #endregion Properties -----------------------------------------------------
    /// <summary>
    /// Construction chains through base() to Bingo302Link, then Neo103Link, Neo102Link and
    /// Neo101Link.
    /// </summary>
    protected MobileHSEJ101Link() : base() { }

    /// <summary>
    /// Tworzy nowy obiekt typu MobileHSEJ101Link
    /// </summary>
    /// <returns>Obiekt do obsługi komunikacji z MobileHSEJ101</returns>
    public static new MobileHSEJ101Link Create()
    {
      // The description is loaded lazily on the first call. The cast assumes the loader returns an
      // instance of the requested type.
      if (prototype == null)
        prototype = (MobileHSEJ101Link)Link.LoadLinkFromBaseAndResource(XMLFILE, typeof(MobileHSEJ101Link));
      // A clone is returned so that changes made by a caller do not reach the cached prototype
      // used by later calls.
      return (MobileHSEJ101Link)prototype.Clone();
    }
  }
}
