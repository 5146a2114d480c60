using System.Text;

namespace Communication.Core
{
  /// <summary>
  /// The Mazovia code page: ASCII below 0x80 and the Polish letters above it. Other characters
  /// are written as '?'.
  /// </summary>
  public class MazoviaEncoding : Encoding
  {
    #region Members

    public static readonly MazoviaEncoding Instance = new MazoviaEncoding();

    private const string Letters = "ĄąĆćĘęŁłŃńÓóŚśŹźŻż";
    private static readonly byte[] Codes =
      { 0x8F, 0x86, 0x95, 0x8D, 0x90, 0x91, 0x9C, 0x92, 0xA5, 0xA4, 0xA3, 0xA2, 0x98, 0x9E, 0xA0, 0xA6, 0xA1, 0xA7 };

    #endregion

    #region Encoding Members

    public override int GetByteCount(char[] chars, int index, int count)
    {
      return count;
    }

    public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
    {
      for (int i = 0; i < charCount; i++)
      {
        char c = chars[charIndex + i];
        int letter = Letters.IndexOf(c);
        bytes[byteIndex + i] = c < 0x80 ? (byte)c : letter >= 0 ? Codes[letter] : (byte)'?';
      }
      return charCount;
    }

    public override int GetCharCount(byte[] bytes, int index, int count)
    {
      return count;
    }

    public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
    {
      for (int i = 0; i < byteCount; i++)
      {
        byte b = bytes[byteIndex + i];
        int letter = System.Array.IndexOf(Codes, b);
        chars[charIndex + i] = b < 0x80 ? (char)b : letter >= 0 ? Letters[letter] : '?';
      }
      return byteCount;
    }

    public override int GetMaxByteCount(int charCount)
    {
      return charCount;
    }

    public override int GetMaxCharCount(int byteCount)
    {
      return byteCount;
    }

    #endregion
  }
}
