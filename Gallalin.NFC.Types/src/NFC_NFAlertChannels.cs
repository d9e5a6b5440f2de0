/*
 * Declares a serializable list type and the channel record it holds. The record has mail server,
 * login and SSL fields, switches for sending email or making a call, dial-up connection settings
 * and a last-run time. Nothing here sets id.
 */
using System;
using System.Collections.Generic;


namespace Gallalin.NFC.Types
{
    [Serializable]
    public class NFCS_AlertChannels : System.Collections.Generic.List<NFCS_AlertChannel>{ }

    [Serializable]
    public class NFCS_AlertChannel
    {
        public string id;
        public string email;
        public string server;
        public string login;
        public string password;
        public bool useSSL;
        public bool AuthNeeded;
        public bool Enabled;
        public bool SendEmail;
        public bool MakeCall;
        public string dialup_connection;
        public string dialup_user;
        public string dialup_password;
        public string dialup_domain;
        public string dialup_number;
        public DateTime LastRun;
    }
}
