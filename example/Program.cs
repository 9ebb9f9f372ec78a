using System;
using Common;
using Common.Teldafen;

namespace Example
{
	/// <summary>
	/// Uses the library as a bench program does: one opto telegram, one water density, one framed
	/// telegram.
	/// </summary>
	static class Program
	{
		static void Main()
		{
			OptoTelegramRaw opto=new OptoTelegramRaw();
			long volumeRawExtLast=0,timestampExtLast=0;
			bool parsed=opto.UpdateFromString("000BB8\t0010\t0064\t001000\t0005\t0000C000\t86\r\n",1,0.5f,ref volumeRawExtLast,ref timestampExtLast);
			Console.WriteLine("opto telegram parsed={0}: {1}",parsed,opto.ToString(1.0,null));

			Console.WriteLine("water density at 20 deg.C and 3 bar: {0:F4} kg/m3",Formulas.WaterDensityFromTempPress(20.0,3.0));

			byte[] request=new byte[]{0x01,0x03,0x00,0x00,0x00,0x01,0,0};
			Telegram.UpdateTelegramCRC(request);
			Console.WriteLine(Telegram.LogTelegram("framed ",request));
			Console.WriteLine("CRC verified={0}",Telegram.VerifyTelegramCRC(request));
		}
	}
}
