/*
 * Declares a serializable list type over NFCS_Sensor, and event arguments that carry a message, an
 * icon value and a UseChannels flag. The constructor sets all three.
 */
using System;
using System.Collections.Generic;

namespace Gallalin.NFC.Types
{
    [Serializable]
    public class NFCS_Sensors : List<NFCS_Sensor> { }

    [Serializable]
    public class SensorAlertEventArgs : System.EventArgs
    {
        public string Message;
        public NFCS_ServiceMessageIcon Icon;
        public bool UseChannels;

        public SensorAlertEventArgs(string inMessage, NFCS_ServiceMessageIcon inIcon, bool inUseChannels)
        {
            Message = inMessage;
            Icon = inIcon;
            UseChannels = inUseChannels;
        }
    }

}
