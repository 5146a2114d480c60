using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Communication.Bingo;
using Communication.Core;
using DeviceStandIn;
using Xunit;

namespace LinkTests
{
	/// <summary>
	/// The Bingo family against the stand-in device.
	/// </summary>
	public class BingoTests
	{
		[Fact]
		public void RecognizesTheDeviceByTypeAndFirmware()
		{
			// The type code and firmware string together pick the version; type 99 matches no
			// entry, so recognition yields null.
			Assert.Equal("BINGO HS 3.01", NeoTests.Recognize("Bingo", "13", "BINGO HS 3.01").DisplayName);
			Assert.Equal("PERFEKT 1.01", NeoTests.Recognize("Bingo", "0", "PERFEKT 1.01").DisplayName);
			Assert.Equal("ECR 1.01", NeoTests.Recognize("Bingo", "0", "ECR 1.01").DisplayName);
			Assert.Null(NeoTests.Recognize("Bingo", "99", "BINGO 1.01"));
		}

		[Fact]
		public void ExecutesInMazoviaAndReportsAnUnknownOrder()
		{
			using (StandInDevice device = new StandInDevice("Bingo", "13", "BINGO HS 3.01 Zażółć", null, 0))
			{
				Link link = Bingo301Link.Create();
				List<IList<object>> outputs = new List<IList<object>>();
				// Index 7 of the first output row carries the firmware string, so this checks that
				// the Polish letters survive the link's default encoding in both directions.
				Assert.True(link.Execute("Recognize", null, outputs, NeoTests.Options(device.Port), link.GetDefaultEncoding, null).IsSuccess);
				Assert.Equal(13, outputs[0][0]);
				Assert.Equal("BINGO HS 3.01 Zażółć", outputs[0][7]);

				Order unknown = new Order { Name = "Nieznany", SendFrame = new Frame(new ConstField("#q")) };
				CommResult result = link.Execute(unknown, null, null, NeoTests.Options(device.Port), link.GetDefaultEncoding, null);
				Assert.Equal(CommResultEnum.DeviceStatus, result.Result);
				Assert.Equal("Nieznany rozkaz", result.Status.ToString());
			}
		}

		[Fact]
		public void BadChecksumIsReadAgain()
		{
			TcpListener listener = NeoTests.Silent();
			new Thread(() =>
			{
				using (Socket device = listener.AcceptSocket())
				{
					device.Receive(new byte[64]);
					byte[] data = Encoding.ASCII.GetBytes("#v13/0/0/0/0/0/0/X/");
					// The checksum starts at 0xFF and XORs every payload byte; the first frame
					// carries it with its lowest bit flipped, the second carries it correct, and
					// both go out in one write.
					byte xor = 0xFF;
					foreach (byte b in data)
						xor ^= b;
					string frame = "\u001BR#v13/0/0/0/0/0/0/X/{0:X2}\u001B\\";
					device.Send(Encoding.ASCII.GetBytes(string.Format(frame, xor ^ 1) + string.Format(frame, xor)));
					// Keeps the socket open while the link reads the second frame.
					Thread.Sleep(1000);
				}
			}) { IsBackground = true }.Start();
			try
			{
				Link link = Bingo301Link.Create();
				List<StatusEnum> statuses = new List<StatusEnum>();
				link.OnStatusChange += (sender, args) => statuses.Add(args.Status);
				List<IList<object>> outputs = new List<IList<object>>();
				Assert.True(link.Execute("Recognize", null, outputs, NeoTests.Options(((IPEndPoint)listener.LocalEndpoint).Port), link.GetDefaultEncoding, null).IsSuccess);
				Assert.Equal("X", outputs[0][7]);
				// One checksum failure with a single Send status shows that the link read the next
				// frame rather than sending the request again.
				Assert.Equal(1, statuses.FindAll(s => s == StatusEnum.InvalidCheckSum).Count);
				Assert.Equal(1, statuses.FindAll(s => s == StatusEnum.Send).Count);
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
