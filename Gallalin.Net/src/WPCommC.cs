/*
 * Connects to a server over TCP, logs in with a blocking two-step handshake, then keeps one
 * asynchronous receive chain reading frames made of a 24-byte header plus payload. Send frames a
 * request with a new Guid and polls m_Answers for the matching id; ReceiveCallback fills that list
 * with Answer packets and hands Post packets to OnReceivePost. m_MRE_StopNextSend lets one Send
 * wait for its answer at a time.
 */
using Gallalin.PRT.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
namespace Gallalin.Net
{
    public class WPCommC : WPCommZ
    {        
		public Socket m_Client;

        public delegate void OnReceivePostHandler(object obj);
        public OnReceivePostHandler OnReceivePost = null;

        public delegate void OnConnectedHandler(string inServer, int inPort);
        public OnConnectedHandler OnConnected = null;
        public delegate void OnDisconnectedHandler();
        public OnDisconnectedHandler OnDisconnected = null;

        #region public and private props
        public virtual string user { get; set; }
        public virtual string password { get; set; }
        public virtual string server { get; set; }
        public virtual int server_port { get; set; }

        /// <summary>
        /// True only after Connect has made the socket and the socket reports a live connection;
        /// Disconnect sets m_Client to null, so this turns false.
        /// </summary>
        public virtual bool Connected {
            get { return m_Client != null && m_Client.Connected; }
        }

        private string m_AuthVersion = "2.0";
        private string m_AuthCString = "ManualResetEvent";

        /// <summary>
        /// Answer packets not yet claimed by Send; ReceiveCallback adds and Send removes them under
        /// a lock on this list.
        /// </summary>
        public List<DataPacket> m_Answers = new List<DataPacket>();

        public ManualResetEvent m_MRE_StopNextSend = new ManualResetEvent(true);
        #endregion

        public virtual void Connect()
        {
            if (m_Client == null)
                m_Client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Timeouts in milliseconds match how long Send polls, m_Timeout steps of 100 ms; e.g.
            // m_Timeout 50 gives 5000 ms.
            m_Client.SendTimeout = m_Timeout * 100;
            m_Client.ReceiveTimeout = m_Timeout * 100;

            m_Client.Connect(server, server_port);
            m_Client.Blocking = true;
            m_Client.SendBufferSize = StateObject.BUFFER_SIZE;
            m_Client.ReceiveBufferSize = StateObject.BUFFER_SIZE;

            // Uses blocking Send and Receive on m_Client, so it must come before BeginReceive
            // below, or the receive chain would take the login replies.
            AuthObject ao = Authenticate(user, password);

            if (ao.Authenticated > 0)
            {
                if (OnConnected != null)
                    OnConnected(server, server_port);

                StateObject state = new StateObject();
                state.workSocket = m_Client;
                // Only the header is asked for first; ReceiveCallback learns the frame length from
                // it.
                m_Client.BeginReceive(state.buffer, 0, 24, SocketFlags.Partial, new AsyncCallback(ReceiveCallback), state);
            }
            else
            {
                Disconnect();
                throw (new Exception("Login failed"));
            }
        }

        /// <summary>
        /// Finishes one chunk of a send and, while Done is short of Size, sends the rest from
        /// offset Done; e.g. Size 1000 with 600 sent continues at offset 600 for 400 bytes. A
        /// zero-byte or failed send ends the chain silently.
        /// </summary>
        protected virtual void SendCallback(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;
            Socket client = state.workSocket;
            
            int bytesSnd = 0;
            try
            {
                bytesSnd = client.EndSend(ar);
                if (bytesSnd == 0)
                    throw (new Exception("Socket closed"));
            }
            catch (Exception)
            {
                return;
            }

            state.Done += bytesSnd;
            if (state.Size > state.Done)
                client.BeginSend(state.buffer, state.Done, state.Size - state.Done, SocketFlags.Partial, new AsyncCallback(SendCallback), state);

        }

        protected virtual void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                int bytesRcv = 0;
                try
                {
                    bytesRcv = client.EndReceive(ar);
                    if (bytesRcv == 0 && client.Connected)
                    {
                        throw (new Exception("Socket closed"));
                    }
                }
                catch (Exception)
                {
                    client.Disconnect(false);
                    client.Close();
                    return;
                }

                // At a frame's start, header bytes 2 to 5 give the payload length in machine byte
                // order; e.g. 1000 gives Size 1024, so after the 24 header bytes 1000 more are
                // asked for at offset 24.
                if (state.Done == 0)
                    state.Size = 24 + BitConverter.ToInt32(state.buffer.Take(bytesRcv).ToArray(), 2);

                state.Done += bytesRcv;

                if (state.Done < state.Size)
                {
                    client.BeginReceive(state.buffer, state.Done, state.Size - state.Done, SocketFlags.Partial, new AsyncCallback(ReceiveCallback), state);
                    return;
                }

                DataPacket dp = ParseDataPacket(null, state.buffer.Take(state.Done).ToArray());

