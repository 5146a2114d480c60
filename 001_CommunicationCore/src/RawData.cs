using System;

namespace Communication.Core
{
	/// <summary>
	/// 	Data container which holds the record data
	/// </summary>
	public class RawData
	{
		/// <summary>
		/// Requested capacities below this are raised to it, so the buffer is never smaller than
		/// 128 bytes and doubling always starts from a non-zero size.
		/// </summary>
		const int MIN_SIZE = 0x80; // 128 bytes
		const int DEFAULT_SIZE = 0x800; // 2 KB

		byte[] data;
		int count;
		int index;
		int size;

		/// <summary>
		/// 	Gets the data buffer (capacity = Size)
		/// </summary>
		public byte[] Data
		{
			get { return data; }
		}

		/// <summary>
		/// 	Gets or sets byte at specified index
		/// </summary>
		/// <param name="index">Index of the byte</param>
		/// <returns>Value of the byte at specified index</returns>
		public byte this[int index]
		{
			get { return data[index]; }
			set { data[index] = value; }
		}

		/// <summary>
		/// 	Gets or sets number of bytes inserted into the buffer
		/// </summary>
		public int Count
		{
			get { return count; }
			set { count = value; }
		}

		/// <summary>
		/// 	Gets or sets the index of the next byte to be read
		/// </summary>
		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		/// <summary>
		/// 	Gets number of bytes the buffer can hold
		/// </summary>
		public int Size
		{
			get { return size; }
		}

		/// <summary>
		/// 	[Read-only] Numer of bytes available to be read
		/// </summary>
		public int BytesToRead
		{
			get { return count - index; }
		}

		/// <summary>
		/// Free bytes after the inserted data; zero when Count equals Size.
		/// </summary>
		protected int SpaceLeft
		{
			get { return size - count; }
		}

		/// <summary>
		/// 	Constructor
		/// </summary>
		/// <param name="maxSize">Initial capacity</param>
		public RawData(int maxSize)
		{
			// Also covers zero and negative requests, which would otherwise make doubling in
			// AssureSpace loop forever on a zero size.
			if (maxSize < MIN_SIZE)
				maxSize = MIN_SIZE;
			data = new byte[maxSize];
			size = maxSize;
			Clear();
		}

		public RawData()
			: this(DEFAULT_SIZE)
		{
		}

		/// <summary>
		/// 	Ensures that there is enough space in the buffer reallocating (doubling) buffer capacity if needed
		/// </summary>
		/// <param name="count">Required space at the end of the buffer</param>
		protected void AssureSpace(int count)
		{
			// The argument is an absolute end position, not an extra amount; callers pass
			// destIndex + count.
			if (size >= count)
				return;
			// Doubles until the end position fits, e.g. size 128 and end 300 gives 256 then 512.
			while (size < count)
				size *= 2;
			// Array.Resize keeps the existing bytes, so data already inserted survives the growth.
			Array.Resize(ref data, size);
		}

		/// <summary>
		/// 	Packs the buffer (removes the bytes already read)
		/// </summary>
		public void Pack()
		{
			// Math.Max guards against Index having been set past Count through the public setter,
			// which would make BytesToRead negative.
			Count = Math.Max(0, BytesToRead);
			// Array.Copy handles the overlapping source and destination correctly, moving unread
			// bytes to the front.
			Array.Copy(Data, Index, Data, 0, Count);
			// Only the read index is reset; Count was already set to the number of bytes kept.
			Reset();
		}

		/// <summary>
		/// 	Inserts bytes to the buffer
		/// </summary>
		/// <param name="data">Byte values to be inserted</param>
		/// <param name="srcIndex">Index of the first byte value to be inserted</param>
		/// <param name="count">Count of the bytes to be inserted</param>
		/// <param name="destIndex">Index in the buffer to insert at</param>
		public void Insert(byte[] data, int srcIndex, int count, int destIndex)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			// The srcIndex check below also catches this, so a too-long count is reported here
			// first under its own name.
			if (count > data.Length)
				throw new ArgumentException("length");
			if (srcIndex < 0 || srcIndex + count > data.Length)
				throw new ArgumentException("srcIndex+length");
			if (destIndex < 0)
				throw new ArgumentException("destIndex");

