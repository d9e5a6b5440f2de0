/*
 * Serializable record for one subscriber connection: a new Guid, its socket, header data format,
 * address, port and a failed-send counter.
 */
using System;
using System.Net.Sockets;
using System.Data.SqlClient;
using System.Timers;
using Gallalin.PRT.Net;

namespace Gallalin.NFC.Types
{
    [Serializable]
    public class NFC_subscriber
    {
        public Guid id = Guid.NewGuid();
        public Socket socket;
        public Gallalin.PRT.Net.Header_DataFormat format;
        public string address;
        public int port;
        public int failed_send_count;        
    }   
}
