/*
 * Sends object arrays between processes as BinaryFormatter-serialized UDP datagrams and answers
 * incoming requests. Listen binds a UdpClient and arms an asynchronous receive. ReceiveCallback
 * deserializes each datagram through dfWPcommBinder, hands ask payloads to OnGetAnswer, sends a
 * non-null result back to the sender under the same ConvID, and re-arms itself while m_Started
 * holds. Send waits on its own socket for one matching reply, while Post sends without waiting.
 * m_Started, m_Closing and last_s are shared between Listen, StopListen and the callback thread.
 */
using System.Net;
using System.Net.Sockets;
using System;


using System.IO;

using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace GALVONOR.WP.WPComm
{
    /// <summary>
    /// Async state handed to BeginReceive, so ReceiveCallback gets back the client to end the
    /// receive on and re-arm it.
    /// </summary>
    public class UdpState
    {
        public IPEndPoint e;
        public UdpClient u;
    } // UdpState

    /// <summary>
    /// Tells a receiver whether a datagram carries a request to answer or a reply to one.
    /// </summary>
    [Serializable]
    public enum dfWPcommTransportObjType
    {
        ask = 0,
        answer = 1
    }

    [Serializable]
    public class dfWPcommTransportObj
    {
        public dfWPcommTransportObjType DataType;
        /// <summary>
        /// Each new object gets a fresh id; a reply copies the request's id so Send can match it to
        /// the question it asked.
        /// </summary>
        public System.Guid ConvID = System.Guid.NewGuid();
        public string ReturnAddress;
        public int ReturnPort;

        public string user;
        public string password;

        public object[] DataObjects;
    }

    /// <summary>
    /// Handler for incoming ask payloads; a non-null return is sent back to the caller, and null
    /// sends nothing.
    /// </summary>
    public delegate object OnGetAnswerEvent(object[] objs, IPEndPoint e, string user, string password);

    /// <summary>
    /// Reads only the known types (primitives, strings and their arrays need none); any other is refused.
    /// </summary>
    class dfWPcommBinder : SerializationBinder
    {
        public List<Type> KnownTypes;

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Matches on full type name and simple assembly name only, so for example
            // "System.Guid" from any mscorlib version resolves to typeof(Guid).
            Type t = KnownTypes.Find(k => k.FullName == typeName && k.Assembly.GetName().Name == new AssemblyName(assemblyName).Name);
            if (t == null)
                throw new SerializationException("Unknown type " + typeName);
            return t;
        }
    }

    public class dfWPComm
    {
        /// <summary>
        /// Starting port; when m_LocalPortFixed is false, Listen moves it upward until a bind
        /// succeeds, so it holds the port actually in use.
        /// </summary>
        public int m_LocalPort = 8100;
        public string m_LocalAddr = "";
        /// <summary>
        /// Size in bytes of the buffer Send reads its one reply into.
        /// </summary>
        public int m_BuffSize = 262140;
        /// <summary>
        /// Used as the socket ReceiveTimeout, in milliseconds, so Send waits up to 24 seconds for a
        /// reply.
        /// </summary>
        public int m_TTL = 24000;

        public string m_user = "";
        public string m_password = "";
        private string m_cstring = "1.0.18";

        public bool m_Started = false;
        public bool m_LocalPortFixed = false;

        public OnGetAnswerEvent OnGetAnswer;
        // the link's own types; its users add the types their data objects carry
        public List<Type> KnownTypes = new List<Type> { typeof(dfWPcommTransportObj), typeof(dfWPcommTransportObjType), typeof(Guid) };
        /// <summary>
        /// Keeps the bound client so StopListen can close it.
        /// </summary>
        private UdpState last_s = new UdpState();
        /// <summary>
        /// Set during StopListen so a receive completing while the client closes returns instead of
        /// touching it.
        /// </summary>
        private bool m_Closing = false;

        public void Listen()
        {
            // Closes any earlier client first, so only one listener holds a port.
            if (m_Started)
                StopListen();
            m_Started = false;
            UdpState s = new UdpState();
            IPEndPoint LPort = new IPEndPoint(IPAddress.Any, m_LocalPort);


            // With a free port this runs once; if 8100 is busy the catch moves to 8101 and
            // retries, looping until a bind succeeds unless the port is fixed.
            while (!m_Started)
                try
                {
                    UdpClient Udp = new UdpClient(LPort);
                    Udp.DontFragment = false;
                    s.e = LPort;
                    s.u = Udp;

                    // started before the first datagram can reach ReceiveCallback
                    m_Started = true;
                    last_s = s;
                    Udp.BeginReceive(new AsyncCallback(ReceiveCallback), s);
                }
                catch
                {
                    // A fixed port gives up after one failure, leaving m_Started false.
                    if (m_LocalPortFixed)
                        break;
                    else
                    {
                        m_LocalPort++;
                        LPort.Port = m_LocalPort;
                    }
                }
        } // Listen

        public virtual void StopListen()
        {
            m_Closing = true;
            try
            {
                // Closing the client makes its pending receive complete; ReceiveCallback then sees
                // m_Closing or m_Started and returns without re-arming.
                if (m_Started)
                    last_s.u.Close();

                m_Closing = false;
                m_Started = false;
            }
            catch { }

        } // StopListen

        /// <summary>
        /// Synchronous request: sends one ask datagram and blocks for the reply, returning the
        /// first answer object, or null on timeout, a parse error or a reply with another ConvID.
        /// </summary>
        public virtual object Send(string inAddr, int inPort, object[] inData)
        {
            MemoryStream stream = new MemoryStream();
            Socket Udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            try
            {
                Udp.DontFragment = false;
                Udp.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, m_TTL);

                IPEndPoint BAddr = new IPEndPoint(IPAddress.Parse(inAddr), inPort);
                EndPoint ep = BAddr;

                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new dfWPcommBinder { KnownTypes = KnownTypes };

                dfWPcommTransportObj data = new dfWPcommTransportObj();
                System.Guid cGuid = data.ConvID;
                data.DataType = dfWPcommTransportObjType.ask;
                data.DataObjects = inData;
                data.user = this.m_user;
                // The password is passed through dfHelper.PckString keyed on user, m_cstring and
                // this conversation's id; with no user, it is sent empty.
                if (m_user != "")
                    data.password = dfHelper.PckString(this.m_password, this.m_user + m_cstring + data.ConvID.ToString(), this);
                else
                    data.password = "";
                bf.Serialize(stream, data);
                byte[] buff = stream.ToArray();

                byte[] InBuff = new byte[m_BuffSize];
                Udp.SendTo(buff, buff.Length, SocketFlags.None, BAddr);
                // Blocks until a datagram arrives or m_TTL elapses; a timeout throws and ends in
                // the catch below, returning null.
                int BytesReceived = Udp.ReceiveFrom(InBuff, ref ep);
                // only a reply from the address asked is read
                if (BytesReceived > 0 && BAddr.Equals(ep))
                {
                    MemoryStream inStream = new MemoryStream(InBuff);
                    try
                    {
                        dfWPcommTransportObj InTransportObj = (dfWPcommTransportObj)bf.Deserialize(inStream);

                        // The listener answers with the ConvID it received, so a stale reply to an
                        // earlier request fails this test and gives null.
                        if (InTransportObj.ConvID == cGuid)
                            return InTransportObj.DataObjects[0];
                    }
                    finally
                    { inStream.Dispose(); }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                stream.Dispose();
                Udp.Dispose();
            }
        } // Send

        /// <summary>
        /// Fire-and-forget: sends an ask without user or password and reads no reply; every error
        /// is swallowed.
        /// </summary>
        public virtual void Post(string inAddr, int inPort, object[] inData)
        {
            Socket Udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            MemoryStream stream = new MemoryStream();
            try
            {
                Udp.DontFragment = false;
                Udp.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, m_TTL);

                IPEndPoint BAddr = new IPEndPoint(IPAddress.Parse(inAddr), inPort);

                BinaryFormatter bf = new BinaryFormatter();

                dfWPcommTransportObj data = new dfWPcommTransportObj();
                data.DataType = dfWPcommTransportObjType.ask;
                data.DataObjects = inData;
                bf.Serialize(stream, data);
                byte[] buff = stream.ToArray();

                Udp.SendTo(buff, buff.Length, SocketFlags.None, BAddr);
            }
            catch (Exception)
            { }
            finally
            {
                Udp.Dispose();
                stream.Dispose();
            }
        } // Post

        private void ReceiveCallback(IAsyncResult ar)
        {
            // After StopListen the receive is not re-armed and the callback just ends.
            if (!m_Started)
                return;
            if (m_Closing)
                return;

            UdpClient u = ((UdpState)ar.AsyncState).u;
            IPEndPoint e = ((UdpState)ar.AsyncState).e;
            byte[] receiveBytes;
            try
            {
                // Fills the local e with the sender's endpoint, so the reply below goes back to
                // the socket that asked.
                receiveBytes = u.EndReceive(ar, ref e);
            }
            catch (Exception)
            {
                // a failed receive (e.g. an unreachable port reported for an earlier reply) still arms the next one below
                receiveBytes = new byte[0];
            }

            if (receiveBytes.Length > 0)
            {
                MemoryStream stream = new MemoryStream(receiveBytes);
                try
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new dfWPcommBinder { KnownTypes = KnownTypes };
                    dfWPcommTransportObj iData = (dfWPcommTransportObj)bf.Deserialize(stream);
                    switch (iData.DataType)
                    {
                        // The login passed to OnGetAnswer is unpacked with the same key Send
                        // packed it with: user, m_cstring and ConvID.
                        case dfWPcommTransportObjType.ask:
                            string req_login = dfHelper.UnpString(iData.password, iData.user + m_cstring + iData.ConvID.ToString(), this);
                            if (OnGetAnswer != null)
                            {
                                object answer = OnGetAnswer(iData.DataObjects, e, iData.user, dfHelper.UnpString(iData.password, iData.user + m_cstring + iData.ConvID.ToString(), this));
                                if (answer != null)
                                {
                                    dfWPcommTransportObj oData = new dfWPcommTransportObj();
                                    // Reusing the ask's id is what lets Send accept this reply.
                                    oData.ConvID = iData.ConvID;
                                    oData.DataType = dfWPcommTransportObjType.answer;

                                    oData.DataObjects = new object[] { answer };

                                    MemoryStream outstream = new MemoryStream();
                                    try
                                    {
                                        bf.Serialize(outstream, oData);
                                        byte[] o_buff = outstream.ToArray();
                                        u.Send(o_buff, o_buff.Length, e);
                                    }
                                    finally
                                    {
                                        outstream.Dispose();
                                    }
                                }
                            }
                            break;
                        // Replies are read by Send on its own socket, so one arriving here is
                        // dropped.
                        case dfWPcommTransportObjType.answer:
                            break;
                    }

                }
                catch (System.Exception)
                { }
                finally
                { stream.Dispose(); }
            }
            // Re-arms with the same UdpState so the next datagram is received; once stopped, the
            // client is closed instead.
            if (m_Started)
                try
                {
                    if (u != null && ar != null && ar.AsyncState != null)
                        u.BeginReceive(new AsyncCallback(ReceiveCallback), ar.AsyncState);
                }
                catch (System.Exception)
                {
                }
            else
                u.Close();
        } // ReceiveCallback

    }

}
