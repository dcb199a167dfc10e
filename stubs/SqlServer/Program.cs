// Stand-in for SQL Server: answers SqlClient in TDS on 127.0.0.1 and hands each batch and procedure call on to PostgreSQL.
// Usage: SqlServer PORT "NPGSQL CONNECTION STRING"
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new TdsSession(client, args[1]).Run());
}

class TdsSession(TcpClient client, string pgConnection)
{
    const int PacketSize = 4096;
    readonly Stream stream = client.GetStream();
    NpgsqlConnection db;

    public void Run()
    {
        try
        {
            using (client)
            using (db = new NpgsqlConnection(pgConnection))
            {
                db.Open();
                while (true)
                {
                    byte[] message = Read(out byte type);
                    if (message == null) return;
                    var w = new Tokens();
                    if (type == 0x12) { Send(PreLogin()); continue; }
                    // The LOGIN7 body is not read, so any user name and password get in and the
                    // session always reports database master; SQL Server checks the login and
                    // switches to the database it names.
                    if (type == 0x10) w.Login();
                    else if (type == 0x01) Batch(w, new NpgsqlCommand(Dialect.Translate(Encoding.Unicode.GetString(message, BitConverter.ToInt32(message, 0), message.Length - BitConverter.ToInt32(message, 0))), db), 0xFD);
                    else if (type == 0x03) Rpc(w, message);
                    else if (type == 0x06) w.Done(0xFD, 0x20, 0, 0);
                    else continue;
                    Send(w.ToArray());
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
    }

    byte[] Read(out byte type)
    {
        type = 0;
        var body = new MemoryStream();
        var header = new byte[8];
        do
        {
            if (!Fill(header)) return null;
            type = header[0];
            var part = new byte[(header[2] << 8 | header[3]) - 8];
            if (!Fill(part)) return null;
            body.Write(part);
        } while ((header[1] & 1) == 0);
        return body.ToArray();
    }

    bool Fill(byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
        return true;
    }

    void Send(byte[] payload)
    {
        int offset = 0;
        byte id = 1;
        do
        {
            int length = Math.Min(PacketSize - 8, payload.Length - offset);
            bool last = offset + length == payload.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0 });
            stream.Write(payload, offset, length);
            offset += length;
        } while (offset < payload.Length);
        stream.Flush();
    }

    // VERSION, ENCRYPTION (NOT_SUP: no TLS), INSTOPT, MARS.
    static byte[] PreLogin() => new byte[] {
        0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
        11, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00 };

    // A batch (DONE) or sp_executesql's statement (DONEINPROC, then DONEPROC).
    void Batch(Tokens w, NpgsqlCommand cmd, byte doneToken)
    {
        try
        {
            using (cmd)
            using (var reader = cmd.ExecuteReader())
            {
                do
                    if (reader.FieldCount > 0) w.ResultSet(reader, doneToken == 0xFD ? (byte)0xFD : (byte)0xFF);
                while (reader.NextResult());
                w.Done(doneToken, 0x10, 0, Math.Max(reader.RecordsAffected, 0));
            }
        }
        catch (Exception e) when (e is PostgresException || e is NpgsqlException || e is InvalidCastException)
        {
            w.Error(e.Message);
            w.Done(doneToken, 0x02, 0, 0);
        }
    }

    static NpgsqlParameter Unknown(object value) => new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = value == null ? DBNull.Value
        : value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) };

    // A procedure is a PostgreSQL function called with named arguments. Its result columns: refcursors are
    // fetched as result sets, a column named like an output parameter answers it, the rest is a result set.
    void Rpc(Tokens w, byte[] message)
    {
        var r = new RpcReader(message);
        string name = r.ProcedureName();
        if (name == "sp_10") // sp_executesql: statement, declarations, then the named values
        {
            string statement = (string)r.Parameter().Item3;
            r.Parameter();
            var names = new List<string>();
            var command = new NpgsqlCommand { Connection = db };
            while (r.More)
            {
                var (parameter, _, value) = r.Parameter();
                names.Add(parameter);
                command.Parameters.Add(Unknown(value));
            }
            command.CommandText = Dialect.Translate(statement, names);
            Batch(w, command, 0xFE);
            return;
        }
        var inputs = new List<string>();
        var outputs = new List<string>();
        using var cmd = new NpgsqlCommand { Connection = db };
        while (r.More)
        {
            var (parameter, output, value) = r.Parameter();
            if (output) { outputs.Add(parameter); continue; }
            inputs.Add("\"" + parameter.TrimStart('@').ToLowerInvariant() + "\" => $" + (inputs.Count + 1));
            cmd.Parameters.Add(Unknown(value));
        }
        cmd.CommandText = "select * from \"" + Regex.Replace(name, @"[\[\]]|^dbo\.", "").ToLowerInvariant() + "\"(" + string.Join(", ", inputs) + ")";
        using var transaction = db.BeginTransaction();
        try
        {
            var cursors = new List<string>();
            var answers = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            using (var reader = cmd.ExecuteReader())
            {
                var plain = new List<int>();
                for (int i = 0; i < reader.FieldCount; i++)
                    if (reader.GetDataTypeName(i) != "refcursor" && reader.GetDataTypeName(i) != "void" && !outputs.Contains("@" + reader.GetName(i), StringComparer.OrdinalIgnoreCase))
                        plain.Add(i);
                w.ResultSet(reader, 0xFF, plain, row =>
                {
                    for (int i = 0; i < row.Length; i++)
                        if (reader.GetDataTypeName(i) == "refcursor") { if (row[i] is string c) cursors.Add(c); }
                        else answers[reader.GetName(i)] = row[i];
                });
            }
            foreach (var cursor in cursors)
            {
                using var fetch = new NpgsqlCommand("fetch all from \"" + cursor.Replace("\"", "\"\"") + "\"", db, transaction);
                using var reader = fetch.ExecuteReader();
                w.ResultSet(reader, 0xFF);
            }
            transaction.Commit();
            w.ReturnStatus();
            for (int i = 0; i < outputs.Count; i++)
                w.ReturnValue(i, outputs[i], answers.GetValueOrDefault(outputs[i].TrimStart('@')));
            w.Done(0xFE, 0, 0, 0);
        }
        catch (Exception e) when (e is PostgresException || e is NpgsqlException || e is InvalidCastException)
        {
            transaction.Rollback();
            w.Error(e.Message);
            w.Done(0xFE, 0x02, 0, 0);
        }
    }
}

