/*
 * Defines the data shapes passed across the WCF service interface: devices with their network
 * interfaces, and simple titled tables of rows. Data nests from dc_Devices to each dc_Device,
 * whose Interfaces list holds dc_Interface objects, each with its own IPs list and an optional
 * CacheInfo. The only logic is default values set by constructors and initializers. The data
 * contract serializer builds objects without running constructors or field initializers, so after
 * deserialization a member missing from the message is null, not the empty string set here.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Gallalin.PRT.NFC.Types
{

	// A trivial wrapper class for the List<dc_Device>  Needed to keep the WCF/SVC interface happy

    [CollectionDataContract]
    public class dc_Devices : List<dc_Device>
	{
	}

    /// <summary>
    /// Only DeviceText, SNMPname and SNMPlocation start as empty strings; DeviceID,
    /// LastPacketVersion, StateText and Interfaces stay null until a caller assigns them.
    /// </summary>
    [DataContract]
	public class dc_Device
	{
        [DataMember]
	    public string DeviceID;
        [DataMember]
        public int InterfaceCount;
        [DataMember]
        public DateTime LastActivity;
        [DataMember]
	    public string DeviceText = "";
        [DataMember]
        public string LastPacketVersion;
	    [DataMember]
	    public string StateText;
	    [DataMember]
	    public string SNMPname = "";
        [DataMember]
        public string SNMPlocation = "";
        
	    /// <summary>
	    /// The class never creates this list, so code reading a device must check it for null
	    /// before walking its interfaces.
	    /// </summary>
	    [DataMember]
        public dc_InterfaceList Interfaces;
	}

    [CollectionDataContract]
    public class dc_InterfaceList : List<dc_Interface>
    {
    }

    /// <summary>
    /// Hangs off dc_Interface.CacheInfo; CacheTimeSpanSecs is a duration in seconds held as a
    /// double, so it can carry fractions of a second.
    /// </summary>
    [DataContract]
    public class dc_Interface_CacheInfo
    {
        [DataMember]
        public DateTime LastPacketTime;
        [DataMember]
        public double CacheTimeSpanSecs;
        [DataMember]
        public double CacheAvgBW;
    }

	#region Interfaces

    [CollectionDataContract]
    public class dc_DFIPAddressList : List<dc_DFIPAddress>
	{
	}

    [DataContract]
    public class dc_DFIPAddress
    {
        public dc_DFIPAddress()
            : base()
        {
            ip = "";
            msk = "";
        }

        /// <summary>
        /// Runs the default constructor first and then overwrites both fields, so a null argument
        /// leaves that field null.
        /// </summary>
        public dc_DFIPAddress(string inIP, string inMSK)
            : this()
        {
            ip = inIP;
            msk = inMSK;
        }

        [DataMember] 
        public string ip = "";
        [DataMember] 
        public string msk = "";
    }

    [DataContract]
    public class dc_Interface
    {
        /// <summary>
        /// Runs the default constructor first, which also leaves IPs as a new empty list, then
        /// copies all six strings in as given, nulls included.
        /// </summary>
        public dc_Interface(string inNum, string inName, string inAdminState,
                            string inOperState, string inDesc, string inLinkSpeed)
            : this()
        {
            num = inNum;
            name = inName;
            AdminState = inAdminState;
            OperState = inOperState;
            Desc = inDesc;
            LinkSpeed = inLinkSpeed;
        }

        public dc_Interface()
        {
            num = "";
            name = "";
            Desc = "";
            LinkSpeed = "";
            AdminState = "";
            OperState = "";
        }

        [DataMember]  
        public string           num = "";
        [DataMember]
        public string           name = "";
        [DataMember]
        public string           Desc = "";
        [DataMember]
        public string           LinkSpeed = "";
        [DataMember]
        public string           AdminState = "";
        [DataMember]
        public string           OperState = "";

        /// <summary>
        /// A new empty list comes with every constructed instance, so callers can add addresses
        /// straight away; CacheInfo below has no default and may be null.
        /// </summary>
        [DataMember]  
        public dc_DFIPAddressList IPs = new dc_DFIPAddressList();

        [DataMember]
        public dc_Interface_CacheInfo CacheInfo;
    }
	#endregion

	#region DataTables

    // A trivial wrapper class for the List<dc_DataTable>

    public class dc_DataTables : List<dc_DataTable>
    {
    }

    /// <summary>
    /// Pairs a label with three untyped values, so a row can hold any column type but readers must
    /// cast each value.
    /// </summary>
    public class dc_TableRow
    {
        public string Name { get; set; }
        public object Val1 { get; set; }
        public object Val2 { get; set; }
        public object Val3 { get; set; }
    }

    /// <summary>
    /// Title, Subtitle and Description hold asterisk-wrapped placeholder text until set; Rows
    /// starts empty, while Header and Footer stay null unless assigned.
    /// </summary>
    public class dc_DataTable
    {
        private string m_Title = "*Title*";
        private string m_Subtitle = "*Subtitle*";
        private string m_Description = "*Description*";

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        public string Subtitle
        {
            get { return m_Subtitle; }
            set { m_Subtitle = value; }
        }

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        public object[] Header { get; set; }

        public List<dc_TableRow> Rows { get; set; }

        public dc_TableRow Footer { get; set; }

        public dc_DataTable()
        {
            Rows = new List<dc_TableRow>();
        }
    }
	#endregion



}
