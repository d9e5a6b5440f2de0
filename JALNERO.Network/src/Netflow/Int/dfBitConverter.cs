/*
 * Static helpers that read big-endian byte runs as unsigned numbers, dotted IPv4 text or plain
 * strings, format masks, byte counts and TOS values, and parse subnets. GetIPAddressRange splits
 * "address/prefix" text and converts the address with IP2Int. It computes the mask, network,
 * broadcast and usable range as uint values, then turns each back into dotted text by reversing
 * its BitConverter bytes and passing them to ToIP4String. IPinNetwork runs the same parse and
 * tests one address against the result. No state is kept between calls.
 */
namespace JALNERO.Network.Netflow.Int
{
	using System;
	using System.Linq;
	/// <summary>
	/// Summary description for dfBitConverter.
	/// </summary>
	public struct dfBitConverter
	{
	
		/// <summary>
		/// Big-endian bytes of the given length to ulong
		/// </summary>
		public static ulong ToUInt64bySize(byte[] inBytes, int inStart, int inLen)
		{
			// Adds each byte times 256 raised to its distance from the last byte, so the first
			// byte is the most significant: bytes 0x01 0x02 with length 2 give 1*256 + 2 = 258. A
			// length of 0 returns 0.
			ulong iRes = 0;
			int iMaxIndex = inLen - 1;
			for(int i = 0; i <= iMaxIndex; i++) iRes += inBytes[inStart + i] * (ulong)Math.Pow(256, iMaxIndex - i);
			return iRes;
		}
		
		public static uint ToUInt32bySize(byte[] inBytes, int inStart, int inLen)
		{
			uint iRes = 0;
			int iMaxIndex = inLen - 1;
			for(int i = 0; i <= iMaxIndex; i++) iRes += (uint)(inBytes[inStart + i] * (uint)Math.Pow(256, iMaxIndex - i));
			return iRes;
		}
		
		public static ulong ToUInt64(byte[] inBytes, int inStart)
		{
			ulong iRes = 0;
			int iMaxIndex = 7;
			for(int i = 0; i <= iMaxIndex; i++) iRes += inBytes[inStart + i] * (ulong)Math.Pow(256, iMaxIndex - i);
			return iRes;
		}
		
		public static uint ToUInt32(byte[] inBytes, int inStart)
		{
			uint iRes = 0;
			int iMaxIndex = 3;
			for(int i = 0; i <= iMaxIndex; i++) iRes += (uint)(inBytes[inStart + i] * Math.Pow(256, iMaxIndex - i));
			return iRes;
		}

		public static UInt16 ToUInt16(byte[] inBytes, int inStart)
		{
			UInt16 iRes = 0;
			int iMaxIndex = 1;
			for(int i = 0; i <= iMaxIndex; i++) iRes += (UInt16)(inBytes[inStart + i] * Math.Pow(256, iMaxIndex - i));
			return iRes;
		}

		//********************************************** NETWORK BYTE ORDER **************************
		public static string ToIP4String(byte[] inBytes, int inStart)
		{
			string res = string.Format("{0:G}.{1:G}.{2:G}.{3:G} ", inBytes[inStart], inBytes[inStart + 1], 
				inBytes[inStart + 2], inBytes[inStart + 3]);
			return res.TrimEnd(' ');
		}


		/// <summary>
		/// Each byte becomes the char with the same code, 0 to 255, with no text decoding, so zero
		/// bytes stay in the result.
		/// </summary>
		public static string ToStringBySize(byte[] inBytes, int inStart, int inLen)
		{
			string res = "";
			for(int i = inStart; i < (inStart + inLen); i++) res = res + (char)inBytes[i];
			return res;
		}

