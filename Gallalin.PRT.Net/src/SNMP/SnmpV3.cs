/*
 * Encodes and decodes the BER tag-length-value elements that make up SNMP messages. SNMPv3helper
 * supplies the length and OID-arc codecs and a few byte utilities. Each value class (integer,
 * octet string, sequence, object identifier, IP address) has a constructor that reads one element
 * from the start of an array and reports through processed_bytes how many bytes it consumed, so a
 * caller can step through a message element by element. GetBytes writes the element back out. On
 * input, GetBERsize and GetBERsizeLength together locate where the content starts; on output,
 * GetBERsizeBytes writes the same length form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Gallalin.PRT.Net.SNMP
{

    public struct SNMPv3helper
    {

        /// <summary>
        /// Reads a BER length field at offset. A first byte of 0x81 or more is long form, and its
        /// low bits give how many big-endian length bytes follow. The last of those bytes is taken
        /// as is, and each earlier one is scaled by a rising power of 256, so 82 01 2C gives 0x2C +
        /// 0x01*256 = 300. A first byte below 0x81 is itself the length.
        /// </summary>
        public static int GetBERsize(byte[] inBytes, int offset)
        {
            if (inBytes[offset] >= 0x81)
            {
                int byteCount = inBytes[offset] - 128;
                int lenret = inBytes[byteCount+offset];
                int ffactor = 1;
                for (int i = byteCount - 1; i > 0; i--)
                {
                    lenret = lenret + inBytes[i+offset] * Convert.ToInt32(Math.Pow(256, ffactor));
                    ffactor++;
                }

                return lenret;
            }
            else
            {
                return inBytes[offset];
            }

        }
        /// <summary>
        /// Number of bytes the length field occupies, so content starts at offset plus this value;
        /// 0x82 yields 3 and a short-form byte yields 1.
        /// </summary>
        public static int GetBERsizeLength(byte[] inBytes, int offset)
        {
            if (inBytes[offset] >= 0x81)
            {
                int byteCount = inBytes[offset] - 128;
                return byteCount + 1;
            }
            else return 1;

        }
        /// <summary>
        /// Encodes one OID arc in base 128, most significant group first, with the high bit set on
        /// every byte but the last. Leading zero groups are dropped until a non-zero group has been
        /// written, so 300 gives 0x82 0x2C (2*128 + 44). Arcs under 128 are a single byte.
        /// </summary>
        public static byte[] GetBER_OID_Element_Bytes(int inArc)
        {
            if (inArc >= 0x80)
            {
                List<byte> ls = new List<byte>();
                byte bs1 = (byte)(inArc / (128 * 128 * 128));
                bool hasPrev = false;
                if (bs1 != 0)
                {
                    ls.Add((byte)(bs1 + 128));
                    hasPrev = true;
                }

                byte bs2 = (byte)((inArc / (128 * 128)) % 128);
                if ((bs2 != 0) || hasPrev)
                {
                    ls.Add((byte)(bs2 + 128));
                    hasPrev = true;
                }
                byte bs3 = (byte)((inArc / (128)) % 128);
                if ((bs3 != 0) || hasPrev)
                {
                    ls.Add((byte)(bs3 + 128));
                    hasPrev = true;
                }
                // The remainder after the 128^3, 128^2 and 128 groups is the final group and
                // carries no high bit.
                ls.Add((byte)(inArc-(bs1*128*128*128 + bs2 * 128 * 128 + bs3*128)));
                return ls.ToArray();
            }
            else
            {
                return new byte[] { System.Convert.ToByte(inArc) };
            }
        }
        /// <summary>
        /// Inverse of GetBERsize: a length of 128 or more becomes 0x80 plus the count of
        /// significant big-endian bytes, followed by those bytes, so 300 becomes 82 01 2C. Smaller
        /// lengths are one byte.
        /// </summary>
        public static byte[] GetBERsizeBytes(int inLength)
        {
            if (inLength >= 0x80)
            {
                // On a little-endian platform, reversing the BitConverter output puts the most
                // significant byte first; the loop then subtracts each leading zero byte from
                // byteCount.
                byte[] lengthBytes = BitConverter.GetBytes(inLength).Reverse<byte>().ToArray();
                int byteCount = 4;
                for (int i = 0; i < lengthBytes.Length; i++)
                    if (lengthBytes[i] != 0) break; else byteCount--;

                List<byte> ls = new List<byte>();

                ls.Add(Convert.ToByte(0x80 + byteCount));

                for (int i = 4 - byteCount; i < 4; i++)
                {
                    ls.Add(lengthBytes[i]);
                }

                return ls.ToArray();
            }
            else
            {
                return new byte[] { System.Convert.ToByte(inLength) };
            }
        }
        /// <summary>
        /// Builds an 8-byte big-endian salt: four bytes of EngineBoots followed by four bytes of
        /// local32.
        /// </summary>
        public static byte[] GetSalt(int local32, int EngineBoots)
        {
            List<byte> salt = new List<byte>();

            // add msb salt = engineBootsx x4 + localtime x4
            salt.AddRange(BitConverter.GetBytes(EngineBoots).Reverse<byte>());
            salt.AddRange(BitConverter.GetBytes(local32++).Reverse<byte>());

            return salt.ToArray();

        }
        /// <summary>
        /// XORs byte by byte over the length of bs1; bs2 must be at least as long or indexing
        /// throws.
        /// </summary>
        public static byte[] xor(byte[] bs1, byte[] bs2)
        {
            List<byte> bsret = new List<byte>();
            for (int i = 0; i < bs1.Length; i++)
            {
                bsret.Add((byte)(bs1[i] ^ bs2[i]));
            }
            return bsret.ToArray();
        }

        /// <summary>
        /// Maps the counter OIDs carried in SNMP report PDUs to their names by exact text match, so
        /// any other OID, including one without the trailing .0, yields "unknown report".
        /// </summary>
        public static string SNMPv3getReportString(string inOID)
        {
            if (inOID == "1.3.6.1.6.3.15.1.1.1.0") return "usmStatsUnsupportedSecLevels";
            if (inOID == "1.3.6.1.6.3.15.1.1.2.0") return "usmStatsNotInTimeWindows";
            if (inOID == "1.3.6.1.6.3.15.1.1.3.0") return "usmStatsUnknownUserNames";
            if (inOID == "1.3.6.1.6.3.15.1.1.4.0") return "usmStatsUnknownEngineIDs";
            if (inOID == "1.3.6.1.6.3.15.1.1.5.0") return "usmStatsWrongDigests";
            if (inOID == "1.3.6.1.6.3.15.1.1.6.0") return "usmStatsDecryptionErrors";
            if (inOID == "1.3.6.1.6.3.12.1.4.0") return "oidSnmpUnavailableContexts";
            if (inOID == "1.3.6.1.6.3.12.1.5.0") return "oidSnmpUnknownContexts";

            return "unknown report";
        }
    }

    /// <summary>
    /// Holds an integer-family value as its raw big-endian content bytes, together with the tag
    /// (IntType) that decides whether it is read as signed.
    /// </summary>
    public class SNMPv3int
    {
        public byte[] Value = new byte[0];
        public SNMPv3dataType IntType = SNMPv3dataType.Integer;

        /// <summary>
        /// Convert.ToInt32 throws OverflowException when the 64-bit value does not fit.
        /// </summary>
        public int AsInteger()
        {
            return Convert.ToInt32(AsInt64());
        }
        /// <summary>
        /// Accumulates Value big-endian, each byte multiplied by 256 to the power of its distance
        /// from the end. Only the Integer type is treated as signed: when its first byte has the
        /// high bit set, 256^length is subtracted, so {0xFF, 0x38} gives 65336 - 65536 = -200.
        /// Counters and the other types stay non-negative.
        /// </summary>
        public Int64 AsInt64()
        {
            Int64 iret = 0;
            int factor = 0;
            for (int i = Value.Length - 1; i >= 0; i--)
            {
                iret = iret + Value[i] * Convert.ToInt64(Math.Pow(256, factor));
                factor++;
            }
            if (IntType == SNMPv3dataType.Integer && Value.Length > 0 && Value[0] > 0x7F)
                iret -= Convert.ToInt64(Math.Pow(256, factor)); // two's complement
             return iret;
        }
        /// <summary>
        /// Same big-endian accumulation with no sign handling, for unsigned 64-bit values such as
        /// counter64.
        /// </summary>
        public UInt64 AsUInt64()
        {
            UInt64 iret = 0;
            int factor = 0;
            for (int i = Value.Length - 1; i >= 0; i--)
            {
                iret = iret + Value[i] * Convert.ToUInt64(Math.Pow(256, factor));
                factor++;
            }
            return iret;
        }

        /// <summary>
        /// More than four content bytes are read as an unsigned 64-bit value. Four or fewer go
        /// through the signed path, which still applies the sign only for Integer.
        /// </summary>
        public string AsString()
        {
            if (Value.Length > 4)
                return AsUInt64().ToString();

            else
                return AsInt64().ToString();
        }

        #region Creation Constructors

        /// <summary>
        /// Picks the fewest bytes that hold inValue in two's complement; 200 lies outside
        /// -128..127, so it needs 2 bytes. On a little-endian platform BitConverter puts the low
        /// byte first, so taking len bytes and reversing them gives big-endian content, here 00 C8.
        /// </summary>
        public SNMPv3int(int inValue, SNMPv3dataType inType)
        {
            IntType = inType;

            // two's complement: the first byte's high bit is the sign
            byte len = (byte)(inValue >= -128 && inValue < 128 ? 1 : (inValue >= -32768 && inValue < 32768 ? 2 : (inValue >= -8388608 && inValue < 8388608 ? 3 : 4)));

            Value = BitConverter.GetBytes(inValue).Take<byte>(len).Reverse<byte>().ToArray();
        }

        /// <summary>
        /// Reads one integer element. It accepts tag 0x02 or 0x41 through 0x47, reads a single
        /// short-form length byte and copies that many content bytes, and sets processed_bytes to 2
        /// plus that length. It throws on any other tag or when the array is shorter than the
        /// declared length.
        /// </summary>
        public SNMPv3int(byte[] inBytes, out int processed_bytes)
        {
            byte[] inb = inBytes;

            if ((inb[0] != 0x02) && (inb[0] != 0x41) && (inb[0] != 0x42) &&(inb[0] != 0x43) && (inb[0] != 0x44) && (inb[0] != 0x45) && (inb[0] != 0x46) && (inb[0] != 0x47))
            {
                throw (new Exception("Unable to create SNMPv3 int. Error at type marker"));
            }
            if (inb.Length < 2) throw (new Exception("Unable to create SNMPv3 integer. Wrong data length"));

            int opLen = inb[1];

            if (inb.Length < opLen + 2) throw (new Exception("Unable to create SNMPv3 integer. Data length too small"));

            IntType = (SNMPv3dataType)inb[0];
            Value = inb.Skip(2).Take(opLen).ToArray();
            processed_bytes = 2 + opLen;

        }

        #endregion

        /// <summary>
        /// Writes the tag, Value.Length as a single byte, then the content.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> ls = new List<byte>();

            ls.Add((byte)IntType);
            ls.Add((byte)Value.Length);
            ls.AddRange(Value);

            return ls.ToArray();
        }
    }

    /// <summary>
    /// Wraps octet-string content; the parsing constructor accepts both short and long BER lengths.
    /// </summary>
    public class SNMPv3octetString
    {
        public byte[] Value = new byte[0];

        #region Creation Constructors

        /// <summary>
        /// processed_bytes covers the tag, the length field and the content: 04 82 01 2C followed
        /// by 300 bytes gives offset 4 and 304 bytes consumed.
        /// </summary>
        public SNMPv3octetString(byte[] inOuterBytes, out int processed_bytes)
        {
            List<byte> ls = new List<byte>();
            byte[] inb = inOuterBytes;
            if (inb[0] != 0x04)
            {
                throw (new Exception("Unable to create SNMPv3 octet string. Error at type marker"));
            }

            int dataLen = SNMPv3helper.GetBERsize(inb, 1);
            int offset = 1 + SNMPv3helper.GetBERsizeLength(inb, 1);

            ls.AddRange(inb.Skip(offset).Take(dataLen));
            processed_bytes = offset + dataLen;
            Value = ls.ToArray();
        }

        public SNMPv3octetString(List<byte> inInnerBytes)
        {
            Value = inInnerBytes.ToArray();
        }

        #endregion

        /// <summary>
        /// Writes tag 0x04, the BER length from GetBERsizeBytes, then the content, so a string of
        /// 128 bytes or more gets a multi-byte length.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> ls = new List<byte>();

            ls.Add(0x04);
            ls.AddRange(SNMPv3helper.GetBERsizeBytes(Value.Length));
            ls.AddRange(Value);


            return ls.ToArray();
        }
    }


    /// <summary>
    /// Holds the content of a constructed element. Parsing accepts the sequence tag 0x30 and the
    /// context tags 0xA0 through 0xA8, and strips the tag and length.
    /// </summary>
    public class SNMPv3seq
    {
        public byte[] Value = new byte[0];

        #region Creation Constructors

        public SNMPv3seq(byte[] inOuterBytes, out int processed_bytes)
        {
            byte[] inb = inOuterBytes;
            if ((inb[0] != 0x30) && (inb[0] != 0xA0) && (inb[0] != 0xA1) && (inb[0] != 0xA2) && (inb[0] != 0xA3) && (inb[0] != 0xA4) && (inb[0] != 0xA5) && (inb[0] != 0xA6) && (inb[0] != 0xA7) && (inb[0] != 0xA8))
            {
                throw (new Exception("Unable to create SNMPv3 seq. Error at type marker"));
            }
            if (inb.Length < 2) throw (new Exception("Unable to create SNMPv3 seq. Wrong data length"));

            int opLength = SNMPv3helper.GetBERsize(inb, 1);
            int opOffset = 1 + SNMPv3helper.GetBERsizeLength(inb, 1);
            if (inb.Length < opLength + opOffset) throw (new Exception("Unable to create SNMPv3 seq. Data length too small"));
            Value = inb.Skip(opOffset).Take(opLength).ToArray();
            processed_bytes = opOffset + opLength;
        }

        public SNMPv3seq(List<byte> inInnerBytes)
        {
            Value = inInnerBytes.ToArray();
        }

        #endregion

        /// <summary>
        /// Always writes tag 0x30, so the tag that was parsed is not kept; the content length uses
        /// the BER length encoding.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> ls = new List<byte>();

            ls.Add(0x30);
            ls.AddRange(SNMPv3helper.GetBERsizeBytes(Value.Length));
            ls.AddRange(Value);


            return ls.ToArray();
        }
    }

    /// <summary>
    /// Object identifier held two ways. Value is the raw content bytes, filled only by the parsing
    /// constructor. _Value is the dotted text, which AsString returns and GetBytes encodes from.
    /// </summary>
    public class SNMPv3oid
    {
        public byte[] Value = new byte[0];
        private string _Value = "";

        #region Creation Constructors

        public SNMPv3oid(string inValue)
        {
            _Value = inValue;
        }

        /// <summary>
        /// A first content byte of 0x2B is written as the arcs 1.3. Each later arc is gathered from
        /// bytes with the high bit set (with that bit stripped) up to the first byte without it,
        /// then summed in base 128, so 0x82 0x2C yields 2*128 + 44 = 300 and appends ".300".
        /// </summary>
        public SNMPv3oid(byte[] inBytes, out int processed_bytes)
        {
            byte[] ibs = inBytes;

            if (ibs[0] != 0x06)
            {
                throw (new Exception("Unable to create SNMPv3 oid. Error at type marker"));
            }
            if (ibs.Length < 2) throw (new Exception("Unable to create SNMPv3 oid. Wrong data length"));

            int opLen = SNMPv3helper.GetBERsize(ibs, 1);
            int opOffset = 1 + SNMPv3helper.GetBERsizeLength(ibs, 1);
            if (opLen < 0 || ibs.Length < opLen + opOffset) throw (new Exception("Unable to create SNMPv3 oid. Data length too small"));
            processed_bytes = opOffset + opLen;


            Value = ibs.Skip(opOffset).Take(opLen).ToArray();
            _Value = "";
            if (opLen > 0 && ibs[opOffset] == 0x2B)
            {
                _Value = "1.3";
            }

            List<byte> ls = new List<byte>();
            // The loop always starts one past the first content byte, whatever that byte holds.
            for (int i = opOffset + 1; i < opLen + opOffset; i++)
            {
                if (ibs[i] > 0x7F)
                {
                    ls.Add((byte)(ibs[i]-0x80));
                }
                else
                {
                    ls.Add(ibs[i]);

                    int ival = 0;
                    for (int j = 0; j < ls.Count(); j++)
                    {
                        ival = ival + ls[j] * (int)Math.Pow(0x80, ls.Count()-1-j);
                    }
                    _Value += "." + Convert.ToString(ival);
                    ls.Clear();
                }
            }
        }

        #endregion

        public string AsString()
        {
            return _Value;
        }

        /// <summary>
        /// Always writes 0x2B for the first two arcs and encodes the parts from index 2 on,
        /// whatever the first two parts are, so only a 1.3 prefix round-trips. "1.3.6.1.2.1.1.1.0"
        /// gives 06 08 2B 06 01 02 01 01 01 00. Convert.ToInt32 throws on a non-numeric part.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> ls = new List<byte>();
            ls.Add(0x06);

            string[] parts = _Value.Split(new char[] { '.' });
            if (parts.Count() == 0)
            {
                ls.Add(0);
                return ls.ToArray();
            }

            List<byte> lsbData = new List<byte>();

            lsbData.Add(0x2B);
            for (int i = 2; i < parts.Count(); i++)
            {
                int arc = Convert.ToInt32(parts[i]);
                if (arc >= 128)
                {
                    lsbData.AddRange(SNMPv3helper.GetBER_OID_Element_Bytes(arc));
                }
                else
                {
                    lsbData.Add(Convert.ToByte(arc));
                }
            }
            ls.AddRange(SNMPv3helper.GetBERsizeBytes(lsbData.Count));
            ls.AddRange(lsbData);

            return ls.ToArray();
        }
    }

    public class SNMPv3ipAddress
    {
        public byte[] Value = new byte[0];
        private string _Value = "";

        #region Creation Constructors

        public SNMPv3ipAddress(string inValue)
        {
            _Value = inValue;
        }

        public SNMPv3ipAddress(byte[] inBytes, out int processed_bytes)
        {
            byte[] ibs = inBytes;

            if (ibs[0] != 0x40)
            {
                throw (new Exception("Unable to create SNMPv3 ip address. Error at type marker"));
            }
            if (ibs.Length < 2) throw (new Exception("Unable to create SNMPv3 ip address. Wrong data length"));

            int opLen = SNMPv3helper.GetBERsize(ibs, 1);
            int opOffset = 1 + SNMPv3helper.GetBERsizeLength(ibs, 1);
            if (opLen < 0 || ibs.Length < opLen + opOffset) throw (new Exception("Unable to create SNMPv3 ip address. Data length too small"));
            processed_bytes = opOffset + opLen;


            Value = ibs.Skip(opOffset).Take(opLen).ToArray();
            _Value = "";
            for (int i = opOffset; i < opLen + opOffset; i++)
            {
                _Value += (_Value=="" ? "" :".") + Convert.ToString(ibs[i]);
            }

        }

        #endregion

        public string AsString()
        {
            return _Value;
        }

        public byte[] GetBytes()
        {
            List<byte> ls = new List<byte>();
            ls.Add(0x40);

            string[] parts = _Value.Split(new char[] { '.' });
            if (parts.Count() == 0)
            {
                ls.Add(0);
                return ls.ToArray();
            }

            List<byte> lsbData = new List<byte>();

            for (int i = 0; i < parts.Count(); i++)
            {
                int octet = Convert.ToByte(parts[i]);
                lsbData.Add(Convert.ToByte(octet));
            }
            ls.AddRange(SNMPv3helper.GetBERsizeBytes(lsbData.Count));
            ls.AddRange(lsbData);

            return ls.ToArray();
        }
    }

}
