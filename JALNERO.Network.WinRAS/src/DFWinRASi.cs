using System;
using System.Runtime.InteropServices;
using System.Text;


namespace JALNERO.Network.WinRAS
{
    /// <summary>
    /// A class that represents Windows RAS. Inside you can connect and disconnect Windows RAS connections.
    /// </summary>
    public class DFWinRASi
    {

        #region PRIVATE
        /// <summary>
        /// Gets windows RAS connections
        /// </summary>
        /// <returns></returns>
        private RASCONN[] GetRasConnections()
        {
            int ret;
            // The array holds up to 256 entries, and lpcb below tells the API the total byte size
            // of that whole buffer.
            var rasConnections = new RASCONN[256];  //need at least one RasConn buffer
            rasConnections.Initialize();
            // The API reads dwSize only from the first element to check which struct version the
            // caller uses, so it must equal the marshalled size of RASCONN.
            rasConnections[0].dwSize = Marshal.SizeOf(typeof(RASCONN));
            // Total buffer size in bytes: the element size times 256 elements.
            var lpcb = rasConnections[0].dwSize * rasConnections.Length;


            // On success rasConnectionsAmount holds how many leading elements are filled, and
            // IsConnected reads only that many.
            ret = RasEnumConnections(rasConnections, ref lpcb, ref rasConnectionsAmount);
            if (ret != 0) throw new System.ComponentModel.Win32Exception(ret);

            return rasConnections;
        }

        /// Return Type: int
        ///hrasconn: HRASCONN->HWND__*
        ///lprasconnstatus: LPRASCONNSTATUSW->_RASCONNSTATUSW*
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int RasGetConnectStatus(IntPtr hrasconn, ref RASCONNSTATUS lprasconnstatus);


        /// <summary>
        /// RasDial function dials a remote access connection.
        /// </summary>
        /// <param name="dialExtensions"></param>
        /// <param name="phoneBookPath"></param>
        /// <param name="rasDialParam"></param>
        /// <param name="NotifierType"></param>
        /// <param name="notifier"></param>
        /// <param name="pRasConn"></param>
        /// <returns></returns>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int RasDial(IntPtr dialExtensions,
                            IntPtr phoneBookPath,
                            ref RASDIALPARAMS rasDialParam,
                            uint NotifierType,
                            IntPtr notifier,
                            ref IntPtr pRasConn);
        #endregion



