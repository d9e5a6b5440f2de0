/*
 * Maps a layer-4 protocol number and a pair of ports to an application name, using a DataTable
 * filled from two XML files. LoadFromFile reads a fixed predefined.xml from the application base
 * directory and marks those rows predefined=1. It then reads the custom file it is given and marks
 * those rows 0. GetProtoInfo queries the table. AddAppDfn and DelAppDfn edit it and then call
 * SaveAppDfn, which writes only the custom rows back to the custom file. m_FileName links loading
 * to saving.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Data;

namespace Gallalin.NFC.Types
{
    public class dfAppsTable
    {
        /// <summary>
        /// Columns by position are 0 type, 1 name, 2 portl, 3 porth, 4 predefined, 5 id. Rows are
        /// added as positional arrays and GetProtoInfo reads the name by index 1, so the column
        /// order must not change.
        /// </summary>
        public DataTable m_DataTable = new DataTable();
        public bool m_IncludePortInfo = true;

        /// <summary>
        /// Path of the custom file. When it is empty, SaveAppDfn returns true without writing
        /// anything.
        /// </summary>
        private string m_FileName = "";

        public dfAppsTable(string inFileName)
        {
            m_DataTable.Columns.Add("type");
            m_DataTable.Columns.Add("name");
            m_DataTable.Columns.Add("portl");
            m_DataTable.Columns.Add("porth");
            m_DataTable.Columns.Add("predefined");
            m_DataTable.Columns.Add("id");

            // Types are set before any row exists, because a DataColumn's DataType cannot be
            // changed once it holds data. Int64 ports and flags make the range and predefined=0
            // filters compare numbers.
            m_DataTable.Columns[0].DataType = Type.GetType("System.Int64");
            m_DataTable.Columns[2].DataType = Type.GetType("System.Int64");
            m_DataTable.Columns[3].DataType = Type.GetType("System.Int64");
            m_DataTable.Columns[4].DataType = Type.GetType("System.Int64");
            m_DataTable.Columns[5].DataType = Type.GetType("System.String"); 
    
            // Throws if predefined.xml cannot be read, so construction fails as well. A missing or
            // broken custom file does not throw.
            LoadFromFile(inFileName);
            m_FileName = inFileName;
        }

        /// <summary>
        /// Result of GetProtoInfo. name is always lower case. served is 1 when the source port
        /// matched or is the lower port, 2 for the destination, and 0 when neither applies.
        /// </summary>
        public struct ProtoInfo
        {
            public string name;
            public int served;
        }

        /// <summary>
        /// Tries the source port against rows of the same protocol whose inclusive portl..porth
        /// range contains it, then tries the destination port, then builds a name. Example: type 6,
        /// source 51000, destination 80, with a row covering 80 and none covering 51000. The first
        /// query finds nothing, and the second takes that row's name and sets served to 2.
        /// </summary>
        public dfAppsTable.ProtoInfo GetProtoInfo(byte inL4type, ushort inSrcP, ushort inDstP, bool inUnknownWithPort)
        {
            dfAppsTable.ProtoInfo info;

            info.name = "";
            info.served = 0;

            int port = inSrcP;

            // String.Format builds the filter, so type 6 and port 80 give "type=6 and 80>=portl
            // and 80<=porth".
            DataRow[] foundRows;

            // looking for source port first

            foundRows = m_DataTable.Select(String.Format("type={0} and {1}>=portl and {1}<=porth", inL4type, port));

            if (foundRows.Length > 0) 
            {
                // When several rows contain the port, the first row returned is used.
                info.name = foundRows[0][1].ToString();
                info.served = 1; 
            }

            // if not found looking for destination

            if (info.name == "")
            {
                // Reached when the source lookup found no row, and also when the row it found had
                // an empty name.
                port = inDstP;

                foundRows = m_DataTable.Select(String.Format("type={0} and {1}>=portl and {1}<=porth", inL4type, port));

                if (foundRows.Length > 0)
                {
                    info.name = foundRows[0][1].ToString();
                    info.served = 2;
                }
            }

            // even not found

            if (info.name == "")
            {
                // For tcp (6) and udp (17) the name carries the lower of the two ports when
                // inUnknownWithPort is set, and served points at that lower port. Example: udp
                // with source 53 and destination 40000 gives "udp (53)" with served 1. Equal ports
                // give served 0.
                switch (inL4type)
                {
                    case 6:
                        info.name = inUnknownWithPort ? "tcp (" + (inSrcP <= inDstP ? inSrcP : inDstP).ToString() + ")" : "unknown tcp";
                        info.served = inSrcP < inDstP ? 1 : (inSrcP > inDstP ? 2 : 0);
                        break;
                    case 17:
                        info.name = inUnknownWithPort ? "udp (" + (inSrcP <= inDstP ? inSrcP : inDstP).ToString() + ")" : "unknown udp";
                        info.served = inSrcP < inDstP ? 1 : (inSrcP > inDstP ? 2 : 0);
                        break;
                    default:
                        info.served = 0;
                        // Other protocols take their name from dfProtoType.GetName, for example
                        // "gre" for 47 or "unknown 200".
                        info.name = dfProtoType.GetName(inL4type);
                        break;
                }

            }
            // Applies to every result, including names read from the XML rows.
            info.name = info.name.ToLower();
            return info;

        }

        /// <summary>
        /// Rebuilds the table from scratch. It clears all rows and loads predefined.xml, where any
        /// failure propagates. It then tries inFN and ignores every error there.
        /// </summary>
        public void LoadFromFile(string inFN)
        {
            m_FileName = inFN;
            m_DataTable.Rows.Clear();

            string contents = "";
            // The predefined path is fixed to the base directory with a backslash separator and
            // does not depend on inFN.
            string fileName = AppDomain.CurrentDomain.BaseDirectory + "\\predefined.xml";

            StreamReader sr = File.OpenText(fileName);
            contents = sr.ReadToEnd();
            sr.Close();


            string name, id;
            int type, portl, porth;
 
            XmlDocument doc = new XmlDocument();
            // With no resolver, neither document fetches external entities or DTDs.
            doc.XmlResolver = null;
            doc.LoadXml(contents);

            XmlNodeList predefNodes;

            // Expects app elements under an apps child of the root. A missing attribute becomes ""
            // or 0. A non-numeric type or port makes Convert.ToInt32 throw out of this method.
            predefNodes = doc.DocumentElement.SelectNodes("apps/app");
            foreach (XmlElement anode in predefNodes)
            {
                id = (anode.Attributes["id"] == null ? "" : anode.Attributes["id"].Value);
                name = (anode.Attributes["name"] == null ? "" : anode.Attributes["name"].Value);
                type = (anode.Attributes["type"] == null ? 0 : Convert.ToInt32(anode.Attributes["type"].Value));
                portl = (anode.Attributes["portl"] == null ? 0 : Convert.ToInt32(anode.Attributes["portl"].Value));
                porth = (anode.Attributes["porth"] == null ? 0 : Convert.ToInt32(anode.Attributes["porth"].Value));
                m_DataTable.Rows.Add(new object[] {
                     type, //0
                     name, //1
                     portl, //2
                     porth, //3
                     1, //4
                     id //5
                   });
            }


            fileName = m_FileName;
            XmlDocument customAppsDoc = new XmlDocument();
            customAppsDoc.XmlResolver = null;
            XmlNodeList customAppsNodes;
            try
            {
                // A failure inside this block, such as a bad number halfway through the file,
                // keeps the rows added so far, and the method returns normally.
                customAppsDoc.Load(fileName);

                customAppsNodes = customAppsDoc.DocumentElement.SelectNodes("apps/app");
                foreach (XmlElement anode in customAppsNodes)
                {
                    id = (anode.Attributes["id"] == null ? "" : anode.Attributes["id"].Value);
                    name = (anode.Attributes["name"] == null ? "" : anode.Attributes["name"].Value);
                    type = (anode.Attributes["type"] == null ? 0 : Convert.ToInt32(anode.Attributes["type"].Value));
                    portl = (anode.Attributes["portl"] == null ? 0 : Convert.ToInt32(anode.Attributes["portl"].Value));
                    porth = (anode.Attributes["porth"] == null ? 0 : Convert.ToInt32(anode.Attributes["porth"].Value));
                    // The 0 flag marks a custom row, which SaveAppDfn writes out.
                    m_DataTable.Rows.Add(new object[] {
                     type, //0
                     name, //1
                     portl, //2
                     porth, //3
                     0, //4
                     id
                 }); 
                }

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Deletes every row with this id and adds one custom row in its place, then saves. Returns
        /// false for an empty id or when any step throws, which includes a null id failing at
        /// Replace. A true result reports the in-memory change; SaveAppDfn's own result is not
        /// passed on.
        /// </summary>
        public bool AddAppDfn(string id, string name, byte type, int portl, int porth)
        {
            try
            {
                if (id == "") return false;

                // Doubling single quotes keeps an id such as a'b a single literal in the filter
                // expression.
                DataRow[] foundRows = m_DataTable.Select("id='" + id.Replace("'", "''") + "'");

                //is it already in?
                foreach (DataRow drow in foundRows)
                {
                    //yes - delete
                    drow.Delete();
                }
                
                //adding
                m_DataTable.Rows.Add(new object[] {
                     type, //0
                     name, //1
                     portl, //2
                     porth, //3
                     0, //4
                     id
                 });

                SaveAppDfn();

                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Deletes all rows with this id, predefined rows included. The save writes only custom
        /// rows, so a deleted predefined entry comes back on the next LoadFromFile. An id with no
        /// rows still saves and returns true.
        /// </summary>
        public bool DelAppDfn(string id)
        {
            try
            {
                if (id == "") return false;

                DataRow[] foundRows = m_DataTable.Select("id='" + id.Replace("'", "''") + "'");

                foreach (DataRow drow in foundRows)
                {
                    drow.Delete();
                }

                SaveAppDfn();

                return true;
            }
            catch (Exception) { return false; }

        }

        /// <summary>
        /// Writes custom rows, sorted by name, as root, then apps, then app elements with id, name,
        /// type, portl and porth. LoadFromFile reads that shape back. The predefined flag is not
        /// written; LoadFromFile marks every row from this file 0. Select skips rows removed with
        /// Delete, so those rows leave the file.
        /// </summary>
        public bool SaveAppDfn()
        {
            try
            {
                if (m_FileName == "")
                    return true;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<root></root>");

                XmlElement appsElem = doc.CreateElement("apps");


                // custom ones only
                DataRow[] foundRows = m_DataTable.Select("predefined=0");

                XmlElement appElem;
                XmlAttribute nameAttr, minAttr, maxAttr, idAttr, typeAttr;
                foreach (DataRow drow in foundRows.OrderBy(a=>a["name"]))
                {
                  appElem = doc.CreateElement("app");

                    idAttr = doc.CreateAttribute("id");
                    idAttr.Value = drow["id"].ToString();
                    appElem.Attributes.Append(idAttr);
                    
                    nameAttr = doc.CreateAttribute("name");
                    nameAttr.Value = drow["name"].ToString();
                    appElem.Attributes.Append(nameAttr);

                    typeAttr = doc.CreateAttribute("type");
                    typeAttr.Value = drow["type"].ToString();
                    appElem.Attributes.Append(typeAttr);

                    minAttr = doc.CreateAttribute("portl");
                    minAttr.Value = drow["portl"].ToString();
                    appElem.Attributes.Append(minAttr);

                    maxAttr = doc.CreateAttribute("porth");
                    maxAttr.Value = drow["porth"].ToString();
                    appElem.Attributes.Append(maxAttr);

                    appsElem.AppendChild(appElem);
                }

                doc.DocumentElement.AppendChild(appsElem);

                doc.Save(m_FileName);
                return true;
            }
            catch (Exception) { return false; }

        }

    }
}
