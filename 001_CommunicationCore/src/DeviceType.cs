/*
 * Enumerates device kinds with only three distinct values; every other name aliases 0 or 1.
 */
namespace Communication.Core
{
  /// <summary>
  /// Type of the device.
  /// </summary>
  public enum DeviceType
  {
    ECR = 0,
    FiscalPrinter = 1,
    AnyDevice = ECR,
    Neo = ECR,
    CASHIER = ECR,
    Thermal = FiscalPrinter,
    Error = FiscalPrinter,
    ExternalReceipt = 2,
    GalvarenCasseteV11 = FiscalPrinter
  }
}
