using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Communication.Core.Serialization
{
	/// <summary>
	/// Klasa pomocnicza dla obsługi serializacji i deserializacji Xml
	/// </summary>
	public static class SerializationHelper
	{
		/// <summary>
		/// Konwertuje tablicę bajtów na ciąg znaków.
		/// </summary>
		/// <param name="bytes">Tablica bajtów</param>
		/// <returns>String</returns>
		public static string ByteArrayToString(byte[] bytes)
		{
			// A null input gives an empty string rather than throwing.
			if (bytes != null)
				return Encoding.UTF8.GetString(bytes);

			return string.Empty;
		}

		/// <summary>
		/// Konwertuje ciąg znaków na tablicę bajtów.
		/// </summary>
		/// <param name="s">Ciąg znaków</param>
		/// <returns>Tablica bajtów</returns>
		public static byte[] StringToByteArray(string s)
		{
			if (!string.IsNullOrEmpty(s))
				return Encoding.UTF8.GetBytes(s);

			return new byte[0];
		}

		/// <summary>
		/// Konwertuje tablicę bajtów na hexadecymalny ciąg znaków.
		/// </summary>
		/// <param name="bytes">Tablica bajtów</param>
		/// <returns>String</returns>
		public static string ByteArrayToHex(byte[] bytes)
		{
			if (bytes != null)
			{
				// Each byte becomes two uppercase hex digits; for example, {0x0A, 0xFF} gives
				// "0AFF".
				StringBuilder builder = new StringBuilder(bytes.Length * 2);
				foreach (byte b in bytes)
					builder.AppendFormat("{0:X2}", b);

				return builder.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// Kopnwertuje hexadecymalny ciąg znaków na tablicę bajtów.
		/// </summary>
		/// <param name="s">Ciąg znaków</param>
		/// <returns>Tablica bajtów</returns>
		public static byte[] HexToByteArray(string s)
		{
			if (!string.IsNullOrEmpty(s))
			{
				// An odd-length string is padded with a leading zero, so "ABC" is read as "0ABC"
				// and gives {0x0A, 0xBC}. A non-hex character makes Convert.ToByte throw.
				if (s.Length % 2 == 1)
					s = '0' + s;

				byte[] bytes = new byte[s.Length / 2];

				for (int i = 0; i < bytes.Length; i++)
					bytes[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);

				return bytes;
			}

			return new byte[0];
		}

		/// <summary>
		/// Deserializuje słownik znanej zawartości.
		/// </summary>
		/// <param name="stream"><see cref="Stream"/></param>
		/// <returns>Słownik</returns>
		public static Dictionary<int, string> DeserializeIntStringDictionary(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			var dictionary = new Dictionary<int, string>();
			using (var reader = XmlReader.Create(stream))
			{
				// Only "entry" elements directly under the root are read. A missing key or value
				// attribute throws a NullReferenceException, and a key that is not an integer
				// makes Int32.Parse throw.
				reader.MoveToContent();
				foreach (XElement xe in XElement.Load(reader).Elements("entry"))
				{
					// Assigning by index means a repeated key keeps the last value instead of
					// throwing.
					dictionary[Int32.Parse(xe.Attribute("key").Value)] = xe.Attribute("value").Value;
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Deserializuje słownik znanej zawartości.
		/// </summary>
		/// <param name="type">Typ</param>
		/// <param name="resourceName">Nazwa pliku</param>
		/// <returns>Słownik</returns>
		public static Dictionary<int, string> DeserializeIntStringDictionary(Type type, string resourceName)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			if (resourceName == null)
				throw new ArgumentNullException("resourceName");

			// If no such resource exists the loader returns null, and the overload above then
			// throws ArgumentNullException.
			using (var stream = ResourceStreamLoader.GetManifestResourceStream(type.Assembly, type, resourceName))
			{
				return DeserializeIntStringDictionary(stream);
			}
		}
	}
}
