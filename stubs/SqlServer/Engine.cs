// Part of the SQL Server stand-in (see Program.cs), its SQL side: splits T-SQL batches into statements,
// rewrites what SQLite lacks, runs them on the SQLite file and writes their results, row counts and
// errors as TDS tokens.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    enum K { Word, QId, Str, Num, Var, Op }

    class Tok
    {
        public K K; public string T;
        public Tok(K k, string t) { K = k; T = t; }
        public bool Is(string w) { return K == K.Word && string.Equals(T, w, StringComparison.OrdinalIgnoreCase); }
        public bool IsOp(string o) { return K == K.Op && T == o; }
        public bool IsName { get { return K == K.Word || K == K.QId; } }
        public string Up { get { return T.ToUpperInvariant(); } }
    }

    partial class Engine
    {
        const string XmlColumn = "XML_F52E2B61-18A1-11d1-B105-00805F49916B";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly SqliteConnection db;
        readonly object gate = new object();
        /// <summary>Declared type of each column name of the tables, then of the views' computed columns.</summary>
        Dictionary<string, string> colTypes;

        public Engine(SqliteConnection db) { this.db = db; LoadColTypes(); }

        public bool HasTable(string name)
        {
            using (var cmd = new SqliteCommand("SELECT count(*) FROM sqlite_master WHERE type='table' AND name=@n COLLATE NOCASE", db))
            { cmd.Parameters.Add(new SqliteParameter("@n", name)); return Convert.ToInt64(cmd.ExecuteScalar()) > 0; }
        }

        void LoadColTypes()
        {
            colTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var views = new List<string>();
            var tables = new List<string>();
            using (var cmd = new SqliteCommand("SELECT type, name, sql FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite_%'", db))
            using (var rd = cmd.ExecuteReader())
                while (rd.Read()) (rd.GetString(0) == "table" ? tables : views).Add(rd.GetString(rd.GetString(0) == "table" ? 1 : 2));
            foreach (string t in tables)
                using (var cmd = new SqliteCommand("PRAGMA table_info(\"" + t.Replace("\"", "\"\"") + "\")", db))
                using (var rd = cmd.ExecuteReader())
                    while (rd.Read())
                        if (!colTypes.ContainsKey(rd.GetString(1)) && !rd.IsDBNull(2) && rd.GetString(2) != "") colTypes[rd.GetString(1)] = rd.GetString(2);
            foreach (List<Tok> item in views.SelectMany(v => SelectItems(Tokenize(v)) ?? new List<List<Tok>>()))
            {
                string hint, alias = Alias(item, out hint);
                if (alias != null && hint != null && !colTypes.ContainsKey(alias)) colTypes[alias] = hint;
            }
        }

        /// <summary>Runs a T-SQL script: batches separated by GO lines; the first error stops it.</summary>
        public void RunScript(string script)
        {
            var s = new Session(null, this);
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                string err = Batch(batch, null, s, new TokenWriter(), false);
                if (err != null) throw new Exception(err);
            }
        }

        /// <summary>A SQL batch (or sp_executesql's statement): each statement in turn; an error ends it.
        /// Returns the error's text, or null.</summary>
        public string Batch(string sql, Dictionary<string, object> prms, Session s, TokenWriter w, bool inProc)
        {
            int doneTok = inProc ? 0xFF : 0xFD;
            lock (gate)
            {
                Match bulk = Regex.Match(sql, @"^\s*insert\s+bulk\s+(\S+)", RegexOptions.IgnoreCase);
                if (bulk.Success) { s.BulkTable = CleanName(bulk.Groups[1].Value.Split('(')[0]); w.Done(doneTok, 0, 0, 0); return null; }
                int dones = w.Dones;
                foreach (List<Tok> st in Split(Tokenize(sql)))
                {
                    long mark = w.Mark;
                    try { Exec(st, prms, s, w, doneTok); }
                    catch (Exception e)
                    {
                        // Any error ends the whole batch here, after rewinding that statement's
                        // partial output. SQL Server ends only the failing statement for many
                        // errors, such as a constraint violation, and runs the rest of the batch.
                        SqlErr err = Translate(e);
                        w.Rewind(mark); w.Error(err.Number, err.Message); w.Done(doneTok, Tds.DONE_ERROR, 0, 0);
                        return err.Message;
                    }
                }
                if (w.Dones == dones) w.Done(doneTok, 0, 0, 0);
                return null;
            }
        }

        /// <summary>An RPC call: sp_executesql runs its statement with the parameters that follow it.</summary>
        public void Proc(string proc, List<KeyValuePair<string, object>> prms, Session s, TokenWriter w)
        {
            string err = "Could not find stored procedure '" + proc + "'.";
            // Only sp_executesql runs here, and any other procedure gets error 2812. SQL Server
            // would run any procedure that exists.
            if (!proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase) || prms.Count == 0) w.Error(2812, err);
            else err = Batch(ToText(prms[0].Value), prms.Skip(2).ToDictionary(p => p.Key.ToLowerInvariant(), p => p.Value), s, w, true);
            w.ReturnStatus(err == null ? 0 : 1);
            w.Done(0xFE, err == null ? 0 : Tds.DONE_ERROR, 0, 0);
        }

        /// <summary>BulkLoadBCP after "insert bulk": COLMETADATA, then ROW/NBCROW tokens, then DONE.</summary>
        public void BulkLoad(Rd r, Session s, TokenWriter w)
        {
            lock (gate)
            {
                try
                {
                    if (s.BulkTable == null) throw new SqlErr(4804, "Bulk load data came without an INSERT BULK statement.");
                    if (r.U8() != 0x81) throw new SqlErr(4804, "Bulk load data does not start with COLMETADATA.");
                    var cols = new List<Col>();
                    for (int i = 0, n = r.U16(); i < n; i++)
                    {
                        r.Skip(6);   // user type, flags
                        cols.Add(Tds.ReadTypeInfo(r));
                        cols[i].Name = r.BStr();
                    }
                    string sql = "INSERT INTO " + Quote(s.BulkTable) + " (" + string.Join(", ", cols.Select(c => Quote(c.Name)))
                        + ") VALUES (" + string.Join(", ", cols.Select((c, i) => "@p" + i)) + ")";
                    long count = 0;
                    using (SqliteTransaction tx = db.BeginTransaction())
                    using (var cmd = new SqliteCommand(sql, db, tx))
                    {
                        for (int i = 0; i < cols.Count; i++) cmd.Parameters.Add(new SqliteParameter("@p" + i));
                        while (r.More)
                        {
                            byte tok = r.U8();
                            if (tok != 0xD1 && tok != 0xD2) break;   // DONE ends the rows
                            byte[] nulls = tok == 0xD2 ? r.Bytes((cols.Count + 7) / 8) : null;
                            for (int i = 0; i < cols.Count; i++)
                                cmd.Parameters[i].Value = ToSqlite(nulls != null && (nulls[i / 8] & 1 << i % 8) != 0 ? null : Tds.ReadValue(r, cols[i]));
                            count += cmd.ExecuteNonQuery();
                        }
                        tx.Commit();
                    }
                    w.Done(0xFD, Tds.DONE_COUNT, 0, count);
                }
                catch (Exception e) { SqlErr err = Translate(e); w.Error(err.Number, err.Message); w.Done(0xFD, Tds.DONE_ERROR, 0, 0); }
                finally { s.BulkTable = null; }
            }
        }

        void Exec(List<Tok> st, Dictionary<string, object> prms, Session s, TokenWriter w, int doneTok)
        {
            string kw = st[0].Up;
            switch (kw)
            {
                case "SET":   // session options; only these two change what the stand-in answers
                    if (st.Count >= 3 && st[1].Is("FMTONLY")) s.FmtOnly = st[2].Is("ON");
                    if (st.Count >= 3 && st[1].Is("NO_BROWSETABLE")) s.NoBrowse = st[2].Is("ON");
                    return;
                case "EXEC": case "EXECUTE": TableCollations(st, s, w, doneTok); return;
                // These do nothing in this stub: no database switch, no PRINT message, and no
                // transaction opened, committed or rolled back. SQL Server does each of these.
                case "USE": case "PRINT": case "BEGIN": case "COMMIT": case "ROLLBACK": return;
            }
            bool query = kw == "SELECT" || kw == "WITH";
            if (s.FmtOnly && !query) return;
            bool forXml = query && StripForXml(st);
            var vars = new List<string>();
            string sql = Render(Rewrite(st), vars);
            fnError = null;
            using (var cmd = new SqliteCommand(sql, db))
            {
                object val = null;
                foreach (string v in vars.Distinct())
                    if (prms != null && prms.TryGetValue(v, out val)) cmd.Parameters.Add(new SqliteParameter(v, ToSqlite(val)));
                    else throw new SqlErr(137, "Must declare the scalar variable \"" + v + "\".");
                if (!query)
                {
                    int n = cmd.ExecuteNonQuery();
                    ThrowFnError();
                    int cur = kw == "INSERT" ? 0xC3 : kw == "DELETE" ? 0xC4 : kw == "UPDATE" ? 0xC5 : 0;
                    w.Done(doneTok, cur != 0 ? Tds.DONE_COUNT : 0, cur, cur != 0 ? n : 0);
                    if (kw == "CREATE" || kw == "DROP" || kw == "ALTER") LoadColTypes();
                    return;
                }
                using (SqliteDataReader rd = cmd.ExecuteReader())
                {
                    List<Col> cols = Describe(rd);
                    var rows = new List<object[]>();
                    for (object[] row; !s.FmtOnly && rd.Read(); rows.Add(row)) rd.GetValues(row = new object[cols.Count]);
                    ThrowFnError();
                    Resolve(cols, rows, st);
                    if (forXml) { WriteXml(st, cols, rows, s, w, doneTok); return; }
                    w.ColMetadata(cols);
                    if (s.NoBrowse) w.KeyInfo(cols);
                    foreach (object[] row in rows) w.Row(cols, row);
                    w.Done(doneTok, s.FmtOnly ? 0 : Tds.DONE_COUNT, 0xC1, rows.Count);
                }
            }
        }

        static void ThrowFnError() { SqlErr e = fnError; fnError = null; if (e != null) throw e; }

        /// <summary>SqlBulkCopy's "exec ..sp_tablecollations_100 N'.[T]'": one row per column of T.</summary>
        void TableCollations(List<Tok> st, Session s, TokenWriter w, int doneTok)
        {
            string proc = string.Concat(st.Skip(1).TakeWhile(t => t.IsName || t.IsOp(".")).Select(t => t.T));
            Tok arg = st.FirstOrDefault(t => t.K == K.Str);
            // Only sp_tablecollations is answered. An EXEC of anything else gets 2812, where SQL
            // Server runs any procedure that exists.
            if (!Regex.IsMatch(proc, @"sp_tablecollations(_\d+)?$", RegexOptions.IgnoreCase) || arg == null)
                throw new SqlErr(2812, "Could not find stored procedure '" + proc + "'.");
            var cols = new List<Col> { Col.FromDecl("colid", "int"), Col.FromDecl("name", "nvarchar(128)"),
                Col.FromDecl("tds_collation", "binary(5)"), Col.FromDecl("collation_name", "nvarchar(128)") };
            var rows = new List<object[]>();
            using (var cmd = new SqliteCommand("PRAGMA table_info(" + Quote(CleanName(arg.T)) + ")", db))
            using (var rd = cmd.ExecuteReader())
                while (!s.FmtOnly && rd.Read())
                {
                    byte t = Col.FromDecl("", rd.GetString(2)).Type;
                    bool text = t == Tds.NVARCHAR || t == Tds.VARCHAR;
                    rows.Add(new object[] { rd.GetInt32(0) + 1, rd.GetString(1), text ? Tds.Collation : null, text ? Tds.CollationName : null });
                }
            w.ColMetadata(cols);
            foreach (object[] row in rows) w.Row(cols, row);
            w.Done(doneTok, Tds.DONE_COUNT, 0xC1, rows.Count);
        }

        /// <summary>Result columns: declared type, base table and column, key and identity, from SQLite.</summary>
        List<Col> Describe(SqliteDataReader rd)
        {
            DataTable schema = null;
            try { schema = rd.GetSchemaTable(); } catch (Exception) { }
            var cols = new List<Col>();
            for (int i = 0; i < rd.FieldCount; i++)
            {
                string decl = rd.GetDataTypeName(i) ?? "";
                Col c = Col.FromDecl(rd.GetName(i), decl);
                c.Expression = decl == "";
                if (schema != null && i < schema.Rows.Count)
                {
                    DataRow r = schema.Rows[i];
                    string bt = r["BaseTableName"] as string;
                    if (!string.IsNullOrEmpty(bt) && !c.Expression) { c.BaseTable = bt; c.BaseColumn = r["BaseColumnName"] as string; }
                    c.Key = r["IsKey"] is bool && (bool)r["IsKey"];
                    c.Identity = r["IsAutoIncrement"] is bool && (bool)r["IsAutoIncrement"];
                    c.Nullable = !c.Identity && (!(r["AllowDBNull"] is bool) || (bool)r["AllowDBNull"]);
                }
                cols.Add(c);
            }
            return cols;
        }

        /// <summary>Types for computed columns: the T-SQL type the select item implies, else the type of a
        /// table or view column of that name, else what the values are.</summary>
        void Resolve(List<Col> cols, List<object[]> rows, List<Tok> st)
        {
            List<List<Tok>> items = SelectItems(st);
            if (items != null && (items.Count != cols.Count || items.Any(it => it.Last().IsOp("*")))) items = null;
            for (int i = 0; i < cols.Count; i++)
            {
                Col c = cols[i];
                if (!c.Expression) continue;
                object first = rows.Select(r => r[i]).FirstOrDefault(v => v != null && !(v is DBNull));
                string hint = null, byName;
                if (items != null) Alias(items[i], out hint);
                colTypes.TryGetValue(c.Name, out byName);
                string decl = hint != null && Fits(hint, first) ? hint : byName != null && Fits(byName, first) ? byName
                    : first is long || first is int ? (rows.All(r => !(r[i] is long) || Math.Abs((long)r[i]) <= int.MaxValue) ? "int" : "bigint")
                    : first is double ? "float" : first is byte[] ? "varbinary(max)"
                    : first is string && IsDateText((string)first) ? "datetime" : "nvarchar(max)";
                Col t = Col.FromDecl(c.Name, decl);
                c.Type = t.Type; c.Len = t.Len; c.Decl = decl;
            }
        }

        static bool Fits(string decl, object v)
        {
            if (v == null) return true;
            switch (Col.FromDecl("", decl).Type)
            {
                case Tds.INTN: case Tds.BITN: return v is long || v is int || v is bool;
                case Tds.FLTN: return v is long || v is double;
                case Tds.DATETIMEN: return v is DateTime || v is string && IsDateText((string)v);
                case Tds.GUIDN: Guid g; return v is Guid || v is string && Guid.TryParse((string)v, out g);
                case Tds.VARBINARY: return v is byte[];
                default: return !(v is byte[]);
            }
        }

        /// <summary>FOR XML AUTO: an element a row, named after the first FROM source, its values as attributes.</summary>
        void WriteXml(List<Tok> st, List<Col> cols, List<object[]> rows, Session s, TokenWriter w, int doneTok)
        {
            string el = XmlConvert.EncodeName(AutoName(st));
            var sb = new StringBuilder();
            foreach (object[] row in rows)
            {
                // Each row gives one flat element named after the first FROM source. SQL Server's
                // AUTO mode nests the columns of joined tables in child elements under their
                // parent's element.
                sb.Append('<').Append(el);
                for (int i = 0; i < cols.Count; i++)
                    if (row[i] != null && !(row[i] is DBNull))
                        sb.Append(' ').Append(XmlConvert.EncodeLocalName(cols[i].Name)).Append("=\"").Append(Esc(XmlText(cols[i], row[i]))).Append('"');
                sb.Append("/>");
            }
            var xcols = new List<Col> { new Col { Name = XmlColumn, Type = Tds.NTEXT, Decl = "ntext" } };
            w.ColMetadata(xcols);
            string xml = sb.ToString();
            int chunks = 0;
            for (int p = 0; p < xml.Length && !s.FmtOnly; p += 2033, chunks++)   // SQL Server's row size for XML
                w.Row(xcols, new object[] { xml.Substring(p, Math.Min(2033, xml.Length - p)) });
            w.Done(doneTok, Tds.DONE_COUNT, 0xC1, chunks);
        }

        static string XmlText(Col c, object v)
        {
            switch (c.Type)
            {
                case Tds.DATETIMEN: { DateTime d = ToDate(v); return d.ToString(d.Millisecond != 0 ? "yyyy-MM-dd'T'HH:mm:ss.fff" : "yyyy-MM-dd'T'HH:mm:ss", Inv); }
                case Tds.BITN: return Tds.ToLong(v) != 0 ? "1" : "0";
                case Tds.GUIDN: return Tds.ToGuid(v).ToString().ToUpperInvariant();
                case Tds.FLTN: return Convert.ToDouble(v, Inv).ToString("R", Inv);
                default: return v is byte[] ? Convert.ToBase64String((byte[])v) : ToText(v);
            }
        }

        static string Esc(string v)
        {
            return v.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\r", "&#x0D;")
                .Replace("\"", "&quot;").Replace("\n", "&#x0A;").Replace("\t", "&#x09;");
        }

        static SqlErr Translate(Exception e)
        {
            if (e is SqlErr) return (SqlErr)e;
            string msg = e.Message.Replace("SQLite error", "").Trim();
            Match m;
            if ((m = Regex.Match(msg, @"no such table: (?:\w+\.)?(\S+)")).Success) return new SqlErr(208, "Invalid object name '" + m.Groups[1].Value + "'.");
            if ((m = Regex.Match(msg, @"no such column: (\S+)")).Success) return new SqlErr(207, "Invalid column name '" + m.Groups[1].Value + "'.");
            if ((m = Regex.Match(msg, "near \"(.*)\": syntax error")).Success) return new SqlErr(102, "Incorrect syntax near '" + m.Groups[1].Value + "'.");
            if ((m = Regex.Match(msg, @"NOT NULL constraint failed: (\w+)\.(\w+)")).Success)
                return new SqlErr(515, "Cannot insert the value NULL into column '" + m.Groups[2].Value + "', table '" + m.Groups[1].Value + "'; column does not allow nulls.");
            if (msg.Contains("UNIQUE constraint failed")) return new SqlErr(2627, "Violation of PRIMARY KEY or UNIQUE KEY constraint: " + msg);
            if ((m = Regex.Match(msg, @"(?:table|view) (\S+) already exists")).Success) return new SqlErr(2714, "There is already an object named '" + m.Groups[1].Value + "' in the database.");
            if (e is FormatException || e is InvalidCastException || e is OverflowException) return new SqlErr(245, "Conversion failed: " + msg);
            return new SqlErr(50000, msg);
        }

        // ---- values ----

        public static string Canon(DateTime d) { return d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv); }

        static bool IsDateText(string s) { return Regex.IsMatch(s, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d(\.\d{1,7})?$"); }

        static readonly string[] DateFormats = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm",
            "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss.FFFFFFF", "yyyyMMdd HH:mm" };

        /// <summary>CONVERT's date styles.</summary>
        static readonly Dictionary<int, string> Styles = new Dictionary<int, string> { { 112, "yyyyMMdd" } };

        public static DateTime ParseDate(string s, int style = 0)
        {
            DateTime d;
            string f;
            s = s.Trim();
            // Only style 112 has its own format here. SQL Server defines many more styles, which
            // in this stub fall through to the general formats below.
            if (Styles.TryGetValue(style, out f) && DateTime.TryParseExact(s, f, Inv, DateTimeStyles.None, out d)) return d;
            if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.None, out d) || DateTime.TryParse(s, Inv, DateTimeStyles.None, out d)) return d;
            throw new SqlErr(241, "Conversion failed when converting date and/or time from character string.");
        }

        /// <summary>A datetime from what SQLite or the client holds: DateTime, text, or days since 1900-01-01.</summary>
        public static DateTime ToDate(object v)
        {
            if (v is DateTime) return (DateTime)v;
            if (v is string) return ParseDate((string)v);
            return Tds.Base1900.AddDays(Convert.ToDouble(v, Inv));
        }

        public static string ToText(object v)
        {
            if (v is DateTime) return Canon((DateTime)v);
            if (v is Guid) return v.ToString().ToUpperInvariant();
            if (v is bool) return (bool)v ? "1" : "0";
            if (v is double) return ((double)v).ToString("R", Inv);
            return Convert.ToString(v, Inv);
        }

        /// <summary>How a value is stored: dates as 'yyyy-MM-dd HH:mm:ss.fff', GUIDs as upper-case text.</summary>
        static object ToSqlite(object v)
        {
            if (v == null) return DBNull.Value;
            // Dates keep the exact millisecond here. SQL Server's datetime rounds it to steps of
            // .000, .003 and .007 seconds.
            if (v is DateTime) return Canon((DateTime)v);
            if (v is Guid) return v.ToString().ToUpperInvariant();
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is decimal) { decimal m = (decimal)v; return m == decimal.Truncate(m) && Math.Abs(m) < long.MaxValue ? (object)(long)m : (double)m; }
            if (v is float) return (double)(float)v;
            return v;
        }

        static string Quote(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }

        /// <summary>The last part of a possibly qualified, bracketed name: "db.[dbo].[T]" gives T.</summary>
        static string CleanName(string name)
        {
            Tok last = Tokenize(name).LastOrDefault(t => t.IsName);
            return last != null ? last.T : name.Trim();
        }
    }
}
