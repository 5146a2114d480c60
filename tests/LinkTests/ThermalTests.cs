using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Communication.Core;
using Communication.Core.Serialization;
using Communication.Thermal;
using DeviceStandIn;
using Xunit;

namespace LinkTests
{
	/// <summary>
	/// The printer links of 005, both chains, against the stand-in device.
	/// </summary>
	public class ThermalTests
	{
		[Fact]
		public void RecognizesPrintersOfBothChains()
		{
			DeviceVersion temo = NeoTests.Recognize("Thermal", "THERMAL PRINTER TEMO", "1.1");
			Assert.Equal("TEMO", temo.Name);
			Assert.Equal(1, temo.MajorVersion);
			Assert.Equal(1, temo.MinorVersion);
			Assert.Equal("THERMAL HS TFEJ 5.1.1", NeoTests.Recognize("Thermal", "THERMAL HS TF EJ", "1.1").DisplayName);

			DeviceVersion fv = NeoTests.Recognize("DF", "THERMAL FV", "4.2");
			Assert.Equal("THERMAL 4.2.2FV", fv.DisplayName);
			Assert.IsType<ThermalFV302Link>(LinkFactory.Instance.CreateLink(fv));
			// The same DF type with firmware 1.1 is recognized as a different device.
			Assert.Equal("GALVARENCASSETTE 1.1", NeoTests.Recognize("DF", "THERMAL FV", "1.1").DisplayName);
			DeviceVersion fvej = NeoTests.Recognize("DF", "THERMAL FV EJ", "5.1");
			Assert.Equal("THERMAL 5.1.1 FVEJ", fvej.DisplayName);
			Assert.IsType<ThermalFVEJ101Link>(LinkFactory.Instance.CreateLink(fvej));

			// every concrete link of the three link assemblies is handed out, the Temo links among them
			List<Type> listed = LinkFactory.Instance.GetSupportedLinks().ConvertAll(link => link.GetType());
			// Every type in the three link assemblies that Link.IsValidLinkType accepts has to
			// appear among the links the factory lists.
			foreach (Type type in new[] { typeof(Communication.Neo.Neo101Link), typeof(Communication.Bingo.Bingo101Link), typeof(Thermal101Link) }
				.SelectMany(link => link.Assembly.GetTypes()).Where(Link.IsValidLinkType))
				Assert.Contains(type, listed);
			DeviceVersion temo11 = LinkFactory.Instance.GetSupportedDevices().Single(device => device.DisplayName == "TEMO 1.1");
			Assert.IsType<Temo101Link>(LinkFactory.Instance.CreateLink(temo11));
		}

		private static byte[] Received(Socket socket)
		{
			byte[] buffer = new byte[256];
			// Takes only the bytes already waiting on the socket, up to 256, and returns an empty
			// array when none have arrived.
			int count = socket.Available > 0 ? socket.Receive(buffer) : 0;
			return new List<byte>(buffer).GetRange(0, count).ToArray();
		}

		[Fact]
		public void InitGoesBeforeEveryOrderNotFlaggedAutoInit()
		{
			TcpListener listener = NeoTests.Silent();
			try
			{
				TCPCommOptions options = NeoTests.Options(((IPEndPoint)listener.LocalEndpoint).Port);
				options.ReadTimeout = 200;
				options.MaxRetries = 2;
				Link link = Thermal101Link.Create();
				// The silent listener never answers, so the run ends in Timeout; the connection
				// the link made waits in the listener's queue and is accepted afterwards to see
				// what was sent.
				Assert.Equal(CommResultEnum.Timeout, link.Execute("VERSION", null, new List<IList<object>>(), options, link.GetDefaultEncoding, null).Result);
				using (Socket device = listener.AcceptSocket())
					Assert.Equal(new byte[] { 0x1B, 0x50, 0x05, 0x46, 0x41, 0x1B, 0x5C }, Received(device));

				Order order = new Order { Name = "Auto", Type = OrderType.Execute | OrderType.AutoInit, SendFrame = new Frame(new ConstField("VR")) };
				Assert.Equal(CommResultEnum.Timeout, link.Execute(order, null, null, options, link.GetDefaultEncoding, null).Result);
				using (Socket device = listener.AcceptSocket())
					Assert.Equal("\u001BPVR", Encoding.ASCII.GetString(Received(device), 0, 4));
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void LinkFromACallersSerializerRunsItsVersionOrder()
		{
			using (StandInDevice device = new StandInDevice("Thermal", "THERMAL", "1.1", null, 0))
			{
				// Builds the link through a serializer the test obtains for the thermal link
				// assembly.
				Link link = Thermal101Link.Create(XmlLinkSerializerFactory.Instance.GetSerializer(typeof(Link), typeof(Thermal101Link).Assembly));
				List<IList<object>> outputs = new List<IList<object>>();
				Assert.True(link.Execute("VERSION", null, outputs, NeoTests.Options(device.Port), link.GetDefaultEncoding, null).IsSuccess);
				Assert.Equal(new List<object> { "THERMAL", "1.1" }, outputs[0]);
			}
		}

		[Fact]
		public void DFFrameReadsATokenAndFieldsInAnyOrder()
		{
			DFFrame frame = new DFFrame { FieldNames = new[] { "ab", "cd" }, Fields = new FieldBase[] {
				new DataField(new StringField(3) { XmlHexSuffix = "00" }), new DataField(new StringField(3) { XmlHexSuffix = "00" }) } };
			RawData data = new RawData();
			data.Append(Encoding.ASCII.GetBytes("\u000E0012cdxy\0"));
			var options = new System.Collections.Specialized.ListDictionary();
			// After the 0x0E byte, the digits 0012 are read as token 12 into the options; the
			// field named "cd" then reads "xy" up to its 00 suffix, and the absent "ab" adds
			// nothing.
			Assert.Equal(new List<object> { "xy" }, frame.Read(data, Encoding.ASCII, options));
			Assert.Equal(12, options[DFFrame.TokenOption]);
		}

		[Fact]
		public void UnknownDFOrderGetsAFrameErrorNamingOrderAndField()
		{
			using (StandInDevice device = new StandInDevice("DF", "THERMAL FV", "4.2", null, 0))
			{
				Link link = DF101Link.Create();
				// the request's CRC is 0E0B, which must still go out as four digits
				Order order = new Order { Name = "nieznany", SendFrame = new Frame(new ConstField("nieznany"), new ConstField { XmlHexValue = "00" },
					new DFFrame { FieldNames = new[] { "xy" }, Fields = new FieldBase[] { new DataField(new StringField(10) { XmlHexSuffix = "00" }) } }) };
				CommResult result = link.Execute(order, new ListDataAdapter(new List<IList<object>> { new List<object> { "1" } }), null,
					NeoTests.Options(device.Port), link.GetDefaultEncoding, null);
				// The device answers the unknown order with a DFFrameError, whose text names both
				// the order and its field.
				Assert.Equal(CommResultEnum.DeviceStatus, result.Result);
				Assert.IsType<DFFrameError>(result.Status);
				Assert.Equal("[1]-ERROR reported in order (nieznany), in field (xy)", result.Status.ToString());
			}
		}
	}
}
