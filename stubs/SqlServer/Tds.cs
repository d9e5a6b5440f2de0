// Part of the SQL Server stand-in (see Program.cs): TDS 7.4 (MS-TDS), its packets, the client's
// requests, and the tokens of the answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>An error that reaches the client as an ERROR token (so as a SqlException).</summary>
    class SqlErr : Exception
    {
        public readonly int Number;
        public SqlErr(int number, string message) : base(message) { Number = number; }
    }

    /// <summary>A column or parameter: its TDS type and, for results, where it comes from.</summary>
    class Col
    {
        public string Name, Decl, BaseTable, BaseColumn;
        public byte Type;      // TDS type token
        public int Len;        // fixed and N types: bytes; strings and binary: max bytes, -1 = (max), sent as PLP
        public byte Prec, Scale;
        public bool Nullable = true, Identity, Key, Expression;

        /// <summary>The TDS type for a declared (SQLite or T-SQL) column type.</summary>
        public static Col FromDecl(string name, string decl)
        {
            var c = new Col { Name = name, Decl = decl };
            string t = (decl ?? "").Trim().ToLowerInvariant();
            int p = t.IndexOf('('), n = -1;
            if (p >= 0)
            {
                string arg = t.Substring(p + 1).TrimEnd(')', ' ').Split(',')[0].Trim();
                if (!int.TryParse(arg, out n)) n = -1;
                t = t.Substring(0, p).Trim();
            }
            switch (t)
            {
                case "int": case "integer": case "bigint": case "smallint": case "tinyint":
                    c.Type = Tds.INTN; c.Len = t == "bigint" ? 8 : t == "smallint" ? 2 : t == "tinyint" ? 1 : 4; break;
                case "bit": c.Type = Tds.BITN; c.Len = 1; break;
                // decimal, numeric and money columns are sent as FLTN (8-byte float), so SqlClient
                // reads them as double; SQL Server sends them as DECIMALN or MONEYN, which
                // SqlClient reads as decimal.
                case "float": case "real": case "double": case "decimal": case "numeric": case "money":
                    c.Type = Tds.FLTN; c.Len = 8; break;
                // datetime2 and date columns are sent as 8-byte DATETIMEN, so the client sees
                // datetime with its 1/300-second steps; SQL Server sends them as DATETIME2N and
                // DATEN.
                case "datetime": case "smalldatetime": case "datetime2": case "date":
                    c.Type = Tds.DATETIMEN; c.Len = 8; break;
                case "uniqueidentifier": c.Type = Tds.GUIDN; c.Len = 16; break;
                case "varchar": case "char": case "text":
                    c.Type = Tds.VARCHAR; c.Len = n > 0 && n <= 8000 ? n : -1; break;
                case "varbinary": case "binary": case "blob": case "image":
                    c.Type = Tds.VARBINARY; c.Len = n > 0 && n <= 8000 ? n : -1; break;
                default: c.Type = Tds.NVARCHAR; c.Len = n > 0 && n <= 4000 ? 2 * n : -1; break;
            }
            return c;
        }
    }

    /// <summary>Reads a request's payload (little-endian).</summary>
    class Rd
    {
        readonly byte[] b;
        public int P;
        public Rd(byte[] b) { this.b = b; }
        public bool More { get { return P < b.Length; } }
        public int Left { get { return b.Length - P; } }
        public byte Peek() { return b[P]; }
        public byte U8() { return b[P++]; }
        public ushort U16() { P += 2; return BitConverter.ToUInt16(b, P - 2); }
        public short I16() { P += 2; return BitConverter.ToInt16(b, P - 2); }
        public int I32() { P += 4; return BitConverter.ToInt32(b, P - 4); }
        public uint U32() { P += 4; return BitConverter.ToUInt32(b, P - 4); }
        public long I64() { P += 8; return BitConverter.ToInt64(b, P - 8); }
        public double F64() { P += 8; return BitConverter.ToDouble(b, P - 8); }
        public float F32() { P += 4; return BitConverter.ToSingle(b, P - 4); }
        public void Skip(int n) { P += n; }
        public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(b, P, r, 0, n); P += n; return r; }
        public string Str(int chars) { P += 2 * chars; return Encoding.Unicode.GetString(b, P - 2 * chars, 2 * chars); }
        public string BStr() { return Str(U8()); }
        public string Rest() { return Str(Left / 2); }
        /// <summary>Skips ALL_HEADERS, which starts SQLBatch and RPC requests from TDS 7.2 on.</summary>
        public void SkipAllHeaders() { if (Left >= 4) { int n = BitConverter.ToInt32(b, P); if (n >= 4 && n <= Left) P += n; } }
    }

    /// <summary>Types: reading the client's TYPE_INFO and values, and their .NET forms.</summary>
    static class Tds
    {
        public const byte INTN = 0x26, BITN = 0x68, FLTN = 0x6D, DATETIMEN = 0x6F, GUIDN = 0x24,
            NVARCHAR = 0xE7, VARCHAR = 0xA7, VARBINARY = 0xA5, NTEXT = 0x63;
        public const int DONE_MORE = 1, DONE_ERROR = 2, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
        /// <summary>SQL_Latin1_General_CP1_CI_AS (LCID 1033, case and accent rules, sort id 52).</summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        public const string CollationName = "SQL_Latin1_General_CP1_CI_AS";
        public static readonly Encoding Ansi = Encoding.GetEncoding(1252);
        public static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        /// <summary>TYPE_INFO of an RPC parameter or a bulk-load column (the types SqlClient sends).</summary>
        public static Col ReadTypeInfo(Rd r)
        {
            var c = new Col();
            byte t = c.Type = r.U8();
            switch (t)
            {
                case 0x30: case 0x32: c.Len = 1; break;                        // INT1, BIT
                case 0x34: c.Len = 2; break;                                   // INT2
                case 0x38: c.Len = 4; break;                                   // INT4
                case 0x3D: case 0x3E: case 0x7F: c.Len = 8; break;             // DATETIME, FLT8, INT8
                case INTN: case BITN: case FLTN: case DATETIMEN: case GUIDN: c.Len = r.U8(); break;
                case 0x28: break;                                              // DATEN
                case 0x2A: c.Scale = r.U8(); break;                            // DATETIME2N
                case 0x6A: case 0x6C: c.Len = r.U8(); c.Prec = r.U8(); c.Scale = r.U8(); break;  // DECIMALN, NUMERICN
                case VARCHAR: case 0xAF: case NVARCHAR: case 0xEF: c.Len = r.U16(); r.Skip(5); break;  // (N)VARCHAR, (N)CHAR
                case VARBINARY: case 0xAD: c.Len = r.U16(); break;
                // Any other parameter type, such as time, datetimeoffset, money or xml, is refused
                // with this error; SQL Server accepts these types.
                default: throw new SqlErr(8016, "The SQL Server stand-in does not take TDS type 0x" + t.ToString("X2") + ".");
            }
            if (c.Len == 0xFFFF) c.Len = -1;   // (max), sent as PLP
            return c;
        }

        /// <summary>A value in the form of its TYPE_INFO; integers come as long, NULL as null.</summary>
        public static object ReadValue(Rd r, Col c)
        {
            int len = c.Len;
            switch (c.Type)
            {
                case VARCHAR: case 0xAF: case NVARCHAR: case 0xEF: case VARBINARY: case 0xAD:
                    byte[] b;
                    if (len < 0) b = ReadPlp(r); else { int n = r.U16(); b = n == 0xFFFF ? null : r.Bytes(n); }
                    if (b == null || c.Type == VARBINARY || c.Type == 0xAD) return b;
                    return (c.Type == NVARCHAR || c.Type == 0xEF ? Encoding.Unicode : Ansi).GetString(b);
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x3D: case 0x3E: case 0x7F: break;   // fixed length
                default: if ((len = r.U8()) == 0) return null; break;
            }
            switch (c.Type)
            {
                case 0x30: case 0x34: case 0x38: case 0x7F: case INTN: return len == 1 ? r.U8() : len == 2 ? r.I16() : len == 4 ? r.I32() : r.I64();
                case 0x32: case BITN: return r.U8() != 0;
                case 0x3E: case FLTN: return len == 4 ? r.F32() : r.F64();
                case 0x3D: case DATETIMEN:
                    if (len == 4) { int d = r.U16(); return Base1900.AddDays(d).AddMinutes(r.U16()); }
                    return Base1900.AddDays(r.I32()).AddMilliseconds(Math.Round(r.U32() / 0.3));
                case GUIDN: return new Guid(r.Bytes(16));
                case 0x28: return Date3(r);
                case 0x2A:
                    long v = 0;
                    for (int i = 0; i < len - 3; i++) v |= (long)r.U8() << (8 * i);
                    for (int i = c.Scale; i < 7; i++) v *= 10;
                    return Date3(r).AddTicks(v);
                default:   // DECIMALN, NUMERICN: sign byte, then the magnitude
                    bool pos = r.U8() == 1;
                    var m = new List<byte>(r.Bytes(len - 1)) { 0 };
                    decimal x = (decimal)new BigInteger(m.ToArray()) / (decimal)BigInteger.Pow(10, c.Scale);
                    return pos ? x : -x;
            }
        }

        static DateTime Date3(Rd r) { int d = r.U8() | r.U8() << 8 | r.U8() << 16; return new DateTime(1, 1, 1).AddDays(d); }

        static byte[] ReadPlp(Rd r)
        {
            if (r.I64() == -1) return null;
            var ms = new MemoryStream();
            for (int n = r.I32(); n != 0; n = r.I32()) ms.Write(r.Bytes(n), 0, n);
            return ms.ToArray();
        }

        public static long ToLong(object v)
        {
            if (v is bool) return (bool)v ? 1 : 0;
            if (v is string) return long.Parse(((string)v).Trim(), CultureInfo.InvariantCulture);
            if (v is double || v is float || v is decimal) return (long)Math.Truncate(Convert.ToDecimal(v));
            return Convert.ToInt64(v, CultureInfo.InvariantCulture);
        }

        public static Guid ToGuid(object v)
        {
            if (v is Guid) return (Guid)v;
            if (v is byte[]) return new Guid((byte[])v);
            return new Guid(Convert.ToString(v, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Builds the tokens of one answer; Finish clears DONE_MORE on its last DONE.</summary>
    class TokenWriter
    {
        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter w;
        long lastDone = -1;
        public int Dones;
        public TokenWriter() { w = new BinaryWriter(ms); }
        public long Mark { get { return ms.Length; } }
        public void Rewind(long mark) { ms.SetLength(mark); ms.Position = mark; if (lastDone >= mark) lastDone = -1; }

        public void U8(int v) { w.Write((byte)v); }
        public void U16(int v) { w.Write((ushort)v); }
        public void I32(int v) { w.Write(v); }
        public void I64(long v) { w.Write(v); }
        public void Bytes(byte[] b) { w.Write(b); }
        public void BStr(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsStr(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public byte[] Finish()
        {
            byte[] b = ms.ToArray();
            if (lastDone >= 0) b[lastDone + 1] &= 0xFE;
            return b;
        }

        /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF); DONE_MORE is set until Finish.</summary>
        public void Done(int token, int status, int curCmd, long count)
        {
            lastDone = ms.Length; Dones++;
            U8(token); U16(status | Tds.DONE_MORE); U16(curCmd); I64(count);
        }

        /// <summary>A token whose USHORT length follows its type byte.</summary>
        void Sized(int token, Action body)
        {
            U8(token);
            long at = ms.Length;
            U16(0); body();
            ms.Position = at; U16((int)(ms.Length - at - 2)); ms.Position = ms.Length;
        }

        public void Error(int number, string msg) { Sized(0xAA, () => { I32(number); U8(1); U8(16); UsStr(msg); BStr("SQLSTANDIN"); BStr(""); I32(1); }); }
        public void EnvChange(int type, string now, string was) { Sized(0xE3, () => { U8(type); BStr(now); BStr(was); }); }
        public void EnvCollation() { Sized(0xE3, () => { U8(7); U8(5); Bytes(Tds.Collation); U8(0); }); }
        public void LoginAck()
        {
            Sized(0xAD, () =>
            {
                U8(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });                  // TDS 7.4, high byte first
                BStr("Microsoft SQL Server"); Bytes(new byte[] { 14, 0, 0x03, 0xE8 }); // 14.0.1000
            });
        }

        public void ReturnStatus(int v) { U8(0x79); I32(v); }

        public void ColMetadata(List<Col> cols)
        {
            U8(0x81); U16(cols.Count);
            foreach (Col c in cols)
            {
                bool readOnly = c.Identity || c.Expression;
                I32(0);
                U16((c.Nullable ? 1 : 0) | (readOnly ? 0 : 0x08) | (c.Identity ? 0x10 : 0) | (c.Expression ? 0x20 : 0));
                int fixedType = Fixed(c);
                U8(fixedType != 0 ? fixedType : c.Type);
                if (fixedType != 0) { BStr(c.Name); continue; }
                switch (c.Type)
                {
                    case Tds.NVARCHAR: case Tds.VARCHAR: U16(c.Len < 0 ? 0xFFFF : c.Len); Bytes(Tds.Collation); break;
                    case Tds.VARBINARY: U16(c.Len < 0 ? 0xFFFF : c.Len); break;
                    case Tds.NTEXT: I32(0x7FFFFFFE); Bytes(Tds.Collation); U8(0); break;   // no table name parts
                    default: U8(c.Len); break;
                }
                BStr(c.Name);
            }
        }

        /// <summary>TABNAME and COLINFO: the base table and key of each column (SET NO_BROWSETABLE ON).</summary>
        public void KeyInfo(List<Col> cols)
        {
            var tables = cols.Where(c => c.BaseTable != null).Select(c => c.BaseTable).Distinct().ToList();
            Sized(0xA4, () => { foreach (string t in tables) { U8(1); UsStr(t); } });
            Sized(0xA5, () =>
            {
                for (int i = 0; i < cols.Count; i++)
                {
                    Col c = cols[i];
                    bool renamed = c.BaseTable != null && c.BaseColumn != null && !string.Equals(c.BaseColumn, c.Name, StringComparison.OrdinalIgnoreCase);
                    U8(i + 1); U8(tables.IndexOf(c.BaseTable) + 1);
                    U8((c.BaseTable == null ? 0x04 : 0) | (c.Key ? 0x08 : 0) | (renamed ? 0x20 : 0));   // expression, key, different name
                    if (renamed) BStr(c.BaseColumn);
                }
            });
        }

        /// <summary>NOT NULL numbers and dates go as fixed-length types (INT4, FLT8, ...), as SQL Server
        /// sends them; SqlClient reads no length byte for them.</summary>
        static int Fixed(Col c)
        {
            if (c.Nullable) return 0;
            if (c.Type == Tds.INTN) return c.Len == 1 ? 0x30 : c.Len == 2 ? 0x34 : c.Len == 4 ? 0x38 : 0x7F;
            return c.Type == Tds.BITN ? 0x32 : c.Type == Tds.FLTN ? 0x3E : c.Type == Tds.DATETIMEN ? 0x3D : 0;
        }

        public void Row(List<Col> cols, object[] vals)
        {
            U8(0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], vals[i]);
        }

        void Value(Col c, object v)
        {
            bool fixedLen = Fixed(c) != 0;
            if ((v == null || v is DBNull) && fixedLen) throw new SqlErr(515, "Column " + c.Name + " is NOT NULL but holds NULL.");
            if (v == null || v is DBNull)
            {
                if (c.Type != Tds.NVARCHAR && c.Type != Tds.VARCHAR && c.Type != Tds.VARBINARY) U8(0);
                else if (c.Len < 0) I64(-1); else U16(0xFFFF);
                return;
            }
            switch (c.Type)
            {
                case Tds.INTN:
                    long x = Tds.ToLong(v), max = c.Len == 8 ? long.MaxValue : (1L << (8 * c.Len - (c.Len == 1 ? 0 : 1))) - 1;
                    if (x > max || x < (c.Len == 1 ? 0 : -max - 1)) throw new SqlErr(8115, "Arithmetic overflow error converting expression to data type " + c.Decl + ".");
                    if (!fixedLen) U8(c.Len);
                    if (c.Len == 1) U8((int)x); else if (c.Len == 2) U16((int)x); else if (c.Len == 4) I32((int)x); else I64(x);
                    break;
                case Tds.BITN: if (!fixedLen) U8(1); U8(Tds.ToLong(v) != 0 ? 1 : 0); break;
                case Tds.FLTN: if (!fixedLen) U8(8); w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture)); break;
                case Tds.GUIDN: U8(16); Bytes(Tds.ToGuid(v).ToByteArray()); break;
                case Tds.DATETIMEN:   // days since 1900-01-01, then 1/300 s since midnight
                    DateTime d = Engine.ToDate(v);
                    long t = (long)Math.Round(d.TimeOfDay.Ticks / 10000.0 * 0.3), days = (d.Date - Tds.Base1900).Days;
                    if (t >= 300L * 86400) { days++; t = 0; }
                    if (!fixedLen) U8(8);
                    I32((int)days); I32((int)t);
                    break;
                case Tds.NTEXT:       // text pointer and timestamp, then the text
                    byte[] nt = Encoding.Unicode.GetBytes(Engine.ToText(v));
                    U8(16); Bytes(new byte[24]); I32(nt.Length); Bytes(nt);
                    break;
                default:
                    byte[] b = v as byte[] ?? (c.Type == Tds.VARCHAR ? Tds.Ansi : Encoding.Unicode).GetBytes(Engine.ToText(v));
                    if (c.Len >= 0) { U16(b.Length); Bytes(b); }
                    else { I64(b.Length); if (b.Length > 0) { I32(b.Length); Bytes(b); } I32(0); }   // PLP: one chunk, terminator
                    break;
            }
        }
    }

    /// <summary>One client connection: reads its messages and answers each one.</summary>
    class Session
    {
        readonly TcpClient client;
        readonly Engine engine;
        NetworkStream ns;
        int packetSize = 4096;
        public bool FmtOnly, NoBrowse;
        public string BulkTable;

        public Session(TcpClient client, Engine engine) { this.client = client; this.engine = engine; }

        public void Run()
        {
            try
            {
                ns = client.GetStream();
                byte type, status;
                for (byte[] m; (m = Read(out type, out status)) != null; )
                {
                    // Only these three fields are cleared on a reset; SQL Server's RESETCONNECTION
                    // also resets the rest of the session state, such as SET options and temporary
                    // tables.
                    if ((status & 0x18) != 0) { FmtOnly = NoBrowse = false; BulkTable = null; }   // RESETCONNECTION
                    var w = new TokenWriter();
                    switch (type)
                    {
                        case 0x12: Send(PreLogin(), 4); continue;
                        case 0x10: Login(m, w); break;
                        case 0x01:
                            var r = new Rd(m);
                            r.SkipAllHeaders();
                            string sql = r.Rest();
                            engine.Batch(sql, null, this, w, false);
                            break;
                        case 0x03: Rpc(m, w); break;
                        case 0x07: engine.BulkLoad(new Rd(m), this, w); break;
                        case 0x06: w.Done(0xFD, Tds.DONE_ATTN, 0, 0); break;
                        default:
                            w.Error(40000 + type, "The SQL Server stand-in does not take TDS message type 0x" + type.ToString("X2") + ".");
                            w.Done(0xFD, Tds.DONE_ERROR, 0, 0);
                            break;
                    }
                    Send(w.Finish(), 4);
                    if (type == 0x10) packetSize = loginPacketSize;
                }
            }
            catch (Exception) { }
            finally { client.Close(); }
        }

        byte[] Read(out byte type, out byte status)
        {
            var msg = new MemoryStream();
            var h = new byte[8];
            type = status = 0;
            while (true)
            {
                if (!Fill(h, 8)) return null;
                type = h[0]; status |= h[1];
                var body = new byte[((h[2] << 8) | h[3]) - 8];
                if (!Fill(body, body.Length)) return null;
                msg.Write(body, 0, body.Length);
                if ((h[1] & 1) != 0) return msg.ToArray();
            }
        }

        bool Fill(byte[] buf, int n)
        {
            for (int got = 0, k; got < n; got += k)
                if ((k = ns.Read(buf, got, n - got)) <= 0) return false;
            return true;
        }

        void Send(byte[] data, byte type)
        {
            int max = packetSize - 8, off = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off);
                var p = new byte[n + 8];
                p[0] = type; p[1] = (byte)(off + n >= data.Length ? 1 : 0);
                // Bytes 4 and 5 hold the SPID, which here is the same fixed value for every
                // session; SQL Server puts each session's own id there.
                p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[5] = 0x33; p[6] = id++;
                Buffer.BlockCopy(data, off, p, 8, n);
                ns.Write(p, 0, p.Length);
                off += n;
            } while (off < data.Length);
        }

        /// <summary>PRELOGIN answer: option table (id, offset, length), then VERSION 14.0.1000,
        /// ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT = 0 (instance ok), MARS = 0.</summary>
        static byte[] PreLogin()
        {
            return new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 14, 0, 0x03, 0xE8, 0, 0, 2, 0, 0 };
        }

        int loginPacketSize = 4096;

        /// <summary>LOGIN7: any user is accepted; the answer names the database and the packet size.</summary>
        void Login(byte[] m, TokenWriter w)
        {
            int size = BitConverter.ToInt32(m, 8);
            loginPacketSize = size >= 512 && size <= 32767 ? size : 4096;
            int dbOff = BitConverter.ToUInt16(m, 68), dbLen = BitConverter.ToUInt16(m, 70);
            string db = dbLen > 0 ? Encoding.Unicode.GetString(m, dbOff, 2 * dbLen) : "master";
            w.EnvChange(1, db, "master");
            w.EnvCollation();
            w.EnvChange(2, "us_english", "");
            w.LoginAck();
            // The old packet size is always given as 4096, whatever the client asked for before.
            w.EnvChange(4, loginPacketSize.ToString(CultureInfo.InvariantCulture), "4096");
            w.Done(0xFD, 0, 0, 0);
        }

        /// <summary>RPC requests: each call's name (or well-known id) and parameters go to the engine.</summary>
        void Rpc(byte[] m, TokenWriter w)
        {
            var r = new Rd(m);
            r.SkipAllHeaders();
            while (r.More)
            {
                int nameLen = r.U16();
                // Of the well-known procedure ids, only 10 (sp_executesql) is given a name; SQL
                // Server also maps the other ids, such as sp_prepare and sp_execute, to their
                // procedures.
                string proc = nameLen != 0xFFFF ? r.Str(nameLen) : r.U16() == 10 ? "sp_executesql" : "a procedure by id";
                r.U16();   // option flags
                var prms = new List<KeyValuePair<string, object>>();
                try
                {
                    while (r.More && r.Peek() != 0x80 && r.Peek() < 0xFE)
                    {
                        string name = r.BStr();
                        r.U8();   // status flags (output parameters are not answered)
                        Col ti = Tds.ReadTypeInfo(r);
                        prms.Add(new KeyValuePair<string, object>(name, Tds.ReadValue(r, ti)));
                    }
                }
                catch (SqlErr e) { w.Error(e.Number, e.Message); w.Done(0xFE, Tds.DONE_ERROR, 0, 0); return; }
                engine.Proc(proc, prms, this, w);
                if (r.More) r.U8();   // batch separator
            }
        }
    }
}
