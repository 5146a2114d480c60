/*
 * Checks the core building blocks one at a time: checksums, packing over a byte connection, fields
 * and frames over RawData, text adapters, command results, the Mazovia encoding and which files an
 * update fetches. All input is built in memory, and the only connection is BufferCommImp, which
 * serves a fixed byte array and records what is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using ApplicationUpdate;
using Communication.Core;
using Xunit;

namespace LinkTests
{
	/// <summary>
	/// The rules that the core classes carry.
	/// </summary>
	public class CoreTests
	{
		private static readonly Encoding Ascii = Encoding.ASCII;

		/// <summary>
		/// A CRC16CCITT checksum written as four hex digits with leading zeros.
		/// </summary>
		private class Crc : CRC16CCITT
		{
			public Crc() : base(new IntField(4) { IntBase = 16, LeadingZeros = true }) { }
		}

		[Fact]
		public void ChecksumsAreWrittenAndChecked()
		{
			RawData data = new RawData();
			data.Append(Ascii.GetBytes("123456789"));
			new Crc().WriteCheckSum(data, 0, 9, Ascii);
			Assert.Equal("12345678931C3", Ascii.GetString(data.Data, 0, data.Count));

			XorCheckSum xor = new XorCheckSum(new IntField(2) { IntBase = 16, LeadingZeros = true });
			data.Clear();
			data.Append(new byte[] { 0x01, 0x02 });
			xor.WriteCheckSum(data, 0, 2, Ascii);
			// 0x01 XOR 0x02 is 0x03, and the sum starts at 0xFF, so 0xFF XOR 0x03 gives "FC",
			// written right after the data at offset 2.
			Assert.Equal("FC", Ascii.GetString(data.Data, 2, 2));
			// Index is set to 2, where the written checksum sits, before each IsValid call over
			// the data range 0 to 2.
			data.Index = 2;
			Assert.True(xor.IsValid(data, 0, 2, Ascii));
			data[0] = 0x03;
			data.Index = 2;
			// With the first byte now 0x03 the sum becomes 0xFF XOR 0x01 = 0xFE, which no longer
			// matches the stored "FC".
			Assert.False(xor.IsValid(data, 0, 2, Ascii));
		}

		/// <summary>
		/// A connection that reads from a fixed byte array and records what is written.
		/// </summary>
		private class BufferCommImp : CommImp
		{
			private readonly MemoryStream input;
			public readonly MemoryStream Written = new MemoryStream();
			public BufferCommImp(params byte[] input) { this.input = new MemoryStream(input); }
			public override bool IsOpen { get { return true; } }
			public override CommOptions Options { get { return null; } }
			public override int ReadTimeout { get; set; }
			public override void Open() { }
			public override void Close() { }
			public override void Interrupt() { }
			public override void DiscardInBuffer() { }
			/// <summary>
			/// Reads come from the fixed input, and MemoryStream.Read returns 0 once it runs out.
			/// </summary>
			protected override int RawRead(byte[] buffer, int offset, int count) { return input.Read(buffer, offset, count); }
			protected override void RawWrite(byte[] buffer, int offset, int count) { Written.Write(buffer, offset, count); }
		}

		[Fact]
		public void PacksAreEscapedAndFoundAfterGarbage()
		{
			BufferCommImp comm = new BufferCommImp();
			comm.WritePack(new byte[] { 0x41, 0x02, 0x10, 0x03 }, 0, 4, 0x02, 0x03, 0x10);
			// Start 0x02 and end 0x03 frame the pack, and each payload byte equal to the start,
			// end or escape byte 0x10 is preceded by the escape, so 41 02 10 03 becomes 41 10 02
			// 10 10 10 03.
			Assert.Equal(new byte[] { 0x02, 0x41, 0x10, 0x02, 0x10, 0x10, 0x10, 0x03, 0x03 }, comm.Written.ToArray());

			byte[] buffer = new byte[16];
			comm = new BufferCommImp(0x41, 0x03, 0x02, 0x41, 0x10, 0x02, 0x10, 0x03, 0x03);
			// The leading 41 03 comes before any start byte and is skipped; the escaped 02 and 03
			// come back as plain bytes, giving three.
			Assert.Equal(3, comm.ReadPack(buffer, 0, 0x02, 0x03, 0x10));
			Assert.Equal(new byte[] { 0x41, 0x02, 0x03 }, new ArraySegment<byte>(buffer, 0, 3));

			comm = new BufferCommImp(0x1B, 0x1B, 0x52, 0x41, 0x1B, 0x1B, 0x5C);
			// Markers may be two bytes long; the stray 1B before the start is skipped, and the 1B
			// just ahead of the end marker stays in the payload.
			Assert.Equal(2, comm.ReadPack(buffer, 0, new byte[] { 0x1B, 0x52 }, new byte[] { 0x1B, 0x5C }));
			Assert.Equal(new byte[] { 0x41, 0x1B }, new ArraySegment<byte>(buffer, 0, 2));

			comm = new BufferCommImp(0x02, 0x41);
			// The input ends before any end byte, so ReadPack throws instead of returning a
			// partial pack.
			Assert.Throws<CommClosedException>(() => comm.ReadPack(buffer, 0, 0x02, 0x03, 0x10));
		}

		[Fact]
		public void MultiplicityRepeatsTheField()
		{
			Frame frame = new Frame(new ConstField("#"), new DataField(new IntField(2) { LeadingZeros = true }) { Multiplicity = 3 });
			RawData data = new RawData();
			frame.Write(data, new List<object> { 1, 2, 3 }, Ascii, new ListDictionary());
			// Multiplicity 3 writes three values through the same two-digit field, so 1, 2, 3
			// become 01 02 03.
			Assert.Equal("#010203", Ascii.GetString(data.Data, 0, data.Count));
			Assert.Equal(new List<object> { 1, 2, 3 }, frame.Read(data, Ascii, new ListDictionary()));

			data.Clear();
			// Fewer values than the multiplicity is a data error on write.
			Assert.Throws<Communication.Core.InvalidDataException>(() => frame.Write(data, new List<object> { 1, 2 }, Ascii, new ListDictionary()));
		}

		[Fact]
		public void FieldsReadWhatTheyWrite()
		{
			RawData data = new RawData();
			IntField bits = new IntField(8) { IntBase = 2, LeadingZeros = true };
			bits.Write(data, 5, Ascii);
			// Base 2 with leading zeros pads 5, binary 101, to eight digits.
			Assert.Equal("00000101", Ascii.GetString(data.Data, 0, data.Count));
			Assert.Equal(5, bits.Read(data, Ascii));

			// a suffixed last field may come without its suffix, up to its full width
			data.Clear();
			data.Append(Ascii.GetBytes("abc"));
			Assert.Equal("abc", new StringField(3) { XmlHexSuffix = "00" }.Read(data, Ascii));
		}

		[Fact]
		public void SwitchFramesPickTheirCase()
		{
			Frame frame = new Frame(new DataField(new IntField(1)), new SwitchFrame { CaseValues = new[] { "0", "1, 2" },
				CaseFields = new[] { new Frame(), new Frame(new DataField(new StringField(2))) } });
			RawData data = new RawData();
			data.Append(Ascii.GetBytes("2ab"));
			// The first field reads 2, which is listed in the second case value "1, 2", so that
			// case reads the two-character string.
			Assert.Equal(new List<object> { 2, "ab" }, frame.Read(data, Ascii, new ListDictionary()));

			SwitchForwardFrame forward = new SwitchForwardFrame { CaseValues = new[] { "A", "B" }, CaseFields = new[] {
				new Frame(new ConstField("A"), new DataField(new IntField(1))), new Frame(new ConstField("B"), new DataField(new StringField(2))) } };
			data.Clear();
			data.Append(Ascii.GetBytes("Bxy"));
			List<object> values = new List<object>(forward.Read(data, Ascii, new ListDictionary()));
			// With no selector field, the case is the one whose leading constant matches, here
			// "B", and its index 1 comes first in the values.
			Assert.Equal(new List<object> { 1, "xy" }, values);
			data.Clear();
			forward.Write(data, values, Ascii, new ListDictionary());
			// Writing takes that leading 1 back as the case choice and puts out the "B" constant
			// again.
			Assert.Equal("Bxy", Ascii.GetString(data.Data, 0, data.Count));
		}

		[Fact]
		public void TextAdaptersUseALineARowAndTabs()
		{
			MemoryStream stream = new MemoryStream(Ascii.GetBytes("1\tab\n2\tcd\n"));
			using (TextStreamDataReader reader = new TextStreamDataReader(stream, Ascii))
			{
				Assert.Equal(new List<object> { "1", "ab" }, reader.Read());
				Assert.Equal(new List<object> { "2", "cd" }, reader.Read());
				// Each line becomes one row split at tabs, and null marks the end of the stream.
				Assert.Null(reader.Read());
			}

			stream = new MemoryStream();
			using (TextStreamDataWriter writer = new TextStreamDataWriter(stream, Ascii))
				writer.Add(new List<object> { 7, "x" }, new Frame(new DataField(new IntField(3) { LeadingZeros = true }), new DataField(new StringField(3))));
			// Values are formatted by the frame's fields, so 7 becomes "007" and "x" is padded to
			// three characters; they are joined by a tab and the row ends with
			// Environment.NewLine.
			Assert.Equal("007\tx  " + Environment.NewLine, Ascii.GetString(stream.ToArray()));
		}

		private struct Status : IDeviceStatus
		{
			public bool IsSuccess { get; set; }
			public bool IsRemoteLoginActive { get { return false; } }
			public bool MaySkipOnRead() { return false; }
		}

		[Fact]
		public void DeviceStatusResultSucceedsWithTheStatus()
		{
			Assert.True(CommResult.GetDeviceStatus(new Status { IsSuccess = true }).IsSuccess);
			// A device-status result succeeds exactly when its status does, while an error result
			// never succeeds.
			Assert.False(CommResult.GetDeviceStatus(new Status { IsSuccess = false }).IsSuccess);
			Assert.False(CommResult.GetError("x").IsSuccess);
		}

		[Fact]
		public void MazoviaRoundTrip()
		{
			byte[] bytes = MazoviaEncoding.Instance.GetBytes("Łódź Ąę");
			Assert.Equal(new byte[] { 0x9C, 0xA2, 0x64, 0xA6, 0x20, 0x8F, 0x91 }, bytes);
			Assert.Equal("Łódź Ąę", MazoviaEncoding.Instance.GetString(bytes));
		}

		[Fact]
		public void UpdateFetchesMissingAndChangedFilesButNotChangedConfig()
		{
			ApplicationDescription local = new ApplicationDescription { Files = new[] {
				new FileDescription { FilePath = "a.dll", Hash = "1" },
				new FileDescription { FilePath = "b.dll", Hash = "1" },
				new FileDescription { FilePath = "c.config", Hash = "1", IsConfigFile = true } } };
			ApplicationDescription server = new ApplicationDescription { Files = new[] {
				new FileDescription { FilePath = "a.dll", Hash = "1" },
				new FileDescription { FilePath = "b.dll", Hash = "2" },
				new FileDescription { FilePath = "c.config", Hash = "2", IsConfigFile = true },
				new FileDescription { FilePath = "d.xml", Hash = "1", IsConfigFile = true } } };
			List<FileDescription> files = UpdateHelper.GetFilesToDownload(local, server);
			// Same-hash a.dll is skipped, changed b.dll is fetched, changed c.config is left alone
			// as a config file, and d.xml is fetched because it is missing locally, although it is
			// a config file.
			Assert.Equal(new[] { "b.dll", "d.xml" }, files.ConvertAll(f => f.FilePath));
		}
	}
}
