using Common;
using Xunit;

namespace Common.Tests
{
	public class TelegramTests
	{
		[Fact]
		public void UpdateTelegramCRC_FramesModbusRequest()
		{
			byte[] data=new byte[]{0x01,0x03,0x00,0x00,0x00,0x01,0,0};
			Telegram.UpdateTelegramCRC(data);
			Assert.Equal(0x84,data[6]);
			Assert.Equal(0x0A,data[7]);
			Assert.True(Telegram.VerifyTelegramCRC(data));
			data[3]^=0x01;
			Assert.False(Telegram.VerifyTelegramCRC(data));
		}
	}
}
