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
        public Object OnGetAnswerSrlz(Object obj, AuthObject ao)
        {
            var lna = (object[])obj;
            if (lna.Count() <= 0) return null;
            if (ao == null)
            {
                return null;
            }
            var lnaa = ao.Authenticated;
            try
            {
                if (lnaa <= 0) return GallalinNFCmsgs.msg_access_denied;

                var lnb = (GallalinNFCmsgs)lna[0];
                switch (lnb)
                {
                    case GallalinNFCmsgs.msg_ok: //0
                        return GallalinNFCmsgs.msg_ok;

                        ///////////////////////////
                        // NODES
                        ///////////////////////////           
                    case GallalinNFCmsgs.msg_net_obj_get_all: //50
                        var lne = new dfNetObjectList();
                        foreach (var lnf in
                            m_NetObjects.m_NetObjectList.OrderBy(a => a.name))
                        {
                            lne.Add(lnf);
                        }
                        return lne;

                    case GallalinNFCmsgs.msg_net_obj_add:
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var lnh = (dfNetObject)lna[1];
                        if (m_NetObjects.AddNetObject(lnh) == "") return GallalinNFCmsgs.msg_ok; 
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_net_obj_del:
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var lni = (dfNetObject)lna[1];
                        if (m_NetObjects.DelNetObject(lni.id) == "") return GallalinNFCmsgs.msg_ok;
                        return GallalinNFCmsgs.msg_err;

                        ///////////////////////////
                        // APPS
                        ///////////////////////////  
                    case GallalinNFCmsgs.msg_app_dfn_get_all: //42
                        var lnj = new dfAppDfnList();
                        var lnk = m_AppsTable.m_DataTable.Select("1=1");
                        foreach (var lnl in lnk.OrderBy(a => a["name"]))
                        {
                            lnj.Add(new dfAppDfn(lnl["id"].ToString(),
                                                          lnl["name"].ToString(), Convert.ToByte(lnl["type"]),
                                                          Convert.ToInt32(lnl["portl"]),
                                                          Convert.ToInt32(lnl["porth"])));
                        }
                        return lnj;

                    case GallalinNFCmsgs.msg_app_dfn_add:
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var lnm = (dfAppDfn)lna[1];
                        if (m_AppsTable.AddAppDfn(lnm.id, lnm.name, lnm.L4proto, lnm.portl, lnm.porth)) return GallalinNFCmsgs.msg_ok;
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_app_dfn_del:
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var lnn = (dfAppDfn)lna[1];
                        if (m_AppsTable.DelAppDfn(lnn.id)) return GallalinNFCmsgs.msg_ok;
                        return GallalinNFCmsgs.msg_err;

                        ///////////////////////////
                        // APPS PORT
                        ///////////////////////////                 

                    case GallalinNFCmsgs.msg_app_dfn_get_port_info: //53
                        return m_AppsTable.m_IncludePortInfo;

                    case GallalinNFCmsgs.msg_app_dfn_include_port_info: //54
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        m_AppsTable.m_IncludePortInfo = true;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_app_dfn_remove_port_info:
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        m_AppsTable.m_IncludePortInfo = false;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                        ///////////////////////////
                        // CONFIG
                        ///////////////////////////  
                    case GallalinNFCmsgs.msg_get_config: //2
                        return m_Config;


                        ///////////////////////////
                        // LICENSE
                        ///////////////////////////  
                    case GallalinNFCmsgs.msg_get_trial_lic:
                        if (lnaa == 2) return new NFCGetLicenseResult { Message = "Access denied", Success = false };

                        var vla_DeviceID = (string)lna[1];
                        return GetTrialLic(vla_DeviceID);

                    case GallalinNFCmsgs.msg_activate_lic:
                        if (lnaa == 2) return new NFCGetLicenseResult { Message = "Access denied", Success = false };

                        var vla_SN = (string)lna[1];
                        var vla_DI = (string)lna[2];
                        var vla_CT = (string)lna[3];
                        return GetComLic(vla_SN, vla_DI, vla_CT);

                        ///////////////////////////
                        // COMMON STATE INFO 
                        /////////////////////////// 
                    case GallalinNFCmsgs.msg_get_all_service_objects: //9
                        var lnl2 = new DF_id_classnames();
                        if (m_Config.SupportFDB) lnl2.Add(new DF_id_classname("FDB", "DFNFCconfig_DB"));
                        if (m_Config.SupportMDB) lnl2.Add(new DF_id_classname("MDB", "DFNFCconfig_DB"));
                        foreach (var lnn2 in m_NFRs)
                        {
                            lnl2.Add(new DF_id_classname(lnn2.id, typeof(DFNetflowReceiver).ToString()));
                        }
                        if (m_Config.SupportChannels)
                        {
                            foreach (var lnn2 in m_Channels)
                            {
                                lnl2.Add(new DF_id_classname(lnn2.id, typeof(NFCS_AlertChannel).ToString()));
                            }
                            foreach (var lnn2 in m_Sensors)
                            {
                                lnl2.Add(new DF_id_classname(lnn2.id, typeof(NFCS_Sensor).ToString()));
                            }
                        }
                        if (m_Config.SupportAccessControl)
                        {
                            foreach (var lnn2 in m_users)
                            {
                                lnl2.Add(new DF_id_classname(lnn2.name, typeof(NFCuser).ToString()));
                            }
                        }
                        if (m_Config.SupportMDB)
                        {
                            lnl2.Add(new DF_id_classname(m_Aggregator.ToString(), typeof(NFCAggregator).ToString()));
                            lnl2.Add(new DF_id_classname(m_ShortMode.ToString(), typeof(NFCShortMode).ToString()));
                            lnl2.Add(new DF_id_classname(m_dbCleanup.ToString(), typeof(NFCdbCleanup).ToString()));
                        }
                        return lnl2;

                    case GallalinNFCmsgs.msg_get_service_log: //20
                        var listt = new List<string>();
                        listt.Add("Subscribers list:");
                        foreach (var subs in m_SUBs)
                            listt.Add("\t" + ((IPEndPoint)subs.socket.RemoteEndPoint).Address.ToString() + ":" + ((IPEndPoint)subs.socket.RemoteEndPoint).Port.ToString());

                        for (var asdf = 0; asdf <= 63; asdf++)
                        {
                            if (m_ServiceLog.Count <= asdf) break;
                            listt.Add(m_ServiceLog[asdf].ToString());
                        }
                        return listt;

                    case GallalinNFCmsgs.msg_update_snmp_info: //3
                        if (!this.backgroundWorkerSNMP.IsBusy)
                        {
                            this.backgroundWorkerSNMP.RunWorkerAsync();
                        }
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_get_dvcs: //19
                        var lnl3 = new NFC_NFdevices();
                        foreach (var lnn2 in m_NFRs)
                        {
                            foreach (var device in lnn2.Devices)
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
                                tDevice.InterfaceAD = device.dfNFInterfaces.Where(a => a.SNMPAdminStatus == "2").Count().ToString();
                                tDevice.InterfaceOD = device.dfNFInterfaces.Where(a => a.SNMPOperStatus == "2").Count().ToString();
                                lnl3.Add(tDevice);
                            }
                        }
                        return lnl3;

                    case GallalinNFCmsgs.msg_channel_get_device_community:  // 56
                        var vl_devId_0 = (string)lna[1];
                        var snmpComm = new SNMPcommInfo
                                           {
                                               SNMPVersion = "2",
                                               SNMPCommString = GALVONOR.WP.dfHelper.GetIniValue(m_Config.SettingsFileName, "snmp_communities", vl_devId_0, "public", "")
                                           };
                        return snmpComm;

                    case GallalinNFCmsgs.msg_channel_set_device_community:  // 57
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_devId = (string)lna[1];
                        var vl_SNMPcomm = (string)lna[2];
                        if (GALVONOR.WP.dfHelper.SetIniValue(m_Config.SettingsFileName, "snmp_communities", vl_devId, vl_SNMPcomm, "")) return GallalinNFCmsgs.msg_ok;
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_get_device:  // 21
                        var vl_devId2 = (string)lna[1];
                        foreach (var lnn2 in m_NFRs)
                        {
                            foreach (var device in lnn2.Devices)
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
                                        var lnl = new DFNFdeviceIf(ife.InterfaceNum, ife.SNMPname, ife.SNMPAdminStatus,
                                                                   ife.SNMPOperStatus, ife.SNMPDescription, ife.SNMPLinkSpeed);
                                        lnl.name = ife.SNMPname;
                                        lnl.LinkSpeed = ife.SNMPLinkSpeed;
                                        lnl.num = ife.InterfaceNum;
                                        lnl.Desc = ife.SNMPDescription;
                                        lnl.AdminState = ife.SNMPAdminStatus;
                                        lnl.OperState = ife.SNMPOperStatus;

                                        foreach (var ipa in ife.IPs)
                                        {
                                            lnl.IPs.Add(new DFIPAddress(ipa.ip, ipa.msk));
                                        }

                                        retDevice.IfTable.Add(lnl);
                                    }
                                    return retDevice;
                                }
                            }
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_get_interface_checkpoint:  // 23
                        var vl_IntId = (string)lna[1];
                        foreach (var lnn2 in m_NFRs)
                        {
                            foreach (var device in lnn2.Devices)
                            {
                                foreach (var ife in device.dfNFInterfaces)
                                {
                                    if (ife.InterfaceID == vl_IntId)
                                    {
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
                        var vl_IntId2 = (string)lna[1];
                        foreach (var lnn2 in m_NFRs)
                        {
                            foreach (var device in lnn2.Devices)
                            {
                                foreach (var ife in device.dfNFInterfaces)
                                {
                                    if (ife.InterfaceID == vl_IntId2)
                                    {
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
                        if ((string)lna[1] == "FDB") return m_FOverDBstate;
                        if ((string)lna[1] == "MDB") return m_MainDBstate;

                        return null;

                    case GallalinNFCmsgs.msg_start_db: //16
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        if ((string)lna[1] == "FDB")
                        {
                            StartDB("FDB");
                            SaveSettings();
                            return m_FOverDBstate;
                        }
                        if ((string)lna[1] == "MDB")
                        {
                            StartDB("MDB");
                            SaveSettings();
                            return m_MainDBstate;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_stop_db: //17
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        FlushCachedRecords(0);
                        if ((string)lna[1] == "FDB")
                        {
                            StopDB("FDB");
                            SaveSettings();
                            return m_FOverDBstate;
                        }
                        if ((string)lna[1] == "MDB")
                        {
                            StopDB("MDB");
                            SaveSettings();
                            return m_MainDBstate;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_update_db: //18
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        if (((NFC_DBconn)lna[1]).id == "FDB")
                        {
                            if (m_FOverDB.State == ConnectionState.Open) m_FOverDB.Close();
                            m_FOverDB.ConnectionString = ((NFC_DBconn)lna[1]).ConnectionString;
                            m_FOverDBstate.ConnectionString = m_FOverDB.ConnectionString;
                            SaveSettings();
                            if (m_FOverDBstate.State != NFC_DBState.state_ok) StartDB("FDB");
                            return m_FOverDBstate;
                        }
                        if (((NFC_DBconn)lna[1]).id == "MDB")
                        {
                            if (m_MainDB.State == ConnectionState.Open) m_MainDB.Close();
                            m_MainDB.ConnectionString = ((NFC_DBconn)lna[1]).ConnectionString;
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
                        lock (m_WPComm.RemoteConnections) if (m_SUBs.Where(r => r.auth == ao).Count() <= 0) m_SUBs.Add(m_WPComm.RemoteConnections.FirstOrDefault(r => r.auth == ao));
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_unsubscribe_for_nf: //SUBS 5
                        m_SUBs.RemoveAll(r => r.auth == ao);
                        return GallalinNFCmsgs.msg_ok;

                        ////////////////////////////////////////
                        // Netflows
                        ////////////////////////////////////////
                    case GallalinNFCmsgs.msg_get_nfr_info: //10
                        var curNFR = m_NFRs.FirstOrDefault(nfr => nfr.id == (string)lna[1]);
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
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var nflr = (NFC_NFlistener)lna[1];
                        var nfrcv = new DFNetflowReceiver();
                        nfrcv.id = nflr.id;
                        nfrcv.port = nflr.Port;
                        nfrcv.OnLogRecord += OnLogRecordHandler;
                        nfrcv.OnMissingPacketRcvr += OnMissingPacketRcvrHandler;
                        nfrcv.GetDeviceSNMPComm += GetDeviceSNMPComm;
                        m_NFRs.Add(nfrcv);
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_delete_listener: //14
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_del_listener = (string)lna[1];
                        foreach (var nfr in m_NFRs.Where(nfr => nfr.id == vl_del_listener)) nfr.StopClient();
                        m_NFRs.RemoveAll(nfr => nfr.id == vl_del_listener);
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_start_listener: //11
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_start_listener = (string)lna[1];
                        foreach (var nfr in m_NFRs.Where(nfr => nfr.id == vl_start_listener))
                        {
                            nfr.StartClient();
                            if (nfr.udp_started) return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_stop_listener: //12
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_stop_listener = (string)lna[1];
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
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_ntf = (NFCS_AlertChannel)lna[1];
                        m_Channels.Add(vl_ntf);
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_channel_remove: //25
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_ch_id = (string)lna[1];
                        m_Channels.RemoveAll(ch => ch.id == vl_ch_id);
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;


                    case GallalinNFCmsgs.msg_channel_get_info: //29
                        var ch_dbg = m_Channels.FirstOrDefault(nfr => nfr.id == (string)lna[1]);
                        if (lnaa == 2)
                            return new NFCS_AlertChannel
                            {
                                AuthNeeded = ch_dbg.AuthNeeded,
                                dialup_connection = ch_dbg.dialup_connection,
                                dialup_domain = ch_dbg.dialup_domain,
                                dialup_number = ch_dbg.dialup_number,
                                dialup_password = "",
                                dialup_user = ch_dbg.dialup_user,
                                email = ch_dbg.email,
                                Enabled = ch_dbg.Enabled,
                                id = ch_dbg.id,
                                login = ch_dbg.login,
                                MakeCall = ch_dbg.MakeCall,
                                password = "",
                                SendEmail = ch_dbg.SendEmail,
                                server = ch_dbg.server,
                                useSSL = ch_dbg.useSSL
                            };

                        return ch_dbg;

                    case GallalinNFCmsgs.msg_channel_get_ras_list: //30
                        var rass = new DFWinRASi();
                        return rass.GetRasEntries();

                    case GallalinNFCmsgs.msg_channel_start: //27
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_ch_id2 = (string)lna[1];
                        foreach (var nfr in m_Channels.Where(nfr => nfr.id == vl_ch_id2))
                        {
                            nfr.Enabled = true;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_channel_stop: //28
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_ch_id3 = (string)lna[1];
                        foreach (var nfr in m_Channels.Where(nfr => nfr.id == vl_ch_id3))
                        {
                            nfr.Enabled = false;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_channel_update: //26
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_ch_id4 = (NFCS_AlertChannel)lna[1];
                        foreach (var nfr in m_Channels.Where(nfr => nfr.id == vl_ch_id4.id))
                        {
                            nfr.dialup_connection = vl_ch_id4.dialup_connection;
                            nfr.dialup_user = vl_ch_id4.dialup_user;
                            nfr.dialup_domain = vl_ch_id4.dialup_domain;
                            nfr.dialup_password = vl_ch_id4.dialup_password;
                            nfr.dialup_number = vl_ch_id4.dialup_number;
                            nfr.email = vl_ch_id4.email;
                            nfr.server = vl_ch_id4.server;
                            nfr.login = vl_ch_id4.login;
                            nfr.password = vl_ch_id4.password;
                            nfr.useSSL = vl_ch_id4.useSSL;
                            nfr.AuthNeeded = vl_ch_id4.AuthNeeded;
                            nfr.SendEmail = vl_ch_id4.SendEmail;
                            nfr.MakeCall = vl_ch_id4.MakeCall;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                        ////////////////////////////////////////
                        // SENSORS
                        ////////////////////////////////////////

                    case GallalinNFCmsgs.msg_sensor_get_info: //34
                        var s_dbg = m_Sensors.FirstOrDefault(nfr => nfr.id == (string)lna[1]);
                        if (s_dbg != null)
                        {
                            return new NFCS_Sensor
                                       {
                                           id = s_dbg.id,
                                           Enabled = s_dbg.Enabled,
                                           UseChannels = s_dbg.UseChannels,
                                           Type = s_dbg.Type,
                                           LastRun = s_dbg.LastRun
                                       };
                        }
                        return null;

                    case GallalinNFCmsgs.msg_sensor_start: //32
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_sens_id2 = (string)lna[1];
                        foreach (var nfr in m_Sensors.Where(nfr => nfr.id == vl_sens_id2))
                        {
                            nfr.Enabled = true;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_sensor_stop: //33
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_sens_id3 = (string)lna[1];
                        foreach (var nfr in m_Sensors.Where(nfr => nfr.id == vl_sens_id3))
                        {
                            nfr.Enabled = false;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_sensor_enable_channel: //35
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_sens_id4 = (string)lna[1];
                        foreach (var nfr in m_Sensors.Where(nfr => nfr.id == vl_sens_id4))
                        {
                            nfr.UseChannels = true;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                    case GallalinNFCmsgs.msg_sensor_disable_channel: //36
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_sens_id5 = (string)lna[1];
                        foreach (var nfr in m_Sensors.Where(nfr => nfr.id == vl_sens_id5))
                        {
                            nfr.UseChannels = false;
                            SaveSettings();
                            return GallalinNFCmsgs.msg_ok;
                        }
                        return GallalinNFCmsgs.msg_err;

                        ////////////////////////////////////////
                        // ALA ACCESS CONTROL
                        //////////////////////////////////////// 

                    case GallalinNFCmsgs.msg_user_get_info: //46
                        var ch_dbg2 = m_users.FirstOrDefault(u => u.name.ToLower() == lna[1].ToString().ToLower());
                        if (lnaa == 2)
                            return new NFCuser
                            {
                                name = ch_dbg2.name,
                                level = ch_dbg2.level
                            };

                        return ch_dbg2;

                    case GallalinNFCmsgs.msg_user_update: //49
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        foreach (var vl_usr in m_users.Where(u => u.name.ToLower() == lna[1].ToString().ToLower()))
                        {
                            vl_usr.password = lna[2].ToString();
                            vl_usr.level = (int)lna[3];
                        }
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                        ////////////////////////////////////////
                        // Aggregator
                        //////////////////////////////////////// 

                    case GallalinNFCmsgs.msg_aggregator_info: //37
                        return m_Aggregator;

                    case GallalinNFCmsgs.msg_aggregator_start: //38
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        m_Aggregator.Enabled = true;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_aggregator_stop: //39
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        m_Aggregator.Enabled = false;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_shortmode_info: //58
                        return m_ShortMode;

                    case GallalinNFCmsgs.msg_shortmode_start: //59
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        m_ShortMode.Enabled = true;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_shortmode_stop: //60
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        m_ShortMode.Enabled = false;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;

                    case GallalinNFCmsgs.msg_get_db_cleanup: //61
                        return m_dbCleanup;

                    case GallalinNFCmsgs.msg_set_db_cleanup: //62
                        if (lnaa == 2) return GallalinNFCmsgs.msg_access_denied;
                        var vl_Cln = (NFCdbCleanup)lna[1];
                        m_dbCleanup.Enabled = vl_Cln.Enabled;
                        m_dbCleanup.Length = vl_Cln.Length;
                        timerCleanup.Enabled = vl_Cln.Enabled;
                        SaveSettings();
                        return GallalinNFCmsgs.msg_ok;


                    default:
                        return GallalinNFCmsgs.msg_unknown;
                }
            }
            catch (Exception)
            {
                return GallalinNFCmsgs.msg_err;
            }
        }
    }
}