			// Writing past Count is allowed, so any gap between the old Count and destIndex keeps
			// whatever bytes the buffer held there.
			AssureSpace(destIndex + count);
			// Buffer.BlockCopy should be faster than Array.Copy for bytes
			Buffer.BlockCopy(data, srcIndex, this.data, destIndex, count);
			// Inserting inside existing data overwrites it and leaves Count unchanged; Count only
			// grows when the write ends past it.
			this.count = Math.Max(Count, destIndex + count);
		}

		/// <summary>
		/// 	Inserts an array of bytes to the buffer
		/// </summary>
		/// <param name="data">Byte values to be inserted</param>
		/// <param name="destIndex">Index in the buffer to insert at</param>
		public void Insert(byte[] data, int destIndex)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			Insert(data, 0, data.Length, destIndex);
		}

		/// <summary>
		/// 	Apppends another raw record data to the end of the buffer
		/// </summary>
		/// <param name="rawData">A RawData to append</param>
		public void Append(RawData rawData)
		{
			Append(rawData.Data, 0, rawData.Count);
		}

		/// <summary>
		/// 	Apppends an array of bytes to the end of the buffer
		/// </summary>
		/// <param name="data">Byte values to be appended</param>
		public void Append(byte[] data)
		{
			Append(data, 0, data.Length);
		}

		/// <summary>
		/// 	Appends a number of bytes to the end of the buffer
		/// </summary>
		/// <param name="data">Byte values to be appended</param>
		/// <param name="srcIndex">Index of the first byte value to be appended</param>
		/// <param name="count">Count of the bytes to be appended</param>
		public void Append(byte[] data, int srcIndex, int count)
		{
			// Appending is inserting at Count, so the data goes straight after the last inserted
			// byte.
			Insert(data, srcIndex, count, this.count);
		}

		/// <summary>
		/// 	Calculates how many bytes from the buffer can be read (taking available buffer space into account)
		/// </summary>
		/// <param name="length">Number of bytes requested to be read</param>
		/// <returns>
		/// 	Number of bytes that can be read. If less than length then there are insufficient number of bytes
		/// </returns>
		public int CanRead(int length)
		{
			// Never exceeds the unread bytes; a negative result is possible if Index was set
			// beyond Count.
			return Math.Min(length, count - index);
		}

		/// <summary>
		/// 	Extracts the next bytes from the buffer simply moving the index forward
		/// </summary>
		/// <param name="length">Number of bytes to be moved (if less than CanRead(length) then there are insufficient number of bytes)</param>
		/// <returns>Number of bytes read</returns>
		public int Read(int length)
		{
			length = CanRead(length);
			// Advances only by what is available, so a short read leaves Index at Count rather
			// than beyond it.
			index += length;
			return length;
		}

		/// <summary>
		/// 	Resets the buffer
		/// </summary>
		public void Clear()
		{
			// Contents are not zeroed; old bytes stay in Data and are reached again only through
			// the indexer or Data.
			count = 0;
			index = 0;
		}

		/// <summary>
		/// 	Resets the read index
		/// </summary>
		public void Reset()
		{
			index = 0;
		}

		#region Aligned read/write

		/// <summary>
		/// 	Appends byte values to the buffer. Fills if length > source.Length with fillByte giving the specified length 
		/// 	aligning to the left (prefix filling) or to the right (postfix filling). 
		/// 	Restores length > Length, aligning to the left (taking into account only the non-fillByte values at the beginning of the data) 
		/// 	or to the right (taking into account only the non-fillByte values at the end of the data).
		/// </summary>
		/// <param name="source">Source data</param>
		/// <param name="alignment">Alignment</param>
		/// <param name="length">Specified length of the data, filling will performed if needed</param>
		/// <param name="fillByte">Byte value to be used for filling</param>
		public void Write(byte[] source, Alignment alignment, int length, byte fillByte)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			if (length < 0)
				throw new ArgumentOutOfRangeException("length", "Length must not be negative");

			// k is the number of fill bytes; e.g. length 6 and a 4-byte source give 2 fill bytes.
			int k = length - source.Length;
			if (k < 0)
				throw new ArgumentException("Source data too long", "source");

			// Right alignment writes the fill first so the value ends at the field's last byte,
			// e.g. "  42"; left alignment fills after it, "42  ".
			if (alignment == Alignment.AlignRight)
				FillByte(fillByte, k);
			Append(source);
			if (alignment == Alignment.AlignLeft)
				FillByte(fillByte, k);
		}

		/// <summary>
		/// 	Reads specified number of bytes aligned left or right. If length > BytesToRead then
		/// 	an InvalidDataException is thrown unless the default alignment is given. Reads specified number of values 
		/// 	from the specified side leaving the fillByte values on the other side.
		/// </summary>
		/// <param name="alignment">Expected alignment</param>
		/// <param name="length">Length to be read</param>
		public byte[] Read(Alignment alignment, int length, byte fillByte)
		{
			int l = Math.Min(length, BytesToRead);
			// Only the default alignment tolerates a short buffer; any other alignment treats
			// missing bytes as corrupt data.
			if (l < length && alignment != default(Alignment))
				throw new InvalidDataException();

			int iFirst = Index, iLast = Index + l - 1;

			switch (alignment)
			{
				case Alignment.AlignLeft:
					// Left-aligned data had its fill appended, so trailing fill bytes are trimmed;
					// if every byte is fill the result is empty.
					while (iFirst <= iLast && data[iLast] == fillByte)
						iLast--;
					break;
				case Alignment.AlignRight:
					// Right-aligned data had its fill prepended, so leading fill bytes are
					// skipped.
					while (iFirst <= iLast && data[iFirst] == fillByte)
						iFirst++;
					break;
			}
			// The trimmed value is copied before the index moves, yet the index still advances by
			// the full field length including the fill.
			byte[] value = new byte[iLast - iFirst + 1];
			Array.Copy(data, iFirst, value, 0, value.Length);

			Read(l);
			return value;
		}

		#endregion

		#region Align & Skip functions

		/// <summary>
		/// 	Fills the buffer with a specified value
		/// </summary>
		/// <param name="value">A value to fill with</param>
		/// <param name="times">Number of times to write the value</param>
		public void FillByte(byte value, int times)
		{
			if (times < 0)
				throw new ArgumentOutOfRangeException("times", "Times must not be negative");

			// A zero count appends nothing; the local array shadows the data field on purpose of
			// building the fill block.
			byte[] data = new byte[times];
			for (int i = 0; i < times; i++)
				data[i] = value;
			Append(data);
		}

		/// <summary>
		/// 	Check if there are the specified values at the specified index
		/// </summary>
		/// <param name="index">Index of the first value</param>
		/// <param name="value">Values to be checked</param>
		/// <returns>True if buffer contains the specified values starting from the specified index, false otherwise</returns>
		protected bool StartsWith(int index, byte[] value)
		{
			// Bytes beyond Count are never compared, so a marker crossing the end of the inserted
			// data does not match.
			if (index + value.Length > Count)
				return false;
			for (int i = 0; i < value.Length; i++)
				if (data[index + i] != value[i])
					return false;
			return true;
		}

		/// <summary>
		/// 	Check if the buffer contains the specified values starting at current position
		/// </summary>
		/// <param name="value">Values to be checked</param>
		/// <returns>True if buffer contains the specified values</returns>
		public bool StartsWith(byte[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			return StartsWith(Index, value);
		}

		/// <summary>
		/// 	Check if the buffer contains the specified values at its end
		/// </summary>
		/// <param name="value">Values to be checked</param>
		/// <returns>True if buffer ends with the specified byte values, false otherwise</returns>
		public bool EndsWith(byte[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			if (value.Length > Count)
				return false;
			// Matching from Count minus the marker length checks the tail of the inserted data,
			// ignoring the read index.
			return StartsWith(Count - value.Length, value);
		}

		/// <summary>
		/// 	Skips the record data bytes to the specified marker (value will be added to index)
		/// </summary>
		/// <param name="value">Marker to skip to</param>
		/// <returns>True if the buffer actually contains the specified values, false otherwise</returns>
		public bool SkipData(byte[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			if (StartsWith(value))
			{
				// The index moves past the marker only on a match; otherwise it stays put.
				Read(value.Length);
				return true;
			}
			return false;
		}

		/// <summary>
		///		overload
		/// </summary>
		public int IndexOf(byte[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			// The last start at which the whole marker still fits inside Count.
			return IndexOf(Index, value, Count - value.Length);
		}

		/// <summary>
		/// 	Searches for the specified byte values, starting at the specified position,
		/// 	searching until the end of the buffer
		/// </summary>
		/// <param name="startIndex">Index to start searching at</param>
		/// <param name="value">Byte values to be searched</param>
		/// <returns>Index of the specified byte values, -1 if not found</returns>
		public int IndexOf(int startIndex, byte[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			return IndexOf(startIndex, value, Count - value.Length);
		}

		/// <summary>
		/// 	Searches for the specified values, starting at the specified position,
		/// 	searching until the 'lastPossible' index in the buffer
		/// </summary>
		/// <param name="startIndex">Index to start searching at</param>
		/// <param name="value">Byte values to be searched</param>
		/// <param name="lastPossible">Index to end the search at (not included in the search range)</param>
		/// <returns>Index of the specified byte values, -1 if not found</returns>
		public int IndexOf(int startIndex, byte[] value, int lastPossible)
		{
			if (startIndex < 0)
				throw new ArgumentException("startIndex");
			if (value == null)
				throw new ArgumentNullException("value");
			// Also covers a marker longer than the data, where the limit becomes negative.
			if (lastPossible < startIndex)
				return -1;

			// The caller's limit is clamped so no candidate position lets the marker run past
			// Count.
			lastPossible = Math.Min(lastPossible, Count - value.Length);
			for (int i = startIndex; i <= lastPossible; i++)
				if (StartsWith(i, value))
					return i;
			return -1;
		}

		/// <summary>
		/// 	Searches for the specified values, staring at the specified position,
		/// 	searching until the 'firstPossible' index in the buffer
		/// </summary>
		/// <param name="endIndex">Index to end searching at (not included in the search range)</param>
		/// <param name="value">Values to be searched</param>
		/// <param name="firstPossible">Index to start the search at (first value will be included in the search range)</param>
		/// <returns>Byte values index. If values are not not found -1 is returned.</returns>
		public int LastIndexOf(int endIndex, byte[] value, int firstPossible)
		{
			if (endIndex < 0)
				throw new ArgumentException("endIndex");
			if (value == null)
				throw new ArgumentNullException("value");
			// The search runs backwards from endIndex, so a start position above it is an invalid
			// range rather than just an empty one.
			if (firstPossible > endIndex)
				throw new ArgumentOutOfRangeException("firstPossible");

			// Negative lower bounds are clamped to the buffer start instead of rejected.
			firstPossible = Math.Max(firstPossible, 0);
			for (int i = endIndex; i >= firstPossible; i--)
				if (StartsWith(i, value))
					return i;
			return -1;
		}
		/// <summary>
		/// 	overload
		/// </summary>
		public int LastIndexOf(int endIndex, byte[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			// The backward search stops at the read index, so already-read bytes are not searched.
			return LastIndexOf(endIndex, value, Index);
		}

		#endregion

		public override string ToString()
		{
			// Only the unread bytes are shown.
			return LoggerHelper.ToString(Data, Index, BytesToRead);
		}
	}
}
