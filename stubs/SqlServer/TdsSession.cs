// Stand-in for Microsoft SQL Server: one client connection speaking TDS 7.4 (PRELOGIN without
// encryption, LOGIN7 with a SQL Server login, SQL batches, sp_executesql, transactions, attention),
// running the statements on the catalog's SQLite file.
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

class TdsSession
{
    /// <summary>
    /// In this stub the packet size is fixed at 4096 and reported as both the old and the new value
    /// at login, whereas SQL Server takes up the size the client asks for in LOGIN7.
    /// </summary>
    const int PacketSize = 4096;
    // Latin1_General CI AS with sort id 52 (SQL_Latin1_General_CP1_CI_AS), code page 1252.
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly NetworkStream stream;
    readonly Settings settings;
    SqliteConnection db;
    readonly MemoryStream output = new MemoryStream();
    long transactionId;

    public TdsSession(TcpClient client, Settings settings)
    {
        stream = client.GetStream();
        this.settings = settings;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, message) = ReadMessage();
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: if (!Login(message)) return; break;
                    case 0x01: Batch(message); break;
                    case 0x03: Rpc(message); break;
                    case 0x0E: TransactionRequest(message); break;
                    case 0x06: Done(0xFD, 0x20, 0); Flush(); break;
                    default: return;
                }
            }
        }
        finally
        {
            db?.Dispose();
        }
    }

    (byte, byte[]) ReadMessage()
    {
        var message = new MemoryStream();
        byte type;
        byte status;
        do
        {
            byte[] header = ReadExactly(8);
            type = header[0];
            status = header[1];
            int length = (header[2] << 8) | header[3];
            message.Write(ReadExactly(length - 8));
        } while ((status & 0x01) == 0);
        return (type, message.ToArray());
    }

    byte[] ReadExactly(int count)
    {
        var buffer = new byte[count];
        stream.ReadExactly(buffer, 0, count);
        return buffer;
    }

    // Sends what the tokens wrote as one tabular result, split into packets.
    void Flush()
    {
        byte[] data = output.ToArray();
        output.SetLength(0);
        int offset = 0;
        byte packetId = 1;
        do
        {
            int chunk = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + chunk >= data.Length;
            var packet = new byte[chunk + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((chunk + 8) >> 8);
            packet[3] = (byte)(chunk + 8);
            // Bytes 4 and 5, the session id, stay zero in every packet this stub sends, whereas
            // SQL Server puts the session's SPID there.
            packet[6] = packetId++;
            Array.Copy(data, offset, packet, 8, chunk);
            stream.Write(packet);
            offset += chunk;
        } while (offset < data.Length);
    }

    #region token writers
    void Byte(int b) => output.WriteByte((byte)b);
    void UShort(int v) => output.Write(BitConverter.GetBytes((ushort)v));
    void Int(int v) => output.Write(BitConverter.GetBytes(v));
    void Long(long v) => output.Write(BitConverter.GetBytes(v));
    void BVarChar(string s) { Byte(s.Length); output.Write(Encoding.Unicode.GetBytes(s)); }
    void UsVarChar(string s) { UShort(s.Length); output.Write(Encoding.Unicode.GetBytes(s)); }

    void EnvChange(int type, byte[] newValue, byte[] oldValue)
    {
        Byte(0xE3);
        UShort(3 + newValue.Length + oldValue.Length);
        Byte(type);
        Byte(newValue.Length); output.Write(newValue);
        Byte(oldValue.Length); output.Write(oldValue);
    }

    void EnvChange(int type, string newValue, string oldValue)
    {
        Byte(0xE3);
        UShort(3 + 2 * (newValue.Length + oldValue.Length));
        Byte(type);
        BVarChar(newValue);
        BVarChar(oldValue);
    }

    void Done(int token, int status, long rows)
    {
        Byte(token);
        UShort(status);
        UShort(0);
        Long(rows);
    }

    void Error(int number, int severity, string message)
    {
        string server = settings.ServerName;
        Byte(0xAA);
        UShort(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4);
        Int(number); Byte(1); Byte(severity);
        UsVarChar(message);
        BVarChar(server);
        BVarChar("");
        Int(1);
    }
    #endregion

    void PreLogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS; then the option data.
        byte[][] data = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        // ENCRYPTION answers 2 (not supported), so a session here never switches to TLS, whereas
        // SQL Server can offer encryption.
        int offset = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            Byte(i);
            Byte(offset >> 8); Byte(offset);
            Byte(data[i].Length >> 8); Byte(data[i].Length);
            offset += data[i].Length;
        }
        Byte(0xFF);
        foreach (var d in data)
            output.Write(d);
        Flush();
    }

    static string LoginString(byte[] m, int at, bool password = false)
    {
        int offset = BitConverter.ToUInt16(m, at);
        int length = BitConverter.ToUInt16(m, at + 2) * 2;
        var bytes = new byte[length];
        Array.Copy(m, offset, bytes, 0, length);
        if (password)
            for (int i = 0; i < length; i++)
                bytes[i] = (byte)((((bytes[i] ^ 0xA5) & 0x0F) << 4) | (((bytes[i] ^ 0xA5) & 0xF0) >> 4));
        return Encoding.Unicode.GetString(bytes);
    }

    bool Login(byte[] m)
    {
        string user = LoginString(m, 40);
        string password = LoginString(m, 44, true);
        string catalog = LoginString(m, 68);
        if (catalog == "")
            catalog = "master";

        // Only the one configured login is accepted, and integrated logins are not read at all,
        // unlike SQL Server.
        if (user == "" || user != settings.Login || password != settings.Password)
        {
            Error(18456, 14, $"Login failed for user '{user}'.");
            Done(0xFD, 0x02, 0);
            Flush();
            return false;
        }
        string file = settings.CatalogFile(catalog);
        if (file == null && !Settings.SystemCatalogs.Contains(catalog, StringComparer.OrdinalIgnoreCase))
        {
            Error(4060, 11, $"Cannot open database \"{catalog}\" requested by the login. The login failed.");
            Done(0xFD, 0x02, 0);
            Flush();
            return false;
        }
        // SQL Server always enforces declared foreign keys; SQLite only when asked.
        db = new SqliteConnection("Data Source=" + (file ?? ":memory:") + ";Foreign Keys=True");
        db.Open();

        EnvChange(1, catalog, "");
        EnvChange(7, Collation, new byte[0]);
        EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
        // LOGINACK: SQL_TSQL, TDS 7.4, program name and version 11.0.
        string program = "Microsoft SQL Server";
        Byte(0xAD);
        UShort(1 + 4 + 1 + 2 * program.Length + 4);
        Byte(1);
        output.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        BVarChar(program);
        output.Write(new byte[] { 11, 0, 0, 0 });
        Done(0xFD, 0, 0);
        Flush();
        return true;
    }

    static int SkipAllHeaders(byte[] m) => BitConverter.ToInt32(m, 0);

    void Batch(byte[] m)
    {
        int start = SkipAllHeaders(m);
        string sql = Encoding.Unicode.GetString(m, start, m.Length - start);
        Execute(sql, new List<SqliteParameter>(), false);
        Flush();
    }

    // RPC: only sp_executesql (proc id 10, or by name) with its statement, parameter list and values.
    void Rpc(byte[] m)
    {
        int p = SkipAllHeaders(m);
        int nameLength = BitConverter.ToUInt16(m, p);
        p += 2;
        if (nameLength == 0xFFFF)
            p += 2;
        else
            p += nameLength * 2;
        p += 2;
        var values = new List<(string, object)>();
        while (p < m.Length)
        {
            int n = m[p++];
            string name = Encoding.Unicode.GetString(m, p, n * 2);
            p += n * 2;
            p++; // status flags
            values.Add((name, ReadValue(m, ref p)));
        }
        var parameters = new List<SqliteParameter>();
        for (int i = 2; i < values.Count; i++)
            parameters.Add(new SqliteParameter(values[i].Item1, values[i].Item2 ?? DBNull.Value));
        // Whatever procedure the RPC names, this stub runs its first parameter as the statement,
        // as sp_executesql would, whereas SQL Server runs the named procedure.
        Execute((string)values[0].Item2, parameters, true);
        Flush();
    }

    static object ReadValue(byte[] m, ref int p)
    {
        byte type = m[p++];
        switch (type)
        {
            case 0xE7: // NVARCHAR
            case 0xA7: // VARCHAR
            case 0xEF: // NCHAR
            case 0xAF: // CHAR
            {
                int max = BitConverter.ToUInt16(m, p);
                p += 2 + 5;
                Encoding encoding = type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.Latin1;
                if (max == 0xFFFF)
                {
                    long total = BitConverter.ToInt64(m, p);
                    p += 8;
                    if (total == -1)
                        return null;
                    var bytes = new MemoryStream();
                    int chunk;
                    while ((chunk = BitConverter.ToInt32(m, p)) != 0)
                    {
                        bytes.Write(m, p + 4, chunk);
                        p += 4 + chunk;
                    }
                    p += 4;
                    return encoding.GetString(bytes.ToArray());
                }
                int length = BitConverter.ToUInt16(m, p);
                p += 2;
                if (length == 0xFFFF)
                    return null;
                string s = encoding.GetString(m, p, length);
                p += length;
                return s;
            }
            case 0x26: // INTN
            case 0x68: // BITN
            case 0x6D: // FLTN
            {
                p++;
                int length = m[p++];
                object v = null;
                if (length == 1) v = (long)m[p];
                else if (length == 2) v = (long)BitConverter.ToInt16(m, p);
                else if (length == 4) v = type == 0x6D ? BitConverter.ToSingle(m, p) : (object)(long)BitConverter.ToInt32(m, p);
                else if (length == 8) v = type == 0x6D ? BitConverter.ToDouble(m, p) : (object)BitConverter.ToInt64(m, p);
                p += length;
                return v;
            }
            default:
                // Parameter types other than these throw here, whereas SQL Server accepts every
                // TDS type.
                throw new NotSupportedException("parameter type " + type);
        }
    }

    // Transaction manager requests: 5 begin, 7 commit, 8 rollback.
    void TransactionRequest(byte[] m)
    {
        int p = SkipAllHeaders(m);
        int request = BitConverter.ToUInt16(m, p);
        try
        {
            if (request == 5)
            {
                Translator.Run(db, "BEGIN");
                EnvChange(8, BitConverter.GetBytes(++transactionId), new byte[0]);
            }
            else if (request == 7 || request == 8)
            {
                Translator.Run(db, request == 7 ? "COMMIT" : "ROLLBACK");
                EnvChange(request == 7 ? 9 : 10, new byte[0], BitConverter.GetBytes(transactionId));
            }
            // Request types other than begin, commit and rollback get a DONE token with nothing
            // done, whereas SQL Server also handles save points and other requests.
            Done(0xFD, 0, 0);
        }
        catch (SqliteException e)
        {
            Error(3902, 16, e.Message);
            Done(0xFD, 0x02, 0);
        }
        Flush();
    }

    void Execute(string batch, List<SqliteParameter> parameters, bool rpc)
    {
        var statements = Translator.Split(batch);
        int doneToken = rpc ? 0xFF : 0xFD;
        for (int i = 0; i < statements.Count; i++)
        {
            bool last = i == statements.Count - 1 && !rpc;
            int more = last ? 0 : 0x01;
            try
            {
                string sql = Translator.Translate(statements[i], db, settings);
                using var cmd = db.CreateCommand();
                cmd.CommandText = sql;
                foreach (var parameter in parameters)
                    if (sql.Contains(parameter.ParameterName, StringComparison.OrdinalIgnoreCase))
                        cmd.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value));
                using var reader = cmd.ExecuteReader();
                if (reader.FieldCount > 0)
                {
                    long rows = ResultSet(reader);
                    Done(doneToken, more | 0x10, rows);
                }
                else
                    Done(doneToken, more | 0x10, Math.Max(reader.RecordsAffected, 0));
            }
            catch (SqliteException e)
            {
                // Error numbers here are 50000 plus the SQLite error code, not SQL Server's own
                // message numbers.
                Error(50000 + e.SqliteErrorCode, 16, e.Message);
                Done(doneToken, (rpc ? more : 0) | 0x02, 0);
                // A failing statement ends the rest of the batch in this stub, whereas SQL Server
                // usually goes on to the next statement after a severity 16 error.
                if (!rpc)
                    break;
            }
        }
        if (statements.Count == 0 && !rpc)
            Done(0xFD, 0, 0);
        if (rpc)
        {
            Byte(0x79); Int(0);
            Done(0xFE, 0, 0);
        }
    }

    // Reads every row first, so each column's type is known before COLMETADATA goes out.
    long ResultSet(SqliteDataReader reader)
    {
        int count = reader.FieldCount;
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[count];
            reader.GetValues(row);
            rows.Add(row);
        }
        var types = new SqlType[count];
        for (int c = 0; c < count; c++)
            types[c] = SqlType.For(reader.GetDataTypeName(c), rows.Select(r => r[c]));

        Byte(0x81);
        UShort(count);
        for (int c = 0; c < count; c++)
        {
            Int(0);
            UShort(0x0009);
            types[c].WriteTypeInfo(output);
            BVarChar(reader.GetName(c));
        }
        foreach (var row in rows)
        {
            Byte(0xD1);
            for (int c = 0; c < count; c++)
                types[c].WriteValue(output, row[c]);
        }
        return rows.Count;
    }

    internal static byte[] CollationBytes => Collation;
}
