/*
 * Sends SNMP requests over UDP and returns the agent's variable bindings: version 3 messages use
 * the user-based security model, and other versions use community form. snmpSend is the entry
 * point. For version 3 it first sends a probe to learn the agent's engine parameters, then passes
 * that reply to SendV3 as the template for the real request, so the engine ID, boots and time it
 * carries are echoed back and used to localize keys. SendV3 derives keys, encrypts and signs as
 * the security level asks, then decrypts and checks the reply. Failures are written into
 * transportError on the returned message rather than thrown, and Send opens a new socket for each
 * exchange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;    
using System.Net.Sockets;
using System.Security.Cryptography;
using Gallalin.PRT.Net;
using Gallalin.PRT.Net.SNMP;
using System.Net;

namespace Gallalin.Net
{
    public class dfSNMPv3c
    {
        /// <summary>
        /// Request ID for the next SendV3 call. It is incremented after each use, so IDs differ
        /// within one instance until the int wraps.
        /// </summary>
        private int reqID = 0;
        /// <summary>
        /// Starting value of the salt counter used by encryptDES. It is random for each instance
        /// and moves once per encrypted message, so salts differ between messages.
        /// </summary>
        private int local32 = new System.Random().Next();
        /// <summary>
        /// Used both as the msgMaxSize advertised to the agent and as the size of the receive
        /// buffer in Send.
        /// </summary>
        private int maxMsgSize = 65535;
        /// <summary>
        /// Receive timeout in milliseconds for Send; if no reply arrives in time, ReceiveFrom
        /// throws.
        /// </summary>
        private int rcvTimeOut = 4000;

        /// <summary>
        /// Sends a GET with the report flag set and no bindings, user or keys, so the agent answers
        /// with its engine parameters. It returns the parsed reply, or on failure the request
        /// object with the exception message in transportError.
        /// </summary>
        public SNMPv3Message SendV3ping(SNMPv3agent dst)
        {
            SNMPv3Message retMsg = new SNMPv3Message();
            try
            {
                retMsg.msgVersion = 3;
                retMsg.msgData.plaintext.Type = SNMPv3pduType.SNMP_MSG_GET;
                retMsg.msgGlobalData.ReportRequest = true;
                return new SNMPv3Message(this.Send(dst, retMsg.GetBytes()));
            }
            catch (System.Exception er)
            {
                retMsg.transportError = er.Message;
                retMsg.transportErrorPrm = "";
                return retMsg;
            }
                
        }

        /// <summary>
        /// Dispatches by dst.version: version 3 goes through discovery and then SendV3, and
        /// anything else goes to SendV2. The result copies the bindings and both error fields from
        /// whichever message comes back last.
        /// </summary>
        public snmpSendResult snmpSend(SNMPv3agent dst, SNMPv3pduType inMsgType, List<SNMPv3varBind> inVBL)
        {
            snmpSendResult ret = new snmpSendResult();
            
            if (dst.version == 3)
            {
                var msg = this.SendV3ping(dst);
                // An engine time of 0 in the probe reply means the agent's clock is still unknown.
                // A second exchange with no bindings fetches it and replaces msg as the template,
                // and its error fields are overwritten by the real request below.
                if (msg.msgSecurityParametersSeq.msgAuthoritativeEngineTime == 0)
                {   //do engine discover
                    msg.msgGlobalData.ReportRequest = true;
                    msg = this.SendV3(msg, dst, SNMPv3pduType.SNMP_MSG_GET, new List<SNMPv3varBind>());
                    ret.VarBindList = msg.msgData.plaintext.VarBindList;
                    ret.transportError = msg.transportError;
                    ret.transportErrorPrm = msg.transportErrorPrm;
                }
                // The real request uses the latest reply as its template, keeping the engine ID,
                // boots and time just learned.
                msg.msgGlobalData.ReportRequest = true;
                msg.msgData.plaintext.Type = inMsgType;
                msg = this.SendV3(msg, dst, inMsgType, inVBL);
                ret.VarBindList = msg.msgData.plaintext.VarBindList;
                ret.transportError = msg.transportError;
                ret.transportErrorPrm = msg.transportErrorPrm;
            }
            else
            {
                SNMPv2Message ms = this.SendV2(dst, inMsgType, inVBL);
                ret.VarBindList = ms.msgPDU.VarBindList;
                ret.transportError = ms.transportError;
                ret.transportErrorPrm = ms.transportErrorPrm;
            }

            return ret;
        }
        
        /// <summary>
        /// Builds a version 3 request on the template srcMsg, protects it at dst.secLevel, sends
        /// it, then decrypts and checks the reply. Reports, a bad digest and SNMP error statuses
        /// are all turned into exceptions and caught at the end.
        /// </summary>
        private SNMPv3Message SendV3(SNMPv3Message srcMsg, SNMPv3agent dst,SNMPv3pduType inMsgType, List<SNMPv3varBind> inVBL)
        {
            SNMPv3Message ret = srcMsg;
            byte[] authKey = new byte[0], privKey = new byte[0];

            try
            {
                // A 32-character password that hex-decodes to 16 bytes is used as an already
                // localized key, so password conversion is skipped. Any other non-empty password
                // is localized against the engine ID in the template message.
                if (dst.pwdAuth.Length == 32 && HelperPRT.HexStringToByteArray(dst.pwdAuth, false).Length == 16)
                {
                    authKey = HelperPRT.HexStringToByteArray(dst.pwdAuth, false);
                }
                else if (dst.pwdAuth.Length > 0)
                {   //convert (an empty password, with no auth, makes no key)
                    authKey = this.PwdToKeyMD5(System.Text.Encoding.UTF8.GetBytes(dst.pwdAuth), ret.msgSecurityParametersSeq.msgAuthoritativeEngineID);
                }

                if (dst.pwdPriv.Length == 32 && HelperPRT.HexStringToByteArray(dst.pwdPriv, false).Length == 16)
                {
                    privKey = HelperPRT.HexStringToByteArray(dst.pwdPriv, false);
                }
                else if (dst.pwdPriv.Length > 0)
                {
                    privKey = this.PwdToKeyMD5(System.Text.Encoding.UTF8.GetBytes(dst.pwdPriv), ret.msgSecurityParametersSeq.msgAuthoritativeEngineID);
                }


                ret.msgSecurityParametersSeq.msgUserName = dst.userName;
                ret.msgGlobalData.ReportRequest = true;
                ret.msgGlobalData.msgMaxSize = this.maxMsgSize;

                ret.msgData.plaintext.contextName = dst.context;
                ret.msgData.plaintext.ReqID = reqID++;
                ret.msgData.plaintext.Type = inMsgType;
                // In a GETBULK PDU the error-status and error-index fields carry non-repeaters and
                // max-repetitions, so this asks for 0 non-repeaters and up to 4 repetitions.
                if (ret.msgData.plaintext.Type == SNMPv3pduType.SNMP_MSG_GETBULK)
                {
                    ret.msgData.plaintext.Error = SNMPv3pduError.SNMP_ERR_NOERROR;
                    ret.msgData.plaintext.ErrorIndex = 4;
                }

                // The digest and salt left over from the template reply are cleared before the new
                // message is built.
                ret.msgSecurityParametersSeq.MD5digest = new byte[0];
                ret.msgSecurityParametersSeq.salt = new byte[0];
                ret.msgData.plaintext.VarBindList.Clear();
                ret.msgData.plaintext.VarBindList.AddRange(inVBL);

                ret.msgGlobalData.msgFlags = dst.secLevel;
                
                // Encryption comes before signing, because the digest must cover the encrypted
                // payload.
                if (ret.msgGlobalData.msgFlags == SNMPv3secLevel.authPriv)
                {
                    DESreturn encrypted = this.encryptDES(privKey, ret.msgData.plaintext.GetBytes(), ret.msgSecurityParametersSeq.msgAuthoritativeEngineBoots);
                    ret.msgSecurityParametersSeq.salt = encrypted.salt;
                    ret.msgData.encryptedPDU = new SNMPv3octetString(encrypted.encryptedData.ToList());
                }

                if (ret.msgGlobalData.msgFlags == SNMPv3secLevel.authPriv || ret.msgGlobalData.msgFlags == SNMPv3secLevel.authNoPriv)
                {
                    // The digest field is first filled with 12 zero bytes so the serialized
                    // message has its final size. The HMAC is computed over that form and then put
                    // in place of the zeros.
                    ret.msgSecurityParametersSeq.MD5digest = new byte[12];
                    ret.msgSecurityParametersSeq.MD5digest = this.GetMD5digest(authKey, ret.GetBytes());
                }

                byte[] reply = Send(dst, ret.GetBytes());
                // From here ret is the parsed reply, so errors caught below are recorded on the
                // reply, not on the template.
                ret = new SNMPv3Message(reply);

                if (ret.msgGlobalData.msgFlags == SNMPv3secLevel.authPriv)
                {
                    // The reply's own salt is used to rebuild the IV, and the zero padding added
                    // before encryption is not stripped.
                    byte[] decr = this.decryptDES(privKey, ret.msgData.encryptedPDU.Value, ret.msgSecurityParametersSeq.salt);
                    ret.msgData.plaintext = new ScopedPDU(decr);
                }

                // A report PDU counts as a failure: the first returned OID goes into
                // transportErrorPrm before the exception is thrown.
                if (ret.msgData.plaintext.Type == SNMPv3pduType.SNMP_MSG_REPORT)
                {
                    if (ret.msgData.plaintext.VarBindList.Count() > 0)
                    {
                        ret.transportErrorPrm = ret.msgData.plaintext.VarBindList.FirstOrDefault().OID;
                    }
                    throw new Exception("Report received");
                }

                // The first 12-byte run equal to the received digest is zeroed in the raw reply
                // and the HMAC is recomputed over it. If no run matches, First throws and its
                // message becomes transportError, and a reply at a different security level is
                // refused.
                if (dst.secLevel == SNMPv3secLevel.authPriv || dst.secLevel == SNMPv3secLevel.authNoPriv)
                {   // an answer comes at the level asked, its digest taken over the reply with the digest zeroed
                    byte[] digest = ret.msgSecurityParametersSeq.MD5digest;
                    if (ret.msgGlobalData.msgFlags != dst.secLevel || digest.Length != 12)
                        throw new Exception("Wrong digest");
                    Array.Clear(reply, Enumerable.Range(0, reply.Length - 11).First(i => reply.Skip(i).Take(12).SequenceEqual(digest)), 12);
                    if (!this.GetMD5digest(authKey, reply).SequenceEqual(digest))
                        throw new Exception("Wrong digest");
                }

                // The error status name is kept in transportErrorPrm while the message says only
                // "SNMP error".
                if (ret.msgData.plaintext.Error != SNMPv3pduError.SNMP_ERR_NOERROR)
                {
                    ret.transportErrorPrm = ret.msgData.plaintext.Error.ToString();
                    throw new Exception("SNMP error");
                }
                
                return ret;
            }
            catch (System.Exception er)
            {
                // ret is the template if the failure came before a reply was parsed, and the
                // parsed reply otherwise.
                ret.transportError = er.Message;
                return ret;
            }
        }

        /// <summary>
        /// Sends a community request with dst.version written as the version field exactly as
        /// given. An error status in the reply becomes transportErrorPrm, and any failure is
        /// returned in transportError.
        /// </summary>
        public SNMPv2Message SendV2(SNMPv3agent dst, SNMPv3pduType inMsgType, List<SNMPv3varBind> inVBL)
        {
            SNMPv2Message ret = new SNMPv2Message();
            try
            {
                ret.msgVersion = dst.version;
                ret.msgCommunity = dst.community;
                ret.msgPDU.Type = inMsgType;
                ret.msgPDU.VarBindList.AddRange(inVBL);

                ret = new SNMPv2Message(this.Send(dst, ret.GetBytes()));
                if (ret.msgPDU.Error != SNMPv3pduError.SNMP_ERR_NOERROR)
                {
                    ret.transportErrorPrm = ret.msgPDU.Error.ToString();
                    throw new Exception("SNMP error");
                }
                return ret;
            }
            catch (System.Exception er)
            {
                ret.transportError = er.Message;
                return ret;
            }
        }

        /// <summary>
        /// Turns a password into a 16-byte key localized to one engine. The password is repeated
        /// cyclically to fill 1048576 bytes (16384 blocks of 64), hashed with MD5, and that digest
        /// is hashed again wrapped around the engine ID. For example, with a 10-byte password the
        /// second block starts at the 5th password byte. A zero-length password would throw on
        /// password[0], which callers avoid by skipping empty passwords.
        /// </summary>
        private byte[] PwdToKeyMD5(byte[] password, byte[] EngineID)
        {
            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
            int PwdIndex = 0;
            int i = 0;
            List<byte> key = new List<byte>();
            while (i < 1048576)
            {
                for (int j = 0; j < 64; j++)
                {
                    if (PwdIndex >= password.Length)
                    {
                        PwdIndex = 0;
                    }
                    key.Add(password[PwdIndex]);
                    ++PwdIndex;
                }
                i += 64;
            }
            byte[] compkey = MD5.ComputeHash(key.ToArray());
            List<byte> hashData = new List<byte>();
            hashData.AddRange(compkey);
            hashData.AddRange(EngineID);
            hashData.AddRange(compkey);
            return MD5.ComputeHash(hashData.ToArray());
        }
        /// <summary>
        /// Computes HMAC-MD5 truncated to 12 bytes. The key is padded with 48 zeros to a 64-byte
        /// block, XORed with the 0x36 and 0x5C pads, and hashed inner then outer. The padding
        /// assumes a 16-byte key: a shorter key leaves fewer than 64 bytes and the indexing loops
        /// throw.
        /// </summary>
        private byte[] GetMD5digest(byte[] authKey, byte[] WholeMsg)
        {
            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
            List<byte> pufferKey = new List<byte>();
            pufferKey.AddRange(authKey);
            for (int i = 0; i < 48; i++)
            {
                pufferKey.Add(0);
            }

            List<byte> Ipad = new List<byte>();
            for (int i = 0; i < 64; i++)
            {
                Ipad.Add(0x36);
            }
            List<byte> Opad = new List<byte>();
            for (int i = 0; i < 64; i++)
            {
                Opad.Add(0x5C);
            }
            List<byte> authKey_xor_ipad = new List<byte>();
            for (int i = 0; i < 64; i++)
            {
                authKey_xor_ipad.Add((byte)(pufferKey[i] ^ Ipad[i]));
            }
            List<byte> authKey_xor_opad = new List<byte>();
            for (int i = 0; i < 64; i++)
            {
                authKey_xor_opad.Add((byte)(pufferKey[i] ^ Opad[i]));
            }

            List<byte> HashPlain = new List<byte>();
            HashPlain.AddRange(authKey_xor_ipad);
            HashPlain.AddRange(WholeMsg);
            byte[] HashOne = MD5.ComputeHash(HashPlain.ToArray(), 0, HashPlain.Count());

            List<byte> HashPlain_2 = new List<byte>();
            HashPlain_2.AddRange(authKey_xor_opad);
            HashPlain_2.AddRange(HashOne);
            byte[] HashTwo = MD5.ComputeHash(HashPlain_2.ToArray(), 0, HashPlain_2.Count());

            return HashTwo.ToList().Take(12).ToArray();
        }
        /// <summary>
        /// Uses the first 8 key bytes as the DES key, and the salt XORed with key bytes 8 to 15 as
        /// the CBC IV. The plaintext is wrapped through SNMPv3seq first, and zero padding rounds it
        /// up to whole 8-byte blocks, e.g. 45 bytes become 48.
        /// </summary>
        private DESreturn encryptDES(byte[] encryptKey, byte[] dataToEncrypt, int EngineBoots)
        {
            // local32++ moves the counter on each call, so two messages in the same boot period
            // get different salts.
            byte[] salt = SNMPv3helper.GetSalt(local32++, EngineBoots);
            byte[] desKey = encryptKey.Skip(0).Take(8).ToArray();
            byte[] iv = SNMPv3helper.xor(salt, encryptKey.Skip(8).Take(8).ToArray());
            dataToEncrypt = new SNMPv3seq(dataToEncrypt.ToList()).GetBytes();

            DESCryptoServiceProvider encrypt = new DESCryptoServiceProvider();
            encrypt.BlockSize = 64;
            encrypt.Padding = PaddingMode.Zeros;
            encrypt.Mode = CipherMode.CBC;
            DESreturn ret = new DESreturn();
            ret.salt = salt;
            ret.encryptedData = encrypt.CreateEncryptor(desKey, iv).TransformFinalBlock(dataToEncrypt, 0, dataToEncrypt.Length);

            return ret;
        }
        /// <summary>
        /// Mirrors encryptDES using the salt from the received message. The input must be whole
        /// 8-byte blocks, and trailing padding zeros stay in the output.
        /// </summary>
        private byte[] decryptDES(byte[] decryptKey, byte[] dataToDencrypt, byte[] salt)
        {
            byte[] desKey = decryptKey.Skip(0).Take(8).ToArray();
            byte[] iv = SNMPv3helper.xor(salt, decryptKey.Skip(8).Take(8).ToArray());

            DESCryptoServiceProvider decrypt = new DESCryptoServiceProvider();
            decrypt.BlockSize = 64;
            decrypt.Padding = PaddingMode.Zeros;
            decrypt.Mode = CipherMode.CBC;
            return decrypt.CreateDecryptor(desKey, iv).TransformFinalBlock(dataToDencrypt, 0, dataToDencrypt.Length);
        }


        /// <summary>
        /// Sends one datagram and waits for one reply on a new IPv4 UDP socket. dst.host must be a
        /// literal address, since IPAddress.Parse does not resolve names. The socket is closed in
        /// every case, and exceptions, including a receive timeout, reach SendV3 or SendV2, which
        /// record them.
        /// </summary>
        private byte[] Send(SNMPv3agent dst, byte[] inBytes)
        {
            Socket udpClient = null;
            try
            {
                udpClient = new Socket(AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
                udpClient.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, this.rcvTimeOut);
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(dst.host), dst.port);
                EndPoint RemoteEP = endPoint;
                udpClient.SendTo(inBytes, inBytes.Length, SocketFlags.None, endPoint);
                // Only the bytes actually received are copied out of this maxMsgSize buffer.
                byte[] Data = new byte[this.maxMsgSize];
                byte[] outData;

                int ByteReceived = udpClient.ReceiveFrom(Data, ref RemoteEP);
                if (ByteReceived > 0)
                {
                    outData = Data.Take(ByteReceived).ToArray();
                }
                else
                {
                    throw new System.Exception("Receive error");
                }

                return outData;
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                if (udpClient != null) udpClient.Close();
            }
        }
    }
}
