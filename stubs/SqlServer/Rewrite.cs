// Part of the SQL Server stand-in (see Program.cs): T-SQL as the project sends it, turned into SQLite:
// tokens, statements, the rewriting of what SQLite lacks, FOR XML AUTO, the T-SQL types select items
// imply, and T-SQL's date and CONVERT functions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    partial class Engine
    {
        static Tok W(string t) { return new Tok(K.Word, t); }
        static Tok Op(string t) { return new Tok(K.Op, t); }

        public static List<Tok> Tokenize(string s)
        {
            var o = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
                int st = i;
                // An N prefix is dropped here, so the literal becomes plain text; SQL Server keeps
                // N'..' as a Unicode (nvarchar) literal, distinct from a plain '..' literal, which
                // is varchar.
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }   // N'..' is just '..'
                if (c == '\'') o.Add(new Tok(K.Str, Quoted(s, ref i, '\'')));
                else if (c == '[') o.Add(new Tok(K.QId, Quoted(s, ref i, ']')));
                else if (c == '"') o.Add(new Tok(K.QId, Quoted(s, ref i, '"')));
                else if (char.IsDigit(c) || c == '.' && i + 1 < n && char.IsDigit(s[i + 1]))
                {
                    for (i++; i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '.'); ) i++;
                    o.Add(new Tok(K.Num, s.Substring(st, i - st)));
                }
                else if (c == '@' || c == '_' || c == '#' || char.IsLetter(c))
                {
                    for (i++; i < n && (char.IsLetterOrDigit(s[i]) || "_@$#".IndexOf(s[i]) >= 0); ) i++;
                    o.Add(new Tok(c == '@' ? K.Var : K.Word, s.Substring(st, i - st)));
                }
                else
                {
                    string two = i + 1 < n ? s.Substring(i, 2) : "";
                    bool pair = two == ">=" || two == "<=" || two == "<>" || two == "!=" || two == "||";
                    o.Add(Op(pair ? two : c.ToString()));
                    i += pair ? 2 : 1;
                }
            }
            return o;
        }

        static string Quoted(string s, ref int i, char close)
        {
            var sb = new StringBuilder();
            for (i++; i < s.Length; i++)
            {
                if (s[i] != close) { sb.Append(s[i]); continue; }
                if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i++; continue; }
                i++;
                break;
            }
            return sb.ToString();
        }

        /// <summary>SQLite text of tokens; @variables come out lower-case (T-SQL names ignore case).</summary>
        static string Render(List<Tok> toks, List<string> vars)
        {
            var sb = new StringBuilder();
            for (int k = 0; k < toks.Count; k++)
            {
                Tok t = toks[k];
                Tok p = k > 0 ? toks[k - 1] : null;
                if (p != null && !t.IsOp(".") && !p.IsOp(".") && !p.IsOp("(") && !t.IsOp(")") && !t.IsOp(",")
                    && !(t.IsOp("(") && p.K == K.Word && !Bounds.Contains(p.T))) sb.Append(' ');
                switch (t.K)
                {
                    case K.Str: sb.Append('\'').Append(t.T.Replace("'", "''")).Append('\''); break;
                    case K.QId: sb.Append(Quote(t.T)); break;
                    case K.Var: sb.Append(t.T.ToLowerInvariant()); vars.Add(t.T.ToLowerInvariant()); break;
                    default: sb.Append(t.T); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>The first token from k on, outside parentheses, that matches; l.Count if none.</summary>
        static int Find(List<Tok> l, int k, Func<Tok, bool> match)
        {
            for (int d = 0; k < l.Count; k++)
                if (l[k].IsOp("(")) d++;
                else if (l[k].IsOp(")")) d--;
                else if (d == 0 && match(l[k])) break;
            return k;
        }

        static int Match(List<Tok> l, int open)
        {
            for (int d = 0, k = open; k < l.Count; k++)
            {
                if (l[k].IsOp("(")) d++;
                else if (l[k].IsOp(")") && --d == 0) return k;
            }
            throw new SqlErr(102, "Incorrect syntax: a parenthesis is not closed.");
        }

        static readonly HashSet<string> Starts = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "INSERT", "UPDATE", "DELETE",
            "EXEC", "EXECUTE", "CREATE", "DROP", "ALTER", "DECLARE", "TRUNCATE", "USE", "PRINT", "BEGIN", "COMMIT", "ROLLBACK" };

        /// <summary>Statements of a batch: at ';' and where a statement keyword starts a new one, as
        /// "SET FMTONLY ON select * from T SET FMTONLY OFF exec ..." needs.</summary>
        static List<List<Tok>> Split(List<Tok> toks)
        {
            var res = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            bool sawSelect = false, sawSet = false;
            foreach (Tok t in toks)
            {
                if (t.IsOp("(")) depth++;
                else if (t.IsOp(")")) depth--;
                bool cut = depth == 0 && cur.Count > 0 && t.K == K.Word;
                if (cut)
                {
                    string first = cur[0].Up, prev = cur[cur.Count - 1].Up;
                    if (t.Is("SELECT"))   // not after UNION ... or AS, nor the first SELECT of INSERT/CREATE VIEW/WITH
                        cut = !("UNION ALL EXCEPT INTERSECT AS".Split(' ').Contains(prev) || "INSERT CREATE ALTER WITH".Split(' ').Contains(first) && !sawSelect);
                    else if (t.Is("SET")) cut = !(first == "UPDATE" && !sawSet);
                    else cut = Starts.Contains(t.T);
                }
                if (cut || depth == 0 && t.IsOp(";"))
                {
                    if (cur.Count > 0) res.Add(cur);
                    cur = new List<Tok>();
                    sawSelect = sawSet = false;
                    if (t.IsOp(";")) continue;
                }
                if (depth == 0 && t.Is("SELECT")) sawSelect = true;
                if (depth == 0 && t.Is("SET")) sawSet = true;
                cur.Add(t);
            }
            if (cur.Count > 0) res.Add(cur);
            return res;
        }

        /// <summary>T-SQL to SQLite: dbo. and catalog prefixes dropped, TOP n → LIMIT n, IDENTITY → INTEGER
        /// PRIMARY KEY AUTOINCREMENT, date parts quoted for the registered functions, @@TRANCOUNT, and
        /// '+' between strings → '||'.</summary>
        static List<Tok> Rewrite(List<Tok> st)
        {
            var o = new List<Tok>();
            var limits = new List<KeyValuePair<int, List<Tok>>>();
            int depth = 0;
            bool identity = false;
            for (int i = 0; i < st.Count; i++)
            {
                Tok t = st[i], next = i + 1 < st.Count ? st[i + 1] : new Tok(K.Op, "");
                if (t.IsOp("(")) depth++;
                else if (t.IsOp(")")) { EmitLimits(o, limits, depth); depth--; }
                if (t.IsName && t.T.Equals("dbo", StringComparison.OrdinalIgnoreCase) && next.IsOp("."))
                {
                    if (o.Count >= 2 && o[o.Count - 1].IsOp(".") && o[o.Count - 2].IsName) o.RemoveRange(o.Count - 2, 2);
                    i++;
                    continue;
                }
                // The catalog in catalog..name is discarded in this stub, so every database name
                // reaches the one SQLite file, where SQL Server resolves the name in the database
                // it names.
                if (t.IsName && next.IsOp(".") && i + 2 < st.Count && st[i + 2].IsOp(".")) { i += 2; continue; }   // catalog..name
                if (t.K == K.Var && t.T.StartsWith("@@"))
                {
                    // @@TRANCOUNT is always 0 in this stub, even inside an open transaction, where
                    // SQL Server reports the number of open transactions; the other @@ functions
                    // SQL Server defines, such as @@ROWCOUNT, are refused here with error 137.
                    if (t.Up == "@@TRANCOUNT") o.Add(new Tok(K.Num, "0"));
                    else throw new SqlErr(137, "Must declare the scalar variable \"" + t.T + "\".");
                    continue;
                }
                if (t.K == K.Word)
                {
                    switch (t.Up)
                    {
                        case "TOP":
                            int end = next.IsOp("(") ? Match(st, i + 1) : i + 1;
                            limits.Add(new KeyValuePair<int, List<Tok>>(depth, st.GetRange(i + 1, end - i)));
                            i = end;
                            continue;
                        case "IDENTITY":   // "ID int IDENTITY(1,1) ... PRIMARY KEY": SQLite's INTEGER PRIMARY KEY AUTOINCREMENT
                            // The seed and increment of IDENTITY(seed, increment) are skipped in
                            // this stub, so keys follow SQLite's AUTOINCREMENT, from 1 by 1, where
                            // SQL Server honours them; an IDENTITY column that is not then
                            // declared PRIMARY KEY gets no AUTOINCREMENT here, though SQL Server
                            // still generates its values.
                            if (next.IsOp("(")) i = Match(st, i + 1);
                            if (o.Count > 0 && o[o.Count - 1].K == K.Word) o[o.Count - 1] = W("INTEGER");
                            identity = true;
                            continue;
                        case "KEY":
                            o.Add(t);
                            if (identity && o.Count >= 2 && o[o.Count - 2].Is("PRIMARY")) { o.Add(W("AUTOINCREMENT")); identity = false; }
                            continue;
                        // CLUSTERED and NONCLUSTERED are dropped, so the kind of index has no
                        // effect in this stub, unlike SQL Server, where a clustered index sets the
                        // order in which rows are stored.
                        case "CLUSTERED": case "NONCLUSTERED": continue;
                        case "DATEADD": case "DATEDIFF":
                            if (!next.IsOp("(") || i + 2 >= st.Count || st[i + 2].K != K.Word) break;
                            o.Add(t); o.Add(next); o.Add(new Tok(K.Str, st[i + 2].T.ToLowerInvariant()));   // the date part as text
                            i += 2; depth++;
                            continue;
                        case "CONVERT":   // CONVERT(type, x[, style]) → CONVERT('type', x[, style])
                            if (!next.IsOp("(")) break;
                            int j = ArgEnd(st, i + 2);
                            o.Add(t); o.Add(next); o.Add(new Tok(K.Str, TypeText(st.GetRange(i + 2, j - i - 2))));
                            i = j - 1; depth++;
                            continue;
                    }
                }
                o.Add(t);
            }
            EmitLimits(o, limits, 0);
            PlusToConcat(o);
            return o;
        }

        static void EmitLimits(List<Tok> o, List<KeyValuePair<int, List<Tok>>> limits, int depth)
        {
            foreach (var l in limits.Where(l => l.Key == depth).ToList()) { o.Add(W("LIMIT")); o.AddRange(l.Value); limits.Remove(l); }
        }

        /// <summary>Where the argument starting at k ends: its ',' or the call's ')', at depth 0.</summary>
        static int ArgEnd(List<Tok> l, int k)
        {
            for (int d = 0; k < l.Count; k++)
                if (l[k].IsOp("(")) d++;
                else if (d == 0 && (l[k].IsOp(",") || l[k].IsOp(")"))) break;
                else if (l[k].IsOp(")")) d--;
            return k;
        }

        static readonly HashSet<string> Bounds = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            ",", ";", "=", "<", ">", "<=", ">=", "<>", "!=", "SELECT", "FROM", "WHERE", "AND", "OR", "AS", "ON", "WHEN", "THEN",
            "ELSE", "END", "CASE", "LIKE", "IN", "IS", "NOT", "BETWEEN", "GROUP", "ORDER", "BY", "HAVING", "UNION", "SET",
            "VALUES", "INTO", "JOIN", "LIMIT", "ASC", "DESC" };

        /// <summary>'+' chains holding a string literal or a CONVERT to a char type concatenate in T-SQL.</summary>
        static void PlusToConcat(List<Tok> o)
        {
            var plus = new List<List<int>> { new List<int>() };
            var str = new List<bool> { false };
            int depth = 0;
            Action<int> close = d =>
            {
                if (str[d]) foreach (int k in plus[d]) o[k] = Op("||");
                plus[d].Clear(); str[d] = false;
            };
            for (int k = 0; k < o.Count; k++)
            {
                Tok t = o[k];
                if (t.IsOp("("))
                {
                    if (++depth == plus.Count) { plus.Add(new List<int>()); str.Add(false); }
                    plus[depth].Clear(); str[depth] = false;
                }
                else if (t.IsOp(")")) { close(depth); if (depth > 0) depth--; }
                else if (t.IsOp("+")) plus[depth].Add(k);
                else if (t.K == K.Str) str[depth] = true;
                else if (t.Is("CONVERT") && k + 2 < o.Count && o[k + 2].K == K.Str && o[k + 2].T.ToLowerInvariant().Contains("char")) str[depth] = true;
                else if ((t.K == K.Op || t.K == K.Word) && Bounds.Contains(t.T)) close(depth);
            }
            close(0);
        }

        static string TypeText(IEnumerable<Tok> toks) { return string.Concat(toks.Select(t => t.T)); }

        /// <summary>Cuts "FOR XML AUTO" off a statement; true if it was there.</summary>
        static bool StripForXml(List<Tok> st)
        {
            for (int i = Find(st, 0, x => x.Is("FOR")); i + 1 < st.Count; i = Find(st, i + 1, x => x.Is("FOR")))
            {
                if (!st[i + 1].Is("XML")) continue;
                // Only a bare FOR XML AUTO at the end is taken here; SQL Server also accepts the
                // RAW, PATH and EXPLICIT modes and options after AUTO, such as ELEMENTS or TYPE,
                // which this stub refuses with error 6800.
                if (i + 2 >= st.Count || !st[i + 2].Is("AUTO") || i + 3 < st.Count)
                    throw new SqlErr(6800, "Only FOR XML AUTO is supported by the SQL Server stand-in.");
                st.RemoveRange(i, st.Count - i);
                return true;
            }
            return false;
        }

        static readonly HashSet<string> NotAlias = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "WHERE", "GROUP", "ORDER", "HAVING", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "ON", "UNION", "WITH", "OPTION" };

        /// <summary>FOR XML AUTO's element: the alias, else the name as written, of the first FROM source.</summary>
        static string AutoName(List<Tok> st)
        {
            int k = Find(st, 0, x => x.Is("FROM")) + 1;
            if (k >= st.Count) throw new SqlErr(6800, "FOR XML AUTO needs a FROM clause.");
            string name = null;
            if (st[k].IsOp("(")) k = Match(st, k) + 1;
            else
            {
                name = st[k++].T;
                while (k + 1 < st.Count && st[k].IsOp(".")) { name += "." + st[k + 1].T; k += 2; }
            }
            if (k < st.Count && st[k].Is("AS")) k++;
            if (k < st.Count && st[k].IsName && !NotAlias.Contains(st[k].T)) name = st[k].T;
            if (name == null) throw new SqlErr(6800, "FOR XML AUTO needs an alias for a derived table.");
            return name;
        }

        static readonly HashSet<string> ListEnd = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "FROM", "INTO", "WHERE", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT", "FOR", "LIMIT", "OPTION" };

        /// <summary>The select list of a statement's outer SELECT, split at its commas.</summary>
        static List<List<Tok>> SelectItems(List<Tok> st)
        {
            int k = Find(st, 0, x => x.Is("SELECT")) + 1, depth = 0;
            if (k >= st.Count) return null;
            if (st[k].Is("DISTINCT") || st[k].Is("ALL")) k++;
            if (k < st.Count && st[k].Is("TOP")) k = k + 1 < st.Count && st[k + 1].IsOp("(") ? Match(st, k + 1) + 1 : k + 2;
            var items = new List<List<Tok>>();
            var cur = new List<Tok>();
            for (; k < st.Count; k++)
            {
                Tok t = st[k];
                if (depth == 0 && (t.K == K.Word && ListEnd.Contains(t.T) || t.IsOp(";"))) break;
                if (t.IsOp("(")) depth++; else if (t.IsOp(")")) depth--;
                if (depth == 0 && t.IsOp(",")) { items.Add(cur); cur = new List<Tok>(); continue; }
                cur.Add(t);
            }
            if (cur.Count > 0) items.Add(cur);
            return items.Count > 0 ? items : null;
        }

        /// <summary>A select item's column name, and the T-SQL type its expression implies (or null).</summary>
        string Alias(List<Tok> item, out string hint)
        {
            int n = item.Count;
            List<Tok> expr = item;
            string alias = null;
            if (n >= 3 && item[n - 2].Is("AS") && (item[n - 1].IsName || item[n - 1].K == K.Str)) { alias = item[n - 1].T; expr = item.GetRange(0, n - 2); }
            else if (n >= 3 && item[0].IsName && item[1].IsOp("=")) { alias = item[0].T; expr = item.GetRange(2, n - 2); }
            else if (n >= 2 && item[n - 1].IsName && !item[n - 1].Is("END") && !item[n - 2].IsOp(".")
                && (item[n - 2].IsName || item[n - 2].IsOp(")") || item[n - 2].K == K.Num || item[n - 2].K == K.Str))
            { alias = item[n - 1].T; expr = item.GetRange(0, n - 1); }
            else if (item[n - 1].IsName) alias = item[n - 1].T;
            hint = Hint(expr);
            return alias;
        }

        string Hint(List<Tok> e)
        {
            string type;
            if (e.Count == 1 && e[0].IsName) return colTypes.TryGetValue(e[0].T, out type) ? type : null;
            if (e.Count == 1 && e[0].K == K.Var) return e[0].Up == "@@TRANCOUNT" ? "int" : null;
            if (e.Count == 3 && e[1].IsOp(".") && e[2].IsName) return colTypes.TryGetValue(e[2].T, out type) ? type : null;
            if (e.Count < 3 || e[0].K != K.Word || !e[1].IsOp("(") || Match(e, 1) != e.Count - 1) return null;
            List<Tok> args = e.GetRange(2, e.Count - 3);
            int comma = ArgEnd(args, 0);
            switch (e[0].Up)
            {
                case "COUNT": case "DATEDIFF": return "int";
                case "COUNT_BIG": return "bigint";
                case "DATEADD": return "datetime";
                case "CONVERT": return args.Count > 0 && args[0].K == K.Str ? args[0].T : TypeText(args.Take(comma));
                case "SUM": case "AVG": case "MIN": case "MAX": case "COALESCE":
                    string h = Hint(args.GetRange(0, comma));
                    bool small = h != null && (h.StartsWith("tinyint") || h.StartsWith("smallint") || h.StartsWith("bit"));
                    return small && (e[0].Is("SUM") || e[0].Is("AVG")) ? "int" : h;
            }
            return null;
        }

        // ---- T-SQL functions that SQLite lacks, registered on the SQLite side ----

        public static void RegisterFunctions()
        {
            foreach (Type t in new[] { typeof(FDateAdd), typeof(FDateDiff), typeof(FConvert), typeof(FCountBig) })
                SqliteFunction.RegisterFunction(t);
        }

        /// <summary>A function's failure is kept here and thrown after the statement (SQLite calls back
        /// on the thread running it), so it reaches the client as an error.</summary>
        [ThreadStatic] static SqlErr fnError;

        abstract class TFunc : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                try { return a.Skip(1).Any(x => x is DBNull) ? (object)DBNull.Value : Call(a); }
                catch (Exception e) { if (fnError == null) fnError = Translate(e); return DBNull.Value; }
            }
            protected abstract object Call(object[] a);
        }

        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        class FDateAdd : TFunc
        {
            protected override object Call(object[] a) { return Canon(ToDate(a[2]).AddTicks((long)Convert.ToDouble(a[1], Inv) * Ticks(a[0]))); }
        }

        /// <summary>DATEDIFF counts the boundaries of the part crossed, as T-SQL does.</summary>
        [SqliteFunction(Name = "DATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
        class FDateDiff : TFunc
        {
            protected override object Call(object[] a) { long t = Ticks(a[0]); return ToDate(a[2]).Ticks / t - ToDate(a[1]).Ticks / t; }
        }

        /// <summary>The date parts the project sends: minute and day.</summary>
        static long Ticks(object part)
        {
            // Only minute and day are accepted in this stub, where SQL Server's DATEADD and
            // DATEDIFF also take year, month, hour, second and other parts, and abbreviations such
            // as mi or dd.
            string p = ToText(part).ToLowerInvariant();
            if (p == "minute") return TimeSpan.TicksPerMinute;
            if (p == "day") return TimeSpan.TicksPerDay;
            throw new SqlErr(155, "'" + p + "' is not a date part the SQL Server stand-in takes (minute, day).");
        }

        /// <summary>CONVERT('type', value[, style]).</summary>
        [SqliteFunction(Name = "CONVERT", Arguments = -1, FuncType = FunctionType.Scalar)]
        class FConvert : TFunc
        {
            protected override object Call(object[] a)
            {
                string type = ToText(a[0]), s = a[1] as string;
                int style = a.Length > 2 ? Convert.ToInt32(a[2], Inv) : 0;
                long l;
                Col c = Col.FromDecl("", type);
                switch (c.Type)
                {
                    case Tds.INTN:
                        if (s != null && !long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out l))
                            throw new SqlErr(245, "Conversion failed when converting the value '" + s + "' to data type " + type + ".");
                        return Tds.ToLong(a[1]);
                    case Tds.BITN: return Tds.ToLong(a[1]) != 0 ? 1L : 0L;
                    case Tds.FLTN: return s != null ? double.Parse(s, Inv) : Convert.ToDouble(a[1], Inv);
                    case Tds.DATETIMEN:
                        DateTime d = s != null ? ParseDate(s, style) : ToDate(a[1]);
                        return Canon(type.Trim().ToLowerInvariant() == "date" ? d.Date : d);
                    case Tds.GUIDN: return Tds.ToGuid(a[1]).ToString().ToUpperInvariant();
                    case Tds.VARBINARY: return a[1];
                }
                string text = ToText(a[1]);
                int max = c.Len < 0 ? int.MaxValue : c.Type == Tds.NVARCHAR ? c.Len / 2 : c.Len;
                return text.Length > max ? text.Substring(0, max) : text;
            }
        }

        [SqliteFunction(Name = "COUNT_BIG", Arguments = -1, FuncType = FunctionType.Aggregate)]
        class FCountBig : SqliteFunction
        {
            public override void Step(object[] args, int stepNumber, ref object contextData)
            {
                if (args.Length == 0 || !(args[0] is DBNull)) contextData = (contextData == null ? 0L : (long)contextData) + 1;
            }
            public override object Final(object contextData) { return contextData ?? 0L; }
        }
    }
}
