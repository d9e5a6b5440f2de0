/*
 * Serializable licence call result: a success flag that is false unless set, plus message text.
 */
using System;

namespace Gallalin.NFC.Types
{
    [Serializable()]
    public class NFCGetLicenseResult
    {

        public bool Success = false;
        public string Message = "";
    }
}
