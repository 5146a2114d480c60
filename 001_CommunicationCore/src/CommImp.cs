using System;
using System.IO;

namespace Communication.Core
{
  /// <summary>
  /// Connection with the device: the implementations give the raw reads and writes, and the
  /// packing of frames is built on them.
  /// </summary>
  public abstract class CommImp
  {
    #region Abstract members

    public abstract bool IsOpen { get; }

    public abstract CommOptions Options { get; }

    public abstract int ReadTimeout { get; set; }

    public abstract void Open();

    public abstract void Close();

    public abstract void Interrupt();

    public abstract void DiscardInBuffer();

    protected abstract int RawRead(byte[] buffer, int offset, int count);

    protected abstract void RawWrite(byte[] buffer, int offset, int count);

    #endregion

    #region Methods

    /// <summary>
    /// Writes count bytes of the buffer.
    /// </summary>
    public void Write(byte[] buffer, int offset, int count)
    {
      RawWrite(buffer, offset, count);
    }

    /// <summary>
    /// Reads until count bytes arrived.
    /// </summary>
    /// <returns>Number of bytes read.</returns>
    /// <exception cref="CommClosedException">The peer closed the connection.</exception>
    public int ReadExactly(byte[] buffer, int offset, int count)
    {
      int read = 0;
      while (read < count)
      {
        int n = RawRead(buffer, offset + read, count - read);
        if (n == 0)
          throw new CommClosedException(new EndOfStreamException());
        read += n;
      }
      return read;
    }

    /// <summary>
    /// Sends prefix, the bytes and suffix.
    /// </summary>
    public void WritePack(byte[] buffer, int offset, int count, byte[] prefix, byte[] suffix)
    {
      byte[] pack = new byte[prefix.Length + count + suffix.Length];
      Buffer.BlockCopy(prefix, 0, pack, 0, prefix.Length);
      Buffer.BlockCopy(buffer, offset, pack, prefix.Length, count);
      Buffer.BlockCopy(suffix, 0, pack, prefix.Length + count, suffix.Length);
      Write(pack, 0, pack.Length);
    }

    /// <summary>
    /// Sends prefix, the bytes and suffix, with the escape byte before every byte that equals
    /// prefix, suffix or escape.
    /// </summary>
    public void WritePack(byte[] buffer, int offset, int count, byte prefix, byte suffix, byte escape)
    {
      MemoryStream pack = new MemoryStream(count * 2 + 2);
      pack.WriteByte(prefix);
      for (int i = offset; i < offset + count; i++)
      {
        if (buffer[i] == prefix || buffer[i] == suffix || buffer[i] == escape)
          pack.WriteByte(escape);
        pack.WriteByte(buffer[i]);
      }
      pack.WriteByte(suffix);
      Write(pack.GetBuffer(), 0, (int)pack.Length);
    }

    /// <summary>
    /// Passes over whatever comes before the prefix and stores the bytes up to the suffix at
    /// buffer[offset...].
    /// </summary>
    /// <returns>Number of bytes stored.</returns>
    public int ReadPack(byte[] buffer, int offset, byte[] prefix, byte[] suffix)
    {
      byte[] window = new byte[prefix.Length];
      int seen = 0;
      while (seen < prefix.Length || !EndsWith(window, window.Length, prefix))
      {
        Array.Copy(window, 1, window, 0, window.Length - 1);
        ReadExactly(window, window.Length - 1, 1);
        seen++;
      }

      int count = 0;
      while (count < suffix.Length || !EndsWith(buffer, offset + count, suffix))
      {
        ReadExactly(buffer, offset + count, 1);
        count++;
      }
      return count - suffix.Length;
    }

    /// <summary>
    /// Passes over whatever comes before the prefix and stores the bytes up to the suffix at
    /// buffer[offset...], undoing the escapes.
    /// </summary>
    /// <returns>Number of bytes stored.</returns>
    public int ReadPack(byte[] buffer, int offset, byte prefix, byte suffix, byte escape)
    {
      byte[] one = new byte[1];
      do
      {
        ReadExactly(one, 0, 1);
      } while (one[0] != prefix);

      int count = 0;
      while (true)
      {
        ReadExactly(one, 0, 1);
        if (one[0] == suffix)
          return count;
        if (one[0] == escape)
          ReadExactly(one, 0, 1);
        buffer[offset + count++] = one[0];
      }
    }

    private static bool EndsWith(byte[] data, int end, byte[] value)
    {
      for (int i = 0; i < value.Length; i++)
        if (data[end - value.Length + i] != value[i])
          return false;
      return true;
    }

    #endregion
  }
}
