namespace Communication.Core
{
  /// <summary>
  /// Alignment of the field value.
  /// </summary>
  public enum Alignment
  {
    /// <summary>
    /// Numeric values may be stored in XML or configuration, so existing numbers should not be
    /// changed.
    /// </summary>
    None = 0,
    AlignLeft = 1,
    AlignRight = 2
  }
}