		/// <summary>
		/// Matches only exact contiguous masks; any other text, including spaced or non-contiguous
		/// masks, returns 0, the same as 0.0.0.0.
		/// </summary>
		public static int Mask255_to_CIDR_bitCount(string inMask)
		{
			switch(inMask)
			{
				case "255.255.255.255": return 32;
				case "255.255.255.254": return 31;
				case "255.255.255.252": return 30;
				case "255.255.255.248": return 29;
				case "255.255.255.240": return 28;
				case "255.255.255.224": return 27;
				case "255.255.255.192": return 26;
				case "255.255.255.128": return 25;
				case "255.255.255.0": return 24;
				case "255.255.254.0": return 23;
				case "255.255.252.0": return 22;
				case "255.255.248.0": return 21;
				case "255.255.240.0": return 20;
				case "255.255.224.0": return 19;
				case "255.255.192.0": return 18;
				case "255.255.128.0": return 17;
				case "255.255.0.0": return 16;
				case "255.254.0.0": return 15;
				case "255.252.0.0": return 14;
				case "255.248.0.0": return 13;
				case "255.240.0.0": return 12;
				case "255.224.0.0": return 11;
				case "255.192.0.0": return 10;
				case "255.128.0.0": return 9;
				case "255.0.0.0": return 8;
				case "254.0.0.0": return 7;
				case "252.0.0.0": return 6;
				case "248.0.0.0": return 5;
				case "240.0.0.0": return 4;
				case "224.0.0.0": return 3;
				case "192.0.0.0": return 2;
				case "128.0.0.0": return 1;
				case "0.0.0.0": return 0;
				default: return 0;
			}
		}

		/// <summary>
		/// Integer division truncates: 20000000 is over 10485760 and gives 20000000/1024/1024 = 19
		/// " MB". Values of 10240 or less come back as bare digits with no unit.
		/// </summary>
		public static string BytesToShortString(long inBytes)
		{
			if(inBytes > 10485760) 
			{
				return (inBytes / 1024 / 1024).ToString() + " MB";
			}
			if(inBytes > 10240)
			{
				return (inBytes / 1024).ToString() + " KB";
			}
			return inBytes.ToString();
		}

		//--------------------------------------------------------------
		/*      ** Potential TOS byte values **
		0 - Default = def (000000)
		4 - Max reliability = --- rel (000100)
		46 - Priority = ef (101110)
		56 - Immediate = cs 7 (111000) -- Network control
		48 - Flash override = cs 6 (110000) -- Internetwork control
		40 - Flash = cs 5 (101000)
		32 - Critical = cs 4 (100000)
		24 - Immediate = cs 3 (011000) -- Call signaling
		16 - Priority = cs 2 (010000) 
		8 - Routine = cs 1 (001000)	*/
		public static string TOSbyteToString(byte inTOS)
		{
			switch(inTOS)
			{
				case 46: return "ef (46)";
				case 0: return "def (0)"; // Normal service
			}

			// (x | 56) - 56 clears bits 3 to 5 and keeps the low three bits; a non-zero half of
			// that selects an af name. For 10 (001010): (58 - 56)/2 = 1 and ((10 | 7) - 7)/8 = 1,
			// giving "af11 (10)".
			if(((inTOS | 56) - 56) / 2 != 0)
			{
				return "af" + ((((inTOS | 7) - 7) / 8)).ToString() + ((((inTOS | 56) - 56) / 2)).ToString() +
					" (" + inTOS.ToString() + ")";
			}

			// Here the low bits give 0, so only the class is shown: 8 gives (15 - 7)/8 = 1, "cs1
			// (8)".
			return "cs" + ((((inTOS | 7) - 7) / 8)).ToString() +
				" (" + inTOS.ToString() + ")";
		}
	}

