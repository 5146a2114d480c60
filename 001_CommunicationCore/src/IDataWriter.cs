using System.Collections.Generic;

namespace Communication.Core
{
  /// <summary>
  /// Writer of the field values.
  /// </summary>
  public interface IDataWriter
  {
    /// <summary>
    /// Adds the values of the field.
    /// </summary>
    /// <param name="values">The values.</param>
    /// <param name="field">The field.</param>
    void Add(IList<object> values, FieldBase field);
  }
}
