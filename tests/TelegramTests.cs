/*
 * Checks Telegram's framing helpers: the Modbus CRC stored low byte first and verified over a
 * whole array or over a span given by offset and length, the XOR checksum in the last byte with an
 * offset that skips a HART preamble, and the hex log text.
 */
using System.Collections.Generic;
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
			// The CRC 0x0A84 is stored low byte first.
			Assert.Equal(0x84,data[6]);
			Assert.Equal(0x0A,data[7]);
			Assert.True(Telegram.VerifyTelegramCRC(data));
			// A single flipped bit fails verification.
			data[3]^=0x01;
			Assert.False(Telegram.VerifyTelegramCRC(data));
		}

		[Fact]
		public void CRC_OffsetAndEnforcedLen_CountOnlyTheTelegram()
		{
			// Two bytes before the telegram and one after it, in a receive buffer.
			byte[] buffer=new byte[]{0x55,0x55,0x01,0x03,0x00,0x00,0x00,0x01,0x84,0x0A,0x77};
			Assert.Equal(0x0A84,Telegram.CalculateTelegramCRC(2,buffer,8));
			Assert.True(Telegram.VerifyTelegramCRC(2,buffer,8));
			// Without a length the trailing 0x77 counts as part of the telegram, so verification
			// fails, and so does a length of 10.
			Assert.False(Telegram.VerifyTelegramCRC(2,buffer));
			Assert.False(Telegram.VerifyTelegramCRC(2,buffer,10));

			byte[] head=new byte[]{0x01,0x03,0x00,0x00,0x00,0x01,0x84,0x0A,0x77};
			Assert.Equal(0x0A84,Telegram.CalculateTelegramCRC(head,8));
			Assert.True(Telegram.VerifyTelegramCRC(head,8));
			Assert.False(Telegram.VerifyTelegramCRC(head));
			Assert.False(Telegram.VerifyTelegramCRC(head,10));
			// Null and one-byte arrays fail verification instead of throwing.
			Assert.False(Telegram.VerifyTelegramCRC(null));
			Assert.False(Telegram.VerifyTelegramCRC(new byte[]{0x01}));
		}

		[Fact]
		public void Checksum_XorsAllButLastByte_SkippingHartPreamble()
		{
			byte[] data=new byte[]{0x12,0x34,0x0F,0};
			Telegram.UpdateTelegramChecksum(data);
			// The checksum is the XOR of every byte before the last.
			Assert.Equal(0x12^0x34^0x0F,data[3]);
			Assert.True(Telegram.VerifyTelegramChecksum(data));
			data[1]=0x35;
			Assert.False(Telegram.VerifyTelegramChecksum(data));

			byte[] hart=new byte[]{0xFF,0xFF,0xFF,0x12,0x34,0};
			Telegram.UpdateTelegramChecksum(3,hart);
			Assert.Equal(0x12^0x34,hart[5]);
			Assert.True(Telegram.VerifyTelegramChecksum(3,hart));
			// Without the offset the 0xFF preamble bytes enter the XOR and the check fails.
			Assert.False(Telegram.VerifyTelegramChecksum(hart));
			// An empty array, or an offset that covers the whole array, fails.
			Assert.False(Telegram.VerifyTelegramChecksum(new byte[0]));
			Assert.False(Telegram.VerifyTelegramChecksum(2,new byte[]{0xFF,0xFF}));
		}

		[Fact]
		public void LogTelegram_WritesCountAndHexBytes()
		{
			byte[] data=new byte[]{0x01,0xAB,0x7F,0x00};
			Assert.Equal("TX 4 bytes: 01 AB 7F 00",Telegram.LogTelegram("TX ",data));
			Assert.Equal("TX 2 bytes: AB 7F",Telegram.LogTelegram("TX ",data,1,2));
			// A list logged from index 1 gives the remaining three bytes.
			Assert.Equal("RX 3 bytes: AB 7F 00",Telegram.LogTelegram("RX ",new List<byte>(data),1));
			// A string is logged as its character codes, CR and LF included.
			Assert.Equal("RX 3 bytes: 41 0D 0A",Telegram.LogTelegram("RX ","A\r\n"));
		}
	}
}
