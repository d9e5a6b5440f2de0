/*
 * Serves the requests that remote clients send to the NetFlow collector service and returns the
 * reply object for each one. OnGetAnswer reads a message code from the first element of the
 * request array, checks the caller's authentication level, and then either reads shared service
 * state or changes it. That state includes network objects, application definitions, databases,
 * NetFlow receivers, alert channels, sensors, users, subscribers, the aggregator and the short
 * mode. Most changes are persisted through SaveSettings before the method returns. Every exception
 * raised inside the switch is caught and turned into msg_err.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Gallalin.Net;
using Gallalin.PRT.Net;
using JALNERO.Network.WinRAS;
using JALNERO.Network.Netflow;
using JALNERO.Network.Netflow.Int;

// NFC - Network Flow Collector
using Gallalin.NFC.Types;

using Gallalin.PRT.NFC.Types;

using GALVONOR.WP;

using Microsoft.Win32;

namespace Gallalin.NFC.Service.Int
{
    public partial class DFNFCworkerC : Component
    {
        /// <summary>
        /// Dispatches one request: obj must be an object[] whose element 0 is a dc_GallalinNFCmsgs
        /// code and whose later elements are the arguments for that code. The reply is a status
        /// code, a data-contract object, a list, a bool or null. An authentication level of 2 may
        /// read but is refused every change, and levels of 0 or below are refused everything.
        /// </summary>
        public object OnGetAnswer(object obj, AuthObject ao) // Sending info from PICTask (client) to server
        {
            // This cast and the checks below run before the try block, so a failure here reaches
            // the caller rather than becoming msg_err.
            object[] objs = (object[])obj;
            
            // An empty request carries no message code, so there is nothing to dispatch and null
            // is returned.
            if (objs.Count() <= 0) return null;
            if (ao == null) return null;

            // From here on, a level of 2 marks a caller that may only read; any other positive
            // level may also change state.
            int auth = ao.Authenticated;
            if (auth <= 0) return GallalinNFCmsgs.msg_access_denied;

            // Unboxes the message code; for most codes the arguments are read from objs[1] onward.
            dc_GallalinNFCmsgs msg = (dc_GallalinNFCmsgs)objs[0];
            try
            {
                switch (msg)
                {
                    case dc_GallalinNFCmsgs.msg_ok:
                        return dc_GallalinNFCmsgs.msg_ok;
                    
                    // Builds a new list of the network objects sorted by name, so the reply has a
                    // stable order.
                    case dc_GallalinNFCmsgs.msg_net_obj_get_all: dfNetObjectList netobjs = new dfNetObjectList();
                        foreach (dfNetObject netobj in m_NetObjects.m_NetObjectList.OrderBy(a => a.name))
                            netobjs.Add(netobj);

                        return netobjs;

                    case dc_GallalinNFCmsgs.msg_net_obj_add:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        dfNetObject addnetobj = (dfNetObject)objs[1];
                        // AddNetObject reports by string; any non-empty result is treated as
                        // failure and becomes msg_err.
                        if (m_NetObjects.AddNetObject(addnetobj) == "")
                            return dc_GallalinNFCmsgs.msg_ok;
                        else
                            return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_net_obj_del:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        dfNetObject delnetobj = (dfNetObject)objs[1];
                        // Deletion is by id only; the other fields of the object sent are ignored.
                        if (m_NetObjects.DelNetObject(delnetobj.id) == "")
                            return dc_GallalinNFCmsgs.msg_ok;
                        else
                            return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_app_dfn_get_all:
                        dfAppDfnList apps = new dfAppDfnList();
                        // The "1=1" filter selects every row, and the rows are sorted on the name
                        // column. Each row is turned into a dfAppDfn: type is converted to a byte
                        // and the port bounds to ints. For example, a row with portl 80 and porth
                        // 80 gives a range of a single port.
                        foreach(DataRow dr in m_AppsTable.m_DataTable.Select("1=1").OrderBy(a => a["name"]))
                        {
                            apps.Add(new dfAppDfn(dr["id"].ToString(), dr["name"].ToString(),
                                Convert.ToByte(dr["type"]), Convert.ToInt32(dr["portl"]), Convert.ToInt32(dr["porth"])));
                        }
                        return apps;

                    case dc_GallalinNFCmsgs.msg_app_dfn_add:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        dfAppDfn dfnadd = (dfAppDfn)objs[1];
                        // AddAppDfn returns a bool, and false becomes msg_err.
                        if (m_AppsTable.AddAppDfn(dfnadd.id, dfnadd.name, dfnadd.L4proto, dfnadd.portl, dfnadd.porth))
                            return dc_GallalinNFCmsgs.msg_ok;
                        else
                            return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_app_dfn_del:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        dfAppDfn dfndel = (dfAppDfn)objs[1];
                        if (m_AppsTable.DelAppDfn(dfndel.id))
                            return dc_GallalinNFCmsgs.msg_ok;
                        else
                            return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_app_dfn_get_port_info:
                        // Returns the bool flag itself, not a status code.
                        return m_AppsTable.m_IncludePortInfo;

                    case dc_GallalinNFCmsgs.msg_app_dfn_include_port_info:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;
                        // The flag change is persisted at once so it survives a restart.
                        m_AppsTable.m_IncludePortInfo = true;
                        SaveSettings();
                        return dc_GallalinNFCmsgs.msg_ok;

                    case dc_GallalinNFCmsgs.msg_app_dfn_remove_port_info:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;
                        m_AppsTable.m_IncludePortInfo = false;
                        SaveSettings();
                        return dc_GallalinNFCmsgs.msg_ok;
                    
                    case dc_GallalinNFCmsgs.msg_get_config:
                        return m_Config;

                    case dc_GallalinNFCmsgs.msg_get_trial_lic:
                        // License requests answer refusal with an NFCGetLicenseResult, so the
                        // client always gets the same result type from these two codes.
                        if(auth == 2) return new NFCGetLicenseResult { Success = false, Message = "Access denied" };
                        return GetTrialLic((string)objs[1]);

                    case dc_GallalinNFCmsgs.msg_activate_lic:
                        if(auth == 2) return new NFCGetLicenseResult { Success = false, Message = "Access denied" };
                        // Activation takes three string arguments from objs[1] to objs[3]; too few
                        // elements throws and ends as msg_err.
                        return GetComLic((string)objs[1], (string)objs[2], (string)objs[3]);

                    case dc_GallalinNFCmsgs.msg_get_all_service_objects:
                        // Lists the objects the client can show, as id and class-name pairs. What
                        // is included depends on the Support flags in m_Config. Database entries
                        // use a fixed class name, while all other entries use the type's full name
                        // from typeof().ToString().
                        DF_id_classnames service_objects = new DF_id_classnames();

                        if (m_Config.SupportFDB)
                            service_objects.Add(new DF_id_classname("FDB", "DFNFCconfig_DB"));
                        if (m_Config.SupportMDB)
                            service_objects.Add(new DF_id_classname("MDB", "DFNFCconfig_DB"));

                        foreach (DFNetflowReceiver nfr in m_NFRs)
                            service_objects.Add(new DF_id_classname(nfr.id, typeof(DFNetflowReceiver).ToString()));

                        if (m_Config.SupportChannels)
                        {
                            foreach (NFCS_AlertChannel channel in m_Channels)
                                service_objects.Add(new DF_id_classname(channel.id, typeof(NFCS_AlertChannel).ToString()));
                            foreach (NFCS_Sensor sensor in m_Sensors)
                                service_objects.Add(new DF_id_classname(sensor.id, typeof(NFCS_Sensor).ToString()));
                        }

                        if (m_Config.SupportAccessControl)
                        {
                            // Users are identified by name, not by an id field.
                            foreach (NFCuser u in m_users)
                                service_objects.Add(new DF_id_classname(u.name, typeof(NFCuser).ToString()));
                        }

                        if (m_Config.SupportMDB)
                        {
                            // The aggregator and the short-mode objects have no id here, so their
                            // ToString() text is used in its place.
                            service_objects.Add(new DF_id_classname(m_Aggregator.ToString(), typeof(NFCAggregator).ToString()));
                            service_objects.Add(new DF_id_classname(m_ShortMode.ToString(), typeof(NFCShortMode).ToString()));
                        }

                        return service_objects;
                    
                    case dc_GallalinNFCmsgs.msg_get_service_log:
                        List<string> logs = new List<string>();
                        logs.Add("Subscribers list:");
                        // Lists each subscriber as address:port, taken from the remote endpoint of
                        // its socket.
                        foreach (WPCommRemoteConnection rc in m_SUBs)
                            logs.Add("\t" + ((IPEndPoint)rc.socket.RemoteEndPoint).Address.ToString()
                                 + ":" + ((IPEndPoint)rc.socket.RemoteEndPoint).Port.ToString());

                        // Send up to 64 of the latest log records
                        for (int r = 0; r <= 63; r++)
                        {
                            // Stops early when fewer records exist; with 10 records in the log, 10
                            // lines are added after the subscriber lines.
                            if (m_ServiceLog.Count <= r) break;
                            logs.Add(m_ServiceLog[r]);
                        }
                        return logs;

                    case dc_GallalinNFCmsgs.msg_update_snmp_info:
                        // Starts an SNMP refresh in the background and replies at once without
                        // waiting. If a refresh is already running, no second one is started, and
                        // msg_ok is still returned.
                        if (!backgroundWorkerSNMP.IsBusy)
                            backgroundWorkerSNMP.RunWorkerAsync();
                        
                        return dc_GallalinNFCmsgs.msg_ok;

                    case dc_GallalinNFCmsgs.msg_get_interface_checkpoint:
                        // Matches on the InterfaceID property; msg_get_interface instead matches
                        // the composite "DeviceID::InterfaceNum" text.
                        string ifID = (string)objs[1];
                        foreach (DFNetflowReceiver nfr in m_NFRs)
                            foreach (DFNFDevice dev in nfr.Devices)
                                foreach (DFNFInterface iface in dev.dfNFInterfaces)
                                    if (iface.InterfaceID == ifID)
                                        if (dev.SNMPuse)
                                            return iface.SNMPgetCheckPoint(dev.DeviceAddr, dev.SNMPcomm);
                                        else
                                            return dc_GallalinNFCmsgs.msg_err;

                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_get_dvcs:
                        // An optional second element equal to msg_update_snmp_info asks for fresh
                        // SNMP data first. The worker is started if it is idle, and this thread
                        // then polls every 100 ms until the worker is no longer busy. If a run is
                        // already in progress, the request simply waits for that run to end.
                        if (objs.Count() > 1 && (dc_GallalinNFCmsgs)objs[1] == dc_GallalinNFCmsgs.msg_update_snmp_info)
                        {
                            if (!backgroundWorkerSNMP.IsBusy)
                                backgroundWorkerSNMP.RunWorkerAsync();
                            while (backgroundWorkerSNMP.IsBusy)
                                Thread.Sleep(100);
                        }

                        // Collects a summary of every device across all receivers into one flat
                        // list.
                        dc_Devices devs = new dc_Devices();
                        foreach (DFNetflowReceiver nfr in m_NFRs)
                        {
                            foreach (DFNFDevice dev in nfr.Devices)
                            {
                                dc_Device d = new dc_Device();
                                d.DeviceID = dev.DeviceID;
                                // Only the interface count is sent in this list; the interface
                                // details come from msg_get_device.
                                d.InterfaceCount = dev.dfNFInterfaces.Count();
                                d.LastActivity = dev.LastActivity;
                                d.LastPacketVersion = dev.LastPacketVersion;
                                d.DeviceText = dev.DeviceText;
                                d.StateText = dev.StateText;
                                d.SNMPname = dev.SNMPname;
                                d.SNMPlocation = dev.SNMPlocation;

                                // Interfaces is made non-null and then left empty, so clients can
                                // enumerate it without a null check.
                                if (d.Interfaces == null)
                                    d.Interfaces = new dc_InterfaceList();

                                d.Interfaces.Clear();

                                devs.Add(d);
                            }


                        }
                        return devs;

                    case dc_GallalinNFCmsgs.msg_get_device:
                        // Handles the optional refresh flag in the same way as msg_get_dvcs.
                        if (objs.Count() > 1 && (dc_GallalinNFCmsgs)objs[1] == dc_GallalinNFCmsgs.msg_update_snmp_info)
                        {
                            if (!backgroundWorkerSNMP.IsBusy)
                                backgroundWorkerSNMP.RunWorkerAsync();
                            while (backgroundWorkerSNMP.IsBusy)
                                Thread.Sleep(100);
                        }

                        // The device id is read from objs[2], because objs[1] is kept for the
                        // refresh flag. Callers must therefore send at least three elements;
                        // otherwise the index throws and the reply is msg_err.
                        string devID = (string)objs[2];
                        foreach (DFNetflowReceiver nfr in m_NFRs)
                        {
                            foreach (DFNFDevice dev in nfr.Devices)
                            {
                                // The first device with this id across all receivers is the one
                                // returned.
                                if (dev.DeviceID == devID)
                                {
                                    dc_Device d = new dc_Device();
                                    d.DeviceID = dev.DeviceID;
                                    d.InterfaceCount = dev.dfNFInterfaces.Count();
                                    d.LastActivity = dev.LastActivity;
                                    d.LastPacketVersion = dev.LastPacketVersion;
                                    d.DeviceText = dev.DeviceText;
                                    d.StateText = dev.StateText;
                                    d.SNMPname = dev.SNMPname;
                                    d.SNMPlocation = dev.SNMPlocation;

                                    if (d.Interfaces == null)
                                        d.Interfaces = new dc_InterfaceList();
                                    d.Interfaces.Clear();

                                    // Unlike the device list, this reply includes full details for
                                    // each interface.
                                    foreach (DFNFInterface iface in dev.dfNFInterfaces)
                                    {
                                        dc_Interface i = new dc_Interface();
                                        i.name = iface.SNMPname;
                                        i.LinkSpeed = iface.SNMPLinkSpeed;
                                        i.num = iface.InterfaceNum;
                                        i.Desc = iface.SNMPDescription;
                                        i.AdminState = iface.SNMPAdminStatus;
                                        i.OperState = iface.SNMPOperStatus;

                                        foreach (DFIPAddress ipa in iface.IPs) // Get all addresses assigned to interface
                                            i.IPs.Add(new dc_DFIPAddress(ipa.ip, ipa.msk));

                                        // The cache key joins device id and interface number with
                                        // "::"; device "R1" with interface 3 gives "R1::3".
                                        i.CacheInfo = GetIfCacheInfo(d.DeviceID + "::" + iface.InterfaceNum);
                                        d.Interfaces.Add(i);
                                    }
                                        return d;
                                }
                            }
                        }
                        // Reached only when no receiver holds a device with this id.
                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_get_interface:
                        string ifid = (string)objs[1];
                        foreach (DFNetflowReceiver nfr in m_NFRs)
                        {
                            foreach (DFNFDevice dev in nfr.Devices)
                            {
                                foreach (DFNFInterface iface in dev.dfNFInterfaces)
                                {
                                    // Matches the same "DeviceID::InterfaceNum" key that is used
                                    // for cache lookups.
                                    if((dev.DeviceID + "::" + iface.InterfaceNum == ifid))
                                    {

                                        dc_Interface i = new dc_Interface();
                                        i.name = iface.SNMPname;
                                        i.LinkSpeed = iface.SNMPLinkSpeed;
                                        i.num = iface.InterfaceNum;
                                        i.Desc = iface.SNMPDescription;
                                        i.AdminState = iface.SNMPAdminStatus;
                                        i.OperState = iface.SNMPOperStatus;

                                        foreach (DFIPAddress ipa in iface.IPs) // Get all addresses assigned to interface
                                            i.IPs.Add(new dc_DFIPAddress(ipa.ip, ipa.msk));

                                        // Uses the same key format as the device reply, so both
                                        // replies report the same cache data for an interface.
                                        i.CacheInfo = GetIfCacheInfo(dev.DeviceID + "::" + iface.InterfaceNum);
                                        return i;
                                    }
                                        
                                }
                            }
                        }
                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_get_interface_tables:
                        string ifID_a = (string)objs[1];
                        foreach (DFNetflowReceiver nfr in m_NFRs)
                        {
                            foreach (DFNFDevice dev in nfr.Devices)
                            {
                                foreach (DFNFInterface iface in dev.dfNFInterfaces)
                                {
                                    // The interface must exist before any tables are built; an
                                    // unknown id gets msg_err and never reaches the table
                                    // builders.
                                    if ((dev.DeviceID + "::" + iface.InterfaceNum == ifID_a))
                                    {
                                        dc_DataTables tables = new dc_DataTables();
                                        // The tables are added in a fixed order: applications
                                        // first, then inbound services. The client reads them by
                                        // position.
                                        tables.Add(GetTable_Apps(ifID_a));
                                        tables.Add(GetTable_InboundServices(ifID_a));
                                        return tables;
                                    }
                                }
                            }
                        }
                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_get_dbc_info:
                        // Accepts only "FDB" or "MDB"; any other id returns null rather than
                        // msg_err.
                        if((string)objs[1] == "FDB")
                            return m_FOverDBstate;
                        else if((string)objs[1] == "MDB")
                            return m_MainDBstate;
                        return null;

                    case dc_GallalinNFCmsgs.msg_start_db:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        if ((string)objs[1] == "FDB")
                        {
                            // Starts the database, saves the settings, and then returns the state
                            // object, so the client sees the outcome of the start attempt.
                            StartDB("FDB");
                            SaveSettings();
                            return m_FOverDBstate;
                        }
                        else if ((string)objs[1] == "MDB")
                        {
                            StartDB("MDB");
                            SaveSettings();
                            return m_MainDBstate;
                        }
                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_stop_db:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        // Cached records are flushed before either database is stopped. This also
                        // happens when the id turns out to be unknown.
                        FlushCachedRecords(0);

                        if ((string)objs[1] == "FDB")
                        {
                            StopDB("FDB");
                            SaveSettings();
                            return m_FOverDBstate;
                        }
                        else if ((string)objs[1] == "MDB")
                        {
                            StopDB("MDB");
                            SaveSettings();
                            return m_MainDBstate;
                        }
                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_update_db:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        // The NFC_DBconn argument carries both the target id and the new
                        // connection string.
                        if (((NFC_DBconn)objs[1]).id == "FDB")
                        {
                            // An open connection is closed before the new string is assigned. The
                            // state object mirrors the string so that both the saved settings and
                            // later replies show it.
                            if (m_FOverDB.State == ConnectionState.Open)
                                m_FOverDB.Close();

                            m_FOverDB.ConnectionString = ((NFC_DBconn)objs[1]).ConnectionString;
                            m_FOverDBstate.ConnectionString = m_FOverDB.ConnectionString;
                            SaveSettings();
                            
                            // A reconnect is tried only when the recorded state is not state_ok.
                            if(m_FOverDBstate.State != NFC_DBState.state_ok)
                                StartDB("FDB");
                            return m_FOverDBstate;
                        }
                        else if (((NFC_DBconn)objs[1]).id == "MDB")
                        {
                            if (m_MainDB.State == ConnectionState.Open)
                                m_MainDB.Close();

                            m_MainDB.ConnectionString = ((NFC_DBconn)objs[1]).ConnectionString;
                            m_MainDBstate.ConnectionString = m_MainDB.ConnectionString;
                            SaveSettings();

                            if(m_MainDBstate.State != NFC_DBState.state_ok)
                                StartDB("MDB");
                            return m_MainDBstate;
                        }

                        return dc_GallalinNFCmsgs.msg_err;

                    // Subscribe complete... Here responce not object but status

                    case dc_GallalinNFCmsgs.msg_subscribe_for_nf:
                        // The connection list is locked while it is searched. A caller is added to
                        // m_SUBs only if none of its entries has this same auth object, so a
                        // repeated subscribe does not add a second entry.
                        lock (m_WPComm.RemoteConnections)
                        if (m_SUBs.Where(r => r.auth == ao).Count() <= 0)
                            m_SUBs.Add(m_WPComm.RemoteConnections.FirstOrDefault<WPCommRemoteConnection>(r => r.auth == ao));
                        return GallalinNFCmsgs.msg_ok;

                    case dc_GallalinNFCmsgs.msg_unsubscribe_for_nf:
                        // Removes every subscriber entry whose auth object is this one;
                        // unsubscribing when not subscribed still returns ok.
                        m_SUBs.RemoveAll(r => r.auth == ao);
                        return GallalinNFCmsgs.msg_ok;

                    // dc_NFlistener (dc_NFlisteners) object
                    case dc_GallalinNFCmsgs.msg_get_nfr_info:
                        // Looks up the receiver by id and replies with a new snapshot object.
                        // HardLoaded comes from the service-wide m_HardLoadedMode, not from the
                        // receiver.
                        DFNetflowReceiver nfr_stats = m_NFRs.FirstOrDefault<DFNetflowReceiver>(nfr => nfr.id == (string)objs[1]);
                        if (nfr_stats != null)
                            return new NFC_NFlistener()
                            {
                                id = nfr_stats.id,
                                Started = nfr_stats.udp_started,
                                HardLoaded = m_HardLoadedMode,
                                Port = nfr_stats.port,
                                LastPacketTime = nfr_stats.LastPacketTime
                            };
                        return null;

                    case dc_GallalinNFCmsgs.msg_add_listener:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        NFC_NFlistener nfr_listener = (NFC_NFlistener)objs[1];

                        // Creates the receiver and subscribes it to the service's log,
                        // missing-packet and SNMP-community handlers. It is not started here;
                        // msg_start_listener does that.
                        DFNetflowReceiver nfr_add = new DFNetflowReceiver();
                        nfr_add.id = nfr_listener.id;
                        nfr_add.port = nfr_listener.Port;

                        nfr_add.OnLogRecord += new OnLogRecordHandler(OnLogRecordHandler);
                        nfr_add.OnMissingPacketRcvr += new EventHandler(OnMissingPacketRcvrHandler);
                        nfr_add.GetDeviceSNMPComm += new JALNERO.Network.Netflow.Int.dGetDeviceSNMPComm(GetDeviceSNMPComm);

                        // Nothing checks for an id that already exists; the delete, start and stop
                        // cases act on every receiver with a matching id.
                        m_NFRs.Add(nfr_add);
                        SaveSettings();

                        return dc_GallalinNFCmsgs.msg_ok;

                    case dc_GallalinNFCmsgs.msg_delete_listener:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        string del_listener = (string)objs[1];
                        // Each matching receiver is stopped first and only then removed from the
                        // list.
                        foreach (DFNetflowReceiver del_nfr in m_NFRs.Where(nfr => nfr.id == del_listener))
                            del_nfr.StopClient();

                        m_NFRs.RemoveAll(nfr => nfr.id == del_listener);
                        SaveSettings();
                        return dc_GallalinNFCmsgs.msg_ok;

                    case dc_GallalinNFCmsgs.msg_start_listener:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        string start_listener = (string)objs[1];
                        // Returns ok for the first matching receiver whose udp_started is true
                        // after StartClient. If no receiver has the id, or none starts, the reply
                        // is msg_err.
                        foreach (DFNetflowReceiver start_nfr in m_NFRs.Where(nfr => nfr.id == start_listener))
                        {
                            start_nfr.StartClient();
                            if (start_nfr.udp_started)
                                return dc_GallalinNFCmsgs.msg_ok;
                        }
                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_stop_listener:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        string stop_listener = (string)objs[1];
                        // Mirrors the start case: ok as soon as a matching receiver reports that
                        // it has stopped.
                        foreach (DFNetflowReceiver stop_nfr in m_NFRs.Where(nfr => nfr.id == stop_listener))
                        {
                            stop_nfr.StopClient();
                            if (!stop_nfr.udp_started)
                                return dc_GallalinNFCmsgs.msg_ok;
                        }
                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_channel_add:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        NFCS_AlertChannel add_ch = (NFCS_AlertChannel)objs[1];
                        // The channel object from the client is added as it is, and nothing checks
                        // for a duplicate id.
                        m_Channels.Add(add_ch);
                        SaveSettings();
                        return dc_GallalinNFCmsgs.msg_ok;

                    case dc_GallalinNFCmsgs.msg_channel_remove:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        string del_ch_id = (string)objs[1];
                        // Removes every channel with the id and returns ok even when none matched.
                        m_Channels.RemoveAll(ch => ch.id == del_ch_id);
                        SaveSettings();
                        return dc_GallalinNFCmsgs.msg_ok;

                    case dc_GallalinNFCmsgs.msg_channel_get_info:
                        NFCS_AlertChannel ret_ch = m_Channels.FirstOrDefault<NFCS_AlertChannel>(c => c.id == (string)objs[1]);
                        // Level-2 callers get a copy with both password fields blanked. If no
                        // channel has the id, reading ret_ch throws and the reply is msg_err.
                        // Other callers get null in that case, or the stored channel object itself
                        // when one matches.
                        if (auth == 2)
                        {   // Don't send out passwords to not fully authorized apps
                            return new NFCS_AlertChannel()
                            {
                                AuthNeeded          = ret_ch.AuthNeeded,
                                dialup_connection   = ret_ch.dialup_connection,
                                dialup_domain       = ret_ch.dialup_domain,
                                dialup_number       = ret_ch.dialup_number,
                                dialup_password     = "",
                                dialup_user         = ret_ch.dialup_user,
                                email               = ret_ch.email,
                                Enabled             = ret_ch.Enabled,
                                id                  = ret_ch.id,
                                login               = ret_ch.login,
                                MakeCall            = ret_ch.MakeCall,
                                password            = "",
                                SendEmail           = ret_ch.SendEmail,
                                server              = ret_ch.server,
                                useSSL              = ret_ch.useSSL
                            };
                        }
                        return ret_ch;

                    case dc_GallalinNFCmsgs.msg_channel_get_ras_list:
                        // Returns the dial-up phone book entries from a new DFWinRASi instance.
                        return new DFWinRASi().GetRasEntries();

                    case dc_GallalinNFCmsgs.msg_channel_start:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        string ch_id = (string)objs[1];
                        // The loop is used as a find-first: the first channel with the id is
                        // enabled and saved, and the method returns.
                        foreach (NFCS_AlertChannel ch in m_Channels.Where(c => c.id == ch_id))
                        {
                            ch.Enabled = true;
                            SaveSettings();
                            return dc_GallalinNFCmsgs.msg_ok;
                        }

                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_channel_stop:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        string dch_id = (string)objs[1];
                        foreach (NFCS_AlertChannel ch in m_Channels.Where(c => c.id == dch_id))
                        {
                            ch.Enabled = false;
                            SaveSettings();
                            return dc_GallalinNFCmsgs.msg_ok;
                        }

                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_channel_update:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        NFCS_AlertChannel new_ch = (NFCS_AlertChannel)objs[1];
                        // Copies the editable fields onto the first channel with the same id. The
                        // id and Enabled are not touched, so an update never switches a channel on
                        // or off.
                        foreach (NFCS_AlertChannel ch in m_Channels.Where(c => c.id == new_ch.id))
                        {
                            ch.dialup_connection    = new_ch.dialup_connection;
                            ch.dialup_user          = new_ch.dialup_user;
                            ch.dialup_domain        = new_ch.dialup_domain;
                            ch.dialup_password      = new_ch.dialup_password;
                            ch.dialup_number        = new_ch.dialup_number;
                            ch.email                = new_ch.email;
                            ch.server               = new_ch.server;
                            ch.login                = new_ch.login;
                            ch.password             = new_ch.password;
                            ch.useSSL               = new_ch.useSSL;
                            ch.AuthNeeded           = new_ch.AuthNeeded;
                            ch.SendEmail            = new_ch.SendEmail;
                            ch.MakeCall             = new_ch.MakeCall;

                            SaveSettings();
                            return dc_GallalinNFCmsgs.msg_ok;
                        }

                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_sensor_get_info:
                        // Replies with a new sensor object that holds only id, Enabled,
                        // UseChannels, Type and LastRun.
                        NFCS_Sensor ret_sensor = m_Sensors.FirstOrDefault<NFCS_Sensor>(s => s.id == (string)objs[1]);
                        if(ret_sensor != null)
                            return new NFCS_Sensor
                            {
                                id = ret_sensor.id,
                                Enabled = ret_sensor.Enabled,
                                UseChannels = ret_sensor.UseChannels,
                                Type = ret_sensor.Type,
                                LastRun = ret_sensor.LastRun
                            };
                        return null;

                    case dc_GallalinNFCmsgs.msg_sensor_start:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        string sens_id = (string)objs[1];
                        // Enables the first sensor with the id and persists it; if there is no
                        // match, the reply is msg_err.
                        foreach (NFCS_Sensor sens in m_Sensors.Where(s => s.id == sens_id))
                        {
                            sens.Enabled = true;
                            SaveSettings();
                            return dc_GallalinNFCmsgs.msg_ok;
                        }

                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_sensor_stop:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        string dsens_id = (string)objs[1];
                        foreach (NFCS_Sensor dsens in m_Sensors.Where(s => s.id == dsens_id))
                        {
                            dsens.Enabled = false;
                            SaveSettings();
                            return dc_GallalinNFCmsgs.msg_ok;
                        }

                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_sensor_enable_channel:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        string esens_id = (string)objs[1];
                        // UseChannels is switched separately from Enabled, so a sensor can run
                        // with or without its alert channels.
                        foreach (NFCS_Sensor sens in m_Sensors.Where(s => s.id == esens_id))
                        {
                            sens.UseChannels = true;
                            SaveSettings();
                            return dc_GallalinNFCmsgs.msg_ok;
                        }
                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_sensor_disable_channel:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        string dsens_id2 = (string)objs[1];
                        foreach (NFCS_Sensor sens in m_Sensors.Where(s => s.id == dsens_id2))
                        {
                            sens.UseChannels = false;
                            SaveSettings();
                            return dc_GallalinNFCmsgs.msg_ok;
                        }

                        return dc_GallalinNFCmsgs.msg_err;

                    case dc_GallalinNFCmsgs.msg_user_get_info:
                        // User names are compared case-insensitively through ToLower, so "Admin"
                        // and "admin" match. Level-2 callers get only name and level. If no user
                        // matches, that copy throws and becomes msg_err, while other levels get
                        // null.
                        NFCuser getU = m_users.FirstOrDefault<NFCuser>(u => u.name.ToLower() == objs[1].ToString().ToLower());
                        if (auth == 2)
                        {
                            return new NFCuser()
                            {
                                name = getU.name,
                                level = getU.level
                            };
                        }
                        else
                        {
                            return getU;
                        }

                    case dc_GallalinNFCmsgs.msg_user_update:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        // Every user whose name matches without regard to case is updated.
                        // Settings are saved and ok is returned even if no user matched. objs[3]
                        // must be a boxed int for the cast to succeed.
                        foreach (NFCuser u in m_users.Where(u => u.name.ToLower() == objs[1].ToString().ToLower()))
                        {
                            u.password = objs[2].ToString();
                            u.level = (int)objs[3];
                        }

                        SaveSettings();
                        return dc_GallalinNFCmsgs.msg_ok;

                    case dc_GallalinNFCmsgs.msg_aggregator_info:
                        // Returns the stored aggregator object.
                        return m_Aggregator;

                    case dc_GallalinNFCmsgs.msg_aggregator_start:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        // Only the Enabled flag changes here, and it is persisted before the
                        // reply.
                        m_Aggregator.Enabled = true;
                        SaveSettings();
                        return dc_GallalinNFCmsgs.msg_ok;

                    case dc_GallalinNFCmsgs.msg_aggregator_stop:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        m_Aggregator.Enabled = false;
                        SaveSettings();
                        return dc_GallalinNFCmsgs.msg_ok;

                    case dc_GallalinNFCmsgs.msg_shortmode_info:
                        // Returns the stored short-mode object.
                        return m_ShortMode;

                    case dc_GallalinNFCmsgs.msg_shortmode_start:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        m_ShortMode.Enabled = true;
                        SaveSettings();
                        return dc_GallalinNFCmsgs.msg_ok;

                    case dc_GallalinNFCmsgs.msg_shortmode_stop:
                        if (auth == 2) return dc_GallalinNFCmsgs.msg_access_denied;

                        m_ShortMode.Enabled = false;
                        SaveSettings();
                        return dc_GallalinNFCmsgs.msg_ok;

                    default:
                        // Codes without a case here get msg_unknown, which is different from the
                        // msg_err given for failures.
                        return dc_GallalinNFCmsgs.msg_unknown;
                }
                
            }
            catch (Exception)
            {

            }

            // Reached only when an exception inside the switch was caught, since every case
            // returns. Any failure, such as a bad cast, a missing argument or a null lookup, is
            // reported as msg_err.
            return dc_GallalinNFCmsgs.msg_err;
        }
    }
}
