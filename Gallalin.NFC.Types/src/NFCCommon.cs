/*
 * Holds serializable data types: application definitions and a list of them, users and a list of
 * them, and the kinds of network object.
 */
using System;
using System.Collections.Generic;


namespace Gallalin.NFC.Types
{
    [Serializable()]
    public class dfAppDfnList : List<dfAppDfn>
    {

    }


    [Serializable()]
    public class dfAppDfn
    {
        public string id;
        public string name;
        public Byte L4proto;
        public int portl;
        public int porth;

        /// <summary>
        /// Stores each argument as given, and portl and porth keep whatever order the caller
        /// passes.
        /// </summary>
        public dfAppDfn (string inID, string inName, Byte inL4proto, int inPortL, int inPortH)
        {
            id = inID;
            name = inName;
            L4proto = inL4proto;
            portl = inPortL;
            porth = inPortH;
        }

    }

    #region users

    [Serializable()]
    public class NFCusers : List<NFCuser>
    {

    }

    [Serializable()]
    public class NFCuser
    {
        /// <summary>
        /// A new user starts with an empty name and password and level 0.
        /// </summary>
        public string name = "";
        public string password = "";
        public int level = 0;
        
    }

    #endregion users


    #region network objects


    [Serializable()]
    public enum dfNetObjectType
    {
        ipaddr,
        network,
        range
    }


    #endregion


}
