namespace Communication.Core
{
  /// <summary>
  /// Letter case.
  /// </summary>
  public enum LetterCaseEnum
  {
    /// <summary>
    /// Numeric values may be stored, so existing numbers should not be changed.
    /// </summary>
    None = 0,
    Upper = 1,
    Lower = 2
  }
}
