/*
 * Serializable record for a database connection: name, connection string, description, read-only
 * flag, state, last record time, and a new GUID string as id.
 */
using System;

namespace Gallalin.NFC.Types
{
    [Serializable]
    public class NFC_DBconn
    {
        public string id = Convert.ToString(Guid.NewGuid());
        public string Name;
        public string ConnectionString;
        public string Description;
        public bool ReadOnly;
        public NFC_DBState State;
        public DateTime LastRecordTime;
    }
}
