namespace Communication.Core
{
   /// <summary>
   /// Represenation of raw field that have checksum value.
   /// </summary>
   public class XorCheckSum : CheckSum
   {
      /// <summary>
      /// Constructor</summary>
      /// <param name="rawField">Raw field.</param>
      public XorCheckSum(RawField rawField) :
         base(rawField)
      { }

      /// <summary>
      /// Internal evaluate checksum
      /// </summary>
      /// <param name="data">Raw data.</param>
      /// <param name="beginIndex">The begin index.</param>
      /// <param name="endIndex">The end index.</param>
      /// <returns></returns>
      protected override object  Evaluate(byte[] data, int beginIndex, int endIndex)
      {
         // The checksum starts at 0xFF, not zero, so it equals the plain XOR of the bytes
         // inverted; for example, bytes 0x01 and 0x02 give 0xFF^0x03 = 0xFC. The range is
         // half-open, [beginIndex, endIndex), and an empty range gives 0xFF.
         byte value = 0xff;
         for (int i = beginIndex; i < endIndex; i++)
         {
            value ^= data[i];
         }
         return value;
      }
   }
}
