// Stand-in for Microsoft.Data.SqlXml (SQLXML 4.0 managed classes), for this project only: the real
// assembly ships with SQLXML for Windows and is not available here. It has just what the report site
// (005, IntHelper.cs) calls: SqlXmlCommand(connection string), CommandType = Template, CommandText,
// CreateParameter() and ExecuteStream().
//
// ExecuteStream reads the template (CommandText: a file path), binds the parameters its <sql:header>
// declares (<sql:param name="x">default</sql:param>; a created parameter named "@x" or "x" gives the
// value, else the default; created parameters the template does not declare are ignored) as nvarchar
// SqlClient parameters @x, runs each <sql:query> through System.Data.SqlClient and returns, as a
// seekable UTF-8 stream, the template's root element with the header dropped and each query replaced
// by the XML its FOR XML result rows join into. Other nodes of the template are kept.
//
// The connection string may be the site's OLE DB one (Provider=SQLOLEDB;Data Source=...;Initial
// Catalog=...; User ID/Password or Integrated Security=SSPI): Provider and OLE DB-only keys are dropped.
// Mono's SqlClient cannot do Windows authentication, so Integrated Security=SSPI (or Trusted_Connection)
// becomes a SQL login as the current OS user with no password, which the SQL Server stand-in accepts.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Microsoft.Data.SqlXml
{
    public enum SqlXmlCommandType { Template }

    public class SqlXmlParameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class SqlXmlCommand
    {
        const string SqlNs = "urn:schemas-microsoft-com:xml-sql";
        readonly string connectionString;
        readonly List<SqlXmlParameter> parameters = new List<SqlXmlParameter>();

        public SqlXmlCommand(string connectionString) { this.connectionString = connectionString; }

        public SqlXmlCommandType CommandType { get; set; }
        public string CommandText { get; set; }

        public SqlXmlParameter CreateParameter()
        {
            var p = new SqlXmlParameter();
            parameters.Add(p);
            return p;
        }

        public Stream ExecuteStream()
        {
            var doc = new XmlDocument();
            doc.LoadXml(TemplateText());
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("sql", SqlNs);

            var values = new Dictionary<string, string>();
            foreach (XmlElement h in doc.DocumentElement.SelectNodes("sql:header", ns))
            {
                foreach (XmlElement p in h.SelectNodes("sql:param", ns))
                {
                    string name = p.GetAttribute("name");
                    SqlXmlParameter given = parameters.LastOrDefault(x => x.Name == "@" + name || x.Name == name);
                    values[name] = given != null && given.Value != null ? Convert.ToString(given.Value) : p.InnerText;
                }
                doc.DocumentElement.RemoveChild(h);
            }

            using (var con = new SqlConnection(ToSqlClient(connectionString)))
            {
                con.Open();
                foreach (XmlElement q in doc.DocumentElement.SelectNodes("sql:query", ns).Cast<XmlElement>().ToList())
                {
                    XmlDocumentFragment rows = doc.CreateDocumentFragment();
                    rows.InnerXml = RunQuery(con, q.InnerText, values);
                    doc.DocumentElement.ReplaceChild(rows, q);
                }
            }
            if (doc.DocumentElement.SelectSingleNode(".//sql:*", ns) != null)
                throw new NotSupportedException("Only sql:header/sql:param and sql:query are supported by the SQLXML stand-in.");

            var ms = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false), OmitXmlDeclaration = true, CloseOutput = false }))
                doc.DocumentElement.WriteTo(w);
            ms.Position = 0;
            return ms;
        }

        string TemplateText()
        {
            string t = CommandText ?? "";
            if (!File.Exists(t) && Path.DirectorySeparatorChar == '/') t = t.Replace('\\', '/');   // the site builds paths with '\'
            return File.ReadAllText(t);
        }

        static string RunQuery(SqlConnection con, string sql, Dictionary<string, string> values)
        {
            var xml = new StringBuilder();
            using (var cmd = new SqlCommand(sql, con))
            {
                foreach (var v in values)
                    cmd.Parameters.Add("@" + v.Key, SqlDbType.NVarChar, Math.Max(1, v.Value.Length)).Value = v.Value;
                using (SqlDataReader rd = cmd.ExecuteReader())
                    do
                    {
                        if (rd.FieldCount == 0) continue;
                        if (!rd.GetName(0).StartsWith("XML_", StringComparison.Ordinal))
                            throw new InvalidOperationException("sql:query returned a result that is not FOR XML.");
                        while (rd.Read()) xml.Append(rd.GetString(0));   // FOR XML comes split into rows
                    } while (rd.NextResult());
            }
            return xml.ToString();
        }

        /// <summary>The OLE DB connection string the site saves, as a SqlClient one.</summary>
        static string ToSqlClient(string oleDb)
        {
            var src = new DbConnectionStringBuilder { ConnectionString = oleDb };
            var dst = new SqlConnectionStringBuilder();
            bool sspi = false;
            foreach (string key in src.Keys)
            {
                string v = Convert.ToString(src[key]);
                string k = key.ToLowerInvariant();
                if (k == "integrated security" || k == "trusted_connection")
                    sspi |= new[] { "sspi", "true", "yes" }.Contains(v.ToLowerInvariant());
                else if (k != "provider" && dst.ContainsKey(key))
                    dst[key] = v;
            }
            if (sspi && string.IsNullOrEmpty(dst.UserID)) dst.UserID = Environment.UserName;
            return dst.ConnectionString;
        }
    }
}
