/*
 * Client item for the collector service. OnRefresh reads the connection settings, rebuilds the
 * monitor and device children, connects, subscribes and lists the devices. Posts pushed by the
 * service then arrive in OnReceivePost and go to this client's open monitor forms. The other
 * methods are request and reply calls through Send, plus access to the settings file through
 * dfHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALVONOR.WP;
using Gallalin.Net;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;
using JALNERO.Network.Netflow.Int;

namespace Gallalin.NFC.Client
{
    /// <summary>
    /// Connection to the collector service: logs in, subscribes to its NetFlow packets and service
    /// messages and hands them to the open monitor forms; parent of the monitor, the devices and
    /// the filtered views.
    /// </summary>
    public class DFNFCclient : dfItem
    {
        /// <summary>
        /// The same connection object is reused across refreshes; its post callback is set once in
        /// the constructor.
        /// </summary>
        public WPCommC m_WPComm = new WPCommC();
        public DFNFCmonitorOpen m_MonitorForm;
        public DFNFCdevices m_Devices;
        public dfAppsTable m_AppsTable;
        public dfNetObjects m_NetObjects = new dfNetObjects();
        public string m_SettingsFile = AppDomain.CurrentDomain.BaseDirectory + "\\nfc_client.xml";

        public DFNFCclient()
            : base()
        {
            this.Text = "Gallalin NFC";
            this.ImageIndex = 3;
            this.ImageIndexSelected = 4;
            this.ItemType = dfItemType.itItem;
            this.CanRefresh = true;
            m_AppsTable = new dfAppsTable(AppDomain.CurrentDomain.BaseDirectory + "\\nfc_appdfn.xml");
            m_WPComm.OnReceivePost = OnReceivePost;
        }

        /// <summary>
        /// Reconnects with the saved settings and rebuilds the children (read first: a monitor
        /// form that closes with its child saves the client's settings).
        /// </summary>
        public override bool OnRefresh()
        {
            // The old connection is dropped first. Missing settings default to localhost, port
            // 8100 and user admin.
            m_WPComm.Disconnect();
            m_WPComm.server = GetSettings("nfc_client", "server", "localhost");
            m_WPComm.server_port = Convert.ToInt32(GetSettings("nfc_client", "port", "8100"));
            m_WPComm.user = GetSettings("nfc_client", "user", "admin");
            m_WPComm.password = dfHelper.UnpString(GetSettings("nfc_client", "password", ""), typeof(dfWPlace).ToString(), this);
            base.OnRefresh();

            // The monitor and devices items are added before connecting, so they exist even when
            // the connection fails.
            DFNFCmonitor monitor = new DFNFCmonitor();
            monitor.Init(this, TNode.Nodes.Add(""));
            monitor.UpdateView();
            m_Devices = new DFNFCdevices();
            m_Devices.Init(this, TNode.Nodes.Add(""));
            m_Devices.UpdateView();
            try
            {
                m_WPComm.Connect();
                Send(GallalinNFCmsgs.msg_subscribe_for_nf);
                NFC_NFdevices devs = Send(GallalinNFCmsgs.msg_get_dvcs) as NFC_NFdevices;
                // If the reply is not an NFC_NFdevices, devs is null, and the foreach throws into
                // the catch below like a connection failure.
                foreach (NFC_NFdevice dev in devs)
                {
                    DFNFCdevice d = new DFNFCdevice();
                    d.id = dev.DeviceID;
                    d.Init(m_Devices, m_Devices.TNode.Nodes.Add(""));
                    d.UpdateView();
                }
                Text = "Gallalin NFC [" + m_WPComm.server + "]";
            }
            catch (Exception ex)
            {
                // Any failure disconnects and shows the error in the item's text, yet OnRefresh
                // still returns true.
                m_WPComm.Disconnect();
                Text = "Gallalin NFC [" + m_WPComm.server + "]: " + ex.Message;
            }
            return true;
        }

        /// <summary>
        /// A request is a message code followed by its arguments, serialized with
        /// Header_DataFormat.Serialize. The reply object is returned for the caller to cast.
        /// </summary>
        private object Send(params object[] inRequest)
        {
            return m_WPComm.Send(null, Header_DataFormat.Serialize, inRequest);
        }

        /// <summary>
        /// Packets and service messages go to every monitor form of this client; a filtered form
        /// gets only its own records.
        /// </summary>
        private void OnReceivePost(object inPost)
        {
            // ToList takes a snapshot of the matching forms before any handler runs; forms
            // belonging to other clients are skipped.
            foreach (DFNFCmonitorOpen form in WPlace.Forms.OfType<DFNFCmonitorOpen>().Where(f => f.m_NFCclient == this).ToList())
            {
                if (inPost is NFCS_ServiceMessage)
                    form.OnServiceMessage((NFCS_ServiceMessage)inPost);
                DFNFPacket packet = inPost as DFNFPacket;
                // A service message is not a packet, so only OnServiceMessage runs for it. A
                // filtered form's packet is replaced by its filtered copy and skipped when no
                // record remains.
                if (packet != null && form is DFNFCviewOpen)
                    packet = ((DFNFCviewOpen)form).Filter(packet);
                if (packet != null && packet.Records.Count > 0)
                    form.OnPacket(packet);
            }
        }

        public NFC_NFdevice GetDeviceInfo(string inDeviceID)
        {
            return Send(GallalinNFCmsgs.msg_get_device, inDeviceID) as NFC_NFdevice;
        }

        public NFC_NFinterface GetInterfaceInfo(string inInterfaceID)
        {
            // Without a proper reply, the caller gets a stub holding only the requested ID.
            return Send(GallalinNFCmsgs.msg_get_interface, inInterfaceID) as NFC_NFinterface ?? new NFC_NFinterface { InterfaceID = inInterfaceID };
        }

        public void ReloadAppDfn()
        {
            dfAppDfnList apps = Send(GallalinNFCmsgs.msg_app_dfn_get_all) as dfAppDfnList;
            if (apps == null) return;
            // The table is cleared only after a non-null reply, so a failed request keeps the old
            // rows.
            m_AppsTable.m_DataTable.Rows.Clear();
            foreach (dfAppDfn app in apps)
                m_AppsTable.m_DataTable.Rows.Add(app.L4proto, app.name, app.portl, app.porth, 0, app.id);
        }

        public void ReloadNetObjects()
        {
            dfNetObjectList netobjs = Send(GallalinNFCmsgs.msg_net_obj_get_all) as dfNetObjectList;
            if (netobjs != null)
                m_NetObjects.LoadFromList(netobjs);
        }

        public string GetSettings(string inSection, string inKey, string inDefault)
        {
            return dfHelper.GetIniValue(m_SettingsFile, inSection, inKey, inDefault, "");
        }

        public void SetSettings(string inSection, string inKey, string inValue)
        {
            dfHelper.SetIniValue(m_SettingsFile, inSection, inKey, inValue, "");
        }

        /// <summary>
        /// Keeps the connection settings in use (the password encrypted).
        /// </summary>
        public void SaveSettings()
        {
            SetSettings("nfc_client", "server", m_WPComm.server);
            SetSettings("nfc_client", "port", m_WPComm.server_port.ToString());
            SetSettings("nfc_client", "user", m_WPComm.user);
            SetSettings("nfc_client", "password", dfHelper.PckString(m_WPComm.password, typeof(dfWPlace).ToString(), this));
        }

        /// <summary>
        /// Opens a Filtered View of a grid object; tags run from the object up to the grid root.
        /// </summary>
        public void OpenObject(string inType, List<string> inTags)
        {
            // The view's caption uses the first tag, the object itself, and its node goes under
            // this client.
            DFNFCview view = new DFNFCview();
            view.Tags = inTags;
            view.Text = "Filtered View: " + inTags[0];
            view.Init(this, TNode.Nodes.Add(""));
            view.UpdateView();
            view.FormShow(null);
        }
    }
}
