using System.Collections.Generic;

namespace Communication.Core
{
  /// <summary>
  /// Reader of the input values.
  /// </summary>
  public interface IDataReader
  {
    /// <summary>
    /// Reads the next row of values.
    /// </summary>
    /// <returns>The row, or null when there are no more.</returns>
    IList<object> Read();
  }
}