        #region STRUCTURES
        /// <summary>
        /// Field order and sizes must match the native layout, because dwSize is taken from
        /// Marshal.SizeOf of this struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct RASCONN
        {
            public int dwSize;
            public IntPtr hrasconn;
            /// <summary>
            /// Each fixed-length text field gets one extra character for the terminating null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxEntryName + 1)]
            public string szEntryName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceType + 1)]
            public string szDeviceType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceName + 1)]
            public string szDeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szPhonebook;
            public Int32 dwSubEntry;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct RASCONNSTATUS
        {
            public int dwSize;
            public int rasconnstate;
            public int dwError;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceType + 1)]
            public string szDeviceType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceName + 1)]
            public string szDeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxPhoneNumber + 1)]
            public string szPhoneNumber;
        }

        /// <summary>
        /// dwSize is filled from Marshal.SizeOf of this struct, so adding, removing or resizing a
        /// field changes the size that RasDial receives.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct RASDIALPARAMS
        {
            public uint dwSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxEntryName + 1)]
            public string szEntryName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxPhoneNumber + 1)]
            public string szPhoneNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxPhoneNumber + 1)]
            public string szCallbackNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = UNLEN + 1)]
            public string szUserName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PWLEN + 1)]
            public string szPassword;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = DNLEN + 1)]
            public string szDomain;
            public uint dwSubEntry;
            public IntPtr dwCallbackId;
            public uint dwIfIndex;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct RASENTRYNAME
        {
            public int dwSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxEntryName + 1)]
            public string szEntryName;
        }
        #endregion



        const int MAX_PATH = 260;
        const int RAS_MaxDeviceType = 16;
        const int RAS_MaxPhoneNumber = 128;
        const int RAS_MaxEntryName = 256;
        const int RAS_MaxDeviceName = 128;
        const int UNLEN = 256;
        const int PWLEN = 256;
        const int DNLEN = 15;
        /// <summary>
        /// The rasconnstate value that IsConnected treats as connected.
        /// </summary>
        const int RAS_Connected = 8192;
        /// <summary>
        /// Filled by GetRasConnections and used as the loop bound in IsConnected.
        /// </summary>
        private int rasConnectionsAmount;

        /// <summary>
        /// Handle filled by RasDial in Connect; Disconnect hangs it up and sets it back to zero.
        /// </summary>
        public IntPtr HRASCONN;



        /// <summary>
        /// Gets windows RAS entries names from windows.
        /// </summary>
        /// <returns></returns>
        public RasEntries GetRasEntries()
        {
            int ret = -1;
            var entries = new RasEntries();
            // Room for up to 256 phonebook entry names.
            var rasEntryNames = new RASENTRYNAME[256];  //need at least one RasConn buffer

            rasEntryNames.Initialize();
            // Only the first element's dwSize is set, because that is the one the API checks for
            // the struct version.
            rasEntryNames[0].dwSize = Marshal.SizeOf(typeof(RASENTRYNAME));
            var lpcb = rasEntryNames[0].dwSize * rasEntryNames.Length;

            // The call writes the count of entries; a failing call throws below.
            int lpcEntries = -1;
            ret = RasEnumEntries(null, null, rasEntryNames, ref lpcb, ref lpcEntries);
            if (ret != 0)
            {
                StringBuilder sbError = new StringBuilder(256);
                // The error text goes to the caller with the error code.
                RasGetErrorString(ret, sbError, 256);
                throw new System.ComponentModel.Win32Exception(ret, sbError.ToString());
            }

            if (lpcEntries < 1) return entries;

            // nextEntry counts entries taken so far, plus one, so the loop stops after exactly
            // lpcEntries names. For example, with 3 entries it breaks once nextEntry reaches 4.
            int nextEntry = 1;
            foreach (var es in rasEntryNames)
            {
                var entry = new RasEntry();
                entry.EntryName = es.szEntryName;
                entries.Add(entry);

                ++nextEntry;
                if (nextEntry > lpcEntries) break;
            }


            return entries;
        }

        [DllImport("rasapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern Int32 RasEnumEntries([MarshalAs(UnmanagedType.LPWStr)] string Reserved,        
                                                   [MarshalAs(UnmanagedType.LPWStr)] string lpszPhoneBookPath,        
                                                   [In, Out] RASENTRYNAME[] lprasentryname,        
                                                   ref int lpcb,       
                                                   ref int lpcEntries);


        //Return Type: DWORD
        //hrasconn: HRASCONN->HWND__*
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint RasHangUp(IntPtr hRasConn);

        [DllImport("rasapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int RasEnumConnections([In, Out] RASCONN[] lprasconn, ref int lpcb, ref int lpcConnections);

        [DllImport("rasapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int RasGetErrorString(int uErrorValue, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszErrorString, [MarshalAs(UnmanagedType.U4)]int cBufSize);



        /// <summary>
        /// If close, it hangs up the current connection.
        /// </summary>
        public void Disconnect()
        {
            // The result of RasHangUp is not checked, and the handle is cleared whatever it
            // returns.
            DFWinRASi.RasHangUp(HRASCONN);
            HRASCONN = System.IntPtr.Zero;
        }

        [DllImport("wininet.dll", CharSet = CharSet.Auto)]
        extern static bool InternetGetConnectedState(ref int lpdwFlags, int dwReserved);


        /// <summary>
        /// Connect to RAS.
        /// </summary>
        /// <param name="inConnection">The name of adapter.</param>
        /// <param name="inNumber">The number in adapter.</param>
        /// <param name="inUser">The username of adapter.</param>
        /// <param name="inPassword">The password of adapter.</param>
        /// <param name="inDomain">The domain of adapter.</param>
        public void Connect(string inConnection, string inNumber, 
                            string inUser, string inPassword, string inDomain)
        {
            try
            {
                // Null strings are passed on as empty fields. An empty szPhoneNumber leaves the
                // number stored in the entry in effect.
                RASDIALPARAMS rasDialParams = new RASDIALPARAMS();
                rasDialParams.szEntryName = inConnection;
                rasDialParams.szUserName = inUser;
                rasDialParams.szPassword = inPassword;
                rasDialParams.szDomain = inDomain;
                rasDialParams.szPhoneNumber = inNumber;
                rasDialParams.dwSize =
                    Convert.ToUInt32(Marshal.SizeOf(typeof(RASDIALPARAMS)));

                // No notifier is passed, so the call blocks until dialling finishes. A failure
                // hangs up the handle it may have left and goes to the caller with its error text.
                int ret = RasDial(IntPtr.Zero, IntPtr.Zero, ref rasDialParams, 0, IntPtr.Zero, ref HRASCONN);
                if (ret != 0)
                {
                    StringBuilder sbError = new StringBuilder(256);
                    RasGetErrorString(ret, sbError, 256);
                    throw new System.ComponentModel.Win32Exception(ret, sbError.ToString());
                }
            }
            catch (Exception)
            {
                if (HRASCONN != IntPtr.Zero) Disconnect();
                throw;
            }
        }


        /// <summary>
        /// Check if any RAS connection is connected.
        /// </summary>
        /// <returns>bool value, if true - connection is found, if false - connection is not found.</returns>
        public bool IsConnected()
        {
            const int dwError_Successful = 0;

            // Each call enumerates the connections again, so the result reflects the state at that
            // moment.
            var rasConnections = GetRasConnections();

            var rasConnStatus = new RASCONNSTATUS();
            // The same status struct is reused for every connection, and dwSize stays set across
            // the calls.
            rasConnStatus.dwSize = Marshal.SizeOf(typeof(RASCONNSTATUS));


            for (int ctr = 0; ctr < rasConnectionsAmount; ++ctr)
            {
                var rc = rasConnections[ctr];
                // A failing handle throws rather than being skipped, so one bad connection ends
                // the whole check.
                var ret = RasGetConnectStatus(rc.hrasconn, ref rasConnStatus);
                if (ret != dwError_Successful) throw new System.ComponentModel.Win32Exception(ret);

                // Returns as soon as one connection is fully connected. Connections that are still
                // dialling do not count.
                if (rasConnStatus.rasconnstate == RAS_Connected)
                    return true;
            }

            return false;
        }
    }
}
