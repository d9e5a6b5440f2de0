/*
 * Serializable record for a listener: a GUID string id made per instance, name, port, description,
 * two start flags and the last packet time.
 */
using System;
using System.Timers;

using JALNERO.Network.Netflow.Int;

namespace Gallalin.NFC.Types
{ 
    [Serializable]
    public class NFC_NFlistener
    {
        public string id = Convert.ToString(Guid.NewGuid());
        public string Name;
        public int Port;
        public string Description;
        public bool Started;
        public bool HardLoaded;
        public DateTime LastPacketTime;
    }
}
