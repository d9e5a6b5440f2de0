/*
 * Keeps a list of named address objects and, for an IPv4 address, answers which name covers it and
 * what its LogByIP flag is. LoadFromFile or LoadFromList fills the list. AddNetObject and
 * DelNetObject change it and then rewrite the file last given to LoadFromFile. Entries with ids
 * "1" and "2" are system objects: their LogByIP values are copied into UnknownExtByIP and
 * UnknownPrvByIP, lookups skip them, and those two fields answer for addresses that no other entry
 * covers. Methods that return a string use "" for success and a message otherwise.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using JALNERO.Network.Netflow.Int;

namespace Gallalin.NFC.Types
{
    public class dfNetObjects
    {
        /// <summary>
        /// Fallback flags for unmatched private and other addresses. They start true and are
        /// overwritten whenever a loaded or updated entry has id "2" or "1".
        /// </summary>
        public bool UnknownPrvByIP = true;
        public bool UnknownExtByIP = true;

        /// <summary>
        /// Lookups walk this list in order, so within each pass the first covering entry wins.
        /// </summary>
        public dfNetObjectList m_NetObjectList = new dfNetObjectList();

        /// <summary>
        /// Only LoadFromFile sets this. While it is empty, the saves inside AddNetObject and
        /// DelNetObject return a message that those methods ignore.
        /// </summary>
        private string m_FileName = "";

        /// <summary>
        /// Replaces the list with entries rebuilt through the constructors. The integer fields are
        /// recomputed from ipv4, and for networks the start and end are derived from ipv4 and
        /// mskbits rather than copied. An entry whose ntype matches none of the three cases is
        /// dropped silently. On an exception the message is returned and the entries added before
        /// it stay. The file name is not changed.
        /// </summary>
        public string LoadFromList(dfNetObjectList inList)
        {
            m_NetObjectList.Clear();
            try
            {
                foreach (dfNetObject aNetObject in inList)
                {
                    // The flags are set before the entry is rebuilt, so they change even if the
                    // rebuild throws.
                    if (aNetObject.id == "1") UnknownExtByIP = aNetObject.LogByIP;
                    if (aNetObject.id == "2") UnknownPrvByIP = aNetObject.LogByIP;
                    switch (aNetObject.ntype)
                    {
                        case dfNetObjectType.ipaddr:
                            m_NetObjectList.Add(new dfNetObject(aNetObject.id,
                                                aNetObject.name,
                                                aNetObject.desc,
                                                aNetObject.LogByIP,
                                                aNetObject.ipv4));
                            break;
                        case dfNetObjectType.range:
                            m_NetObjectList.Add(new dfNetObject(aNetObject.id,
                                                aNetObject.name,
                                                aNetObject.desc,
                                                aNetObject.LogByIP,
                                                aNetObject.ipv4,
                                                aNetObject.ipv4end));
                            break;
                        case dfNetObjectType.network:
                            m_NetObjectList.Add(new dfNetObject(aNetObject.id,
                                                aNetObject.name,
                                                aNetObject.desc,
                                                aNetObject.LogByIP,
                                                aNetObject.ipv4,
                                                aNetObject.mskbits));
                            break;
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// A null or empty name returns a message and leaves the list and file name as they were.
        /// Otherwise the name is kept even if loading fails, so later saves write to that path.
        /// </summary>
        public string LoadFromFile(string inFN)
        {
            if (inFN == null || inFN == "")
                return "No file name specified";

            m_FileName = inFN;

            string id = "";
            string name = "";
            string desc = "";

            bool LogByIP = true;

            dfNetObjectType ntype = dfNetObjectType.ipaddr;
            string ipv4 = "";
            string ipv4end = "";
            int mskbits = 0;


            m_NetObjectList.Clear();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(inFN);

                XmlNodeList nobjectNodes;

                // Expects netobject elements under a netobjects child of the root.
                nobjectNodes = doc.DocumentElement.SelectNodes("netobjects/netobject");
                foreach (XmlElement anode in nobjectNodes)
                {
                    id = (anode.Attributes["id"] == null ? "" : anode.Attributes["id"].Value);
                    // A missing logbyip means true and a missing type means ipaddr; other missing
                    // attributes become "" or 0. A value that Convert.ToBoolean or Convert.ToInt32
                    // rejects throws into the catch below.
                    LogByIP = (anode.Attributes["logbyip"] == null ? true : Convert.ToBoolean(anode.Attributes["logbyip"].Value));
                    if (id == "1") UnknownExtByIP = LogByIP;
                    if (id == "2") UnknownPrvByIP = LogByIP;
                    name = (anode.Attributes["name"] == null ? "" : anode.Attributes["name"].Value);
                    desc = (anode.Attributes["desc"] == null ? "" : anode.Attributes["desc"].Value);
                    // The integer is cast to the enum without a range check. A value outside the
                    // three cases matches no switch branch, and that node is skipped.
                    ntype = (anode.Attributes["type"] == null ? dfNetObjectType.ipaddr : (dfNetObjectType)Convert.ToInt32(anode.Attributes["type"].Value));
                    ipv4 = (anode.Attributes["ipv4"] == null ? "" : anode.Attributes["ipv4"].Value);
                    ipv4end = (anode.Attributes["ipv4end"] == null ? "" : anode.Attributes["ipv4end"].Value);
                    mskbits = (anode.Attributes["mskbits"] == null ? 0 : Convert.ToInt32(anode.Attributes["mskbits"].Value));

                    switch (ntype)
                    {
                        case dfNetObjectType.ipaddr:
                            m_NetObjectList.Add(new dfNetObject(id, name, desc, LogByIP, ipv4));
                            break;
                        case dfNetObjectType.range:
                            m_NetObjectList.Add(new dfNetObject(id, name, desc, LogByIP, ipv4, ipv4end));
                            break;
                        case dfNetObjectType.network:
                            m_NetObjectList.Add(new dfNetObject(id, name, desc, LogByIP, ipv4, mskbits));
                            break;
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                m_NetObjectList.Clear();
                m_NetObjectList.Add(new dfNetObject("1", "unknown external", "", UnknownExtByIP, "0.0.0.0", 0));
                m_NetObjectList.Add(new dfNetObject("2", "unknown private", "", UnknownPrvByIP, "0.0.0.0", 0));
                return ex.Message;
            }
        }

        /// <summary>
        /// Writes every entry, system entries included, with all eight attributes whatever the
        /// type, in the root, netobjects, netobject shape that LoadFromFile reads. type is the
        /// enum's integer value. logbyip is bool.ToString, "True" or "False", which
        /// Convert.ToBoolean parses back. An empty name returns a message without writing; any
        /// other error returns the exception text.
        /// </summary>
        public string SaveToFile(string inFN)
        {
            try
            {
                if (inFN == "") return "No file name specified";

                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<root></root>");

                XmlElement netObjectsElem = doc.CreateElement("netobjects");

                XmlElement netObjectElem;
                XmlAttribute idAttr, nameAttr, descAttr, logbyipAttr, typeAttr, ipv4Attr, ipv4EndAttr, mskbitsAttr;
                foreach (dfNetObject aNetObject in m_NetObjectList)
                {
                    netObjectElem = doc.CreateElement("netobject");

                    idAttr = doc.CreateAttribute("id");
                    idAttr.Value = aNetObject.id;
                    netObjectElem.Attributes.Append(idAttr);

                    nameAttr = doc.CreateAttribute("name");
                    nameAttr.Value = aNetObject.name;
                    netObjectElem.Attributes.Append(nameAttr);

                    descAttr = doc.CreateAttribute("desc");
                    descAttr.Value = aNetObject.desc;
                    netObjectElem.Attributes.Append(descAttr);

                    logbyipAttr = doc.CreateAttribute("logbyip");
                    logbyipAttr.Value = aNetObject.LogByIP.ToString();
                    netObjectElem.Attributes.Append(logbyipAttr);

                    typeAttr = doc.CreateAttribute("type");
                    typeAttr.Value = ((int)aNetObject.ntype).ToString();
                    netObjectElem.Attributes.Append(typeAttr);

                    ipv4Attr = doc.CreateAttribute("ipv4");
                    ipv4Attr.Value = aNetObject.ipv4;
                    netObjectElem.Attributes.Append(ipv4Attr);

                    ipv4EndAttr = doc.CreateAttribute("ipv4end");
                    ipv4EndAttr.Value = aNetObject.ipv4end;
                    netObjectElem.Attributes.Append(ipv4EndAttr);

                    mskbitsAttr = doc.CreateAttribute("mskbits");
                    mskbitsAttr.Value = aNetObject.mskbits.ToString();
                    netObjectElem.Attributes.Append(mskbitsAttr);

                    netObjectsElem.AppendChild(netObjectElem);
                }

                doc.DocumentElement.AppendChild(netObjectsElem);

                doc.Save(inFN);
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

        /// <summary>
        /// Ids "1" and "2" only update LogByIP and never change address data. If those entries are
        /// absent, a message says so.
        /// </summary>
        public string AddNetObject(dfNetObject inNetObject)
        {
            // A null or empty id is rejected here. An id not yet in the list is added through the
            // constructor for its ntype, while an existing id is overwritten in place. In both
            // cases the file is rewritten and "" is returned, whatever the save reports and even
            // when an unmatched ntype added nothing.
            if (inNetObject.id == null || inNetObject.id == "")
                return "No ID specified";
            // This check runs first, so the FirstOrDefault lookups in the two system branches
            // below cannot return null.
            if ((inNetObject.id == "1" || inNetObject.id == "2") && m_NetObjectList.FirstOrDefault(a => a.id == inNetObject.id) == null)
                return "No system object " + inNetObject.id;

            if (inNetObject.id == "1")
            {
                m_NetObjectList.FirstOrDefault(a => a.id == inNetObject.id).LogByIP = inNetObject.LogByIP;
                UnknownExtByIP = inNetObject.LogByIP;
                SaveToFile(m_FileName);

                return "";
            }
            if (inNetObject.id == "2")
            {
                m_NetObjectList.FirstOrDefault(a => a.id == inNetObject.id).LogByIP = inNetObject.LogByIP;
                UnknownPrvByIP = inNetObject.LogByIP;
                SaveToFile(m_FileName);

                return "";
            }


            // The id match is exact and case-sensitive, and only the first matching entry is
            // updated.
            dfNetObject netObject = m_NetObjectList.FirstOrDefault(a => a.id == inNetObject.id);
            if (netObject == null)
            {
                switch (inNetObject.ntype)
                {
                    case dfNetObjectType.ipaddr:
                        m_NetObjectList.Add(new dfNetObject(inNetObject.id,
                                                            inNetObject.name,
                                                            inNetObject.desc,
                                                            inNetObject.LogByIP,
                                                            inNetObject.ipv4));
                        break;
                    case dfNetObjectType.range:
                        m_NetObjectList.Add(new dfNetObject(inNetObject.id,
                                                            inNetObject.name,
                                                            inNetObject.desc,
                                                            inNetObject.LogByIP,
                                                            inNetObject.ipv4,
                                                            inNetObject.ipv4end));
                        break;
                    case dfNetObjectType.network:
                        m_NetObjectList.Add(new dfNetObject(inNetObject.id,
                                                            inNetObject.name,
                                                            inNetObject.desc,
                                                            inNetObject.LogByIP,
                                                            inNetObject.ipv4,
                                                            inNetObject.mskbits));
                        break;
                }
            }
            else
            {
                // Values are copied as given and the integer forms are recomputed from the
                // strings. For a network, ipv4end comes from the input; unlike the new-entry path,
                // it is not derived from mskbits.
                netObject.id = inNetObject.id;
                netObject.name = inNetObject.name;
                netObject.desc = inNetObject.desc;
                netObject.ntype = inNetObject.ntype;
                netObject.ipv4 = inNetObject.ipv4;
                netObject.iipv4 = dfSubnetParser.IP2Int(inNetObject.ipv4);
                netObject.ipv4end = inNetObject.ipv4end;
                netObject.iipv4end = dfSubnetParser.IP2Int(inNetObject.ipv4end);
                netObject.mskbits = inNetObject.mskbits;
                netObject.LogByIP = inNetObject.LogByIP;
            }

            SaveToFile(m_FileName);

            return "";
        }

        /// <summary>
        /// System ids are refused. Any other id removes every entry with that id, and an id that is
        /// not in the list still rewrites the file and returns "".
        /// </summary>
        public string DelNetObject(string id)
        {
            if (id == "1" || id == "2")
                return "Unable delete system object";

            m_NetObjectList.RemoveAll(a => a.id == id);
            SaveToFile(m_FileName);

            return "";
        }

        /// <summary>
        /// Converts the dotted string with IP2Int and uses the numeric overload.
        /// </summary>
        public bool GetNetObjectLogByIP(string inIP)
        {
            uint ip = dfSubnetParser.IP2Int(inIP);
            return GetNetObjectLogByIP(ip);
        }

        public string GetNetObjectName(string inIP)
        {
            uint ip = dfSubnetParser.IP2Int(inIP);
            return GetNetObjectName(ip);
        }

        public bool GetNetObjectLogByIP(uint inIP)
        {
            dfNetObject found = m_NetObjectList.Where(b => (b.ntype == dfNetObjectType.ipaddr) && (b.id != "1") && (b.id != "2")).FirstOrDefault(a => ((inIP >= a.iipv4) && (inIP <= a.iipv4end)));
            if (found != null) return found.LogByIP;

            found = m_NetObjectList.Where(b => (b.ntype != dfNetObjectType.ipaddr) && (b.id != "1") && (b.id != "2")).FirstOrDefault(a => ((inIP >= a.iipv4) && (inIP <= a.iipv4end)));
            if (found != null) return found.LogByIP;

            // The bounds go through the same IP2Int as the stored entries, so every comparison
            // uses one number form.
            uint prv10from = dfSubnetParser.IP2Int("10.0.0.0");
            uint prv10to = dfSubnetParser.IP2Int("10.255.255.255");
            uint prv172from = dfSubnetParser.IP2Int("172.16.0.0");
            uint prv172to = dfSubnetParser.IP2Int("172.31.255.255");
            uint prv192from = dfSubnetParser.IP2Int("192.168.0.0");
            uint prv192to = dfSubnetParser.IP2Int("192.168.255.255");

            if ((inIP >= prv10from && inIP <= prv10to) ||
                (inIP >= prv172from && inIP <= prv172to) ||
                (inIP >= prv192from && inIP <= prv192to))
            {
                return UnknownPrvByIP;
            }

            return UnknownExtByIP;
            
        }


        public string GetNetObjectName(uint inIP)
        {
            dfNetObject found = m_NetObjectList.Where(b=>(b.ntype == dfNetObjectType.ipaddr) && (b.id != "1") && (b.id != "2")).FirstOrDefault(a => ((inIP >= a.iipv4) && (inIP <= a.iipv4end)));
            if (found != null) return found.name.ToLower();

            found = m_NetObjectList.Where(b => (b.ntype != dfNetObjectType.ipaddr) && (b.id != "1") && (b.id != "2")).FirstOrDefault(a => ((inIP >= a.iipv4) && (inIP <= a.iipv4end)));
            if (found != null) return found.name.ToLower();

            uint prv10from = dfSubnetParser.IP2Int("10.0.0.0");
            uint prv10to = dfSubnetParser.IP2Int("10.255.255.255");
            uint prv172from = dfSubnetParser.IP2Int("172.16.0.0");
            uint prv172to = dfSubnetParser.IP2Int("172.31.255.255");
            uint prv192from = dfSubnetParser.IP2Int("192.168.0.0");
            uint prv192to = dfSubnetParser.IP2Int("192.168.255.255");
            uint from224 = dfSubnetParser.IP2Int("224.0.0.0");
            uint to239 = dfSubnetParser.IP2Int("239.255.255.255");

            if ((inIP >= prv10from && inIP <= prv10to) ||
                (inIP >= prv172from && inIP <= prv172to) ||
                (inIP >= prv192from && inIP <= prv192to))
            {
                return "unknown private";
            }

            // Tested only after the private ranges. GetNetObjectLogByIP has no multicast case, so
            // these addresses get UnknownExtByIP there.
            if ((inIP >= from224 && inIP <= to239))
                return "multicast";

            return "unknown external";

        }


    }
}
