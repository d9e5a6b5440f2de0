/*
 * Runs a TCP server that gives each accepted client its own asynchronous receive chain, which
 * reads frames made of a 24-byte header plus payload and sends the reply built by
 * GetAnswerStateObject before reading the next frame. A client joins RemoteConnections only after
 * a two-step login: the server issues a packed Hash, and OnAuthUser judges the credentials. Other
 * requests go to OnGetAnswer or OnGetAnswerSrlz by data format. Post pushes packets to one
 * logged-in client or to all of them, and RemoteConnections is locked where the callbacks and Post
 * change it.
 */
using Gallalin.PRT.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
namespace Gallalin.Net
{
    public delegate int OnAuthUserHandler(AuthObject obj);
    public delegate void OnClientConnectedHandler(WPCommRemoteConnection rc);
    public delegate void OnClientDisconnectedHandler(WPCommRemoteConnection rc);
    public delegate object OnGetAnswerHandler(object obj, AuthObject ao);
    public delegate object OnGetAnswerSrlzHandler(object obj, AuthObject ao);

    public class WPCommS : WPCommZ
    {        
        public Socket m_Listener;

        public OnAuthUserHandler OnAuthUser = null;

        public OnClientConnectedHandler OnClientConnected = null;
        public OnClientDisconnectedHandler OnClientDisconnected = null;
        public OnGetAnswerHandler OnGetAnswer = null;
        public OnGetAnswerSrlzHandler OnGetAnswerSrlz = null;

        #region public and private props
        /// <summary>
        /// True once Listen has run and at least one client has logged in; closed sockets stay
        /// counted until ReceiveCallback or Post removes them.
        /// </summary>
        public virtual bool Connected
        {
            get { return m_Listener != null && RemoteConnections.Count() > 0; }
        }

        /// <summary>
        /// Bound on every IPv4 address; set it before Listen.
        /// </summary>
        public int LocalPort = 8100;
        /// <summary>
        /// Backlog of pending, not yet accepted connections, not a cap on logged-in clients.
        /// </summary>
        public int m_MaxConnctions = 1024;
        /// <summary>
        /// Logged-in clients only; a socket that connected but never authenticated has a receive
        /// chain but no entry here.
        /// </summary>
        public List<WPCommRemoteConnection> RemoteConnections = new List<WPCommRemoteConnection>();

        private string m_AuthVersion = "2.0";
        private string m_AuthCString = "ManualResetEvent";

        public List<DataPacket> m_DataPackets = new List<DataPacket>();
        #endregion

        /// <summary>
        /// Starts signaled; Post resets it while starting its sends and sets it in finally, so Post
        /// calls run one at a time.
        /// </summary>
        public ManualResetEvent m_MRE_StopNextPost = new ManualResetEvent(true);


        public void Listen()
        {
            m_Listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_Listener.Blocking = true;
            m_Listener.SendBufferSize = StateObject.BUFFER_SIZE;
            m_Listener.ReceiveBufferSize = StateObject.BUFFER_SIZE;

            m_Listener.Bind(new IPEndPoint(IPAddress.Any, LocalPort));

            m_Listener.Listen(m_MaxConnctions);

            m_Listener.BeginAccept(new AsyncCallback(AcceptCallback), m_Listener);          //← asynchronous call
        }


