/*
 * Holds the per-operation state for the socket send and receive chains: the socket, a 65535-byte
 * buffer, the expected frame Size and the bytes Done so far. The other types pair a socket with
 * its login result, or carry one parsed packet.
 */
using Gallalin.PRT.Net;
using System;
using System.Net.Sockets;
namespace Gallalin.Net
{
    public class StateObject
    {
        public Socket workSocket;
        /// <summary>
        /// Also used as the socket buffer sizes, and it bounds a whole frame, header included.
        /// </summary>
        public static int BUFFER_SIZE = 65535;
        public int Size;
        public int Done;
        public byte[] buffer = new byte[BUFFER_SIZE];
    }

    public class StateObjectStream
    {
        public NetworkStream workStream;
        public static int BUFFER_SIZE = 65535;
        public int Rcvd;
        public byte[] buffer = new byte[BUFFER_SIZE];
    }

    public class WPCommRemoteConnection
    {
        public Socket socket;
        public AuthObject auth;

        public WPCommRemoteConnection(Socket inSocket, AuthObject ao)
        {
            socket = inSocket;
            auth = ao;
        }
    }

    public class DataPacket
    {
        public Guid id;
        public Socket Sender;
        public Header_Type Type;
        public Header_DataFormat Format;
        public object Data;
    }

}
