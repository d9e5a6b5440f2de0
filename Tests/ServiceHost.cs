/*
 * Starts a DFNFCworkerC in this process on loopback ports picked at construction, so tests can
 * drive it as a TCP client on CtrlPort and feed it NetFlow v9 over UDP on NflPort. Field
 * initializers choose the ports and settings file name before the constructor writes the XML,
 * applies the licence flags and loads it. Restart repeats the last two steps on a new worker over
 * the same file, so whatever the old worker saved is read back. Dispose stops the worker and
 * deletes the file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Gallalin.Net;
using Gallalin.NFC.Service.Int;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;
using Gallalin.PRT.NFC.Types;
using GALVONOR.WP;
using JALNERO.Network.Netflow.Int;
using Xunit;

namespace NFC.Tests
{
    /// <summary>
    /// The worker as its start makes it (unlicensed, so LoadSettings stops at the licence), then
    /// configured the way a licence would and loaded from a settings file of its own with free ports.
    /// </summary>
    public class ServiceHost : IDisposable
    {
        public DFNFCworkerC Worker;
        public int CtrlPort = FreePort(SocketType.Stream, ProtocolType.Tcp);
        public int NflPort = FreePort(SocketType.Dgram, ProtocolType.Udp);
        public string SetFileName = "settings-" + Guid.NewGuid().ToString("N") + ".xml";
        /// <summary>
        /// Read only by Licence. The constructor applies the licence before an object initializer
        /// could set this field, so the first worker always gets false; a value set afterwards
        /// takes effect from the next Restart.
        /// </summary>
        public bool SupportFDB;
        public string SetFilePath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SetFileName); } }

        public ServiceHost(string inExtraXml = "", string inMainDB = null)
        {
            // The worker must exist before the XML is built, since User and the db_main string
            // pass it to dfHelper.PckString.
            Worker = new DFNFCworkerC();
            File.WriteAllText(SetFilePath, "<root><head ver=\"1.0\" name=\"Gallalin.NFC.Client Settings\"/>"
                + "<wpcomm port=\"" + CtrlPort + "\"/><aggregator enabled=\"False\"/>"
                + "<nfls><nfl port=\"" + NflPort + "\" id=\"00000000-0000-0000-0000-000000000001\"/></nfls>"
                + "<users>" + User("admin", "adm1n", 1) + User("viewer", "v1ew", 2) + "</users>" + inExtraXml
                + (inMainDB == null ? "" : "<db_main connection_string=\"" + dfHelper.PckString(inMainDB, typeof(dfWPlace).ToString(), Worker) + "\" enabled=\"1\"/>") + "</root>");
            // The licence flags go on after the worker is built and before LoadSettings reads the
            // file named here; when loading fails, m_ServiceLog[0] supplies the exception text.
            Licence(Worker);
            if (!Worker.LoadSettings())
                throw new Exception(Worker.m_ServiceLog[0]);
        }

        public ServiceHost Restart()
        {
            Worker.Stop();
            // The new worker reads the same settings file, and so gets the same ports and whatever
            // the stopped worker saved; returning this lets tests write h.Restart().Client().
            Worker = new DFNFCworkerC();
            Licence(Worker);
            Worker.LoadSettings();
            return this;
        }

        void Licence(DFNFCworkerC inWorker)
        {
            inWorker.m_Config.SetFileName = SetFileName;
            inWorker.m_Config.SupportChannels = true;
            inWorker.m_Config.SupportMDB = true;
            inWorker.m_Config.SupportFDB = SupportFDB;
        }

        public string User(string inName, string inPassword, int inLevel)
        {
            return "<user name=\"" + inName + "\" password=\"" + dfHelper.PckString(inPassword, typeof(dfWPlace).ToString(), Worker) + "\" level=\"" + inLevel + "\"/>";
        }

        public static int FreePort(SocketType inType, ProtocolType inProto)
        {
            using (Socket s = new Socket(AddressFamily.InterNetwork, inType, inProto))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        /// <summary>A client logged in over TCP on 127.0.0.1, knowing the types the service answers.</summary>
        public WPCommC Client(string inUser = "admin", string inPassword = "adm1n")
        {
            WPCommC c = new WPCommC { server = "127.0.0.1", server_port = CtrlPort, user = inUser, password = inPassword };
            foreach (Type t in new Type[] { typeof(dc_GallalinNFCmsgs), typeof(GallalinNFCmsgs), typeof(NFCWorkerCfg), typeof(DF_id_classnames), typeof(List<string>),
                typeof(NFC_NFlistener), typeof(dfNetObjectList), typeof(dfAppDfnList), typeof(NFCuser), typeof(NFCS_AlertChannel), typeof(NFCS_Sensor), typeof(NFCAggregator),
                typeof(NFCShortMode), typeof(NFC_DBconn), typeof(NFCGetLicenseResult), typeof(dc_Devices), typeof(dc_Device), typeof(dc_Interface), typeof(dc_DataTables),
                typeof(JALNERO.Network.SNMP.DFSNMPinterfaceCheckPoint), typeof(JALNERO.Network.WinRAS.RasEntries) })
                c.KnownTypes.Add(t);
            c.Connect();
            return c;
        }

        public static object Srlz(WPCommC c, params object[] inRequest) { return c.Send(null, Header_DataFormat.Serialize, inRequest); }
        public static object Dc(WPCommC c, params object[] inRequest) { return c.Send(null, Header_DataFormat.DataContract, inRequest); }

        /// <summary>Subscribes the client to the service's posts (packets and service messages).</summary>
        public static BlockingCollection<object> Subscribe(WPCommC c)
        {
            BlockingCollection<object> posts = new BlockingCollection<object>();
            // The handler is set before the subscribe request, so a post sent right after the
            // service answers still lands in the collection.
            c.OnReceivePost = o => posts.Add(o);
            Assert.Equal(GallalinNFCmsgs.msg_ok, Srlz(c, GallalinNFCmsgs.msg_subscribe_for_nf));
            return posts;
        }

        /// <summary>The next post of type T that matches, each waited for up to 20 s.</summary>
        public static T Next<T>(BlockingCollection<object> inPosts, Func<T, bool> inWhere)
        {
            object o;
            // The 20 s limit restarts with every post taken, and posts that are not a matching T
            // are dropped for good, so a later Next cannot see them.
            while (inPosts.TryTake(out o, 20000))
                if (o is T && inWhere((T)o)) return (T)o;
            throw new Exception("no " + typeof(T).Name + " posted");
        }

        /// <summary>The next service message that holds the text.</summary>
        public static NFCS_ServiceMessage Next(BlockingCollection<object> inPosts, string inText)
        {
            return Next<NFCS_ServiceMessage>(inPosts, m => m.Message.Contains(inText));
        }

        /// <summary>Asks both handlers: DataContract (OnGetAnswer) and Serialize (OnGetAnswerSrlz).</summary>
        public static object[] Ask(WPCommC inClient, dc_GallalinNFCmsgs inDc, GallalinNFCmsgs inMsg, params object[] inArgs)
        {
            List<object> dc = new List<object> { inDc }, sr = new List<object> { inMsg };
            dc.AddRange(inArgs);
            sr.AddRange(inArgs);
            // The first element is the DataContract reply and the second the Serialize reply, the
            // order BothOk expects.
            return new object[] { inClient.Send(null, Header_DataFormat.DataContract, dc.ToArray()), inClient.Send(null, Header_DataFormat.Serialize, sr.ToArray()) };
        }

        /// <summary>One NetFlow v9 record of the template the tests send.</summary>
        public class Flow
        {
            public string Src = "127.0.0.5", Dst = "10.1.0.9";
            public int SrcPort = 50001, DstPort = 443, Proto = 6, SrcMask = 0, In = 1, Out = 1, Dir = 0;
            /// <summary>
            /// First and Last count in the same millisecond uptime as the header's 5000, so by
            /// default the flow runs from 4 s to 2 s before export.
            /// </summary>
            public uint Bytes = 1000, Packets = 2, First = 1000, Last = 3000;
        }

        /// <summary>
        /// Sends a v9 packet (template 256 and its data) from 127.0.0.1 to the worker's listener and
        /// waits until the worker has handed it on to its subscribers and sensors.
        /// </summary>
        public void Send(uint inEngineID, uint inSeq, params Flow[] inFlows)
        {
            List<byte> b = new List<byte>();
            Action<int> u16 = v => { b.Add((byte)(v >> 8)); b.Add((byte)v); };
            Action<uint> u32 = v => { u16((int)(v >> 16)); u16((int)(v & 0xFFFF)); };
            // Pairs of NetFlow v9 field type and byte length: addresses 4 each, ports 2 each,
            // protocol and source mask 1 each, bytes and packets 4 each, interfaces 2 each,
            // direction 1, first and last switched 4 each; the lengths add up to 35, the record
            // size used below.
            int[] fields = { 8, 4, 12, 4, 7, 2, 11, 2, 4, 1, 9, 1, 1, 4, 2, 4, 10, 2, 14, 2, 61, 1, 22, 4, 21, 4 };
            // Header: version 9, a count of one template plus the data records, uptime 5000,
            // export time in Unix seconds, the sequence number and inEngineID as source id, all
            // big-endian.
            u16(9); u16(inFlows.Length + 1); u32(5000); u32((uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds); u32(inSeq); u32(inEngineID);
            // Flowset 0 carries the template: 8 bytes of set id, length, template id and field
            // count, plus 4 per field, so 8 + 13 × 4 = 60.
            u16(0); u16(8 + fields.Length * 2); u16(256); u16(fields.Length / 2);
            foreach (int f in fields) u16(f);
            // A data flowset is 4 header bytes plus 35 per record, e.g. 74 for two flows.
            u16(256); u16(4 + 35 * inFlows.Length);
            foreach (Flow f in inFlows)
            {
                // Src and Dst must be IPv4; an IPv6 address would write 16 bytes and shift every
                // later field.
                b.AddRange(IPAddress.Parse(f.Src).GetAddressBytes()); b.AddRange(IPAddress.Parse(f.Dst).GetAddressBytes());
                u16(f.SrcPort); u16(f.DstPort); b.Add((byte)f.Proto); b.Add((byte)f.SrcMask); u32(f.Bytes); u32(f.Packets);
                u16(f.In); u16(f.Out); b.Add((byte)f.Dir); u32(f.First); u32(f.Last);
            }
            // m_NFRs[0] stands for the listener on NflPort, the one nfl the settings file
            // declares; its last packet time before sending is the mark to wait past.
            DateTime before = Worker.m_NFRs[0].LastPacketTime;
            using (UdpClient tx = new UdpClient())
                tx.Send(b.ToArray(), b.Count, new IPEndPoint(IPAddress.Loopback, NflPort));
            // Polls every 100 ms for at most 300 rounds, about 30 s, and returns without error
            // even if the time never changes; the closing 300 ms pause comes after the change is
            // seen.
            for (int i = 0; i < 300 && Worker.m_NFRs[0].LastPacketTime == before; i++)
                System.Threading.Thread.Sleep(100);
            System.Threading.Thread.Sleep(300);
        }

        public void Dispose()
        {
            Worker.Stop();
            File.Delete(SetFilePath);
        }
    }
}
