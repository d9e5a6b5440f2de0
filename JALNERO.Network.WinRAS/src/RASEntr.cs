/*
 * A serializable list of RAS entries, each holding one entry name.
 */
using System;
using System.Collections.Generic;

namespace JALNERO.Network.WinRAS
{
    [Serializable]
    public class RasEntries : List<RasEntry> { }
    [Serializable]
    public class RasEntry
    {
        /// <summary>
        /// Starts empty, not null.
        /// </summary>
        public string EntryName = "";
    }
}