static class Dialect
{
    // T-SQL the pages send, in PostgreSQL's words; string literals are left alone.
    public static string Translate(string sql, List<string> parameters = null)
    {
        var parts = Regex.Split(sql, "('(?:[^']|'')*')");
        string limit = null;
        for (int i = 0; i < parts.Length; i += 2)
        {
            string s = Regex.Replace(parts[i], @"\[([^\]]+)\]", m => "\"" + m.Groups[1].Value.ToLowerInvariant() + "\"");
            s = Regex.Replace(s, @"\bdbo\.", "", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bselect\s+top\s+(\d+)\s", m => { limit = m.Groups[1].Value; return "select "; }, RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bconvert\s*\(\s*varchar\s*,\s*([^,()]+?)\s*,\s*106\s*\)", "to_char($1, 'DD Mon YYYY')", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\)\s+(?!(?:end|desc|asc|from|as|and|or|then|else)\b)(\w+)(?=\s*(?:,|$|from\b))", ") as $1", RegexOptions.IgnoreCase);
            if (parameters != null)
                s = Regex.Replace(s, @"@\w+", m => parameters.FindIndex(p => p.Equals(m.Value, StringComparison.OrdinalIgnoreCase)) is int n and >= 0 ? "$" + (n + 1) : m.Value);
            parts[i] = s;
        }
        return string.Concat(parts) + (limit == null ? "" : " limit " + limit);
    }
}

// Parameters of an RPC request: name, output flag and value, after the ALL_HEADERS block.
class RpcReader(byte[] m)
{
    int p = BitConverter.ToInt32(m, 0);
    public bool More => p < m.Length;
    byte B() => m[p++];
    int U16() { p += 2; return BitConverter.ToUInt16(m, p - 2); }
    string Text(int bytes, Encoding e) { p += bytes; return e.GetString(m, p - bytes, bytes); }

    public string ProcedureName()
    {
        int length = U16();
        string name = length == 0xFFFF ? "sp_" + U16() : Text(length * 2, Encoding.Unicode);
        U16();
        return name;
    }

    public (string, bool, object) Parameter()
    {
        string name = Text(B() * 2, Encoding.Unicode);
        bool output = (B() & 1) != 0;
        return (name, output, Value());
    }

