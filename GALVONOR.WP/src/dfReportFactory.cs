/*
 * Describes reports and the factory that builds them: dfReport names a report by title, assembly
 * and report file, with a parameter list, and dfReportFactory is the base a report assembly
 * overrides to create, prepare and list its LocalReports. Each base method returns null, an empty
 * list or does nothing.
 */
using System.Collections.Generic;

using System.Reflection;

using Microsoft.Reporting.WinForms;

using System.Windows.Forms;

namespace GALVONOR.WP
{
    /// <summary>
    /// Base defaults stand in when a subclass overrides only some methods; callers must allow for a
    /// null report.
    /// </summary>
    public class dfReportFactory
    {
        public virtual LocalReport dfGetLocalReport(dfReport inDfReport)
        {
            return null;
        }
        public virtual void dfPrepareLocalReport(LocalReport inLocalReport, dfReport inDfReport)
        {
            return;
        }

        public virtual List<string> dfGetTemplateNames()
        {
            return new List<string>();
        }
        public virtual dfReport dfGetDfReportByTemplateName(string inName)
        {
            return null;
        }

    }

    public class dfReports : List<dfReport>
    {
    }

    public class dfReport
    {
        public string Title;
        public string AssemblyName;
        public string ReportFileName;

        public bool BaseSet = true;
        public string ConnectionString = "";
        /// <summary>
        /// Name and value pairs, both empty strings unless given, starting as an empty list.
        /// </summary>
        public dfReportPrms ReportPrms = new dfReportPrms();

        public dfReport(string inTitle, string inAssemblyName, string inReportFileName, bool inBaseSet)
        {
            Title = inTitle;
            AssemblyName = inAssemblyName;
            ReportFileName = inReportFileName;
            BaseSet = inBaseSet;
        }
    }

    public class dfReportPrms : List<dfReportPrm>
    { }
    public class dfReportPrm
    {
        public string Name = "";
        public string Value = "";
        public dfReportPrm(string inName, string inValue)
        {
            Name = inName;
            Value = inValue;
        }
    }

}
