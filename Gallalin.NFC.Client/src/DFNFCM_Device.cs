/*
 * Routes incoming flow packets to per-device and per-interface objects, creating each on first
 * sight. A device is keyed as "sender::srcID", and an interface as "deviceID::ifIndex". When
 * ParentDFNFCclient is set, device and interface details are fetched from it; otherwise only what
 * the packet carries is used. Owner must be set before any interface is created, because each new
 * interface builds its tables from Owner.m_TableList.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Network.Netflow.Int;
using Gallalin.NFC.Types;

namespace Gallalin.NFC.Client
{
    public class DFNFCM_Devices : List<DFNFCM_Device>
    {
        /// <summary>
        /// May be null; then devices keep only their ID, and interfaces take their description from
        /// the packet records.
        /// </summary>
        public DFNFCclient ParentDFNFCclient;
        public DFNFCmonitorOpen Owner;

        public int m_TTL = 60;
        public int m_Bandwidth = 10485760;
        public bool m_UseAllProcs = true;

        public void ProcessPacket(DFNFPacket inPacket)
        {
            // Both parts make up the device key, so a packet missing either is dropped.
            if (inPacket.Header.SenderAddr == null || inPacket.Header.SrcID == null)
                return;

            // For example, sender "A" and SrcID 7 give the key "A::7".
            string vls_DeviceID = inPacket.Header.SenderAddr + "::" + inPacket.Header.SrcID;
            if (!this.Exists(dd => dd.DeviceInfo.DeviceID == vls_DeviceID))
            {
                DFNFCM_Device vol_Device = new DFNFCM_Device(this);
                vol_Device.DeviceInfo.DeviceID = vls_DeviceID;

                if (ParentDFNFCclient != null)
                {
                    NFC_NFdevice vol_DeviceInfo = ParentDFNFCclient.GetDeviceInfo(vls_DeviceID);
                    // An unknown device is neither added nor processed, so the next packet from it
                    // repeats the lookup.
                    if (vol_DeviceInfo == null)
                        return;

                    vol_Device.DeviceInfo.DeviceText = vol_DeviceInfo.DeviceText;
                    vol_Device.DeviceInfo.SNMPname = vol_DeviceInfo.SNMPname;
                    vol_Device.DeviceInfo.SNMPlocation = vol_DeviceInfo.SNMPlocation;

                    // Preloads interfaces from the device's interface table. Their IDs have the
                    // same "deviceID::num" form that DFNFCM_Device.ProcessPacket builds from
                    // record indexes, so interfaces that are already known are not created again.
                    foreach (DFNFdeviceIf vol_IfDesc in vol_DeviceInfo.IfTable)
                    {
                        DFNFCM_Interface vol_Interface = new DFNFCM_Interface(vol_Device);
                        vol_Interface.InterfaceInfo.InterfaceID = vol_Device.DeviceInfo.DeviceID + "::" + vol_IfDesc.num;
                        vol_Interface.InterfaceInfo.InterfaceDesc = vol_IfDesc.Desc;
                        vol_Interface.InterfaceInfo.SNMPname = vol_IfDesc.name;
                        vol_Interface.InterfaceInfo.SNMPlinkSpeed = vol_IfDesc.LinkSpeed;
                        vol_Interface.InterfaceInfo.SNMPdescription = vol_IfDesc.Desc;
                        vol_Interface.InterfaceInfo.SNMPAdminStatus = vol_IfDesc.AdminState;
                        vol_Interface.InterfaceInfo.SNMPOperStatus = vol_IfDesc.OperState;
                        foreach (DFIPAddress vol_IP in vol_IfDesc.IPs)
                        {
                            vol_Interface.InterfaceInfo.IPs.Add(new DFNet(vol_IP.ip, vol_IP.msk));                        
                        }

                        vol_Device.Interfaces.Add(vol_Interface);
                        vol_Interface.BuildTableList(Owner.m_TableList);                    // Build the tables to graph 
                    }
                }

                this.Add(vol_Device);
            }

            // The device exists here because it was either found or added above, so First cannot
            // fail.
            this.First(dd => dd.DeviceInfo.DeviceID == vls_DeviceID).ProcessPacket(inPacket);
        }
    }
    
    public class DFNFCM_Device
    {
        public DFNFCM_Devices Parent;
        public DFNFCM_DeviceInfo DeviceInfo = new DFNFCM_DeviceInfo();
        public List<DFNFCM_Interface> Interfaces = new List<DFNFCM_Interface>();
        /// <summary>
        /// Overwritten by every packet, so it holds only the most recent header sequence number.
        /// </summary>
        public long LastHeaderSeqNum;

        public DFNFCM_Device(DFNFCM_Devices inParent)
        { Parent = inParent; }

        public void ProcessPacket(DFNFPacket inPacket)
        {
            LastHeaderSeqNum = inPacket.Header.pck_seq;

            // Collects each distinct input interface ID in the packet. For example, on device
            // "A::7", records with snmpIN 2, 2 and 3 yield "A::7::2" and "A::7::3".
            foreach (string vls_IntID in inPacket.Records.Select(rr => this.DeviceInfo.DeviceID + "::" + rr.snmpIN.ToString()).Distinct())
            {
                if (!this.Interfaces.Exists(ii => ii.InterfaceInfo.InterfaceID == vls_IntID))
                {
                    DFNFCM_Interface vol_Interface = new DFNFCM_Interface(this);
                    vol_Interface.InterfaceInfo.InterfaceID = vls_IntID;
                    // FirstOrDefault always finds a record here, since the ID was built from these
                    // same records.
                    vol_Interface.InterfaceInfo.InterfaceDesc = inPacket.Records.FirstOrDefault(rr => this.DeviceInfo.DeviceID + "::" + rr.snmpIN.ToString() == vls_IntID).if_desc;

                    if (this.Parent.ParentDFNFCclient != null)
                    {
                        NFC_NFinterface vol_IntInfo = this.Parent.ParentDFNFCclient.GetInterfaceInfo(vol_Interface.InterfaceInfo.InterfaceID);
                        // The client's text replaces the description taken from the packet record.
                        vol_Interface.InterfaceInfo.InterfaceDesc = vol_IntInfo.InterfaceText;
                        vol_Interface.InterfaceInfo.SNMPname = vol_IntInfo.SNMPname;
                        vol_Interface.InterfaceInfo.SNMPlinkSpeed = vol_IntInfo.SNMPlinkSpeed;
                        vol_Interface.InterfaceInfo.SNMPdescription = vol_IntInfo.SNMPdescription;
                        vol_Interface.InterfaceInfo.SNMPAdminStatus = vol_IntInfo.SNMPAdminStatus;
                        vol_Interface.InterfaceInfo.SNMPOperStatus = vol_IntInfo.SNMPOperStatus;
                        vol_Interface.InterfaceInfo.IPs.Add(new DFNet(vol_IntInfo.SNMPip, vol_IntInfo.SNMPmsk));
                    }

                    this.Interfaces.Add(vol_Interface);
                    vol_Interface.BuildTableList(this.Parent.Owner.m_TableList);
                }
            }

            // Repeats the same discovery for output interface indexes, so an interface seen only
            // as an output is also created.
            foreach (string vls_IntID in inPacket.Records.Select(rr => this.DeviceInfo.DeviceID + "::" + rr.snmpOUT.ToString()).Distinct())
            {
                if (!this.Interfaces.Exists(ii => ii.InterfaceInfo.InterfaceID == vls_IntID))
                {
                    DFNFCM_Interface vol_Interface = new DFNFCM_Interface(this);
                    vol_Interface.InterfaceInfo.InterfaceID = vls_IntID;
                    vol_Interface.InterfaceInfo.InterfaceDesc = inPacket.Records.FirstOrDefault(rr => this.DeviceInfo.DeviceID + "::" + rr.snmpOUT.ToString() == vls_IntID).if_desc;

                    if (this.Parent.ParentDFNFCclient != null)
                    {
                        NFC_NFinterface vol_IntInfo = this.Parent.ParentDFNFCclient.GetInterfaceInfo(vol_Interface.InterfaceInfo.InterfaceID);
                        vol_Interface.InterfaceInfo.InterfaceDesc = vol_IntInfo.InterfaceText;
                        vol_Interface.InterfaceInfo.SNMPname = vol_IntInfo.SNMPname;
                        vol_Interface.InterfaceInfo.SNMPlinkSpeed = vol_IntInfo.SNMPlinkSpeed;
                        vol_Interface.InterfaceInfo.SNMPdescription = vol_IntInfo.SNMPdescription;
                        vol_Interface.InterfaceInfo.SNMPAdminStatus = vol_IntInfo.SNMPAdminStatus;
                        vol_Interface.InterfaceInfo.SNMPOperStatus = vol_IntInfo.SNMPOperStatus;
                        vol_Interface.InterfaceInfo.IPs.Add(new DFNet(vol_IntInfo.SNMPip, vol_IntInfo.SNMPmsk));
                    }

                    this.Interfaces.Add(vol_Interface);
                    vol_Interface.BuildTableList(this.Parent.Owner.m_TableList);
                }
            }

            // Every interface of the device gets the packet, including preloaded ones and ones not
            // referenced by this packet.
            foreach (DFNFCM_Interface vol_DFNFCM_Interface in this.Interfaces)
            {
                vol_DFNFCM_Interface.ProcessPacket(inPacket);
            }
        }
    }

    public class DFNFCM_DeviceInfo
    {
        /// <summary>
        /// Stays null until DFNFCM_Devices.ProcessPacket assigns the key.
        /// </summary>
        public string DeviceID;
        public string DeviceText = "";
        public string SNMPname = "";
        public string SNMPlocation = "";
    }
}
