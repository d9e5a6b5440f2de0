/*
 * Frames objects into a binary packet with a 24-byte header and reads them back, and also provides
 * a pair of string encryption helpers and a random string generator. BuildDataPacket writes a type
 * byte, a format byte, a 4-byte payload length, the 16-byte id and two fill bytes, then the
 * serialized payload. ParseDataPacket reads that same layout, attaches the socket and deserializes
 * with the formatter named by the format byte. KnownTypes is shared by both directions, and
 * building with DataContract adds each new runtime type to it. PckString and UnpString must be
 * called with the same key and a sender whose text is the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Security.Cryptography;
using System.Net.Sockets;
using Gallalin.PRT.Net;


namespace Gallalin.Net
{
    public class WPCommZ
    {
        /// <summary>
        /// Types handed to DataContractSerializer as known types; it grows in BuildDataPacket and
        /// is never trimmed, and ParseDataPacket can read DataContract payloads only when their
        /// types are in this list.
        /// </summary>
        public List<Type> KnownTypes = new List<Type>();

        protected Int32 m_Timeout = 120;

        public WPCommZ()
	    {
            // The list starts with these four types, so payloads of these types can be read before
            // anything has been sent.
            KnownTypes.Add(typeof(Object));
            KnownTypes.Add(typeof(String));
            KnownTypes.Add(typeof(Object[]));
            KnownTypes.Add(typeof(AuthObject));
        }
        
        /// <summary>
        /// Appends the sender's text to both the plaintext and the key, then encrypts in ECB mode
        /// with the provider's default padding and returns Base64. Any failure inside the try gives
        /// an empty string, but a null sender throws first because ToString is called before the
        /// try.
        /// </summary>
        public static string PckString(string inStr, string strKey, object sender)
        {
            inStr = inStr + sender.ToString();
            strKey = strKey + sender.ToString();
            try
            {
                AesCryptoServiceProvider cryService = new AesCryptoServiceProvider();
                MD5CryptoServiceProvider Hasher = new MD5CryptoServiceProvider();
                byte[] HashKey;
                byte[] dataInBytes;

                string tmpKey = strKey;

                // MD5 always yields 16 bytes, so the AES key is 128 bits however long the key
                // string is; strings are hashed as UTF-16 bytes.
                HashKey = Hasher.ComputeHash(Encoding.Unicode.GetBytes(tmpKey));
                Hasher = null;

                cryService.Key = HashKey;
                cryService.Mode = CipherMode.ECB;

                dataInBytes = Encoding.Unicode.GetBytes(inStr);

                return Convert.ToBase64String(cryService.CreateEncryptor().TransformFinalBlock(dataInBytes, 0, dataInBytes.Length));
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reverses PckString by decoding the Base64, decrypting with the same derived key and
        /// dropping the suffix that PckString added. A wrong key, bad Base64 or a padding failure
        /// returns an empty string.
        /// </summary>
        public static string UnpString(string inStr, string strKey, object sender)
        {
            strKey = strKey + sender.ToString();
            try
            {
                AesCryptoServiceProvider cryService = new AesCryptoServiceProvider();
                MD5CryptoServiceProvider Hasher = new MD5CryptoServiceProvider();

                string tmpKey = strKey;
                byte[] HashKey, dataInBytes;

                HashKey = Hasher.ComputeHash(Encoding.Unicode.GetBytes(tmpKey));
                Hasher = null;

                cryService.Key = HashKey;
                cryService.Mode = CipherMode.ECB;

                dataInBytes = Convert.FromBase64String(inStr);

                string retString = Encoding.Unicode.GetString(cryService.CreateDecryptor().TransformFinalBlock(dataInBytes, 0, dataInBytes.Length));
                cryService = null;

                // The suffix is removed by length only, e.g. sender "abc" and decrypted
                // "secretabc" give 9 - 3 = 6 characters, "secret".
                retString = retString.Substring(0, retString.Length - sender.ToString().Length);

                return retString;
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the header written by BuildDataPacket and deserializes the payload, attaching the
        /// socket it came from. Every failure, whether short input, an unknown format or a
        /// deserializer error, is caught and turned into a null result.
        /// </summary>
        public DataPacket ParseDataPacket(Socket sender,byte[] Data)
        {
            try
            {
                // 24 is the fixed header: 1 type + 1 format + 4 length + 16 id + 2 fill bytes.
                if (Data.Length < 24)
                {
                    throw new Exception("Wrong packet size");
                }
                DataPacket packet = new DataPacket();
                packet.Sender = sender;
                packet.Type = (Header_Type)Data[0];
                packet.Format = (Header_DataFormat)Data[1];
                // BitConverter uses machine byte order, matching BitConverter.GetBytes on the
                // building side.
                Int32 dataLen = BitConverter.ToInt32(Data, 2);
                // Rebuilds the Guid from bytes 6 to 21 in the field order Guid.ToByteArray writes
                // (an int, two shorts, eight bytes). Bytes 22 and 23 are fill and are not read.
                packet.id = new Guid(BitConverter.ToInt32(Data, 6), BitConverter.ToInt16(Data, 10), BitConverter.ToInt16(Data, 12), Data[14], Data[15], Data[16], Data[17], Data[18], Data[19], Data[20], Data[21]);

                // Example: a 30-byte buffer whose length field says 10 fails, because 30 < 10 + 24
                // = 34.
                if (Data.Length < dataLen+24)
                {
                    throw new Exception("Wrong data block size");
                }

                // Everything after the header is passed on, not only dataLen bytes, so any
                // trailing bytes also reach the deserializer.
                byte[] dataBlock = Data.Skip(24).ToArray();
                MemoryStream memoryStream = new MemoryStream(dataBlock);

                switch (packet.Format)
                {
                    case Header_DataFormat.Serialize:

                        BinaryFormatter formatterBF = new BinaryFormatter();
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        packet.Data = formatterBF.Deserialize(memoryStream);

                        break;
                    case Header_DataFormat.DataContract:

                        // The root type is object, so ReadObject needs the payload's concrete type
                        // in KnownTypes; otherwise it throws and the method returns null.
                        DataContractSerializer formatterDCS = new DataContractSerializer(typeof(object), KnownTypes);
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        packet.Data = formatterDCS.ReadObject(memoryStream);

                        break;
                    default:
                        throw new Exception("Unknown Data Format");
                }

                return packet;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Serializes inData with the chosen formatter and puts the 24-byte header in front of it.
        /// Unlike parsing, failures here are not caught: an unknown format or a serializer error
        /// reaches the caller.
        /// </summary>
        public byte[] BuildDataPacket(Header_Type inType, Header_DataFormat inDataFormat, Guid inID, object inData)
        {
            Byte[] dataBlock = new Byte[0];
            Int32 dataLen = 0;
            List<byte> dataPacket = new List<byte>();
            dataPacket.Add((byte)inType);
            MemoryStream memoryStream = new MemoryStream();

            switch (inDataFormat)
            {
                case Header_DataFormat.Serialize:

                    BinaryFormatter formatterBF = new BinaryFormatter();
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    formatterBF.Serialize(memoryStream, inData);
                    dataBlock = memoryStream.ToArray();
                    dataLen = dataBlock.Length;
                    dataPacket.Add((byte)inDataFormat);

                    break; 
                case Header_DataFormat.DataContract:
                    
                    // inData must not be null here, since its runtime type is read. Each type not
                    // yet seen is added to the shared list, so later parses on this instance can
                    // read it too.
                    Type dataType = inData.GetType();
                    Type knownType = KnownTypes.FirstOrDefault(a => a == dataType);

                    if (knownType == null) { KnownTypes.Add(dataType); }
                    DataContractSerializer formatterDCS = new DataContractSerializer(typeof(object), KnownTypes);
                    formatterDCS.WriteObject(memoryStream, inData);
                    // ToArray copies the whole stream whatever its position, so this seek does not
                    // change the bytes taken.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    dataBlock = memoryStream.ToArray();
                    dataLen = dataBlock.Length;
                    dataPacket.Add((byte)inDataFormat);

                    break;
                default:
                    throw new Exception("Unknown Data Format");
            }

            // After the type and format bytes come the length, the 16 Guid bytes and two zero fill
            // bytes, making the 24 header bytes ParseDataPacket skips.
            dataPacket.AddRange(BitConverter.GetBytes(dataLen));
            dataPacket.AddRange(inID.ToByteArray());
            dataPacket.Add(0); //fill
            dataPacket.Add(0); //fill
            dataPacket.AddRange(dataBlock);

            return dataPacket.ToArray();
        }

        /// <summary>
        /// Returns 32 characters: the nine '*' characters shown, followed by 23 random digits from
        /// '1' to '8'.
        /// </summary>
        public string GetNewString()
        {
            string retString = "*********";
            int x = 0;
            using (RNGCryptoServiceProvider rnd = new RNGCryptoServiceProvider())
            {
                byte[] rndByte = new byte[1];

                while (retString.Length < 32)
                {
                    rnd.GetBytes(rndByte);
                    // Maps each random byte to code points 49 to 56, '1' to '8'. For example, byte
                    // 203 gives 203 % 8 = 3 and then 52, the character '4'. Because 256 is a
                    // multiple of 8, each digit is equally likely.
                    x = 49 + (rndByte[0] % 8);
                    retString += System.Char.ConvertFromUtf32(x);
                }
            }
            return retString;
        }
    }
}
