using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Communication.Core
{
  /// <summary>
  /// Reads rows of values from a text stream: a row a line, values separated by a tab.
  /// </summary>
  public class TextStreamDataReader : IDataReader, IDisposable
  {
    private readonly StreamReader reader;

    public TextStreamDataReader(Stream stream, Encoding encoding)
    {
      reader = new StreamReader(stream, encoding, false, 1024, true);
    }

    public IList<object> Read()
    {
      string line = reader.ReadLine();
      if (line == null)
        return null;
      return new List<object>(line.Split('\t'));
    }

    public void Dispose()
    {
      reader.Dispose();
    }
  }

  /// <summary>
  /// Writes rows of values to a text stream: a row a line, each value formatted by its field and
  /// separated by a tab.
  /// </summary>
  public class TextStreamDataWriter : IDataWriter, IDisposable
  {
    private readonly StreamWriter writer;

    public TextStreamDataWriter(Stream stream, Encoding encoding)
    {
      writer = new StreamWriter(stream, encoding, 1024, true);
    }

    public void Add(IList<object> values, FieldBase field)
    {
      List<string> outputs = new List<string>();
      field.ToFormattedString(values.GetEnumerator(), values, outputs);
      writer.WriteLine(string.Join("\t", outputs.ToArray()));
    }

    public void Dispose()
    {
      writer.Dispose();
    }
  }
}