    object Value()
    {
        byte type = B();
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
                {
                    B();
                    int n = B();
                    if (n == 0) return null;
                    p += n;
                    if (type == 0x6D) return n == 4 ? BitConverter.ToSingle(m, p - 4) : BitConverter.ToDouble(m, p - 8);
                    if (type == 0x6F)
                        return n == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(m, p - 4)).AddMinutes(BitConverter.ToUInt16(m, p - 2))
                            : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(m, p - 8)).AddTicks((long)Math.Round(BitConverter.ToUInt32(m, p - 4) * (10000000 / 300.0)));
                    if (type == 0x6E) return (n == 4 ? BitConverter.ToInt32(m, p - 4) : ((long)BitConverter.ToInt32(m, p - 8) << 32 | BitConverter.ToUInt32(m, p - 4))) / 10000m;
                    if (type == 0x24) return new Guid(m.AsSpan(p - 16, 16));
                    long v = 0;
                    for (int i = n - 1; i >= 0; i--) v = v << 8 | m[p - n + i];
                    return type == 0x68 ? v != 0 : n == 8 ? v : n == 1 ? v : (object)(int)(n == 2 ? (short)v : (int)v);
                }
            case 0x6A: case 0x6C:
                {
                    B(); B();
                    int scale = B(), n = B();
                    if (n == 0) return null;
                    bool positive = B() == 1;
                    var magnitude = new BigInteger(m.AsSpan(p, n - 1), isUnsigned: true);
                    p += n - 1;
                    decimal d = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
                    return positive ? d : -d;
                }
            case 0x28:
                {
                    if (B() == 0) return null;
                    p += 3;
                    return new DateTime(1, 1, 1).AddDays(m[p - 3] | m[p - 2] << 8 | m[p - 1] << 16);
                }
            case 0x2A:
                {
                    int scale = B(), n = B();
                    if (n == 0) return null;
                    long time = 0;
                    for (int i = n - 4; i >= 0; i--) time = time << 8 | m[p + i];
                    p += n;
                    return new DateTime(1, 1, 1).AddDays(m[p - 3] | m[p - 2] << 8 | m[p - 1] << 16).AddTicks(time * (long)Math.Pow(10, 7 - scale));
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = U16();
                    bool unicode = type == 0xE7 || type == 0xEF, binary = type == 0xA5 || type == 0xAD;
                    if (!binary) p += 5;
                    byte[] data;
                    if (max == 0xFFFF)
                    {
                        long total = BitConverter.ToInt64(m, p);
                        p += 8;
                        if (total == -1) return null;
                        var all = new MemoryStream();
                        for (int n; (n = BitConverter.ToInt32(m, (p += 4) - 4)) != 0; p += n) all.Write(m, p, n);
                        data = all.ToArray();
                    }
                    else
                    {
                        int n = U16();
                        if (n == 0xFFFF) return null;
                        data = m[p..(p + n)];
                        p += n;
                    }
                    return binary ? data : (unicode ? Encoding.Unicode : Encoding.Latin1).GetString(data);
                }
            default:
                // A parameter type outside these cases throws past Rpc's filter to Run, which logs
                // it and closes the connection, whereas SQL Server accepts every TDS parameter
                // type.
                throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
        }
    }
}

