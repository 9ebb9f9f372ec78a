/*
 * Builds and checks telegram integrity fields and formats telegrams for logs. The CRC methods run
 * a 16-bit CRC over every byte except the last two, then store or compare it low byte first in
 * those two bytes. The checksum methods XOR every byte except the last into the last byte,
 * optionally skipping a leading preamble. The offset and enforced-length overloads apply the same
 * rules to a slice of a larger buffer, and LogTelegram renders a byte count followed by two-digit
 * hex pairs.
 */
using System;
using System.Collections.Generic;

namespace Common
{
	public static class Telegram
	{
		private const UInt16 crcSeed=0xFFFF;		/* Seed value used when calculating CRC */
		private const UInt16 crcGP=0xA001;		/* Generator polynomial for CRC. */
				
		/// <summary>
		/// Processes bits least significant first. After the byte is XORed in, each of the eight
		/// shifts XORs in crcGP whenever the bit shifted out was 1.
		/// </summary>
		private static void UpdateCRC(byte b,ref UInt16 crc)
		{
			crc=(ushort)(crc ^ b);									// XOR in the byte
			for (int i=0;i<8;i++)										// For each bit
			{
				bool flag=(crc&0x0001)!=0;								// Pick off bit
				crc >>=1;												// Shift right by 1 bit
				if (flag) crc=(UInt16)(crc^crcGP);}						// XOR in the generator polynomial if the bit was set		
		}

		public static UInt16 CalculateTelegramCRC(byte[] data, int enforcedLen=0)
		{
			// enforcedLen 0 means the whole array, otherwise the shorter of it and the array.
			// Bytes 0 to N-3 are covered, e.g. a 6-byte telegram hashes bytes 0 to 3.
			int N=enforcedLen!=0 ? Math.Min(enforcedLen,data.Length): data.Length;
			UInt16 crc=crcSeed;

			for(int i=0; i<N-2; i++)
				UpdateCRC(data[i],ref crc);

			return crc;
		}

		public static UInt16 CalculateTelegramCRC(int offset, byte[] data, int enforcedLen=0)
		{
			// Same rule as the overload above, with positions counted from offset.
			int N=enforcedLen!=0? Math.Min(enforcedLen,data.Length-offset): data.Length-offset;
			UInt16 crc=crcSeed;

			for(int i=0; i<N-2; i++)
				UpdateCRC(data[offset+i],ref crc);

			return crc;
		}

		public static void UpdateTelegramCRC(byte[] data)
		{
			int N=data.Length;
			if(N<2)	return;

			UInt16 crc=CalculateTelegramCRC(data);
			// The low byte goes to N-2 and the high byte to N-1, the order that VerifyTelegramCRC
			// compares.
			data[N-2]=(byte)(crc&0xFF);
			data[N-1]=(byte)(crc>>8);

		}

		public static bool VerifyTelegramCRC(byte[] data, int enforcedLen=0)
		{
			// A null or empty array, an enforcedLen beyond the array, or fewer than two bytes
			// fails verification.
			if(data==null || data.Length==0 || enforcedLen>data.Length)
				return false;

			int N=enforcedLen!=0? enforcedLen: data.Length;
			if(N<2) return false;
			UInt16 crc=CalculateTelegramCRC(data,N);
			return data[N-2]==(byte)(crc&0xFF) && data[N-1]==(byte)(crc>>8);
		}

		public static bool VerifyTelegramCRC(int offset, byte[] data, int enforcedLen=0)
		{
			if(data==null || data.Length==0 || enforcedLen>data.Length-offset)
				return false;

			int N=enforcedLen!=0? enforcedLen: data.Length-offset;
			if(N<2)	return false;
			UInt16 crc=CalculateTelegramCRC(offset,data,N);
			return data[offset+N-2]==(byte)(crc&0xFF) && data[offset+N-1]==(byte)(crc>>8);
		}

		public static byte CalculateTelegramChecksum(byte[] data)
		{
			byte checksum=0;
			// XOR of every byte before the last, so for a correct telegram the XOR of all bytes,
			// checksum included, is 0.
			for(int i=0; i<data.Length-1; i++)
				checksum^=data[i];

			return checksum;
		}
		
		public static byte CalculateTelegramChecksum(int hartPreambLen, byte[] data)
		{
			byte checksum=0;
			// Starts after the preamble bytes, so they are left out of the checksum.
			for(int i=hartPreambLen; i<data.Length-1; i++)
				checksum^=data[i];

			return checksum;
		}

		public static void UpdateTelegramChecksum(byte[] data)
		{
			int N=data.Length;
			if(N<1) return;
			data[N-1]=CalculateTelegramChecksum(data);
		}

		public static void UpdateTelegramChecksum(int hartPreambLen, byte[] data)
		{
			if(data.Length-hartPreambLen<1) return;
			data[data.Length-1]=CalculateTelegramChecksum(hartPreambLen,data);
		}

		public static bool VerifyTelegramChecksum(byte[] data)
		{
			int N=data.Length;
			if(N<1) return false;
			return data[N-1]==CalculateTelegramChecksum(data);
		}
		
		public static bool VerifyTelegramChecksum(int hartPreambLen, byte[] data)
		{
			if(data.Length-hartPreambLen<1) return false;
			return data[data.Length-1]==CalculateTelegramChecksum(hartPreambLen,data);
		}

		// diag writing sub
		public static string LogTelegram(string intro, byte[] data,int from=0,int len=-1 )
		{
			System.Text.StringBuilder sb=new System.Text.StringBuilder(256);
			// A negative len means everything from from to the end. Example: intro "TX " with
			// bytes 01 and AB gives "TX 2 bytes: 01 AB".
			int dataLength= len>=0? len: data.Length-from;
			int ix=from;

			sb.Append(intro);
			sb.Append(dataLength.ToString());
			sb.Append(" bytes:");
			for(int ix1=0;ix1<dataLength;ix1++)
			{
				byte b=data[ix++];
				sb.Append(" ");
				sb.Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		// diag writing sub
		public static string LogTelegram(string intro, IList<byte> data,int from=0,int len=-1)
		{
			System.Text.StringBuilder sb=new System.Text.StringBuilder(256);
			int dataLength= len>=0? len: data.Count-from;
			int ix=from;

			sb.Append(intro);
			sb.Append(dataLength.ToString());
			sb.Append(" bytes:");
			for(int ix1=0;ix1<dataLength;ix1++)
			{
				byte b=data[ix++];
				sb.Append(" ");
				sb.Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		// diag writing sub
		public static string LogTelegram(string intro, string data)
		{
			System.Text.StringBuilder sb=new System.Text.StringBuilder(80);

			sb.Append(intro);
			sb.Append(data.Length.ToString());
			sb.Append(" bytes:");
			foreach(char c in data)
			{
				sb.Append(" ");
				// Each char is printed by its code, so codes above 0xFF print more than two hex
				// digits.
				sb.Append(((int)c).ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
