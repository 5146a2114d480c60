using System.Collections.Generic;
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
				Assert.True(link.Execute("Recognize", null, outputs, NeoTests.Options(device.Port), link.GetDefaultEncoding, null).IsSuccess);
				Assert.Equal(13, outputs[0][0]);
				Assert.Equal("BINGO HS 3.01 Zażółć", outputs[0][7]);

				Order unknown = new Order { Name = "Nieznany", SendFrame = new Frame(new ConstField("#q")) };
				CommResult result = link.Execute(unknown, null, null, NeoTests.Options(device.Port), link.GetDefaultEncoding, null);
				Assert.Equal(CommResultEnum.DeviceStatus, result.Result);
				Assert.Equal("Nieznany rozkaz", result.Status.ToString());
			}
		}
	}
}