// The token stream of one response.
class Tokens
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly MemoryStream s = new MemoryStream();
    readonly BinaryWriter w;
    public Tokens() { w = new BinaryWriter(s, Encoding.Unicode); }
    public byte[] ToArray() => s.ToArray();

    void BVarchar(string text) { w.Write((byte)text.Length); w.Write(Encoding.Unicode.GetBytes(text)); }

    void EnvChange(byte type, byte[] value)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(value.Length + 2));
        w.Write(type);
        w.Write(value);
        w.Write((byte)0);
    }

    public void Login()
    {
        EnvChange(1, [6, .. Encoding.Unicode.GetBytes("master")]);
        EnvChange(7, [5, .. Collation]);
        string program = "SQL Server stand-in";
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        BVarchar(program);
        w.Write(new byte[] { 11, 0, 0, 0 });
        Done(0xFD, 0, 0, 0);
    }

    public void Done(byte token, ushort status, ushort command, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write(command);
        w.Write(rows);
    }

    public void Error(string message)
    {
        var body = new MemoryStream();
        var b = new BinaryWriter(body);
        b.Write(50000);
        b.Write((byte)1);
        b.Write((byte)16);
        b.Write((ushort)message.Length);
        b.Write(Encoding.Unicode.GetBytes(message));
        b.Write((byte)0);
        b.Write((byte)0);
        b.Write(1);
        w.Write((byte)0xAA);
        w.Write((ushort)body.Length);
        w.Write(body.ToArray());
    }

    /// <summary>
    /// The return status is always 0; SQL Server sends the value of the procedure's RETURN
    /// statement.
    /// </summary>
    public void ReturnStatus() { w.Write((byte)0x79); w.Write(0); }

    public void ReturnValue(int ordinal, string name, object value)
    {
        w.Write((byte)0xAC);
        w.Write((ushort)ordinal);
        BVarchar(name);
        w.Write((byte)1);
        var column = new Column(typeof(string), 0);
        column.Metadata(w);
        column.Write(w, value);
    }

    public void ResultSet(NpgsqlDataReader reader, byte doneToken, List<int> only = null, Action<object[]> each = null)
    {
        only ??= Enumerable.Range(0, reader.FieldCount).ToList();
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            for (int i = 0; i < row.Length; i++)
                row[i] = reader.IsDBNull(i) ? null : reader.GetFieldType(i) == typeof(DateTime) ? reader.GetDateTime(i) : reader.GetValue(i);
            rows.Add(row);
            each?.Invoke(row);
        }
        if (only.Count == 0) return;
        var columns = only.Select(i => new Column(reader.GetFieldType(i),
            rows.Select(r => r[i] is decimal d ? d.Scale : 0).DefaultIfEmpty(0).Max())).ToList();
        w.Write((byte)0x81);
        w.Write((ushort)only.Count);
        for (int c = 0; c < only.Count; c++)
        {
            columns[c].Metadata(w);
            BVarchar(reader.GetName(only[c]));
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int c = 0; c < only.Count; c++) columns[c].Write(w, row[only[c]]);
        }
        Done(doneToken, 0x11, 0xC1, rows.Count);
    }

    // One column's TDS type: INTN, FLTN, BITN, DECIMALN, DATETIMN or NVARCHAR(MAX).
    class Column(Type type, int scale)
    {
        /// <summary>
        /// Strings and any type not listed here, GUIDs included, go out as NVARCHAR(MAX) text, as
        /// do all output parameters, and every date goes out as DATETIME. So SqlClient sees these
        /// types rather than the declared column types SQL Server would report.
        /// </summary>
        readonly byte tds = type == typeof(int) || type == typeof(long) || type == typeof(short) ? (byte)0x26
            : type == typeof(double) || type == typeof(float) ? (byte)0x6D : type == typeof(bool) ? (byte)0x68
            : type == typeof(decimal) ? (byte)0x6A : type == typeof(DateTime) ? (byte)0x6F : (byte)0xE7;
        int Size => tds == 0x26 ? (type == typeof(long) ? 8 : 4) : tds == 0x6D || tds == 0x6F ? 8 : tds == 0x68 ? 1 : 17;

        public void Metadata(BinaryWriter w)
        {
            w.Write(0);
            w.Write((ushort)1);
            w.Write(tds);
            if (tds == 0xE7) { w.Write((ushort)0xFFFF); w.Write(Collation); return; }
            w.Write((byte)Size);
            // Decimals always declare precision 38, with the largest scale found in the rows,
            // where SQL Server sends the column's declared precision and scale.
            if (tds == 0x6A) { w.Write((byte)38); w.Write((byte)scale); }
        }

        public void Write(BinaryWriter w, object value)
        {
            if (tds == 0xE7)
            {
                if (value == null) { w.Write(-1L); return; }
                string text = value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                byte[] bytes = Encoding.Unicode.GetBytes(text);
                w.Write((long)bytes.Length);
                if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
                w.Write(0);
                return;
            }
            if (value == null) { w.Write((byte)0); return; }
            w.Write((byte)Size);
            if (tds == 0x26) { if (Size == 8) w.Write(Convert.ToInt64(value)); else w.Write(Convert.ToInt32(value)); }
            else if (tds == 0x6D) w.Write(Convert.ToDouble(value));
            else if (tds == 0x68) w.Write((bool)value ? (byte)1 : (byte)0);
            else if (tds == 0x6F)
            {
                var date = (DateTime)value;
                w.Write((date.Date - new DateTime(1900, 1, 1)).Days);
                w.Write((uint)Math.Round(date.TimeOfDay.Ticks / (10000000 / 300.0)));
            }
            else
            {
                decimal d = (decimal)value;
                w.Write((byte)(d < 0 ? 0 : 1));
                int[] bits = decimal.GetBits(d);
                var magnitude = (new BigInteger((uint)bits[2]) << 64 | new BigInteger((uint)bits[1]) << 32 | (uint)bits[0]) * BigInteger.Pow(10, scale - d.Scale);
                var bytes = new byte[16];
                magnitude.TryWriteBytes(bytes, out _, isUnsigned: true);
                w.Write(bytes);
            }
        }
    }
}
