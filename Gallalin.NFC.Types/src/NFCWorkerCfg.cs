/*
 * Declares serializable configuration types. These are enums for product type and status, and the
 * worker settings object with its file names, feature switches and licence fields. Small settings
 * objects for aggregation, short mode and database cleanup follow, each with field defaults.
 */
using System;

namespace Gallalin.NFC.Types
{
    [Serializable()]
    public enum NFCWorkerCfgType
    {
        Beta,
        Freeware,
        Trial,
        Commercial,
        Monitor,
        Channels,
        Unregistered
    }

    [Serializable()]
    public enum NFCWorkerCfgStatus
    {
        Unactivated,
        Activated,
        Empty,
        NewerRun,
        Official
    }

    [Serializable()]
    public class NFCWorkerCfg
    {
        public bool IamService = true;
        public string ConfigName = "";
        public string SetFileName = "";
        public string SettingsFileName = "";
        public string AppDfnFileName = "";
        public string NetObjFileName = "";
        public bool UseBasePathForSettings = true;
        public bool SupportMonitor = false;
        public bool SupportFDB = false;
        public bool SupportMDB = false;
        public bool SupportAccessControl = true;
        public bool SupportChannels = false;


        /// <summary>
        /// These have no initializer, so a new configuration reports Beta and Unactivated, the
        /// first member of each enum, until they are set.
        /// </summary>
        public NFCWorkerCfgType ProdType;
        public NFCWorkerCfgStatus ProdStatus;


        /// <summary>
        /// Set to today's date at midnight when the object is constructed, not to a fixed date.
        /// </summary>
        public DateTime BestBefore = DateTime.Now.Date;
        public string RegisteredTo = "";
        public bool TimeLimited = true;
        public string AssemblyVersion = "";
        public string TypedProductVersion = "";
        public bool RecordCache = true;


        

    }

    [Serializable()]
    public class NFCAggregator
    {
        public bool Enabled = false;
        public int Length = 256;
    }

    [Serializable()]
    public class NFCShortMode
    {
        public bool Enabled = false;
    }

    [Serializable()]
    public class NFCdbCleanup
    {
        public bool Enabled = false;
        public int Rest = 0;
        public int Length = 100;
        public string State = "Waiting";

    }

   

}
