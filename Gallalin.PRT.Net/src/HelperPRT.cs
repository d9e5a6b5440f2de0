/*
 * Converts byte arrays to uppercase hex text, two characters per byte, and back; the reverse
 * direction rethrows on bad or odd-length input, or returns an empty array, as the caller chooses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gallalin.PRT.Net
{
	public struct HelperPRT
	{

		public static string ByteArrayToHexString(byte[] inBytes)
		{
			char upperBits;
			char lowerBits;
			string r = "";
			for (int i = 0; i < inBytes.Length; i++)
			{
				// Example: 0xAF is 175, 175/16=10 gives 10+55='A', and 175%16=15 gives 'F'; values
				// under 10 add 48 to give '0'..'9'.
				upperBits = (char)((inBytes[i] / 16) < 10 ? (inBytes[i] / 16) + 48 : (inBytes[i] / 16) + 55);
				lowerBits = (char)((inBytes[i] % 16) < 10 ? (inBytes[i] % 16) + 48 : (inBytes[i] % 16) + 55);

				r += upperBits;
				r += lowerBits;
			}

			return r;
		}

		public static byte[] HexStringToByteArray(string inString, bool throwException)
		{
			List<byte> r = new List<byte>();

			try
			{
				string tVal = "";
				for (int x = 0; x < inString.Length; x += 2)
				{
					tVal = inString.Substring(x, 2);
					r.Add(byte.Parse(tVal, System.Globalization.NumberStyles.HexNumber));
				}

				return r.ToArray();
			}
			catch (Exception)
			{
				if (throwException)
					throw;
				else
					return new byte[] { };
			}
		}
	}
}
