/*
 * Answers one serialized request from a remote client and returns a single object as the reply.
 * The request is an object array: element 0 is a GallalinNFCmsgs code and the later elements are
 * that code's arguments. The reply may be a status code, a fresh snapshot, a live service object
 * or null. The caller's AuthObject gates the work: an Authenticated level of zero or below is
 * always refused, and level 2 may read but is refused most requests that change state. Read
 * requests walk the in-memory receivers, devices, interfaces, channels, sensors, users and the two
 * database connections. Change requests edit those objects and then call SaveSettings so the
 * change is persisted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net;
using JALNERO.Network.Netflow;
using JALNERO.Network.Netflow.Int;
using JALNERO.Network.WinRAS;
using GALVONOR.WP;
using Gallalin.NFC.Types;
using Gallalin.Net;
using Gallalin.PRT.Net;

namespace Gallalin.NFC.Service.Int
{
    public partial class DFNFCworkerC : Component
    {
        /// <summary>
        /// Dispatches on the message code in obj[0] and returns a reply whose type depends on the
        /// code, so callers must check the runtime type. Argument positions and types are fixed per
        /// code: for example msg_activate_lic expects three strings at indexes 1 to 3. A wrong
        /// cast, a missing index or a null inside the switch is caught and answered with msg_err.
        /// </summary>
        public Object OnGetAnswerSrlz(Object obj, AuthObject ao)
        {
            // This cast and the empty check run before the try block, so an argument that is not
            // an object array throws to the caller instead of becoming msg_err.
            var objs = (object[])obj;
            // An empty array returns null before authentication is checked, so the caller cannot
            // tell it apart from a "not found" reply.
            if (objs.Count() <= 0) return null;
            if (ao == null)
            {
                return null;
            }
            // The level is read once and reused by every case, so a change to the AuthObject
            // during the call does not affect that call.
            var auth = ao.Authenticated;
            try
            {
                // Inside the try, every later case can assume auth is at least 1.
                if (auth <= 0) return GallalinNFCmsgs.msg_access_denied;

                // Unboxing to the enum works only when element 0 is a boxed GallalinNFCmsgs or a
                // boxed value of its exact underlying type. Any other type raises
                // InvalidCastException, which the catch turns into msg_err.
                var msg = (GallalinNFCmsgs)objs[0];
                switch (msg)
                {
                    case GallalinNFCmsgs.msg_ok: //0
                        return GallalinNFCmsgs.msg_ok;

                        ///////////////////////////
                        // NODES
                        ///////////////////////////           
                    case GallalinNFCmsgs.msg_net_obj_get_all: //50
                        // Builds a new list ordered by name. The client receives the same net
                        // object instances as m_NetObjectList, not copies.
                        var netobjs = new dfNetObjectList();
                        foreach (var netobj in
                            m_NetObjects.m_NetObjectList.OrderBy(a => a.name))
                        {
                            netobjs.Add(netobj);
                        }
                        return netobjs;

                    case GallalinNFCmsgs.msg_net_obj_add:
                        // Level 2 is refused here and in every later case that starts with the
                        // same test, so those cases stay read-only for that level.
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var addnetobj = (dfNetObject)objs[1];
                        // AddNetObject reports success with an empty string. Any other returned
                        // text is collapsed into msg_err, and the text itself is dropped.
                        if (m_NetObjects.AddNetObject(addnetobj) == "") return GallalinNFCmsgs.msg_ok; 
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_net_obj_del:
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var delnetobj = (dfNetObject)objs[1];
                        // Only the id of the passed object is used for the delete, so the caller's
                        // other fields do not matter.
                        if (m_NetObjects.DelNetObject(delnetobj.id) == "") return GallalinNFCmsgs.msg_ok;
                        return GallalinNFCmsgs.msg_err;

                        ///////////////////////////
                        // APPS
                        ///////////////////////////  
                    case GallalinNFCmsgs.msg_app_dfn_get_all: //42
                        var apps = new dfAppDfnList();
                        // Select("1=1") returns every row of the table. Ordering by the raw "name"
                        // cell uses the default object comparer, so the cells must be mutually
                        // comparable.
                        foreach (var dr in m_AppsTable.m_DataTable.Select("1=1").OrderBy(a => a["name"]))
                        {
                            // Each row becomes a new dfAppDfn. Convert.ToByte and Convert.ToInt32
                            // throw on DBNull or out-of-range values, which ends the whole request
                            // with msg_err.
                            apps.Add(new dfAppDfn(dr["id"].ToString(),
                                                          dr["name"].ToString(), Convert.ToByte(dr["type"]),
                                                          Convert.ToInt32(dr["portl"]),
                                                          Convert.ToInt32(dr["porth"])));
                        }
                        return apps;

                    case GallalinNFCmsgs.msg_app_dfn_add:
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var dfnadd = (dfAppDfn)objs[1];
                        // Passes the fields one by one. AddAppDfn's boolean result maps directly
                        // to msg_ok or msg_err.
                        if (m_AppsTable.AddAppDfn(dfnadd.id, dfnadd.name, dfnadd.L4proto, dfnadd.portl, dfnadd.porth)) return GallalinNFCmsgs.msg_ok;
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_app_dfn_del:
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var dfndel = (dfAppDfn)objs[1];
                        if (m_AppsTable.DelAppDfn(dfndel.id)) return GallalinNFCmsgs.msg_ok;
                        return GallalinNFCmsgs.msg_err;

                        ///////////////////////////
                        // APPS PORT
                        ///////////////////////////                 

                    case GallalinNFCmsgs.msg_app_dfn_get_port_info: //53
                        // Returns the flag as a boxed bool rather than a status code.
                        return m_AppsTable.m_IncludePortInfo;

                    case GallalinNFCmsgs.msg_app_dfn_include_port_info: //54
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        // The flag is set in memory before SaveSettings, so it takes effect at
                        // once even if saving fails. If saving throws, however, the reply is
                        // msg_err.
                        m_AppsTable.m_IncludePortInfo = true;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_app_dfn_remove_port_info:
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        m_AppsTable.m_IncludePortInfo = false;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                        ///////////////////////////
                        // CONFIG
                        ///////////////////////////  
                    case GallalinNFCmsgs.msg_get_config: //2
                        // Returns the live config object itself. Its Support flags decide which
                        // objects msg_get_all_service_objects lists.
                        return m_Config;


                        ///////////////////////////
                        // LICENSE
                        ///////////////////////////  
                    case GallalinNFCmsgs.msg_get_trial_lic:
                        // License cases answer a refusal with an NFCGetLicenseResult instead of
                        // msg_access_denied, so the caller always gets the result type it expects
                        // for these two codes.
                        if (auth == 2) return new NFCGetLicenseResult { Message = "Access denied", Success = false };

                        var vla_DeviceID = (string)objs[1];
                        return GetTrialLic(vla_DeviceID);

                    case GallalinNFCmsgs.msg_activate_lic:
                        if (auth == 2) return new NFCGetLicenseResult { Message = "Access denied", Success = false };

                        // Serial number, device id and a third string are read from indexes 1, 2
                        // and 3 in that order and passed unchanged to GetComLic.
                        var vla_SN = (string)objs[1];
                        var vla_DI = (string)objs[2];
                        var vla_CT = (string)objs[3];
                        return GetComLic(vla_SN, vla_DI, vla_CT);

                        ///////////////////////////
                        // COMMON STATE INFO 
                        /////////////////////////// 
                    case GallalinNFCmsgs.msg_get_all_service_objects: //9
                        // Each entry pairs an id with a class name, and the order is fixed: FDB,
                        // MDB, receivers, channels, sensors, users, then the three MDB helpers.
                        // Both databases use the same class name and are told apart only by their
                        // ids.
                        var service_objects = new DF_id_classnames();
                        if (m_Config.SupportFDB) service_objects.Add(new DF_id_classname("FDB", "DFNFCconfig_DB"));
                        if (m_Config.SupportMDB) service_objects.Add(new DF_id_classname("MDB", "DFNFCconfig_DB"));
                        foreach (var nfr in m_NFRs)
                        {
                            // Receivers are always listed. Channels and sensors depend on
                            // SupportChannels, and users depend on SupportAccessControl.
                            service_objects.Add(new DF_id_classname(nfr.id, typeof(DFNetflowReceiver).ToString()));
                        }
                        if (m_Config.SupportChannels)
                        {
                            foreach (var channel in m_Channels)
                            {
                                service_objects.Add(new DF_id_classname(channel.id, typeof(NFCS_AlertChannel).ToString()));
                            }
                            foreach (var sensor in m_Sensors)
                            {
                                service_objects.Add(new DF_id_classname(sensor.id, typeof(NFCS_Sensor).ToString()));
                            }
                        }
                        if (m_Config.SupportAccessControl)
                        {
                            foreach (var u in m_users)
                            {
                                // Users are identified by name, not by an id field.
                                service_objects.Add(new DF_id_classname(u.name, typeof(NFCuser).ToString()));
                            }
                        }
                        if (m_Config.SupportMDB)
                        {
                            // For the three MDB helpers, the id is the helper object's ToString()
                            // text.
                            service_objects.Add(new DF_id_classname(m_Aggregator.ToString(), typeof(NFCAggregator).ToString()));
                            service_objects.Add(new DF_id_classname(m_ShortMode.ToString(), typeof(NFCShortMode).ToString()));
                            service_objects.Add(new DF_id_classname(m_dbCleanup.ToString(), typeof(NFCdbCleanup).ToString()));
                        }
                        return service_objects;

                    case GallalinNFCmsgs.msg_get_service_log: //20
                        var logs = new List<string>();
                        // The reply is a header line, then one tab-indented address:port line per
                        // subscriber, then the log entries.
                        logs.Add("Subscribers list:");
                        foreach (var subs in m_SUBs)
                            logs.Add("\t" + ((IPEndPoint)subs.socket.RemoteEndPoint).Address.ToString() + ":" + ((IPEndPoint)subs.socket.RemoteEndPoint).Port.ToString());

                        // Takes at most the first 64 log entries. With 10 entries, the loop stops
                        // when r reaches 10 and all 10 are added. With 100 entries, r stops after
                        // 63, so 64 are added.
                        for (var r = 0; r <= 63; r++)
                        {
                            if (m_ServiceLog.Count <= r) break;
                            logs.Add(m_ServiceLog[r]);
                        }
                        return logs;

                    case GallalinNFCmsgs.msg_update_snmp_info: //3
                        // BackgroundWorker.RunWorkerAsync throws if the worker is already running,
                        // so a request made while an update is in progress is ignored. Either way
                        // the reply is msg_ok immediately, before the SNMP work finishes.
                        if (!this.backgroundWorkerSNMP.IsBusy)
                        {
                            this.backgroundWorkerSNMP.RunWorkerAsync();
                        }
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_get_dvcs: //19
                        // Collects devices from every receiver into one flat list of new
                        // NFC_NFdevice snapshots, in receiver order and then device order.
                        var devs = new NFC_NFdevices();
                        foreach (var nfr in m_NFRs)
                        {
                            foreach (var device in nfr.Devices)
                            {
                                var tDevice = new NFC_NFdevice
                                                  {
                                                      DeviceID = device.DeviceID,
                                                      InterfaceCount = device.dfNFInterfaces.Count(),
                                                      LastActivity = device.LastActivity,
                                                      LastPacketVersion = device.LastPacketVersion,
                                                      DeviceText = device.DeviceText,
                                                      StateText = device.StateText,
                                                      SNMPname = device.SNMPname,
                                                      SNMPlocation = device.SNMPlocation
                                                  };
                                // The two counts are the interfaces whose SNMP admin or
                                // operational status string equals "2". They are sent as strings,
                                // not numbers.
                                tDevice.InterfaceAD = device.dfNFInterfaces.Where(a => a.SNMPAdminStatus == "2").Count().ToString();
                                tDevice.InterfaceOD = device.dfNFInterfaces.Where(a => a.SNMPOperStatus == "2").Count().ToString();
                                devs.Add(tDevice);
                            }
                        }
                        return devs;

                    case GallalinNFCmsgs.msg_channel_get_device_community:  // 56
                        var vl_devId_0 = (string)objs[1];
                        // The SNMP version is always reported as "2". The community string is read
                        // from the settings file's "snmp_communities" section, keyed by device id.
                        // It falls back to "public" when no key exists.
                        return new SNMPcommInfo
                                           {
                                               SNMPVersion = "2",
                                               SNMPCommString = GALVONOR.WP.dfHelper.GetIniValue(m_Config.SettingsFileName, "snmp_communities", vl_devId_0, "public", "")
                                           };

                    // Writes the community into the same ini section that
                    // msg_channel_get_device_community reads, so a later get returns the new
                    // value. SetIniValue's boolean decides between msg_ok and msg_err.
                    case GallalinNFCmsgs.msg_channel_set_device_community:  // 57
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_devId = (string)objs[1];
                        var vl_SNMPcomm = (string)objs[2];
                        if (GALVONOR.WP.dfHelper.SetIniValue(m_Config.SettingsFileName, "snmp_communities", vl_devId, vl_SNMPcomm, "")) return GallalinNFCmsgs.msg_ok;
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_get_device:  // 21
                        var vl_devId2 = (string)objs[1];
                        // Returns the first device whose id matches, searching receivers in list
                        // order. If no device matches, the reply is msg_err rather than null.
                        foreach (var nfr in m_NFRs)
                        {
                            foreach (var device in nfr.Devices)
                            {
                                if (device.DeviceID == vl_devId2)
                                {
                                    var retDevice = new NFC_NFdevice
                                                        {
                                                            DeviceID = device.DeviceID,
                                                            InterfaceCount = device.dfNFInterfaces.Count(),
                                                            LastActivity = device.LastActivity,
                                                            LastPacketVersion = device.LastPacketVersion,
                                                            DeviceText = device.DeviceText,
                                                            StateText = device.StateText,
                                                            SNMPname = device.SNMPname,
                                                            SNMPlocation = device.SNMPlocation
                                                        };
                                    foreach (var ife in device.dfNFInterfaces)
                                    {
                                        // The constructor already receives these interface values,
                                        // and the six assignments below set the matching fields
                                        // again.
                                        var i = new DFNFdeviceIf(ife.InterfaceNum, ife.SNMPname, ife.SNMPAdminStatus,
                                                                   ife.SNMPOperStatus, ife.SNMPDescription, ife.SNMPLinkSpeed);
                                        i.name = ife.SNMPname;
                                        i.LinkSpeed = ife.SNMPLinkSpeed;
                                        i.num = ife.InterfaceNum;
                                        i.Desc = ife.SNMPDescription;
                                        i.AdminState = ife.SNMPAdminStatus;
                                        i.OperState = ife.SNMPOperStatus;

                                        // Each address is copied into a new DFIPAddress, so the
                                        // reply does not share address objects with the live
                                        // interface.
                                        foreach (var ipa in ife.IPs)
                                        {
                                            i.IPs.Add(new DFIPAddress(ipa.ip, ipa.msk));
                                        }

                                        retDevice.IfTable.Add(i);
                                    }
                                    return retDevice;
                                }
                            }
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_get_interface_checkpoint:  // 23
                        var vl_IntId = (string)objs[1];
                        // Searches every interface of every device of every receiver by
                        // InterfaceID. Only the first match is used.
                        foreach (var nfr in m_NFRs)
                        {
                            foreach (var device in nfr.Devices)
                            {
                                foreach (var ife in device.dfNFInterfaces)
                                {
                                    if (ife.InterfaceID == vl_IntId)
                                    {
                                        // A checkpoint is fetched live over SNMP from the device
                                        // address with the device's community. This happens only
                                        // when SNMPuse is set on the owning device; otherwise the
                                        // reply is msg_err.
                                        if (device.SNMPuse)
                                            return ife.SNMPgetCheckPoint(device.DeviceAddr, device.SNMPcomm);
                                        else
                                            return GallalinNFCmsgs.msg_err;
                                    }
                                }
                            }
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_get_interface: // 22
                        var vl_IntId2 = (string)objs[1];
                        foreach (var nfr in m_NFRs)
                        {
                            foreach (var device in nfr.Devices)
                            {
                                foreach (var ife in device.dfNFInterfaces)
                                {
                                    if (ife.InterfaceID == vl_IntId2)
                                    {
                                        // Builds a snapshot of the first interface with a matching
                                        // id, including copies of its IP addresses. If no
                                        // interface matches, the reply is msg_err.
                                        var RetInt = new NFC_NFinterface
                                                     {
                                                         InterfaceID = ife.InterfaceID,
                                                         InterfaceText = ife.InterfaceText,
                                                         SNMPname = ife.SNMPname,
                                                         SNMPlinkSpeed = ife.SNMPLinkSpeed,
                                                         SNMPdescription = ife.SNMPDescription,
                                                         SNMPAdminStatus = ife.SNMPAdminStatus,
                                                         SNMPOperStatus = ife.SNMPOperStatus

                                                     };
                                        foreach (var ipa in ife.IPs)
                                        {
                                            RetInt.IPs.Add(new DFIPAddress(ipa.ip, ipa.msk));
                                        }
                                        return RetInt;
                                    }
                                }
                            }
                        }
                        return GallalinNFCmsgs.msg_err;


                        ////////////////////////////////////////
                        // Common. DB GET STATE
                        ////////////////////////////////////////
                    case GallalinNFCmsgs.msg_get_dbc_info: //15
                        // "FDB" and "MDB" are the only database ids. Any other id returns null,
                        // not msg_err.
                        if ((string)objs[1] == "FDB") return m_FOverDBstate;
                        if ((string)objs[1] == "MDB") return m_MainDBstate;

                        return null;

                    case GallalinNFCmsgs.msg_start_db: //16
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        if ((string)objs[1] == "FDB")
                        {
                            // Start, save and return the state object in that order, so the reply
                            // shows the state after StartDB ran.
                            StartDB("FDB");
                            SaveSettings();
                            return m_FOverDBstate;
                        }
                        if ((string)objs[1] == "MDB")
                        {
                            StartDB("MDB");
                            SaveSettings();
                            return m_MainDBstate;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_stop_db: //17
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        // Cached records are flushed before the id is checked. The flush therefore
                        // runs even when the id matches neither database.
                        FlushCachedRecords(0);
                        if ((string)objs[1] == "FDB")
                        {
                            StopDB("FDB");
                            SaveSettings();
                            return m_FOverDBstate;
                        }
                        if ((string)objs[1] == "MDB")
                        {
                            StopDB("MDB");
                            SaveSettings();
                            return m_MainDBstate;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_update_db: //18
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        // Every field is read from the NFC_DBconn in objs[1]. Ids other than "FDB"
                        // and "MDB" fall through to msg_err without touching either connection.
                        if (((NFC_DBconn)objs[1]).id == "FDB")
                        {
                            // An open connection is closed first. ADO.NET providers such as
                            // SqlConnection do not allow the connection string to change while the
                            // connection is open.
                            if (m_FOverDB.State == ConnectionState.Open) m_FOverDB.Close();
                            m_FOverDB.ConnectionString = ((NFC_DBconn)objs[1]).ConnectionString;
                            // The state object carries a copy of the new string, so
                            // msg_get_dbc_info reports it.
                            m_FOverDBstate.ConnectionString = m_FOverDB.ConnectionString;
                            SaveSettings();
                            // StartDB is called only when the recorded state is not state_ok. A
                            // database already marked state_ok keeps that state after its
                            // connection was closed above.
                            if (m_FOverDBstate.State != NFC_DBState.state_ok) StartDB("FDB");
                            return m_FOverDBstate;
                        }
                        if (((NFC_DBconn)objs[1]).id == "MDB")
                        {
                            if (m_MainDB.State == ConnectionState.Open) m_MainDB.Close();
                            m_MainDB.ConnectionString = ((NFC_DBconn)objs[1]).ConnectionString;
                            m_MainDBstate.ConnectionString = m_MainDB.ConnectionString;
                            SaveSettings();
                            if (m_MainDBstate.State != NFC_DBState.state_ok)StartDB("MDB");
                            return m_MainDBstate;
                        }
                        return GallalinNFCmsgs.msg_err;

                        ////////////////////////////////////////
                        // Common. Subs add and remove
                        ////////////////////////////////////////
                    case GallalinNFCmsgs.msg_subscribe_for_nf: //SUBS 4
                        // Under a lock on RemoteConnections, adds the connection whose auth is
                        // this caller's AuthObject. It does so only if no subscriber already has
                        // that auth, so repeating the request does not duplicate the entry.
                        lock (m_WPComm.RemoteConnections) if (m_SUBs.Where(r => r.auth == ao).Count() <= 0) m_SUBs.Add(m_WPComm.RemoteConnections.FirstOrDefault(r => r.auth == ao));
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_unsubscribe_for_nf: //SUBS 5
                        // Removes every subscriber with this AuthObject. The reply is msg_ok even
                        // when none was subscribed.
                        m_SUBs.RemoveAll(r => r.auth == ao);
                        return GallalinNFCmsgs.msg_ok;

                        ////////////////////////////////////////
                        // Netflows
                        ////////////////////////////////////////
                    case GallalinNFCmsgs.msg_get_nfr_info: //10
                        // Looks the receiver up by the id in objs[1] and returns a new snapshot.
                        // HardLoaded comes from the service-wide m_HardLoadedMode, not from the
                        // receiver. An unknown id returns null.
                        var curNFR = m_NFRs.FirstOrDefault(nfr => nfr.id == (string)objs[1]);
                        if (curNFR != null)
                            return new NFC_NFlistener
                                       {
                                           id = curNFR.id,
                                           Started = curNFR.udp_started,
                                           HardLoaded = m_HardLoadedMode,
                                           Port = curNFR.port,
                                           LastPacketTime = curNFR.LastPacketTime
                                       };
                        return null;

                    case GallalinNFCmsgs.msg_add_listener: //13
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var nflr = (NFC_NFlistener)objs[1];
                        // The new receiver gets only an id and a port, plus the log,
                        // missing-packet and community handlers. It is not started here;
                        // msg_start_listener starts it.
                        var nfrcv = new DFNetflowReceiver();
                        nfrcv.id = nflr.id;
                        nfrcv.port = nflr.Port;
                        nfrcv.OnLogRecord += OnLogRecordHandler;
                        nfrcv.OnMissingPacketRcvr += OnMissingPacketRcvrHandler;
                        nfrcv.GetDeviceSNMPComm += GetDeviceSNMPComm;
                        // Appended without comparing ids with existing receivers. The id-based
                        // cases below act on every receiver that shares an id.
                        m_NFRs.Add(nfrcv);
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_delete_listener: //14
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_del_listener = (string)objs[1];
                        // Each matching receiver is stopped before RemoveAll drops it from the
                        // list. This order means no removed receiver is left running.
                        foreach (var nfr in m_NFRs.Where(nfr => nfr.id == vl_del_listener)) nfr.StopClient();
                        m_NFRs.RemoveAll(nfr => nfr.id == vl_del_listener);
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_start_listener: //11
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_start_listener = (string)objs[1];
                        // Starts receivers with the given id one by one and answers msg_ok as soon
                        // as one reports udp_started. If none starts, or the id is unknown, the
                        // reply is msg_err.
                        foreach (var nfr in m_NFRs.Where(nfr => nfr.id == vl_start_listener))
                        {
                            nfr.StartClient();
                            if (nfr.udp_started) return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_stop_listener: //12
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_stop_listener = (string)objs[1];
                        // Mirrors the start case. Success is the first matching receiver whose
                        // udp_started is false after StopClient.
                        foreach (var nfr in m_NFRs.Where(nfr => nfr.id == vl_stop_listener))
                        {
                            nfr.StopClient();
                            if (!nfr.udp_started) return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                        ////////////////////////////////////////
                        // CHANNELS
                        //////////////////////////////////////// 
                    case GallalinNFCmsgs.msg_channel_add: //24
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        // The channel object received from the client is stored as is and becomes
                        // the live channel.
                        var vl_ntf = (NFCS_AlertChannel)objs[1];
                        m_Channels.Add(vl_ntf);
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_channel_remove: //25
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_ch_id = (string)objs[1];
                        // Removes every channel with the id. The reply is msg_ok even when nothing
                        // matched.
                        m_Channels.RemoveAll(ch => ch.id == vl_ch_id);
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;


                    case GallalinNFCmsgs.msg_channel_get_info: //29
                        // Level 2 gets a new copy with both password fields blanked. Other levels
                        // get the live channel object, or null for an unknown id.
                        var ret_ch = m_Channels.FirstOrDefault(c => c.id == (string)objs[1]);
                        if (auth == 2)
                            return new NFCS_AlertChannel
                            {
                                AuthNeeded = ret_ch.AuthNeeded,
                                dialup_connection = ret_ch.dialup_connection,
                                dialup_domain = ret_ch.dialup_domain,
                                dialup_number = ret_ch.dialup_number,
                                dialup_password = "",
                                dialup_user = ret_ch.dialup_user,
                                email = ret_ch.email,
                                Enabled = ret_ch.Enabled,
                                id = ret_ch.id,
                                login = ret_ch.login,
                                MakeCall = ret_ch.MakeCall,
                                password = "",
                                SendEmail = ret_ch.SendEmail,
                                server = ret_ch.server,
                                useSSL = ret_ch.useSSL
                            };

                        return ret_ch;

                    case GallalinNFCmsgs.msg_channel_get_ras_list: //30
                        // Returns whatever GetRasEntries produces, without any level check.
                        return new DFWinRASi().GetRasEntries();

                    case GallalinNFCmsgs.msg_channel_start: //27
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_start_ch_id = (string)objs[1];
                        // The loop returns inside its first pass, so only the first channel with
                        // the id is enabled. An unknown id falls through to msg_err.
                        foreach (var ch in m_Channels.Where(c => c.id == vl_start_ch_id))
                        {
                            ch.Enabled = true;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_channel_stop: //28
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_stop_ch_id = (string)objs[1];
                        foreach (var ch in m_Channels.Where(c => c.id == vl_stop_ch_id))
                        {
                            ch.Enabled = false;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_channel_update: //26
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_new_ch = (NFCS_AlertChannel)objs[1];
                        // Copies every editable setting from the sent channel onto the first live
                        // channel with the same id. Id and Enabled are left unchanged, so an
                        // update never switches a channel on or off.
                        foreach (var ch in m_Channels.Where(c => c.id == vl_new_ch.id))
                        {
                            ch.dialup_connection = vl_new_ch.dialup_connection;
                            ch.dialup_user = vl_new_ch.dialup_user;
                            ch.dialup_domain = vl_new_ch.dialup_domain;
                            ch.dialup_password = vl_new_ch.dialup_password;
                            ch.dialup_number = vl_new_ch.dialup_number;
                            ch.email = vl_new_ch.email;
                            ch.server = vl_new_ch.server;
                            ch.login = vl_new_ch.login;
                            ch.password = vl_new_ch.password;
                            ch.useSSL = vl_new_ch.useSSL;
                            ch.AuthNeeded = vl_new_ch.AuthNeeded;
                            ch.SendEmail = vl_new_ch.SendEmail;
                            ch.MakeCall = vl_new_ch.MakeCall;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                        ////////////////////////////////////////
                        // SENSORS
                        ////////////////////////////////////////

                    case GallalinNFCmsgs.msg_sensor_get_info: //34
                        // Returns a new sensor holding five fields, or null for an unknown id.
                        var ret_sensor = m_Sensors.FirstOrDefault(s => s.id == (string)objs[1]);
                        if (ret_sensor != null)
                        {
                            return new NFCS_Sensor
                                       {
                                           id = ret_sensor.id,
                                           Enabled = ret_sensor.Enabled,
                                           UseChannels = ret_sensor.UseChannels,
                                           Type = ret_sensor.Type,
                                           LastRun = ret_sensor.LastRun
                                       };
                        }
                        return null;

                    case GallalinNFCmsgs.msg_sensor_start: //32
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_start_sens_id = (string)objs[1];
                        // As with channels, only the first sensor with the id is changed before
                        // the reply. An unknown id gives msg_err.
                        foreach (var sens in m_Sensors.Where(s => s.id == vl_start_sens_id))
                        {
                            sens.Enabled = true;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_sensor_stop: //33
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_stop_sens_id = (string)objs[1];
                        foreach (var sens in m_Sensors.Where(s => s.id == vl_stop_sens_id))
                        {
                            sens.Enabled = false;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_sensor_enable_channel: //35
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_enable_ch_sens_id = (string)objs[1];
                        // UseChannels is changed independently of Enabled, so a sensor can be
                        // running with channel use off.
                        foreach (var sens in m_Sensors.Where(s => s.id == vl_enable_ch_sens_id))
                        {
                            sens.UseChannels = true;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_sensor_disable_channel: //36
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_disable_ch_sens_id = (string)objs[1];
                        foreach (var sens in m_Sensors.Where(s => s.id == vl_disable_ch_sens_id))
                        {
                            sens.UseChannels = false;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                        ////////////////////////////////////////
                        // ALA ACCESS CONTROL
                        //////////////////////////////////////// 

                    case GallalinNFCmsgs.msg_user_get_info: //46
                        // Names are compared in lower case, so "Admin" and "admin" match the same
                        // user. Level 2 gets only name and level, and other levels get the live
                        // user object.
                        var getU = m_users.FirstOrDefault(u => u.name.ToLower() == objs[1].ToString().ToLower());
                        if (auth == 2)
                            return new NFCuser
                            {
                                name = getU.name,
                                level = getU.level
                            };

                        return getU;

                    case GallalinNFCmsgs.msg_user_update: //49
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        // Every user whose lower-cased name matches is updated, not just the
                        // first. The password comes from objs[2] and the level from objs[3], which
                        // must be a boxed int.
                        foreach (var vl_usr in m_users.Where(u => u.name.ToLower() == objs[1].ToString().ToLower()))
                        {
                            vl_usr.password = objs[2].ToString();
                            vl_usr.level = (int)objs[3];
                        }
                        // Settings are saved and msg_ok is returned even when no user matched.
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                        ////////////////////////////////////////
                        // Aggregator
                        //////////////////////////////////////// 

                    case GallalinNFCmsgs.msg_aggregator_info: //37
                        // Returns the live aggregator object, not a copy.
                        return m_Aggregator;

                    case GallalinNFCmsgs.msg_aggregator_start: //38
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        // The Enabled flag is changed in memory first, then persisted. Short mode
                        // below follows the same pattern.
                        m_Aggregator.Enabled = true;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_aggregator_stop: //39
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        m_Aggregator.Enabled = false;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_shortmode_info: //58
                        return m_ShortMode;

                    case GallalinNFCmsgs.msg_shortmode_start: //59
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        m_ShortMode.Enabled = true;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_shortmode_stop: //60
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        m_ShortMode.Enabled = false;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_get_db_cleanup: //61
                        return m_dbCleanup;

                    case GallalinNFCmsgs.msg_set_db_cleanup: //62
                        if (auth == 2) return GallalinNFCmsgs.msg_access_denied;
                        // Only Enabled and Length are copied onto the existing cleanup object, so
                        // other fields of the sent object are ignored.
                        var vl_Cln = (NFCdbCleanup)objs[1];
                        m_dbCleanup.Enabled = vl_Cln.Enabled;
                        m_dbCleanup.Length = vl_Cln.Length;
                        // The cleanup timer is switched with the same flag, so turning cleanup off
                        // also stops the timer at once.
                        timerCleanup.Enabled = vl_Cln.Enabled;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;


                    default:
                        // Unknown codes are answered with msg_unknown, not msg_err, so the client
                        // can tell the two apart.
                        return GallalinNFCmsgs.msg_unknown;
                }
            }
            catch (Exception)
            {
                // Any exception from a case ends the request with msg_err. Changes made before the
                // exception, such as an updated field, stay in place.
                return GallalinNFCmsgs.msg_err;
            }
        }
    }
}
