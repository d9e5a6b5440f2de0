using System;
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
        public string SetFilePath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SetFileName); } }

        public ServiceHost(string inExtraXml = "")
        {
            Worker = new DFNFCworkerC();
            File.WriteAllText(SetFilePath, "<root><head ver=\"1.0\" name=\"Gallalin.NFC.Client Settings\"/>"
                + "<wpcomm port=\"" + CtrlPort + "\"/><aggregator enabled=\"False\"/>"
                + "<nfls><nfl port=\"" + NflPort + "\" id=\"00000000-0000-0000-0000-000000000001\"/></nfls>"
                + "<users>" + User("admin", "adm1n", 1) + User("viewer", "v1ew", 2) + "</users>" + inExtraXml + "</root>");
            Licence(Worker);
            if (!Worker.LoadSettings())
                throw new Exception(Worker.m_ServiceLog[0]);
        }

        public ServiceHost Restart()
        {
            Worker.Stop();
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

        /// <summary>Asks both handlers: DataContract (OnGetAnswer) and Serialize (OnGetAnswerSrlz).</summary>
        public static object[] Ask(WPCommC inClient, dc_GallalinNFCmsgs inDc, GallalinNFCmsgs inMsg, params object[] inArgs)
        {
            List<object> dc = new List<object> { inDc }, sr = new List<object> { inMsg };
            dc.AddRange(inArgs);
            sr.AddRange(inArgs);
            return new object[] { inClient.Send(null, Header_DataFormat.DataContract, dc.ToArray()), inClient.Send(null, Header_DataFormat.Serialize, sr.ToArray()) };
        }

        public void Dispose()
        {
            Worker.Stop();
            File.Delete(SetFilePath);
        }
    }
}