        /// <summary>
        /// Gives each accepted socket its own StateObject and header read, then accepts the next;
        /// if either step fails, the catch still tries to accept again.
        /// </summary>
        protected virtual void AcceptCallback(IAsyncResult ar)
        {
            Socket listener = (Socket)ar.AsyncState;
            try
            {
                Socket client = listener.EndAccept(ar);
                client.Blocking = true;
                client.SendBufferSize = StateObject.BUFFER_SIZE;
                client.ReceiveBufferSize = StateObject.BUFFER_SIZE;
                StateObject state = new StateObject();
                state.workSocket = client;

                client.BeginReceive(state.buffer, 0, 24, SocketFlags.Partial, new AsyncCallback(ReceiveCallback), state);    //← asynchronous call

                listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);                                                      //← asynchronous call
            }
            catch (Exception)
            {
                try { listener.BeginAccept(new AsyncCallback(AcceptCallback), listener); }   // a failed accept arms the next; a closed listener throws
                catch (Exception) { }
            }
        }
        protected virtual void SendCallback(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;
            Socket client = state.workSocket;

            int bytesSnd = 0;
            try
            {
                bytesSnd = client.EndSend(ar);                      //← asynchronous call
                if (bytesSnd == 0)
                    throw (new Exception("Socket closed"));
            }
            catch (Exception)
            {
                return;
            }

            try
            {
                state.Done += bytesSnd;
                if (state.Size > state.Done)
                    client.BeginSend(state.buffer, state.Done, state.Size - state.Done, SocketFlags.Partial, new AsyncCallback(SendCallback), state);    //← asynchronous call

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Gathers one frame across as many reads as needed, sends any reply, then arms the next
        /// header read. A read error or zero bytes counts as a disconnect.
        /// </summary>
        protected virtual void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                int bytesRcv = 0;
                try
                {
                    bytesRcv = client.EndReceive(ar);                   //← asynchronous call
                    if (bytesRcv == 0)
                    {
                        throw (new Exception("Socket closed"));
                    }
                }
                catch (Exception)
                {
                    // For a socket that never logged in, FirstOrDefault yields null, so
                    // OnClientDisconnected receives null.
                    lock (RemoteConnections)
                    {
                        if (OnClientDisconnected != null)
                            OnClientDisconnected(RemoteConnections.FirstOrDefault(a => a.socket == client));
                        RemoteConnections.RemoveAll(a => a.socket == client);
                    }
                    client.Disconnect(false);
                    client.Close();
                    return;
                }
                //↑ ↑Check whether the connection is alive by catching exceptions.
                if (state.Done == 0)
                {
                    // The first read of a frame must hold the whole 24-byte header, or the client
                    // is dropped without a disconnect notice.
                    if (bytesRcv < 24)
                    {
                        client.Disconnect(false);
                        client.Close();
                        return;
                    }
                    // Payload length from header bytes 2 to 5; e.g. 500 gives Size 524, and with
                    // 24 bytes in hand the next read asks for 500 at offset 24.
                    state.Size = 24 + BitConverter.ToInt32(state.buffer.Take(bytesRcv).ToArray(), 2);
                } //↑ ↑Some propactive measures and sizing calculations for the next session.

                state.Done += bytesRcv;

                if (state.Done < state.Size)
                {
                    client.BeginReceive(state.buffer, state.Done, state.Size - state.Done, SocketFlags.Partial, new AsyncCallback(ReceiveCallback), state);    //← asynchronous call
                    return;
                } //↑ ↑If all the bytes of data are received in one session process further, otherwise receive the rest.


                StateObject sobj = GetAnswerStateObject(client, state.buffer.Take(state.Done).ToArray());
                // The reply has its own StateObject and buffer, so its send chain runs apart from
                // this receive chain.
                if (sobj != null)
                    client.BeginSend(sobj.buffer, 0, sobj.Size, SocketFlags.Partial, new AsyncCallback(SendCallback), sobj);    //← asynchronous call

                state.Done = 0;
                state.Size = 0;



                client.BeginReceive(state.buffer, state.Done, 24, SocketFlags.Partial, new AsyncCallback(ReceiveCallback), state);     //← asynchronous call
            }

            catch (Exception)
            {
                ((StateObject)ar.AsyncState).workSocket.Close();     // a frame not read or answered ends the connection
            }
        }


