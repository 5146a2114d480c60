using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Communication.Core;
using Communication.Neo;
using DeviceStandIn;
using Xunit;

// The links that LinkFactory hands out are shared, and recognition keeps its connection in the
// link, so the test classes that recognize devices do not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LinkTests
{
	/// <summary>
	/// The Neo family against the stand-in device.
	/// </summary>
	public class NeoTests
	{
		internal static TCPCommOptions Options(int port)
		{
			return new TCPCommOptions { IPAddress = IPAddress.Loopback, Port = port };
		}

		internal static DeviceVersion Recognize(string family, string first, string second)
		{
			using (StandInDevice device = new StandInDevice(family, first, second, null, 0))
				return DeviceVersion.RecognizeDevice(Options(device.Port), null);
		}

		[Fact]
		public void RecognizesTheDeviceAndItsLink()
		{
			DeviceVersion neo = Recognize("Neo", "4", "NEO 1.02");
			Assert.Equal("NEO 1.02", neo.DisplayName);
			Assert.IsType<Neo102Link>(LinkFactory.Instance.CreateLink(neo));
			// The display name need not equal the firmware string: type 29 with "NEO XL 3.01" is
			// shown as "NEO XL EJ 3.01".
			Assert.Equal("NEO XL EJ 3.01", Recognize("Neo", "29", "NEO XL 3.01").DisplayName);
			Assert.Null(Recognize("Neo", "99", "NEO 9.99"));
		}

		[Fact]
		public void RemoteLoginAsksForThePassword()
		{
			using (StandInDevice device = new StandInDevice("Neo", "7", "NEO 1.03", "1234", 0))
			{
				// With a password set, a callback that gives no password makes recognition return
				// null.
				Assert.Null(DeviceVersion.RecognizeDevice(Options(device.Port), () => null));
				int asked = 0;
				DeviceVersion version = DeviceVersion.RecognizeDevice(Options(device.Port), () => { asked++; return "1234"; });
				Assert.Equal("NEO 1.03", version.DisplayName);
				Assert.Equal(1, asked);

				// the login lasts for the device, so an order on a later connection is answered
				Link link = Neo103Link.Create();
				List<IList<object>> outputs = new List<IList<object>>();
				Assert.True(link.Execute("StatusGet", null, outputs, Options(device.Port), link.GetDefaultEncoding, null).IsSuccess);
				Assert.Equal(7, outputs[0][0]);
				Assert.Equal("NEO 1.03", outputs[0][11]);
			}
		}

		[Fact]
		public void ExecutesOrdersByName()
		{
			using (StandInDevice device = new StandInDevice("Neo", "4", "NEO 1.02", "1234", 0))
			{
				Link link = Neo102Link.Create();
				List<IList<object>> outputs = new List<IList<object>>();
				CommResult result = link.Execute("RemoteLogin", new List<IList<object>> { new List<object> { "zle" } }, outputs, Options(device.Port), link.GetDefaultEncoding, null);
				Assert.Equal(CommResultEnum.DeviceStatus, result.Result);
				// A wrong password comes back as a device status rather than an error, and its
				// text is the same message the link returns for code 840.
				Assert.Equal("Wymagane logowanie zdalne", result.Status.ToString());
				Assert.Equal("Wymagane logowanie zdalne", link.GetErrorMessage(840));
			}
			// a device without a password answers the other orders
			using (StandInDevice device = new StandInDevice("Neo", "4", "NEO 1.02", null, 0))
			{
				Link link = Neo102Link.Create();
				List<IList<object>> outputs = new List<IList<object>>();
				CommResult result = link.Execute("StatusGet", null, outputs, Options(device.Port), link.GetDefaultEncoding, null);
				Assert.True(result.IsSuccess);
				Assert.Equal(4, outputs[0][0]);
				Assert.Equal("NEO 1.02", outputs[0][11]);

				MemoryStream output = new MemoryStream();
				// The stream overload writes the output as tab-separated text in the ASCII
				// encoding passed last, with numbers right-aligned in five characters.
				result = link.Execute("StatusGet", new MemoryStream(), output, Options(device.Port), link.GetDefaultEncoding, null, Encoding.ASCII);
				Assert.True(result.IsSuccess);
				Assert.StartsWith("    4\t    0\t", Encoding.ASCII.GetString(output.ToArray()));

				result = link.Execute("Brak", null, outputs, Options(device.Port), link.GetDefaultEncoding, null);
				// An order name the link does not define gives OtherError, not a device status,
				// and GetOrderType matches names regardless of case.
				Assert.Equal(CommResultEnum.OtherError, result.Result);
				Assert.Equal(OrderType.Read, link.GetOrderType("statusget"));
				Assert.Equal(OrderType.None, link.GetOrderType("Brak"));
			}
		}

		[Fact]
		public void ReportsStatusAndProgress()
		{
			using (StandInDevice device = new StandInDevice("Neo", "4", "NEO 1.02", null, 0))
			{
				Link link = Neo102Link.Create();
				List<StatusEnum> statuses = new List<StatusEnum>();
				List<ProgressDirection> progress = new List<ProgressDirection>();
				link.OnStatusChange += (sender, args) => statuses.Add(args.Status);
				link.OnProgress += (sender, args) => progress.Add(args.Direction);
				Assert.True(link.Execute("StatusGet", null, new List<IList<object>>(), Options(device.Port), link.GetDefaultEncoding, null).IsSuccess);
				// A successful run reports exactly these five statuses in this order, plus one
				// write progress followed by one read progress.
				Assert.Equal(new[] { StatusEnum.BeginExecution, StatusEnum.Open, StatusEnum.Send, StatusEnum.Receive, StatusEnum.Close }, statuses.ToArray());
				Assert.Equal(new[] { ProgressDirection.Write, ProgressDirection.Read }, progress.ToArray());
			}
		}

		/// <summary>
		/// A listener that accepts connections and never answers.
		/// </summary>
		internal static TcpListener Silent()
		{
			// Port 0 lets the system choose a free port, which callers read back from
			// LocalEndpoint; connections queue in the listener, but nothing reads or answers them.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			return listener;
		}

		[Fact]
		public void SilentDeviceTimesOutAfterTheRetriesAndCanBeInterrupted()
		{
			TcpListener listener = Silent();
			try
			{
				TCPCommOptions options = Options(((IPEndPoint)listener.LocalEndpoint).Port);
				// A short read timeout keeps the retries against the silent listener quick.
				options.ReadTimeout = 200;
				options.MaxRetries = 3;
				Link link = Neo102Link.Create();
				int timeouts = 0;
				link.OnStatusChange += (sender, args) => { if (args.Status == StatusEnum.Timeout) timeouts++; };
				Assert.Equal(CommResultEnum.Timeout, link.Execute("StatusGet", null, new List<IList<object>>(), options, link.GetDefaultEncoding, null).Result);
				Assert.Equal(2, timeouts);

				options.ReadTimeout = 5000;
				// The long read timeout makes sure the interrupt, sent half a second in, is what
				// ends the run rather than a timeout.
				IAsyncResult running = link.BeginExecute("StatusGet", null, null, options, link.GetDefaultEncoding, null, null, null);
				Thread.Sleep(500);
				link.InterruptExecute();
				Assert.Equal(CommResultEnum.UserInterrupt, link.EndExecute(running).Result);
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
