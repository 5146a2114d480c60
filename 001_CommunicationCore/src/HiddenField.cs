/*
 * Stands for an input value that has no bytes in the frame. Writing consumes one input value and
 * appends nothing, while formatting consumes one and adds its text to outputs. Validation always
 * passes without moving the index, and reading throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Communication.Core
{
	public class HiddenField : FieldBase
	{
		#region implemented abstract members of FieldBase
		/// <summary>
		/// Consumes one input value so the enumerator stays aligned with later fields, even though
		/// nothing is written. An exhausted enumerator throws.
		/// </summary>
		protected override void InternalWrite(RawData data, IEnumerator value, IList<object> values, 
		                                      Encoding encoding, IDictionary options, int no)
		{
			// Musimy przesunąć się do następnej wartości
			if (!value.MoveNext())
			{
				Log.Error("Za mało danych");
				throw new InvalidDataException();
			}
		}

		protected override void InternalRead(RawData data, IList<object> values, 
		                                     Encoding encoding, IDictionary options, int no)
		{
			throw new System.NotSupportedException();
		}

		protected override bool InternalIsValid(RawData data, IDictionary options, int no)
		{
			return true;
		}

		protected override void InternalToFormattedString(IEnumerator input, IList<object> inputs, 
		                                                  IList<string> outputs, int no)
		{
			// Musimy przesunąć się do następnej wartości
			if (!input.MoveNext())
			{
				Log.Error("Za mało danych");
				throw new InvalidDataException();
			}
			// Dodajemy wartość do zmiennych
			Log.Debug("HiddenField adding value");
			// Formatting keeps the hidden value visible as text even though Write emits no bytes
			// for it.
			outputs.Add(input.Current.ToString());
		}
		#endregion
	}
}
