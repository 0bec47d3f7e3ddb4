// Stand-in for SQL Server written for this project: the TDS 7.4 side (packets, PRELOGIN, LOGIN7, SQLBatch, RPC, transactions, tokens).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    /// An error to hand back to the client as an ERROR token.
    sealed class TdsError : Exception
    {
        public readonly int Number;
        public TdsError(int number, string message) : base(message) { Number = number; }
    }

    enum ColKind { Int, BigInt, Bit, Float, DateTime, Decimal, NVarChar, NVarCharMax, VarBinaryMax }

    sealed class Column
    {
        public string Name;
        public ColKind Kind;
        public int MaxChars;
        public byte Precision = 18, Scale;
    }

    /// One connection: reads request messages, answers them.
    sealed class TdsSession
    {
        readonly TcpClient client;
        readonly int spid;
        readonly string user, password;
        readonly SqliteBackend backend;
        Stream stream;
        int packetSize = 4096;
        SqlSession db;
        public static bool Trace; // --trace: each request on stderr

        public TdsSession(TcpClient client, int spid, string user, string password, SqliteBackend backend)
        {
            this.client = client; this.spid = spid; this.user = user; this.password = password; this.backend = backend;
        }

        public void Run()
        {
            try
            {
                client.NoDelay = true;
                stream = client.GetStream();
                while (true)
                {
                    int type, status;
                    byte[] msg = ReadMessage(out type, out status);
                    if (msg == null) return;
                    if (Trace) Console.Error.WriteLine("[" + spid + "] packet type 0x" + type.ToString("X2") + " status 0x" + status.ToString("X2") + " " + msg.Length + " bytes");
                    // The reset flag only rolls back an open transaction and nothing else of the
                    // session is reset, whereas SQL Server's connection reset also drops temporary
                    // tables and restores session settings.
                    if (db != null && (status & 0x08) != 0) db.Rollback(); // reset connection (pooled connection reused)
                    var w = new TokenWriter();
                    if (type == 0x12) { Send(PreloginReply()); continue; }
                    if (type == 0x10)
                    {
                        int requested = Login(msg, w);
                        Send(w.ToArray());
                        if (db == null) return;
                        if (requested >= 512 && requested <= 32767) packetSize = requested;
                        continue;
                    }
                    if (db == null) return; // nothing but PRELOGIN/LOGIN7 before login
                    Handle(type, msg, w);
                    Send(w.ToArray());
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (Exception e) { Console.Error.WriteLine("SqlServer stand-in: connection " + spid + ": " + e); }
            finally
            {
                if (db != null) db.Dispose();
                client.Close();
            }
        }

        void Handle(int type, byte[] msg, TokenWriter w)
        {
            var r = new TdsReader(msg);
            switch (type)
            {
                case 0x01: // SQLBatch
                    r.SkipAllHeaders();
                    string batch = r.Unicode((msg.Length - r.Pos) / 2);
                    if (Trace) Console.Error.WriteLine("[" + spid + "] " + Short(batch));
                    db.Run(batch, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), w);
                    break;
                case 0x03: // RPC
                    string sql;
                    Dictionary<string, object> ps;
                    try
                    {
                        ReadRpc(r, out sql, out ps);
                        if (Trace) foreach (var p in ps) Console.Error.WriteLine("[" + spid + "]   @" + p.Key + " = " + (p.Value == null ? "NULL" : p.Value.GetType().Name + " " + Short(Conv.ToText(p.Value))));
                    }
                    catch (Exception e) { w.Error(e is TdsError ? ((TdsError)e).Number : 50000, 16, e.Message); w.Done(0x02, 0, 0); return; }
                    if (Trace) Console.Error.WriteLine("[" + spid + "] " + Short(sql));
                    db.Run(sql, ps, w);
                    break;
                case 0x0E: // Transaction Manager request
                    r.SkipAllHeaders();
                    int request = r.UShort();
                    try
                    {
                        long id = db.TxId;
                        if (request == 5) { db.Begin(); w.EnvChange(8, BitConverter.GetBytes(db.TxId), new byte[0]); }
                        else if (request == 7) { db.Commit(); w.EnvChange(9, new byte[0], BitConverter.GetBytes(id)); }
                        else if (request == 8) { db.Rollback(); w.EnvChange(10, new byte[0], BitConverter.GetBytes(id)); }
                        else throw new TdsError(50000, "Transaction manager request " + request + " is not supported by the stand-in.");
                        w.Done(0, 0, 0);
                    }
                    catch (Exception e) { w.Error(e is TdsError ? ((TdsError)e).Number : 50000, 16, SqlSession.Message(e)); w.Done(0x02, 0, 0); }
                    break;
                case 0x06: // Attention
                    // Attention gets a DONE with the attention bit and nothing is cancelled, since
                    // the next message is read only after the previous reply has been sent in
                    // full; SQL Server stops the running batch.
                    w.Done(0x20, 0, 0);
                    break;
                default:
                    w.Error(50000, 16, "Packet type " + type + " is not supported by the stand-in.");
                    w.Done(0x02, 0, 0);
                    break;
            }
        }

        static string Short(string s) { return s.Length > 300 ? s.Substring(0, 300) + "..." : s; }

        /// sp_executesql: statement, declarations, then the values by name.
        static void ReadRpc(TdsReader r, out string sql, out Dictionary<string, object> ps)
        {
            r.SkipAllHeaders();
            int nameLen = r.UShort();
            // Only sp_executesql runs, given by name or by procedure id 10; any other procedure
            // fails with 2812, where SQL Server would run it.
            string proc = nameLen == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "?") : r.Unicode(nameLen);
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                throw new TdsError(2812, "Could not find stored procedure '" + proc + "' (the stand-in runs only sp_executesql).");
            r.UShort(); // option flags
            ps = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            sql = null;
            for (int n = 0; !r.End; n++)
            {
                if (r.Peek == 0xFF || r.Peek == 0x80) throw new TdsError(50000, "Batched RPC requests are not supported by the stand-in.");
                string name = r.Unicode(r.Byte());
                r.Byte(); // status flags (by-ref output values are not sent back)
                object value = r.TypedValue();
                // The second parameter, the declaration list, is read and dropped, so each value
                // keeps the type the client sent, whereas SQL Server converts it to the declared
                // type.
                if (n == 0) sql = value as string;
                else if (n > 1) ps[name.TrimStart('@')] = value;
            }
            if (sql == null) throw new TdsError(50000, "sp_executesql without a statement.");
        }

        int Login(byte[] m, TokenWriter w)
        {
            Func<int, int> u16 = at => m[at] | m[at + 1] << 8;
            Func<int, string> str = at => Encoding.Unicode.GetString(m, u16(at), u16(at + 2) * 2);
            int requestedPacketSize = BitConverter.ToInt32(m, 8);
            string loginUser = str(40), database = str(68);
            var pw = new byte[u16(46) * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                int b = m[u16(44) + i] ^ 0xA5;
                pw[i] = (byte)((b << 4 | b >> 4) & 0xFF);
            }
            // Only the one user and password given to the constructor may log in, and the
            // requested database name is echoed back unchecked; SQL Server refuses a login to a
            // database that does not exist.
            if (!loginUser.Equals(user, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(pw) != password)
            {
                w.Error(18456, 14, "Login failed for user '" + loginUser + "'.");
                w.Done(0x02, 0, 0);
                return 0;
            }
            db = backend.Open();
            w.EnvChange(1, database.Length > 0 ? database : "master", "master");
            w.EnvChange(7, TokenWriter.Collation, new byte[0]);
            w.LoginAck();
            int size = requestedPacketSize >= 512 && requestedPacketSize <= 32767 ? requestedPacketSize : packetSize;
            w.EnvChange(4, size.ToString(CultureInfo.InvariantCulture), packetSize.ToString(CultureInfo.InvariantCulture));
            w.Done(0, 0, 0);
            return size;
        }

        /// <summary>
        /// ENCRYPTION 2 tells the client that encryption is not supported, so the session runs
        /// unencrypted and a client that requires encryption cannot connect, whereas SQL Server can
        /// negotiate TLS.
        /// </summary>
        static byte[] PreloginReply()
        {
            // VERSION, ENCRYPTION = 2 (not supported), INSTOPT, THREADID (empty), MARS off
            var options = new[] { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            var ms = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                ms.Write(new[] { (byte)i, (byte)(offset >> 8), (byte)offset, (byte)(options[i].Length >> 8), (byte)options[i].Length }, 0, 5);
                offset += options[i].Length;
            }
            ms.WriteByte(0xFF);
            foreach (var o in options) ms.Write(o, 0, o.Length);
            return ms.ToArray();
        }

        byte[] ReadMessage(out int type, out int status)
        {
            var body = new MemoryStream();
            var header = new byte[8];
            type = status = 0;
            int last;
            do
            {
                if (!ReadFull(header)) return null;
                type = header[0];
                last = header[1];
                status |= last;
                int len = header[2] << 8 | header[3];
                if (len < 8) throw new IOException("bad TDS packet length");
                var data = new byte[len - 8];
                if (!ReadFull(data)) return null;
                body.Write(data, 0, data.Length);
            } while ((last & 0x01) == 0);
            return body.ToArray();
        }

        bool ReadFull(byte[] buf)
        {
            for (int got = 0; got < buf.Length;)
            {
                int n = stream.Read(buf, got, buf.Length - got);
                if (n <= 0) return false;
                got += n;
            }
            return true;
        }

        void Send(byte[] data)
        {
            var ms = new MemoryStream();
            int max = packetSize - 8, off = 0, id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off), len = n + 8;
                bool last = off + n == data.Length;
                ms.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)(len >> 8), (byte)len, (byte)(spid >> 8), (byte)spid, (byte)id++, 0 }, 0, 8);
                ms.Write(data, off, n);
                off += n;
            } while (off < data.Length);
            ms.WriteTo(stream);
            stream.Flush();
        }
    }

    /// Reads the little-endian fields of a request message.
    sealed class TdsReader
    {
        readonly byte[] b;
        public int Pos;
        public TdsReader(byte[] b) { this.b = b; }
        public bool End { get { return Pos >= b.Length; } }
        public int Peek { get { return b[Pos]; } }
        public int Byte() { return b[Pos++]; }
        public int UShort() { int v = b[Pos] | b[Pos + 1] << 8; Pos += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(b, Pos); Pos += 4; return v; }
        public long Long() { long v = BitConverter.ToInt64(b, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(b, Pos, r, 0, n); Pos += n; return r; }
        public string Unicode(int chars) { string s = Encoding.Unicode.GetString(b, Pos, chars * 2); Pos += chars * 2; return s; }

        public void SkipAllHeaders()
        {
            int total = BitConverter.ToInt32(b, Pos);
            if (total >= 4 && total <= b.Length - Pos) Pos += total;
        }

        static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1), Epoch1 = new DateTime(1, 1, 1);

        /// TYPE_INFO followed by a value, as in an RPC parameter. Returns null for NULL.
        public object TypedValue()
        {
            int t = Byte();
            switch (t)
            {
                case 0x1F: return null; // NULLTYPE (SqlClient sends the nullable types below, never the fixed-length ones)
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24: // INTN, BITN, FLTN, DATETIMN, MONEYN, GUID
                {
                    Byte(); // max length
                    int len = Byte();
                    if (len == 0) return null;
                    switch (t)
                    {
                        case 0x26: return len == 1 ? Byte() : len == 2 ? (short)UShort() : len == 4 ? Int() : Long();
                        case 0x68: return Byte() != 0;
                        case 0x6D: return len == 4 ? (double)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.Int64BitsToDouble(Long());
                        case 0x6F: return OldDateTime(len);
                        case 0x6E: return len == 4 ? Int() / 10000m : ((long)Int() << 32 | (uint)Int()) / 10000m;
                        default: return new Guid(Bytes(16));
                    }
                }
                case 0x6A: case 0x6C: // DECIMALN, NUMERICN
                {
                    Byte(); Byte(); int scale = Byte();
                    int len = Byte();
                    if (len == 0) return null;
                    bool positive = Byte() == 1;
                    byte[] m = Bytes(len - 1), mag = new byte[16];
                    Buffer.BlockCopy(m, 0, mag, 0, m.Length);
                    // Values whose magnitude needs more than 96 bits are rejected with 8115,
                    // whereas SQL Server accepts decimals of up to 38 digits.
                    if (BitConverter.ToInt32(mag, 12) != 0) throw new TdsError(8115, "Decimal parameter too large for the stand-in.");
                    return new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), !positive, (byte)scale);
                }
                case 0x28: // DATE
                    return Byte() == 0 ? (object)null : Epoch1.AddDays(Int24());
                case 0x29: case 0x2A: case 0x2B: // TIME, DATETIME2, DATETIMEOFFSET
                {
                    int scale = Byte(), len = Byte();
                    if (len == 0) return null;
                    int timeLen = len - (t == 0x29 ? 0 : t == 0x2A ? 3 : 5);
                    var tb = new byte[8];
                    Buffer.BlockCopy(Bytes(timeLen), 0, tb, 0, timeLen);
                    long ticks = BitConverter.ToInt64(tb, 0);
                    for (int i = scale; i < 7; i++) ticks *= 10;
                    if (t == 0x29) return new TimeSpan(ticks);
                    DateTime dt = Epoch1.AddDays(Int24()).AddTicks(ticks);
                    if (t == 0x2A) return dt;
                    return new DateTimeOffset(dt, TimeSpan.Zero).ToOffset(TimeSpan.FromMinutes((short)UShort()));
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: // (N)VARCHAR, (N)CHAR, VARBINARY, BINARY
                {
                    int max = UShort();
                    if (t != 0xA5 && t != 0xAD) Bytes(5); // collation
                    byte[] data;
                    if (max == 0xFFFF) data = Plp();
                    else { int len = UShort(); data = len == 0xFFFF ? null : Bytes(len); }
                    return Decode(t, data);
                }
                case 0x63: case 0x23: case 0x22: // NTEXT, TEXT, IMAGE
                {
                    Int();
                    if (t != 0x22) Bytes(5);
                    int len = Int();
                    return Decode(t, len == -1 ? null : Bytes(len));
                }
                default:
                    throw new TdsError(50000, "Parameter type 0x" + t.ToString("X2") + " is not supported by the stand-in.");
            }
        }

        int Int24() { int v = b[Pos] | b[Pos + 1] << 8 | b[Pos + 2] << 16; Pos += 3; return v; }

        DateTime OldDateTime(int len)
        {
            if (len == 4) return Epoch1900.AddDays(UShort()).AddMinutes(UShort());
            int days = Int();
            long ticks = (uint)Int();
            return Epoch1900.AddDays(days).AddTicks(ticks * TimeSpan.TicksPerSecond / 300);
        }

        byte[] Plp()
        {
            if (Long() == -1) return null;
            var ms = new MemoryStream();
            for (int n = Int(); n != 0; n = Int()) ms.Write(Bytes(n), 0, n);
            return ms.ToArray();
        }

        static object Decode(int type, byte[] data)
        {
            if (data == null) return null;
            if (type == 0xE7 || type == 0xEF || type == 0x63) return Encoding.Unicode.GetString(data);
            if (type == 0xA5 || type == 0xAD || type == 0x22) return data;
            // CHAR, VARCHAR and TEXT bytes are decoded as code page 1252, falling back to Latin-1,
            // whatever collation came with them; SQL Server uses the collation's code page.
            try { return Encoding.GetEncoding(1252).GetString(data); }
            catch (NotSupportedException) { return Encoding.GetEncoding(28591).GetString(data); }
        }
    }

    /// Builds a reply: a stream of tokens.
    sealed class TokenWriter
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly MemoryStream ms = new MemoryStream();
        long lastDone = -1;

        public void Byte(int v) { ms.WriteByte((byte)v); }
        public void Bytes(byte[] v) { ms.Write(v, 0, v.Length); }
        public void UShort(int v) { Byte(v); Byte(v >> 8); }
        public void Int(int v) { UShort(v); UShort(v >> 16); }
        public void Long(long v) { Int((int)v); Int((int)(v >> 32)); }
        public void BVarChar(string s) { if (s.Length > 255) s = s.Substring(0, 255); Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public long Mark { get { return ms.Position; } }
        public void Rewind(long mark, long done) { ms.SetLength(mark); ms.Position = mark; lastDone = done; }
        public long LastDone { get { return lastDone; } }

        long Begin(int token) { Byte(token); UShort(0); return ms.Position; }
        void End(long start)
        {
            long end = ms.Position;
            ms.Position = start - 2;
            UShort((int)(end - start));
            ms.Position = end;
        }

        public void EnvChange(int type, byte[] newValue, byte[] oldValue)
        {
            long s = Begin(0xE3);
            Byte(type); Byte(newValue.Length); Bytes(newValue); Byte(oldValue.Length); Bytes(oldValue);
            End(s);
        }

        public void EnvChange(int type, string newValue, string oldValue)
        {
            long s = Begin(0xE3);
            Byte(type); BVarChar(newValue); BVarChar(oldValue);
            End(s);
        }

        public void LoginAck()
        {
            long s = Begin(0xAD);
            Byte(1); Bytes(new byte[] { 0x74, 0, 0, 4 }); BVarChar("Microsoft SQL Server"); Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            End(s);
        }

        public void Error(int number, int severity, string message)
        {
            if (message.Length > 4000) message = message.Substring(0, 4000);
            long s = Begin(0xAA);
            Int(number); Byte(1); Byte(severity); UsVarChar(message); BVarChar("SqlServerStandIn"); BVarChar(""); Int(1);
            End(s);
        }

        /// status: 0x01 more, 0x02 error, 0x10 count valid, 0x20 attention; the last DONE loses 0x01 in ToArray.
        public void Done(int status, int command, long count)
        {
            Byte(0xFD);
            lastDone = ms.Position;
            UShort(status); UShort(command); Long(count);
        }

        public byte[] ToArray()
        {
            byte[] b = ms.ToArray();
            if (lastDone >= 0) b[lastDone] &= 0xFE;
            return b;
        }

        public void ColMetadata(IList<Column> cols)
        {
            Byte(0x81); UShort(cols.Count);
            foreach (var c in cols)
            {
                Int(0); UShort(0x0001); // user type, flags: nullable
                switch (c.Kind)
                {
                    case ColKind.Int: Byte(0x26); Byte(4); break;
                    case ColKind.BigInt: Byte(0x26); Byte(8); break;
                    case ColKind.Bit: Byte(0x68); Byte(1); break;
                    case ColKind.Float: Byte(0x6D); Byte(8); break;
                    case ColKind.DateTime: Byte(0x6F); Byte(8); break;
                    case ColKind.Decimal: Byte(0x6A); Byte(17); Byte(c.Precision); Byte(c.Scale); break;
                    case ColKind.NVarChar: Byte(0xE7); UShort(c.MaxChars * 2); Bytes(Collation); break;
                    case ColKind.NVarCharMax: Byte(0xE7); UShort(0xFFFF); Bytes(Collation); break;
                    case ColKind.VarBinaryMax: Byte(0xA5); UShort(0xFFFF); break;
                }
                BVarChar(c.Name);
            }
        }

        public void Row(IList<Column> cols, object[] values)
        {
            Byte(0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], values[i]);
        }

        void Value(Column c, object v)
        {
            bool isNull = v == null || v is DBNull;
            if (isNull && c.Kind <= ColKind.Decimal) { Byte(0); return; }
            switch (c.Kind)
            {
                case ColKind.Int: Byte(4); Int(checked((int)Conv.ToLong(v))); break;
                case ColKind.BigInt: Byte(8); Long(Conv.ToLong(v)); break;
                case ColKind.Bit: Byte(1); Byte(Conv.ToLong(v) != 0 ? 1 : 0); break;
                case ColKind.Float: Byte(8); Long(BitConverter.DoubleToInt64Bits(Conv.ToDouble(v))); break;
                case ColKind.DateTime:
                {
                    DateTime d = Conv.ToDate(v);
                    int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                    long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (ticks >= 300L * 86400) { days++; ticks -= 300L * 86400; }
                    Byte(8); Int(days); Int((int)ticks);
                    break;
                }
                case ColKind.Decimal:
                {
                    decimal m = Math.Round(Conv.ToDecimal(v), c.Scale, MidpointRounding.AwayFromZero), scaled = Math.Abs(m);
                    for (int i = 0; i < c.Scale; i++) scaled *= 10;
                    int[] bits = decimal.GetBits(decimal.Truncate(scaled));
                    Byte(17); Byte(m < 0 ? 0 : 1); Int(bits[0]); Int(bits[1]); Int(bits[2]); Int(0);
                    break;
                }
                case ColKind.NVarChar:
                    if (isNull) UShort(0xFFFF);
                    else { byte[] b = Encoding.Unicode.GetBytes(Conv.ToText(v)); UShort(b.Length); Bytes(b); }
                    break;
                case ColKind.NVarCharMax: Plp(isNull ? null : Encoding.Unicode.GetBytes(Conv.ToText(v))); break;
                case ColKind.VarBinaryMax: Plp(isNull ? null : v as byte[] ?? Encoding.UTF8.GetBytes(Conv.ToText(v))); break;
            }
        }

        void Plp(byte[] b)
        {
            if (b == null) { Long(-1); return; }
            Long(b.Length);
            if (b.Length > 0) { Int(b.Length); Bytes(b); }
            Int(0);
        }
    }
}
