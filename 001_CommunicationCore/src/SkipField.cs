using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace Communication.Core
{
	/// <summary>
	/// Klasa, która ignoruje odebrane dane i wysyła wartość "SkipValue"
	/// </summary>
	public class SkipField : FieldBase
	{
		#region implemented abstract members of FieldBase
		/// <summary>
		/// Advances past one input value without writing bytes, which keeps later fields aligned.
		/// </summary>
		protected override void InternalWrite(RawData data, IEnumerator value, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			// Musimy przesunąć się do następnej wartości
			if (!value.MoveNext())
			{
				Log.Error("Za mało danych");
				throw new InvalidDataException();
			}
		}

		protected override void InternalRead(RawData data, IList<object> values, Encoding encoding, IDictionary options, int no)
		{
			// Reading consumes no bytes and stores a fixed placeholder so positions in values stay
			// aligned with the write side.
			values.Add("SkipValue");
		}

		protected override bool InternalIsValid(RawData data, IDictionary options, int no)
		{
			return true;
		}

		protected override void InternalToFormattedString(IEnumerator input, IList<object> inputs, IList<string> outputs, int no)
		{
			// Musimy przesunąć się do następnej wartości
			if (!input.MoveNext())
			{
				Log.Error("Za mało danych");
				throw new InvalidDataException();
			}
			// Dodajemy wartość do zmiennych
			Log.Debug("SkipField adding skip value");
			// Formatting shows the placeholder instead of the skipped input value.
			outputs.Add("SkipValue");
		}
		#endregion
	}
}