	public struct dfSubnetParser
	{
		public static dfSubnetRange GetIPAddressRange(string inNetwork)
		{
			dfSubnetRange rangeRes;
			rangeRes = new dfSubnetRange();

			try
			{
				uint dwBroadcastAddr;
				uint dwMask;
				uint dwMaskWildcard;
				uint dwNetworkAddr;
				uint dwNumberUsableIP;
				uint dwSubnetFirstAddress;
				uint dwSubnetLastAddress;
				string[] aIPandSubnetMask;
				uint IP;
				int iCIDR;

				// IP & subnet mask
				aIPandSubnetMask = inNetwork.Split('/');
				IP = dfSubnetParser.IP2Int(aIPandSubnetMask[0]);
				iCIDR = Convert.ToInt32(aIPandSubnetMask[1]);

				// The 32 case is handled on its own because C# masks a uint shift count to five
				// bits, so >> 32 would shift by 0 and give a zero mask.
				dwMask = iCIDR >= 32 ? uint.MaxValue : ~(uint.MaxValue >> iCIDR);	// Gets the subnet mask
				dwMaskWildcard = iCIDR >= 32 ? 0u : uint.MaxValue >> iCIDR;		// Gets the wildcard mask
				dwNetworkAddr = (IP & dwMask);								// Gets the network address
				dwBroadcastAddr = dwNetworkAddr + ~dwMask;					// Gets the broadcast address

				// /31 and /32 report no usable addresses; at /0 the count is uint.MaxValue - 1.
				if(iCIDR > 30)
					dwNumberUsableIP = 0;
				else
					dwNumberUsableIP = dwBroadcastAddr - dwNetworkAddr - 1; // Gets the number of usable IP addresses
				
				if(dwNumberUsableIP <= 0) // If the network contains less than 2 usable IP address, don't show a usable range
					dwSubnetFirstAddress = dwSubnetLastAddress = 0;
				else
				{
					dwSubnetFirstAddress = dwNetworkAddr + 1;				// Gets the first IP address usable on the subnet
					dwSubnetLastAddress = dwBroadcastAddr - 1;				// Gets the last IP address usable on the subnet
				}

				rangeRes.iStartIP = dwSubnetFirstAddress;
				rangeRes.iEndIP = dwSubnetLastAddress;
				rangeRes.iNetworkAddr = dwNetworkAddr;
				rangeRes.iBroadcastAddr = dwBroadcastAddr;

				rangeRes.UsableIPCount = dwNumberUsableIP;

				// Reversing the BitConverter bytes puts the most significant octet first on a
				// little-endian machine, the order ToIP4String reads. An empty usable range shows
				// as 0.0.0.0.
				rangeRes.StartIP = dfBitConverter.ToIP4String(
					BitConverter.GetBytes(dwSubnetFirstAddress).Reverse().ToArray(), 0);

				rangeRes.EndIP = dfBitConverter.ToIP4String(
					BitConverter.GetBytes(dwSubnetLastAddress).Reverse().ToArray(), 0);

				rangeRes.NetworkAddr = dfBitConverter.ToIP4String(
					BitConverter.GetBytes(dwNetworkAddr).Reverse().ToArray(), 0);

				rangeRes.BroadcastAddr = dfBitConverter.ToIP4String(
					BitConverter.GetBytes(dwBroadcastAddr).Reverse().ToArray(), 0);

				rangeRes.Mask = dfBitConverter.ToIP4String(
					BitConverter.GetBytes(dwMask).Reverse().ToArray(), 0);

				rangeRes.MaskCisco = dfBitConverter.ToIP4String(
					BitConverter.GetBytes(dwMaskWildcard).Reverse().ToArray(), 0);

			
			}
			catch
			{
			}

			return(rangeRes);
		}


		/// <summary>
		/// Besides the usable range, the network and broadcast addresses also match, so at /31 or
		/// /32 only those addresses return true. An exception from IP2Int returns false.
		/// </summary>
		public static bool IPinNetwork(string inNetwork, string inIP)
		{
			try
			{
				uint numericalIP = dfSubnetParser.IP2Int(inIP);
				dfSubnetRange range = dfSubnetParser.GetIPAddressRange(inNetwork);

				//Check if the IP is within the range
				//or if it's the network address or the broadcast
				if (range.UsableIPCount > 0 && numericalIP >= range.iStartIP && numericalIP <= range.iEndIP 
					|| range.iBroadcastAddr == numericalIP 
					|| range.iNetworkAddr == numericalIP) 
					return(true);
				else return(false);
			}
			catch
			{
				return(false);
			}
		}


		public static uint IP2Int(string IPNumber)
		{
			uint res = 0;

			string[] nums = IPNumber.Split('.');

			if (nums.Length == 4)
			{
				res = Convert.ToUInt32(nums[0]) << 24;
				res += Convert.ToUInt32(nums[1]) << 16;
				res += Convert.ToUInt32(nums[2]) << 8;
				res += Convert.ToUInt32(nums[3]);

			}
			return (res);
		}
	}
}
