/*
 * Builds report output from parameterized query files kept in a Res folder under the application
 * base directory. Nearly every public method first turns the caller's start and end date strings
 * into four values (SD, ED, SDdsp, EDdsp) with IntHelper.GetDateRange. It then adds its own named
 * parameters, such as an interface, application, device or IP, and hands the list to IntHelper.
 * Methods that return string pass a query file plus a same-named XSLT file and get transformed
 * text back; methods that return DataTable pass only the query file and a final name string.
 * GetDeviceSNMPinfo is the exception: it polls a device through DFNFDevice, builds its own XML and
 * transforms it locally, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using System.Xml.Xsl;
using JALNERO.Network.Netflow.Int;
using System.Data;

namespace Gallalin.NFC.WebRpt
{
    /// <summary>
    /// Holds only static methods and no fields, so nothing is shared between calls. Each method
    /// gets the connection string from its caller and builds its parameter list from scratch.
    /// </summary>
    public struct IntData
    {
        /// <summary>
        /// Generic report entry point. The caller picks the template base name and may add
        /// parameters, but the four dates, Level and TopCount are always forced to the values
        /// computed here. Example: inPrms {"Zone":"a","Level":"9"} with inLevel "2" yields Zone=a
        /// and Level=2 in their original positions, followed by SD, ED, SDdsp, EDdsp and TopCount
        /// appended in that order.
        /// </summary>
        public static string GetTable(string inConnString, string inTemplate, string inSD, string inED, string inLevel, string inTopCount, Dictionary<string,string> inPrms)
        {
            // Computed before the list is built so the four date values are ready for the
            // overwrite-or-add steps below.
            var dates = IntHelper.GetDateRange(inSD, inED);
            List<IntHelper.dfPrm> prms = new List<IntHelper.dfPrm>();
            // Copies the caller's entries in the dictionary's enumeration order. Dictionary keys
            // are unique, so each name appears at most once here. The name matching below is
            // case-sensitive, so a caller key "sd" stays in the list beside the added "SD".
            foreach (string key in inPrms.Keys)
            {
                prms.Add(new IntHelper.dfPrm(key, inPrms[key]));
            }
            // Each block looks for an entry with exactly this name. If one exists, its value is
            // replaced on that list element and the caller's value is discarded; otherwise a new
            // entry is appended. Either way, the list ends with exactly one entry for each
            // reserved name.
            if (prms.Where(a => a.PrmName == "SD").FirstOrDefault() != null)
                prms.Where(a => a.PrmName == "SD").FirstOrDefault().PrmValue = dates.sqlSD;
            else
                prms.Add(new IntHelper.dfPrm("SD", dates.sqlSD));
            if (prms.Where(a => a.PrmName == "ED").FirstOrDefault() != null)
                prms.Where(a => a.PrmName == "ED").FirstOrDefault().PrmValue = dates.sqlED;
            else
                prms.Add(new IntHelper.dfPrm("ED", dates.sqlED));
            if (prms.Where(a => a.PrmName == "SDdsp").FirstOrDefault() != null)
                prms.Where(a => a.PrmName == "SDdsp").FirstOrDefault().PrmValue = dates.sqlSDdsp;
            else
                prms.Add(new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp));
            if (prms.Where(a => a.PrmName == "EDdsp").FirstOrDefault() != null)
                prms.Where(a => a.PrmName == "EDdsp").FirstOrDefault().PrmValue = dates.sqlEDdsp;
            else
                prms.Add(new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp));
            // TopCount and Level come from their own arguments and override same-named dictionary
            // entries just as the dates do. A caller therefore cannot change them through inPrms.
            if (prms.Where(a => a.PrmName == "TopCount").FirstOrDefault() != null)
                prms.Where(a => a.PrmName == "TopCount").FirstOrDefault().PrmValue = inTopCount;
            else
                prms.Add(new IntHelper.dfPrm("TopCount", inTopCount));
            if (prms.Where(a => a.PrmName == "Level").FirstOrDefault() != null)
                prms.Where(a => a.PrmName == "Level").FirstOrDefault().PrmValue = inLevel;
            else
                prms.Add(new IntHelper.dfPrm("Level", inLevel));

            // Both paths go through GetResTemplatePath, so a template name that resolves outside
            // Res throws ArgumentException before any query runs.
            return IntHelper.GetSqlXmlResultTemplate(
                GetResTemplatePath(inTemplate, ".xml"),
                GetResTemplatePath(inTemplate, ".xslt"),
                prms, inConnString);
        }
        /// <summary>
        /// Returns the absolute path of template name plus extension and throws unless that path
        /// lies inside the Res folder.
        /// </summary>
        private static string GetResTemplatePath(string inTemplate, string inExt)
        {
            // Normalizing the Res folder and ending it with a separator gives a prefix like
            // "...\Res\". Without the trailing separator, a sibling folder whose name merely
            // starts with "Res" would also pass the StartsWith check.
            string resDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Res") + Path.DirectorySeparatorChar);
            // GetFullPath collapses "." and ".." segments, so the check below sees the real
            // target. Example: inTemplate "..\x" with ".xml" resolves to x.xml in the base
            // directory. That path lacks the Res prefix and is rejected.
            string fullPath = Path.GetFullPath(resDir + inTemplate + inExt);
            // Ordinal comparison with case ignored, so a path that differs from the prefix only in
            // letter casing still counts as inside Res.
            if (!fullPath.StartsWith(resDir, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Template must be located in the Res folder.", "inTemplate");
            return fullPath;
        }
        /// <summary>
        /// Passes only the four date parameters, reads Interfaces.xml and passes "Interface" as the
        /// final argument. GetInterfacesDates below takes the same inputs but reads
        /// InterfacesDaily.xml and passes "r0".
        /// </summary>
        public static DataTable GetInterfaces(string inConnString, string strSD, string strED)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            // The fixed file names here and in the methods below are joined with a literal
            // backslash and are not checked against Res. No caller input reaches these paths.
            return IntHelper.GetSqlXmlAsDataTable(AppDomain.CurrentDomain.BaseDirectory + "\\Res\\Interfaces.xml",
                new IntHelper.dfPrm[] { 
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)},
                    inConnString, "Interface");
        }
        public static DataTable GetInterfacesDates(string inConnString, string strSD, string strED)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlAsDataTable(AppDomain.CurrentDomain.BaseDirectory + "\\Res\\InterfacesDaily.xml",
                new IntHelper.dfPrm[] { 
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)},
                    inConnString, "r0");
        }

        /// <summary>
        /// Dates are the only input. The query output from Devices.xml is rendered through
        /// Devices.xslt into the returned string.
        /// </summary>
        public static string GetDeviceList_string(string inConnString, string strSD, string strED)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlResultTemplate(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\Devices.xml",
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\Devices.xslt",
                new IntHelper.dfPrm[] { 
                        new IntHelper.dfPrm("SD", dates.sqlSD),
                        new IntHelper.dfPrm("ED", dates.sqlED),
                        new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                        new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)},
                inConnString);

        }

        /// <summary>
        /// Adds the caller's interface string, unchanged, as InterfaceID ahead of the dates, using
        /// the BreafInterfaceA file pair.
        /// </summary>
        public static string GetBriefInterfaceA_string(string inConnString, string strSD, string strED, string inInterface)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlResultTemplate(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\BreafInterfaceA.xml",
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\BreafInterfaceA.xslt",
                new IntHelper.dfPrm[] {
                    new IntHelper.dfPrm("InterfaceID", inInterface),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)},
                    inConnString);
        }
        /// <summary>
        /// Same shape as GetBriefInterfaceA_string plus an App parameter taken from inApp. It uses
        /// the BreafInterfaceAC file pair.
        /// </summary>
        public static string GetBriefInterfaceAC_string(string inConnString, string strSD, string strED, string inInterface, string inApp)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlResultTemplate(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\BreafInterfaceAC.xml",
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\BreafInterfaceAC.xslt",
                new IntHelper.dfPrm[] { 
                    new IntHelper.dfPrm("InterfaceID", inInterface),
                    new IntHelper.dfPrm("App", inApp),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)},
                    inConnString);
        }

        /// <summary>
        /// Reads device details directly through DFNFDevice and renders them with
        /// d_DeviceInfo.xslt. inDevID must contain at least one "::" separator.
        /// </summary>
        public static string GetDeviceSNMPinfo(string inConnString, string strSD, string strED, string inDevID)
        {
            // inDevID is split on "::" and the first two pieces go to the DFNFDevice constructor.
            // For "a::b::c" those pieces are "a" and "b". An ID with no "::" throws
            // IndexOutOfRangeException on the second index.
            DFNFDevice dev = new DFNFDevice(inDevID.Split(new string[] { "::" }, StringSplitOptions.None)[0], 
                inDevID.Split(new string[] { "::" }, StringSplitOptions.None)[1]);
            // Must run before SNMPlocation and dfNFInterfaces are read below, since the XML is
            // built from those members.
            dev.SNMPupdateInfo();
            // The resulting document is a root element with two children, dev and then ifs, in the
            // order they are appended further down.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<root></root>");
            XmlElement xDev = doc.CreateElement("dev");
            XmlAttribute xDevID = doc.CreateAttribute("id");
            xDevID.Value = inDevID;
            xDev.Attributes.Append(xDevID);
            XmlAttribute xDevLoc = doc.CreateAttribute("location");
            xDevLoc.Value = dev.SNMPlocation;
            xDev.Attributes.Append(xDevLoc);
            XmlElement xIfs = doc.CreateElement("ifs");
            // Creates one "if" element per interface, in the collection's enumeration order.
            foreach (DFNFInterface Ifc in dev.dfNFInterfaces)
            {
                XmlElement xIf = doc.CreateElement("if");
                XmlAttribute xIfID = doc.CreateAttribute("id");
                // Each interface ID embeds the full device ID. With device "a::b" and interface
                // number 3, the ID becomes "a::b::3".
                xIfID.Value = inDevID + "::" + Ifc.InterfaceNum;
                xIf.Attributes.Append(xIfID);
                XmlAttribute xIfName = doc.CreateAttribute("name");
                xIfName.Value = Ifc.SNMPname;
                xIf.Attributes.Append(xIfName);
                XmlAttribute xIfIP = doc.CreateAttribute("ip");
                // ip and msk are joined with spaces from the same IPs sequence in the same order,
                // so the nth address lines up with the nth mask. An interface with no addresses
                // gets both attributes with no text.
                xIfIP.Value = string.Join(" ", Ifc.IPs.Select(a => a.ip));
                xIf.Attributes.Append(xIfIP);
                XmlAttribute xIfMsk = doc.CreateAttribute("msk");
                xIfMsk.Value = string.Join(" ", Ifc.IPs.Select(a => a.msk));
                xIf.Attributes.Append(xIfMsk);
                xIfs.AppendChild(xIf);
            }
            // dev is attached only after every interface element is built. It is appended before
            // ifs, so it still comes first under root.
            doc.DocumentElement.AppendChild(xDev);
            doc.DocumentElement.AppendChild(xIfs);
            // The stylesheet is loaded from disk on every call and receives no XSLT arguments. Its
            // output is written into a StringWriter whose text is returned.
            XslCompiledTransform myXslTrans = new XslCompiledTransform();
            myXslTrans.Load(AppDomain.CurrentDomain.BaseDirectory + "\\Res\\d_DeviceInfo.xslt");
            StringWriter mySW = new StringWriter();
            myXslTrans.Transform(doc, null, mySW);
            string mystr = mySW.ToString();
            mySW.Close();
            return mystr;
        }
        /// <summary>
        /// Unlike the other methods, this one reads a plain .sql file through GetSqlAsDataTable
        /// rather than an .xml query. It passes "Interface" as the final argument.
        /// </summary>
        public static DataTable GetInterfaceList(string inConnString, string strSD, string strED)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlAsDataTable(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\InterfaceListByDR.sql",
                new IntHelper.dfPrm[] { 
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)},
                    inConnString, "Interface");
        }
        /// <summary>
        /// Sends InterfaceID plus the dates to InterfaceApps.xml and passes "r" as the final
        /// argument.
        /// </summary>
        public static DataTable GetApps(string inConnString, string strSD, string strED, string inInterface)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlAsDataTable(AppDomain.CurrentDomain.BaseDirectory + "\\Res\\InterfaceApps.xml",
                new IntHelper.dfPrm[] { 
                    new IntHelper.dfPrm("InterfaceID", inInterface),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)}, inConnString, "r");
        }

        /// <summary>
        /// Sends the interface and the dates to i_TDaily.xml and passes "r0" as the final argument.
        /// </summary>
        public static DataTable GetTDaily(string inConnString, string strSD, string strED, string inInterface)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlAsDataTable(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\i_TDaily.xml",
                new IntHelper.dfPrm[] {
                    new IntHelper.dfPrm("InterfaceID", inInterface),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)},
                    inConnString, "r0");
        }

        /// <summary>
        /// GetBWDaily and Get_i_BWbyDate make identical calls: same file, same parameters in the
        /// same order, and the same "src" argument. The same inputs therefore run the same query
        /// through either one.
        /// </summary>
        public static DataTable GetBWDaily(string inConnString, string strSD, string strED, string inInterface)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlAsDataTable(AppDomain.CurrentDomain.BaseDirectory + "\\Res\\i_BWbyDate.xml",
                new IntHelper.dfPrm[] {
                        new IntHelper.dfPrm("InterfaceID", inInterface),
                        new IntHelper.dfPrm("SD", dates.sqlSD),
                        new IntHelper.dfPrm("ED", dates.sqlED),
                        new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                        new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)} , inConnString, "src");
        }
        public static DataTable Get_i_BWbyDate(string inConnString, string strSD, string strED, string inInterface)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlAsDataTable(AppDomain.CurrentDomain.BaseDirectory + "\\Res\\i_BWbyDate.xml",
                new IntHelper.dfPrm[] {
                        new IntHelper.dfPrm("InterfaceID", inInterface),
                        new IntHelper.dfPrm("SD", dates.sqlSD),
                        new IntHelper.dfPrm("ED", dates.sqlED),
                        new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                        new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)} , inConnString, "src");
        }

        /// <summary>
        /// Convert.ToInt32 turns inEgress into 1 for true and 0 for false, and that value is sent
        /// as the Direction text. TopCount is forwarded as the caller's string without parsing.
        /// </summary>
        public static string Get_i_InboundByApps(string inConnString, string strSD, string strED, string inInterface, string inTopCount, bool inEgress)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlResultTemplate(AppDomain.CurrentDomain.BaseDirectory + "\\Res\\i_InboundByApps.xml",
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\i_InboundByApps.xslt",
                new IntHelper.dfPrm[] {
                    new IntHelper.dfPrm("InterfaceID", inInterface),
                    new IntHelper.dfPrm("TopCount", inTopCount),
                    new IntHelper.dfPrm("Direction", Convert.ToInt32(inEgress).ToString()),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)} , inConnString);
        }
        /// <summary>
        /// Takes the same parameters as Get_i_InboundByApps, including the 1/0 Direction value, but
        /// uses the i_InboundBySrcIPs file pair.
        /// </summary>
        public static string Get_i_InboundBySrcIPs(string inConnString, string strSD, string strED, string inInterface, string inTopCount, bool inEgress)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlResultTemplate(AppDomain.CurrentDomain.BaseDirectory + "\\Res\\i_InboundBySrcIPs.xml",
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\i_InboundBySrcIPs.xslt",
                new IntHelper.dfPrm[] {
                    new IntHelper.dfPrm("InterfaceID", inInterface),
                    new IntHelper.dfPrm("TopCount", inTopCount),
                    new IntHelper.dfPrm("Direction", Convert.ToInt32(inEgress).ToString()),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)}, inConnString);
        }
        /// <summary>
        /// Sends an inbound interface as InterfaceID and a second interface as InterfaceID_OUT,
        /// plus App and the dates.
        /// </summary>
        public static string GetInterfaceInIPs_string(string inConnString, string strSD, string strED, string inInterface, string inApp, string inInterface_OUT)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlResultTemplate(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\InterfaceInIPs.xml",
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\InterfaceInIPs.xslt",
                new IntHelper.dfPrm[] {
                    new IntHelper.dfPrm("InterfaceID", inInterface),
                    new IntHelper.dfPrm("InterfaceID_OUT", inInterface_OUT), 
                    new IntHelper.dfPrm("App", inApp),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)},
                inConnString);
        }

        /// <summary>
        /// Reads exactly four entries from inPrms (ifIn, ifOut, App, SrcIP) and renames them to
        /// InterfaceID, InterfaceID_OUT, App and SrcIP. A missing key throws KeyNotFoundException,
        /// and any other keys are ignored.
        /// </summary>
        public static string GetInterfaceInIP2outIP_string(string inConnString, string strSD, string strED, Dictionary<string, string> inPrms)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlResultTemplate(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\InterfaceInIP2outIP.xml",
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\InterfaceInIP2outIP.xslt",
                new IntHelper.dfPrm[] {
                    new IntHelper.dfPrm("InterfaceID", inPrms["ifIn"]),
                    new IntHelper.dfPrm("InterfaceID_OUT", inPrms["ifOut"]), 
                    new IntHelper.dfPrm("App", inPrms["App"]),
                    new IntHelper.dfPrm("SrcIP", inPrms["SrcIP"]),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)},
                inConnString);
        }
        /// <summary>
        /// Passes only InterfaceID and the dates, using the InterfaceInAppsRouted file pair.
        /// </summary>
        public static string GetInterfaceInboundAppsRouted_string(string inConnString, string strSD, string strED, string inInterface)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlResultTemplate(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\InterfaceInAppsRouted.xml",
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\InterfaceInAppsRouted.xslt",
                new IntHelper.dfPrm[] {
                    new IntHelper.dfPrm("InterfaceID", inInterface),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)}, 
                inConnString);
        }

        /// <summary>
        /// Keyed by an application ID passed as AppID, rather than by interface, using the
        /// AppAllDevices file pair.
        /// </summary>
        public static string GetAppAllDevices_string(string inConnString, string strSD, string strED, string inAppID)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlResultTemplate(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\AppAllDevices.xml",
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\AppAllDevices.xslt",
                new IntHelper.dfPrm[] { 
                        new IntHelper.dfPrm("AppID", inAppID),
                        new IntHelper.dfPrm("SD", dates.sqlSD),
                        new IntHelper.dfPrm("ED", dates.sqlED),
                        new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                        new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)}, 
                inConnString);
        }
        /// <summary>
        /// Mirrors GetInterfaces but appends App after the dates, passing "Interface" as the final
        /// argument. GetAppInterfacesDates mirrors GetInterfacesDates the same way, passing "r0".
        /// </summary>
        public static DataTable GetAppInterfaces(string inConnString, string strSD, string strED, string inApp)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlAsDataTable(AppDomain.CurrentDomain.BaseDirectory + "\\Res\\AppInterfaces.xml",
                new IntHelper.dfPrm[] { 
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp),
                    new IntHelper.dfPrm("App", inApp)}, inConnString, "Interface");
        }
        public static DataTable GetAppInterfacesDates(string inConnString, string strSD, string strED, string inApp)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlAsDataTable(AppDomain.CurrentDomain.BaseDirectory + "\\Res\\AppInterfacesDaily.xml",
                new IntHelper.dfPrm[] { 
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp),
                    new IntHelper.dfPrm("App", inApp)}, inConnString, "r0");
        }
        /// <summary>
        /// Combines ServSide, TopCount and Direction (1 or 0 from inEgress) with the dates and App.
        /// Everything goes to u_CountServicesAccessDaily.xml with "ifs" as the final argument.
        /// </summary>
        public static DataTable Get_u_CountServicesAccessDaily(string inConnString, string strSD, string strED, string inApp, string inTopCount, bool inEgress, string inServSide)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlAsDataTable(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\u_CountServicesAccessDaily.xml",
                new IntHelper.dfPrm[] { 
                    new IntHelper.dfPrm("ServSide", inServSide),
                    new IntHelper.dfPrm("TopCount", inTopCount),
                    new IntHelper.dfPrm("Direction", Convert.ToInt32(inEgress).ToString()),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp),
                    new IntHelper.dfPrm("App", inApp)}, inConnString, "ifs");
        }
        /// <summary>
        /// Get_ip_SentTo and Get_ip_RcvdFrom take identical parameters (IPAddress plus the dates)
        /// and differ only in the file pair they use.
        /// </summary>
        public static string Get_ip_SentTo(string inConnString, string strSD, string strED, string inIPAddress)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlResultTemplate(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\ip_SentTo.xml",
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\ip_SentTo.xslt",
                new IntHelper.dfPrm[] { 
                    new IntHelper.dfPrm("IPAddress", inIPAddress),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)}, 
                inConnString);
        }
        public static string Get_ip_RcvdFrom(string inConnString, string strSD, string strED, string inIPAddress)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlResultTemplate(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\ip_RcvdFrom.xml",
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\ip_RcvdFrom.xslt",
                new IntHelper.dfPrm[] { 
                    new IntHelper.dfPrm("IPAddress", inIPAddress),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)}, 
                inConnString);
        }
        /// <summary>
        /// Passes the caller's device ID and IP to ip_Apps.xml and uses "r" as the final argument.
        /// </summary>
        public static DataTable Get_ip_Apps(string inConnString, string strSD, string strED, string inDeviceID, string inIPAddress)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlAsDataTable(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\ip_Apps.xml",
                new IntHelper.dfPrm[] {
                    new IntHelper.dfPrm("DeviceID", inDeviceID),
                    new IntHelper.dfPrm("IPAddress", inIPAddress),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)},
                    inConnString, "r");
        }
        /// <summary>
        /// Uses the same ip_Apps.xml query as Get_ip_Apps, but DeviceID is fixed here instead of
        /// taken from the caller, and "r3" is passed as the final argument in place of "r".
        /// </summary>
        public static DataTable Get_ip_Apps_DeviceList(string inConnString, string strSD, string strED, string inIPAddress)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlAsDataTable(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\ip_Apps.xml",
                new IntHelper.dfPrm[] {
                    new IntHelper.dfPrm("DeviceID", ""),
                    new IntHelper.dfPrm("IPAddress", inIPAddress),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)},
                    inConnString, "r3");
        }
        /// <summary>
        /// Sends DeviceID, IPAddress and the dates to ip_TDaily.xml and passes "r0" as the final
        /// argument, the same name used by the other daily queries in this type.
        /// </summary>
        public static DataTable Get_ip_TDaily(string inConnString, string strSD, string strED, string inDeviceID, string inIPAddress)
        {
            var dates = IntHelper.GetDateRange(strSD, strED);
            return IntHelper.GetSqlXmlAsDataTable(
                AppDomain.CurrentDomain.BaseDirectory + "\\Res\\ip_TDaily.xml",
                new IntHelper.dfPrm[] {
                    new IntHelper.dfPrm("DeviceID", inDeviceID),
                    new IntHelper.dfPrm("IPAddress", inIPAddress),
                    new IntHelper.dfPrm("SD", dates.sqlSD),
                    new IntHelper.dfPrm("ED", dates.sqlED),
                    new IntHelper.dfPrm("SDdsp", dates.sqlSDdsp),
                    new IntHelper.dfPrm("EDdsp", dates.sqlEDdsp)}, 
                    inConnString, "r0");
        }
    }
}
