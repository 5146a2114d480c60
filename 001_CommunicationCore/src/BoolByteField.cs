/*
 * Stores a boolean as one binary byte, 1 or 0; reading treats any nonzero first byte as true and
 * no bytes as false.
 */
using System.Text;

namespace Communication.Core
{
	public class BoolByteField : BoolField
	{
		protected override byte[] GetWriteBytes(object value, Encoding encoding)
		{
			return ((bool)ConvertToFieldType(value)) ? new byte[] { 1 } : new byte[] { 0 };
		}

		protected override object GetReadValue(byte[] bytes, Encoding encoding)
		{
			if (bytes.Length == 0)
				return false;
			return bytes[0] != 0;
		}
	}
}