        /// <summary>
        /// Parses one complete frame and builds its reply, or returns null when nothing is to be
        /// sent. Login Asks are answered for any socket; other Asks need an entry in
        /// RemoteConnections.
        /// </summary>
        private StateObject GetAnswerStateObject(Socket inSocket, byte[] Data)
        {
            WPCommRemoteConnection rc;
            lock (RemoteConnections) rc = RemoteConnections.FirstOrDefault(a => a.socket == inSocket);
            // BinaryFormatter reads only a logged-in connection's packets
            DataPacket dp = rc != null || Data[1] != (byte)Header_DataFormat.Serialize ? ParseDataPacket(inSocket, Data) : null;

            // With no packet, a socket that is not logged in is closed; ReceiveCallback's next
            // BeginReceive on it then throws, and the catch ends the chain.
            if (dp == null)
            {
                if (rc == null)
                    inSocket.Close();
                return null;
            }

            StateObject state = new StateObject();
            state.Done = 0;
            state.workSocket = inSocket;

            if (dp.Type == Header_Type.Ask)
            {
                if (dp.Data.GetType() == typeof(AuthObject))
                {
                    AuthObject ao = (AuthObject)dp.Data;
                    // Cleared so the reply reports only what OnAuthUser returns; with no
                    // OnAuthUser set, every login is refused.
                    ao.Authenticated = 0;

                    if (ao.Step == 0)
                        ao.Hash = WPCommZ.PckString(GetNewString(), m_AuthVersion, m_AuthCString);
                    else
                    {
                        // Step 1 keeps the unpacked password only up to the first "*********" and
                        // blanks it before the object is echoed back.
                        ao.Password = WPCommZ.UnpString(ao.Password, m_AuthVersion, m_AuthCString).Split(new string[] { "*********" }, StringSplitOptions.None)[0];
                        if (OnAuthUser != null)
                            ao.Authenticated = OnAuthUser(ao);
                        ao.Password = "";
                    }

                    state.buffer = BuildDataPacket(Header_Type.Answer, dp.Format, dp.id, ao);
                    state.Size = state.buffer.Length;

                    // The list entry and the object passed to OnClientConnected are two instances
                    // sharing the same socket and AuthObject.
                    if (ao.Authenticated > 0)
                    {
                        lock (RemoteConnections) RemoteConnections.Add(new WPCommRemoteConnection(inSocket, ao));
                        if (OnClientConnected != null)
                            OnClientConnected(new WPCommRemoteConnection(inSocket, ao));
                    }
                }
                else
                {


                    // When no handler matches the format, state keeps Size 0, and the reply send
                    // carries no bytes.
                    if (OnGetAnswer != null && dp.Format == Header_DataFormat.DataContract)
                    {

                        // rc is null for a socket that has not logged in, so this throws and
                        // ReceiveCallback's catch closes the connection.
                        object rslt = OnGetAnswer(dp.Data, rc.auth);
                        state.buffer = BuildDataPacket(Header_Type.Answer, dp.Format, dp.id, rslt);
                        state.Size = state.buffer.Length;
                    }

                    if (OnGetAnswerSrlz != null && dp.Format == Header_DataFormat.Serialize)
                    {

                        object rslt = OnGetAnswerSrlz(dp.Data, rc.auth);

                        state.buffer = BuildDataPacket(Header_Type.Answer, dp.Format, dp.id, rslt);
                        state.Size = state.buffer.Length;
                    }

                }
                return state;
            }


            // Post and Answer packets from clients get no reply.
            return null;
        }

        /// <summary>
        /// Closes the listener with a one-second timeout; errors, including a call before Listen,
        /// are swallowed.
        /// </summary>
        public void StopListen()
        {
            try
            {
                m_Listener.Close(1);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends a Post packet, each with a new Guid, to the given socket's connection, or to every
        /// logged-in client when socket is null. Sockets that report no connection are pruned
        /// first, and the sends are only started here; SendCallback finishes them.
        /// </summary>
        public virtual void Post(Socket socket, Header_DataFormat Format, object inData)
        {

            m_MRE_StopNextPost.WaitOne();
            m_MRE_StopNextPost.Reset();
			
            try
			{
            lock (RemoteConnections)
            {
            RemoteConnections.RemoveAll(a => a.socket.Connected == false);

            foreach (WPCommRemoteConnection rc in RemoteConnections.Where(a => a.socket == socket || socket == null))
            {

                StateObject state = new StateObject();
                state.Done = 0;
                state.workSocket = rc.socket;
                state.buffer = BuildDataPacket(Header_Type.Post, Format, Guid.NewGuid(), inData);

                state.Size = state.buffer.Length;
                rc.socket.BeginSend(state.buffer, state.Done, state.Size, SocketFlags.Partial, new AsyncCallback(SendCallback), state);

            }
            }
			}
			finally
			{
				m_MRE_StopNextPost.Set();
			}
		}
		
	}
}
