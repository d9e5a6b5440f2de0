/*
 * Serializable SNMP settings: a version string defaulting to "2" and an empty community string.
 */
using System;

namespace Gallalin.NFC.Types
{
    [Serializable]
    public class SNMPcommInfo
    {
        public string SNMPVersion = "2";
        public string SNMPCommString = "";  
    }
}