                // The next header read is armed before dispatch, so the next frame can arrive
                // while the answer is stored or OnReceivePost runs; dp was parsed from a copy, so
                // reusing the buffer does not touch it.
                state.Done = 0;
                state.Size = 0;
                client.BeginReceive(state.buffer, 0, 24, SocketFlags.Partial, new AsyncCallback(ReceiveCallback), state);

                // An answer that no Send is waiting for, for instance after a timeout, stays in
                // the list.
                if (dp.Type == Header_Type.Answer)
                    lock (m_Answers) m_Answers.Add(dp);

                if (dp.Type == Header_Type.Post)
                    if (OnReceivePost != null)
                        OnReceivePost(dp.Data);
            }

            catch (Exception)
            {
                if (((StateObject)ar.AsyncState).Done > 0)
                    ((StateObject)ar.AsyncState).workSocket.Close();     // a frame cut off (its length beyond the buffer) ends the connection
            }
        }


        /// <summary>
        /// Step 0 sends an AuthObject with Version and gets back a packed Hash; step 1 unpacks it,
        /// packs the password followed by that text, and sends it with the user name. The second
        /// reply's Authenticated value decides the result.
        /// </summary>
        private AuthObject Authenticate(string inUser, string inPwd)
        {
            try
            {
                AuthObject aoRqst = new AuthObject();
                aoRqst.Version = m_AuthVersion;
                aoRqst.Step = 0;

                byte[] dataAuthRqst = BuildDataPacket(Header_Type.Ask, Header_DataFormat.DataContract, Guid.NewGuid(), aoRqst);

                m_Client.Send(dataAuthRqst);

                byte[] dataReply = new byte[StateObject.BUFFER_SIZE];
                int lenReply = m_Client.Receive(dataReply);
                DataPacket dpReply = ParseDataPacket(m_Client, dataReply.Take(lenReply).ToArray());

                AuthObject ao = (AuthObject)dpReply.Data;

                string unhashed = WPCommZ.UnpString(ao.Hash, m_AuthVersion, m_AuthCString);

                ao.User = inUser;
                ao.Password = WPCommZ.PckString(inPwd + unhashed, m_AuthVersion, m_AuthCString);
                ao.Step = 1;
                ao.Hash = "";

                dataAuthRqst = BuildDataPacket(Header_Type.Ask, Header_DataFormat.DataContract, Guid.NewGuid(), ao);
                m_Client.Send(dataAuthRqst);

                dataReply = new byte[StateObject.BUFFER_SIZE];
                lenReply = m_Client.Receive(dataReply);
                dpReply = ParseDataPacket(m_Client, dataReply.Take(lenReply).ToArray());

                ao = (AuthObject)dpReply.Data;

                if (ao.Authenticated == 0)
                    throw (new Exception("Authentication failed"));

                return ao;
            }
            catch (Exception ex)
            {
                // A rejected login stays silent; other errors, such as a socket timeout or a reply
                // of another type, are shown in a warning box. Connect then disconnects unless the
                // returned object's Authenticated is above zero.
                if (ex.Message != "Authentication failed")
                {
                    MessageBox.Show(ex.Message, "Authentication Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return new AuthObject();
            }
        }


        public virtual void Disconnect()
        {
            if (m_Client != null)
                m_Client.Close();
            m_Client = null;
        }

        /// <summary>
        /// Blocks up to m_Timeout polls of 100 ms for the Answer with the same Guid and returns its
        /// Data; it returns null when not connected or when no answer arrives in time.
        /// </summary>
        public virtual object Send(Socket socket, Header_DataFormat Format, object inData)
        {
            if (!Connected) return null;
            // Waits for an earlier Send to finish, then closes the gate for this call.
            m_MRE_StopNextSend.WaitOne();
			m_MRE_StopNextSend.Reset();
			
            object result = null;			
			try
			{		
            Guid vl_Guid = Guid.NewGuid();
            
            StateObject state = new StateObject();
            state.Done = 0;
            state.workSocket = m_Client;
            state.buffer = BuildDataPacket(Header_Type.Ask, Format, vl_Guid, inData);
            state.Size = state.buffer.Length;
            m_Client.BeginSend(state.buffer, state.Done, state.Size, SocketFlags.Partial, new AsyncCallback(SendCallback), state);

            for (int i = 0; i < m_Timeout; i++)
            {
                lock (m_Answers)
                if (m_Answers.FirstOrDefault(a => a.id == vl_Guid) != null)
                {
                    result = m_Answers.FirstOrDefault(a => a.id == vl_Guid).Data;
                    m_Answers.RemoveAll(a => a.id == vl_Guid);
                    m_MRE_StopNextSend.Set();
                    break;
                }

                Thread.Sleep(100);
            }
			}
			finally
			{
				// Reopens the gate on an answer, a timeout or an exception, so the next Send is
				// not left waiting.
				m_MRE_StopNextSend.Set();
			
			}
            return result;

        }

    }
}
