/*
 * Checks how OptoTelegramRaw parses the tab-separated hex telegram: the frame and checksum test,
 * the signed 24-bit EMF, scaling into physical values, and the extended volume and timestamp
 * counters carried between telegrams through ref arguments. It also checks the log line that
 * ToString writes. Parse gives every line counter 7 and 0.5 as the float argument.
 */
using System;
using Common.Teldafen;
using Xunit;

namespace Common.Tests
{
	public class OptoTelegramRawTests
	{
		// EMF 3000, field 16, flow 100, volume 0x1000, impedance 5, timestamp 6 s, checksum 0x86.
		private const string Valid="000BB8\t0010\t0064\t001000\t0005\t0000C000\t86\r\n";

		/// <summary>
		/// The two ref counters are the running values each call reads and, on a good telegram,
		/// overwrites.
		/// </summary>
		private static OptoTelegramRaw Parse(string line,ref long volumeRawExtLast,ref long timestampExtLast,bool isLog=false)
		{
			OptoTelegramRaw opto=new OptoTelegramRaw();
			opto.UpdateFromString(line,7,0.5f,ref volumeRawExtLast,ref timestampExtLast,isLog);
			return opto;
		}

		[Fact]
		public void UpdateFromString_ParsesFieldsAndScaledValues()
		{
			long volumeLast=0,timeLast=0;
			OptoTelegramRaw opto=Parse(Valid,ref volumeLast,ref timeLast);
			Assert.Equal(OptoTelegramFlags.OK,opto.Flags);
			Assert.Equal(7,opto.Counter);
			Assert.Equal(3000,opto.EmfRaw);
			// 3000 counts give 0.000999, so one count is 3.33e-7.
			Assert.Equal(0.000999,opto.EMF(),9);
			Assert.Equal(16.0,opto.MagneticField());
			// Flow scales with its argument: 45 at 2.0 here, 22.50 at 1.0 in the log line.
			Assert.Equal(45.0,opto.Flow(2.0),9);
			// 0x1000 is 4096 counts; times 6.25e-5 that gives 0.256.
			Assert.Equal(0.256,opto.Volume(1.0),9);
			// 0xC000 is 49152 ticks for 6 s, that is 8192 ticks a second.
			Assert.Equal(6m,opto.TimestampDec());
			Assert.Equal(0x1000,volumeLast);
			Assert.Equal(0xC000,timeLast);

			// FFFC18 read as signed 24 bits is -1000, giving -0.000333.
			OptoTelegramRaw negative=Parse("FFFC18\t0010\t0064\t001000\t0005\t0000C000\tB8\r\n",ref volumeLast,ref timeLast);
			Assert.Equal(-1000,negative.EmfRaw);
			Assert.Equal(-0.000333,negative.EMF(),9);
		}

		[Fact]
		public void UpdateFromString_RefusesBadFrameAndKeepsCounters()
		{
			long volumeLast=5,timeLast=9;
			Assert.Equal(OptoTelegramFlags.InvalidTelegram,Parse(Valid.Replace("\t86","\t87"),ref volumeLast,ref timeLast).Flags);
			// Cutting to 41 characters drops only the final LF.
			Assert.Equal(OptoTelegramFlags.InvalidTelegram,Parse(Valid.Substring(0,41),ref volumeLast,ref timeLast).Flags);
			Assert.Equal(OptoTelegramFlags.InvalidTelegram,Parse(Valid.Replace("0010\t","0010 "),ref volumeLast,ref timeLast).Flags);
			// Refused telegrams leave both running counters as they were.
			Assert.Equal(5,volumeLast);
			Assert.Equal(9,timeLast);

			// A logged line may end in anything but CR LF.
			string logged=Valid.Replace("\r\n","  ");
			Assert.Equal(OptoTelegramFlags.InvalidTelegram,Parse(logged,ref volumeLast,ref timeLast).Flags);
			// With isLog set the same line is accepted without its CR LF.
			Assert.Equal(OptoTelegramFlags.OK,Parse(logged,ref volumeLast,ref timeLast,true).Flags);
		}

		[Fact]
		public void UpdateFromString_VolumeKeepsRisingAcrossWrap()
		{
			long volumeLast=0xFFFF00,timeLast=0;
			// 0xFFFFF0 is above the last 0xFFFF00, so it is taken without a wrap.
			Parse("000BB8\t0010\t0064\tFFFFF0\t0005\t0000C000\tF3\r\n",ref volumeLast,ref timeLast);
			Assert.Equal(0xFFFFF0,volumeLast);
			OptoTelegramRaw opto=Parse("000BB8\t0010\t0064\t000010\t0005\t0000E000\t88\r\n",ref volumeLast,ref timeLast);
			// Falling from 0xFFFFF0 to 0x000010 counts as one wrap of the 24-bit counter and adds
			// 0x1000000.
			Assert.Equal(0x1000010,opto.VolumeRawExt);
			Assert.Equal(0x1000010,volumeLast);
			Assert.Equal(6.25e-5*0x1000010,opto.Volume(1.0),9);
		}

		[Fact]
		public void UpdateFromStringDummy_ChecksFrameAndChecksumOnly()
		{
			OptoTelegramRaw opto=new OptoTelegramRaw();
			// The dummy check sets Flags but fills no fields, so EmfRaw stays 0.
			Assert.True(opto.UpdateFromStringDummy(Valid));
			Assert.Equal(OptoTelegramFlags.OK,opto.Flags);
			Assert.Equal(0,opto.EmfRaw);
			Assert.False(opto.UpdateFromStringDummy(Valid.Replace("\t86","\t87")));
			Assert.Equal(OptoTelegramFlags.InvalidTelegram,opto.Flags);
			// Unlike UpdateFromString there is no isLog choice, so a line without CR LF is
			// refused.
			Assert.False(opto.UpdateFromStringDummy(Valid.Replace("\r\n","  ")));
		}

		[Fact]
		public void ToString_WritesLogLine()
		{
			long volumeLast=0,timeLast=0;
			OptoTelegramRaw opto=Parse(Valid,ref volumeLast,ref timeLast);
			opto.DateTime=new DateTime(2026,1,1,12,0,0,5);
			// Time with milliseconds, counter and the raw fields with checksum come first, then
			// the scaled values; the expected text uses decimal commas.
			Assert.Equal("12:00:00.005\t7 :\t000BB8\t0010\t0064\t001000\t0005\t0000C000\t86\t0,0010\t16\t22,50\t0,2560\t5\t6,0000\t500,00\t0,0000\t6,000\t1,0\t",
				opto.ToString(1.0,null));

			OptoTelegramRaw next=Parse("FFFC18\t0010\t0064\t001000\t0005\t0000C000\tB8\r\n",ref volumeLast,ref timeLast);
			next.SetFlags(OptoTelegramFlags.OK_TestStart);
			string line=next.ToString(1.0,opto);
			Assert.Contains("\tFFFC18\t",line);
			// Test start and end flags append a marker to the line, while the error flags below
			// replace the whole line with a message.
			Assert.EndsWith("\t####  start test  ####",line);
			next.SetFlags(OptoTelegramFlags.OK_TestEnd);
			Assert.EndsWith("\t####  end of test  ####",next.ToString(1.0,opto));
			next.SetFlags(OptoTelegramFlags.SyncError);
			Assert.Equal("Sychronization error",next.ToString(1.0,opto));
			next.SetFlags(OptoTelegramFlags.InvalidTelegram);
			Assert.Equal("Invalid telegram",next.ToString(1.0,opto));
		}
	}
}
