/*
 * Provides static helpers for a web reporting layer. They turn date text into whole-day ranges,
 * run parameterised SQL or SQLXML template queries into DataTables or XSLT-rendered text, and
 * split pipe-delimited postback strings. They also encrypt and decrypt strings reversibly with
 * TripleDES under an MD5-derived key. That cipher pair backs the connection-string and user-string
 * files in the application base directory, so each save must use the same key and sender as its
 * matching read. Licence methods read a versioned licence file into an NFCWorkerCfg, or fetch a
 * licence by HTTP POST and write it to that same file. Most methods catch every exception and
 * return a default or the exception message instead of throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Collections.Generic;
using System.Security.Cryptography;
using Microsoft.Data.SqlXml;
using Gallalin.NFC.Types;
using GALVONOR.WP;


namespace Gallalin.NFC.WebRpt
{
    /// <summary>
    /// Carries only static members and nested types; no instance of it holds any state.
    /// </summary>
    public struct IntHelper
    {
        /* Helper structures */
        public struct dfDateRange
        {
            /// <summary>
            /// Midnight of the start day; the inclusive lower bound.
            /// </summary>
            public DateTime SD;
            /// <summary>
            /// Midnight of the day after the end date, so a query can use start &lt;= value &lt; ED
            /// and still include rows stamped late on the end day.
            /// </summary>
            public DateTime ED;
            public DateTime EDdsp;
            /// <summary>
            /// sqlSD and sqlED are yyyyMMdd strings for the two bounds; sqlSDdsp and sqlEDdsp are
            /// long-date texts for display.
            /// </summary>
            public string sqlSD;
            public string sqlED;
            public string sqlSDdsp;
            public string sqlEDdsp;
        }

        /// <summary>
        /// A name/value pair handed to the query methods; the value is always passed to the command
        /// as a string.
        /// </summary>
        public class dfPrm
        {
            public string PrmName;
            public string PrmValue;

            public dfPrm(string inName, string inValue)
            {
                PrmName = inName;
                PrmValue = inValue;
            }
        }

        /// <summary>
        /// If either text fails to parse, the range comes back partly filled. SD keeps its parsed
        /// value (or DateTime.MinValue), and ED and every string field stay at their defaults, so
        /// callers should check the strings before use.
        /// </summary>
        public static dfDateRange GetDateRange(string strSD, string strED)
        {
            dfDateRange myDateRange = new dfDateRange();
            if (DateTime.TryParse(strSD, out myDateRange.SD))
            {
                if (DateTime.TryParse(strED, out myDateRange.ED))
                {
                    // Time parts are dropped so the range always covers whole days.
                    myDateRange.SD = myDateRange.SD.Date;
                    myDateRange.EDdsp = myDateRange.ED.Date;
                    // An end of the fifth at 14:30 gives EDdsp = the fifth 00:00 and ED = the
                    // sixth 00:00.
                    myDateRange.ED = myDateRange.ED.Date.AddDays(1);
                    // Built by hand with zero padding so the text doesn't depend on culture: month
                    // 3, day 7 gives the last four digits "0307".
                    myDateRange.sqlSD = myDateRange.SD.Date.Year.ToString().PadLeft(4, '0') + myDateRange.SD.Date.Month.ToString().PadLeft(2, '0') + myDateRange.SD.Date.Day.ToString().PadLeft(2, '0');
                    myDateRange.sqlED = myDateRange.ED.Date.Year.ToString().PadLeft(4, '0') + myDateRange.ED.Date.Month.ToString().PadLeft(2, '0') + myDateRange.ED.Date.Day.ToString().PadLeft(2, '0');
                    // ToLongDateString follows the current culture, so this display text changes
                    // with the server locale.
                    myDateRange.sqlSDdsp = myDateRange.SD.Date.ToLongDateString();
                    myDateRange.sqlEDdsp = myDateRange.EDdsp.Date.ToLongDateString();
                }
            }
            return myDateRange;
        }

        /// <summary>
        /// Reads the SQL text from a file, then binds each dfPrm in array order. OLE DB text
        /// commands bind parameters by position, not by name, so the array order must match the
        /// order of the placeholders in the SQL.
        /// </summary>
        public static DataTable GetSqlAsDataTable(string inSQLFileName, dfPrm[] prms, string inConnectionString, string inTableName)
        {
            // Created before the try so the caller gets a table with the requested name even when
            // the file, connection or query fails; it may then be empty or partly loaded.
            DataTable myDataTable = new DataTable(inTableName);
            try
            {
                using (OleDbConnection myCon = new OleDbConnection(inConnectionString))
                {
                    myCon.Open();
                    OleDbDataAdapter myAdp = new OleDbDataAdapter("", myCon);
                    myAdp.SelectCommand.CommandType = CommandType.Text;
                    myAdp.SelectCommand.CommandText = File.ReadAllText(inSQLFileName);
                    // A null prms array throws here, inside the try, and so yields the empty
                    // table.
                    foreach (dfPrm prm in prms)
                    {
                        OleDbParameter p = myAdp.SelectCommand.CreateParameter();
                        p.ParameterName = prm.PrmName;
                        p.Value = prm.PrmValue;
                        myAdp.SelectCommand.Parameters.Add(p);
                    }
                    // Load builds the columns from the reader's schema, so column names and types
                    // come from the query itself.
                    using (OleDbDataReader myReader = myAdp.SelectCommand.ExecuteReader())
                        myDataTable.Load(myReader);
                    return myDataTable;
                }
            }
            catch (Exception ex)
            {
                return myDataTable;
            }
        }

        /// <summary>
        /// Reads the template result stream twice: first for the XML schema, to fix column types,
        /// then again from the start for the rows.
        /// </summary>
        public static DataTable GetSqlXmlAsDataTable(string inXML, dfPrm[] prms, string inConnectionString, string inTableName)
        {
            DataTable myDataTable = new DataTable(inTableName);
            XmlDocument myXmlDoc = new XmlDocument();
            try
            {
                SqlXmlCommand myCmd = new SqlXmlCommand(inConnectionString);
                myCmd.CommandType = SqlXmlCommandType.Template;
                myCmd.CommandText = inXML;
                foreach (dfPrm prm in prms)
                {
                    SqlXmlParameter p = myCmd.CreateParameter();
                    p.Name = "@" + prm.PrmName;
                    p.Value = prm.PrmValue;
                }

                using (Stream resultStream = myCmd.ExecuteStream())
                {
                    using (StreamReader resultReader = new StreamReader(resultStream))
                    {
                        myDataTable.ReadXmlSchema(resultStream);
                        foreach (DataColumn myCol in myDataTable.Columns)
                        {
                            // Column types may only be changed while the table holds no rows,
                            // which is why this happens between the schema read and the data read.
                            // A name containing both markers, such as "ValDate", ends as Int32
                            // because the second loop runs later.
                            if (myCol.ColumnName.Contains("Date"))
                                myCol.DataType = typeof(DateTime);
                        }
                        foreach (DataColumn myCol in myDataTable.Columns)
                        {
                            if (myCol.ColumnName.Contains("Val"))
                                myCol.DataType = typeof(Int32);
                        }
                        // The schema read has moved the stream forward, so it must be rewound
                        // before the rows are read. A stream that can't seek throws here, leaving
                        // a table with columns but no rows.
                        resultStream.Position = 0;
                        myDataTable.ReadXml(resultStream);
                    }

                    
                }

                
                return myDataTable;
            }
            catch (Exception ex)
            {
                return myDataTable;
            }
        }

        /// <summary>
        /// Runs the template, loads the whole result into an XmlDocument and renders it with the
        /// stylesheet at inXSL, returning the output text. On any failure the exception message is
        /// returned in its place, so callers can't tell error text from rendered output by type.
        /// </summary>
        public static string GetSqlXmlResultTemplate(string inXML, string inXSL, List<dfPrm> prms, string inConnectionString)
        {
            string strData = "";
            try
            {
                XmlDocument myXmlDoc = new XmlDocument();
                // With no resolver, the loaded result does not fetch external entities or DTDs.
                myXmlDoc.XmlResolver = null;
                SqlXmlCommand myCmd = new SqlXmlCommand(inConnectionString);
                myCmd.CommandType = SqlXmlCommandType.Template;
                myCmd.CommandText = inXML;
                foreach (dfPrm prm in prms)
                {
                    SqlXmlParameter p = myCmd.CreateParameter();
                    p.Name = "@" + prm.PrmName;
                    p.Value = prm.PrmValue;
                }

                using (Stream resultStream = myCmd.ExecuteStream())
                {
                    using (StreamReader resultReader = new StreamReader(resultStream))
                    {
                        myXmlDoc.LoadXml(resultReader.ReadToEnd());
                    }
                }

                XslCompiledTransform myXslProc = new XslCompiledTransform();
                // Load(string) takes a file path or URI of the stylesheet.
                myXslProc.Load(inXSL);
                StringWriter sw = new StringWriter();
                // The argument list is null, so the stylesheet receives no xsl:param values.
                myXslProc.Transform(myXmlDoc, null, sw);
                strData = sw.ToString();
                sw.Close();
                return strData;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Identical to the List overload apart from the parameter container; any change must be
        /// made in both.
        /// </summary>
        public static string GetSqlXmlResultTemplate(string inXML, string inXSL, dfPrm[] prms, string inConnectionString)
        {
            string strData = "";
            try
            {
                XmlDocument myXmlDoc = new XmlDocument();
                myXmlDoc.XmlResolver = null;
                SqlXmlCommand myCmd = new SqlXmlCommand(inConnectionString);
                myCmd.CommandType = SqlXmlCommandType.Template;
                myCmd.CommandText = inXML;
                foreach (dfPrm prm in prms)
                {
                    SqlXmlParameter p = myCmd.CreateParameter();
                    p.Name = "@" + prm.PrmName;
                    p.Value = prm.PrmValue;
                }

                using (Stream resultStream = myCmd.ExecuteStream())
                {
                    using (StreamReader resultReader = new StreamReader(resultStream))
                    {
                        myXmlDoc.LoadXml(resultReader.ReadToEnd());
                    }
                }

                XslCompiledTransform myXslProc = new XslCompiledTransform();
                myXslProc.Load(inXSL);
                StringWriter sw = new StringWriter();
                myXslProc.Transform(myXmlDoc, null, sw);
                strData = sw.ToString();
                sw.Close();
                return strData;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public struct dfPostBackObject
        {
            public string Sender;
            public string Command;
            public Dictionary<string,string> Prm;
        }

        /// <summary>
        /// Example: "a$b$btnSave | Save | id=5 | mode=edit" gives Sender "btnSave", Command "Save"
        /// and Prm {id: 5, mode: edit}. Fields are split on '|' and trimmed at both ends before any
        /// other step.
        /// </summary>
        public static dfPostBackObject DecodePostBack(string inPostBackString)
        {
            // Defaults are set before the try, so a null or malformed input still returns empty
            // strings and a non-null dictionary.
            dfPostBackObject postBack = new dfPostBackObject();
            postBack.Prm = new Dictionary<string, string>();
            postBack.Sender = "";
            postBack.Command = "";
            try
            {
                string[] pbStrArr = inPostBackString.Split('|');
                for (int i = 0; i < pbStrArr.Length; i++)
                    pbStrArr[i] = pbStrArr[i].TrimEnd().TrimStart();
                // Every field containing '$' is checked, so when several qualify the last one sets
                // Sender.
                foreach (string s in pbStrArr.Where(a => a.Contains('$')))
                {
                    if (s.Split('$').Length >= 3)
                        postBack.Sender = s.Split('$')[2];
                }
                if (pbStrArr.Length >= 2)
                    postBack.Command = pbStrArr[1];
                // A field without '=' throws on index 1, and a repeated key throws on Add. Either
                // way the catch returns the entries added so far. A value containing '=' is cut at
                // it, so "a=b=c" stores "b".
                for (int i = 2; i < pbStrArr.Length; i++)
                    postBack.Prm.Add(pbStrArr[i].Split('=')[0], pbStrArr[i].Split('=')[1]);
                return postBack;
            }
            catch (Exception ex)
            {
                return postBack;
            }
        }


        /// <summary>
        /// Appends sender.ToString() to both the plaintext and the key, hashes the UTF-16 key with
        /// MD5 into a 16-byte TripleDES key, encrypts in ECB mode and returns Base64. UnpString
        /// needs the same key and sender to reverse it. A null sender throws before the try and
        /// reaches the caller; other failures return "".
        /// </summary>
        public static string PckString(string inStr, string strKey, object sender)
        {
            inStr += sender.ToString();
            strKey += sender.ToString();
            try
            {
                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
                byte[] bykey;
                byte[] byteData;
                // MD5 gives 16 bytes, one of the two key sizes TripleDES accepts.
                bykey = hashMD5.ComputeHash(UnicodeEncoding.Unicode.GetBytes(strKey)); hashMD5 = null;
                des.Key = bykey; des.Mode = CipherMode.ECB;

                // UTF-16 uses two bytes per character; the cipher pads the final block with its
                // default padding.
                byteData = UnicodeEncoding.Unicode.GetBytes(inStr);

                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(byteData, 0, byteData.Length));
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Mirrors PckString: same key derivation, then Base64 decode, decrypt and remove the
        /// sender suffix. A wrong key or sender typically fails on padding and returns "".
        /// </summary>
        public static string UnpString(string inStr, string strKey, object sender)
        {
            strKey += sender.ToString();
            try
            {
                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
                byte[] bykey;
                byte[] byteData;
                string strData;
                bykey = hashMD5.ComputeHash(UnicodeEncoding.Unicode.GetBytes(strKey)); hashMD5 = null;
                des.Key = bykey; des.Mode = CipherMode.ECB;

                byteData = Convert.FromBase64String(inStr);

                strData = System.Text.Encoding.Unicode.GetString(des.CreateDecryptor().TransformFinalBlock(byteData, 0, byteData.Length));
                des = null;
                // Removes the sender text that PckString appended; for sender "GallalinNFC" that
                // is the last 11 characters. Text shorter than the suffix throws and returns "".
                strData = strData.Substring(0, strData.Length - sender.ToString().Length);
                return strData;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns "" when app.bin is missing or can't be decrypted, so an empty result means "no
        /// usable connection string".
        /// </summary>
        public static string GetConnectionString()
        {
            string outCN = "";
            try
            {
                // The file ends with the newline WriteAllLines added; Convert.FromBase64String
                // ignores white space, so it needs no trimming. Key and sender must match
                // SaveConnectionString.
                outCN = UnpString(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "/app.bin"), "Initial Catalog", "GallalinNFC");
                return outCN;
            }
            catch (Exception ex)
            {
                return outCN;
            }
        }

        /// <summary>
        /// Overwrites app.bin with the encrypted string. Returns "Saved" on success or the
        /// exception message on failure.
        /// </summary>
        public static string SaveConnectionString(string inCN)
        {
            try
            {
                File.WriteAllLines(AppDomain.CurrentDomain.BaseDirectory + "/app.bin", new string[] { PckString(inCN, "Initial Catalog", "GallalinNFC") });
                return "Saved";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// The user name is the key, so reading with a different name typically yields "". The file
        /// holds one string, so saving for one user replaces any other user's string.
        /// </summary>
        public static string GetUserString(string inUser)
        {
            string outCN = "";
            try
            {
                outCN = UnpString(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "/user.bin"), inUser, "Initial Catalog");
                return outCN;
            }
            catch (Exception ex)
            {
                return outCN;
            }
        }

        public static string SaveUserString(string inUser, string inString)
        {
            try
            {
                // Null or empty input is refused; the message comes back as the return value, and
                // the file is left unchanged.
                if (inString == null || inString.Length < 1)
                    throw new Exception("Not allowed string length.");
                File.WriteAllLines(AppDomain.CurrentDomain.BaseDirectory + "/user.bin", new string[] { PckString(inString, inUser, "Initial Catalog") });
                return "Saved";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Key material for licence packing, and the prefix of the machine-bound key used in
        /// GetConfig and the licence requests.
        /// </summary>
        public static string m_kstring = "LoadSelectedGALVONOR.WP.dfItem";
        /// <summary>
        /// Must equal the first line of the licence file for GetConfig to accept it; it is also
        /// passed to GetSystemID.
        /// </summary>
        public static string m_kversion = "1.0.18";
        public static string m_licFileName = AppDomain.CurrentDomain.BaseDirectory + "/Gallalin.NFCWR.lic";
        /// <summary>
        /// Expects the licence file to hold the version on its first line and a packed text on its
        /// second. Decoding tries the machine-bound key first, then the plain key. The decoded text
        /// must be Name=Value lines; every name read below is required, and a missing name throws,
        /// so the catch returns the unlicensed defaults.
        /// </summary>
        public static NFCWorkerCfg GetConfig()
        {
            string strLic = "";
            string licFile = m_licFileName;
            NFCWorkerCfg cfg = new NFCWorkerCfg();
            // Default result: expires today and time-limited.
            cfg.BestBefore = DateTime.Now.Date;
            cfg.TimeLimited = true;
            try
            {
                var licRows = File.ReadAllLines(licFile);
                // A file written for another version is ignored and the defaults returned.
                if (licRows[0] != m_kversion) return cfg;
                // decode system resident license
                strLic = dfHelper.UnpStringA(licRows[1], m_kstring + dfHelper.GetSystemID(m_kversion));
                if (strLic == "")
                {
                    // Falls back to the key without the system ID, so a licence packed that way
                    // decodes on any machine.
                    strLic = dfHelper.UnpStringA(licRows[1], m_kstring);
                    if (strLic == "") return cfg;
                }
                // get dictionary
                var licRowsLic = strLic.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.None);
                // Throws on a repeated name or on any line without '=', including a blank trailing
                // line. The decoded text must therefore contain no empty lines.
                var dicLic = licRowsLic.ToDictionary(p => p.Split('=')[0], a => a.Split('=')[1]);

                cfg.ConfigName = dicLic["ConfigName"];
                cfg.SetFileName = dicLic["SetFileName"];
                cfg.TypedProductVersion = dicLic["TypedVersion"];
                cfg.IamService = Convert.ToBoolean(dicLic["IamService"]);
                cfg.SupportFDB = Convert.ToBoolean(dicLic["SupportFDB"]);
                cfg.SupportMDB = Convert.ToBoolean(dicLic["SupportMDB"]);
                cfg.SupportMonitor = Convert.ToBoolean(dicLic["SupportMonitor"]);
                cfg.SupportChannels = Convert.ToBoolean(dicLic["SupportChannels"]);
                cfg.UseBasePathForSettings = Convert.ToBoolean(dicLic["UseBasePathForSettings"]);
                cfg.RegisteredTo = dicLic["RegisteredTo"];
                cfg.ProdType = (NFCWorkerCfgType)Convert.ToInt32(dicLic["ProdType"]);
                cfg.ProdStatus = (NFCWorkerCfgStatus)Convert.ToInt32(dicLic["ProdStatus"]);
                cfg.TimeLimited = Convert.ToBoolean(dicLic["TimeLimited"]);
                // All three parts must be non-empty to set an expiry; otherwise BestBefore stays
                // today. An impossible date such as month 13 throws and returns the defaults.
                if (dicLic["XY"] != "" && dicLic["XM"] != "" && dicLic["XD"] != "")
                {
                    cfg.BestBefore = new DateTime(Convert.ToInt16(dicLic["XY"]), Convert.ToInt16(dicLic["XM"]), Convert.ToInt16(dicLic["XD"]));
                }
                // For Monitor and Channels products that are not Official, the expiry is reset to
                // today whatever the licence says.
                if (cfg.ProdType == NFCWorkerCfgType.Monitor || cfg.ProdType == NFCWorkerCfgType.Channels)
                {
                    /* Deactivate for trial versions */
                    if (cfg.ProdStatus != NFCWorkerCfgStatus.Official)
                        cfg.BestBefore = DateTime.Now.Date;
                }
                return cfg;
            }
            catch (Exception ex)
            {
                // no (readable) licence: the unlicensed defaults set above, not what a licence gave before failing
                return new NFCWorkerCfg { BestBefore = DateTime.Now.Date, TimeLimited = true };
            }
        }

        /// <summary>
        /// Checks the version before the try, then POSTs the packed system ID. It decodes the first
        /// response line with the machine-bound key and, if that yields text, re-packs it with the
        /// same key under a version line. Writing it back this way lets GetConfig's first decode
        /// attempt succeed. Failures come back in Message rather than as exceptions.
        /// </summary>
        public static NFCGetLicenseResult GetTrialLic(string inVer)
        {
            NFCGetLicenseResult result = new NFCGetLicenseResult();
            result.Success = false;
            result.Message = "Unknown error";

            /* Check whatis requested */
            if (inVer != "NFCWR 1.0")
            {
                result.Message = "Requested version is not allowed for this installation. : " + inVer;
                return result;
            }
            try
            {
                string ticketURL = "http://localhost/www.license.example/sec/get_license.aspx";
                ticketURL = "http://www.license.example/sec/get_license.aspx";

                var req = WebRequest.Create(ticketURL) as HttpWebRequest;
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                var strPost = "cmd=GetTrial&ver=" + inVer + "&prm=" + dfHelper.PckStringA(dfHelper.GetSystemID(m_kversion), m_kstring);
                // The ASCII writer below emits one byte per character, so the character count
                // equals the byte count sent.
                req.ContentLength = strPost.Length;

                StreamWriter stOut = new StreamWriter(req.GetRequestStream(), Encoding.ASCII);
                stOut.Write(strPost);
                stOut.Close();

                StreamReader resRead = new StreamReader(req.GetResponse().GetResponseStream());
                string ticketResponse = resRead.ReadToEnd();
                resRead.Close();
                // Only the first CRLF-separated line of the response is decoded; an empty result
                // means decoding failed or nothing was sent.
                ticketResponse = dfHelper.UnpStringA(ticketResponse.Split(new string[] { "\r\n" }, StringSplitOptions.None)[0], m_kstring + dfHelper.GetSystemID(m_kversion));
                if (ticketResponse != "")
                {
                    // The literal version written here must match m_kversion, or GetConfig rejects
                    // the freshly saved file.
                    ticketResponse = "1.0.18" + "\r\n" + dfHelper.PckStringA(ticketResponse, m_kstring + dfHelper.GetSystemID(m_kversion));
                    // Overwrites any existing licence file.
                    File.WriteAllText(m_licFileName, ticketResponse);
                }
                else
                {
                    result.Success = false;
                    result.Message = "Received license is empty. Try again later.";
                    return result;
                }
                result.Success = true;
                result.Message = "License received.";
                return result;
            }
            catch (Exception ex)
            {
                // Network errors, HTTP error statuses (GetResponse throws WebException for them)
                // and file write failures all end here.
                result.Success = false;
                result.Message = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Same flow as GetTrialLic, but asks for activation. The packed text joins the system ID,
        /// e-mail and activation code with a five-asterisk separator.
        /// </summary>
        public static NFCGetLicenseResult GetComLic(string inVer, string inEmail, string inActCode)
        {
            NFCGetLicenseResult result = new NFCGetLicenseResult();
            result.Success = false;
            result.Message = "Unknown error";

            /* Check whatis requested */
            if (inVer != "NFCWR 1.0")
            {
                result.Message = "Requested version is not allowed for this installation. : " + inVer;
                return result;
            }
            try
            {
                string ticketURL = "http://localhost/www.license.example/sec/get_license.aspx";
                ticketURL = "http://www.license.example/sec/get_license.aspx";

                var req = WebRequest.Create(ticketURL) as HttpWebRequest;
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                var strPost = "cmd=Activate&ver=" + inVer + "&prm=" + dfHelper.PckStringA(dfHelper.GetSystemID(m_kversion) + "*****" + inEmail + "*****" + inActCode, m_kstring);
                req.ContentLength = strPost.Length;

                StreamWriter stOut = new StreamWriter(req.GetRequestStream(), Encoding.ASCII);
                stOut.Write(strPost);
                stOut.Close();

                StreamReader resRead = new StreamReader(req.GetResponse().GetResponseStream());
                string ticketResponse = resRead.ReadToEnd();
                resRead.Close();
                ticketResponse = dfHelper.UnpStringA(ticketResponse.Split(new string[] { "\r\n" }, StringSplitOptions.None)[0], m_kstring + dfHelper.GetSystemID(m_kversion));
                if (ticketResponse != "")
                {
                    // As in GetTrialLic, this literal must match m_kversion for the licence to be
                    // read back.
                    ticketResponse = "1.0.18" + "\r\n" + dfHelper.PckStringA(ticketResponse, m_kstring + dfHelper.GetSystemID(m_kversion));
                    File.WriteAllText(m_licFileName, ticketResponse);
                }
                else
                {
                    result.Success = false;
                    result.Message = "Received license is empty. Try again later.";
                    return result;
                }
                result.Success = true;
                result.Message = "License received.";
                return result;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                return result;
            }
        }
    }
}
