/*
 * Turns bytes into readable log text. A single byte becomes two uppercase hex digits, and a byte
 * range becomes printable ASCII characters mixed with bracketed hex codes.
 */
using System;
using System.Text;

namespace Communication.Core {
	public static class LoggerHelper {
		public static String ToString(Byte value) {
			return String.Format("{0:X2}", value);
		}
		public static String ToString(Byte[] array) {
			if (array == null)
				throw new ArgumentNullException("array");

		    return ToString(array, 0, array.Length);
		}
		public static String ToString(Byte[] array, Int32 offset, Int32 count) {
			if (array == null)
				throw new ArgumentNullException("array");
            // Offset 0 is accepted even for an empty array; any other offset must lie inside the
            // array.
            if (offset < 0 || offset >= array.Length && offset > 0)
                throw new ArgumentOutOfRangeException("offset");
			if (count < 0 || count > array.Length)
                throw new ArgumentOutOfRangeException("count");

			StringBuilder builder = new StringBuilder(count * 3);

	        for (var arrayIndex = offset; arrayIndex < offset + count; arrayIndex++) {
                // Bytes 0x20 through 0x7F are written as characters and all others as |0xNN|, so
                // {0x41, 0x0D} yields A|0x0D|.
                if (array[arrayIndex] >= 0x20 && array[arrayIndex] < 0x80)
                    builder.Append((Char)array[arrayIndex]);
                else
                    builder.AppendFormat("|0x{0:X2}|", array[arrayIndex]);
            }

		    return builder.ToString();
		}
	}
}
