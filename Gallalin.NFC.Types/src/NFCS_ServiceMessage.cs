/*
 * Pairs a message text with an icon value; the constructor sets both, replacing the "Service
 * Message" default.
 */
using System;

namespace Gallalin.NFC.Types
{
    [Serializable]
    public class NFCS_ServiceMessage
    {
        public string Message = "Service Message";
        public NFCS_ServiceMessageIcon Icon;

        public NFCS_ServiceMessage(string inMessage, NFCS_ServiceMessageIcon inIcon)
        {
            Message = inMessage;
            Icon = inIcon;
        }
    }
}
