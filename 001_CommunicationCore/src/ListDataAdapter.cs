using System.Collections.Generic;

namespace Communication.Core
{
  /// <summary>
  /// Reads and writes rows of values held in a list.
  /// </summary>
  public class ListDataAdapter : IDataReader, IDataWriter
  {
    private readonly List<IList<object>> rows;
    private int next;

    public ListDataAdapter(List<IList<object>> rows)
    {
      this.rows = rows;
    }

    public IList<object> Read()
    {
      return next < rows.Count ? rows[next++] : null;
    }

    public void Add(IList<object> values, FieldBase field)
    {
      rows.Add(values);
    }
  }
}
