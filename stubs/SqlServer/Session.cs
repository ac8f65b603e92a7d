// Part of the SQL Server stand-in: one client connection, from PRELOGIN to its last request.
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>
/// Serves one client connection on its own thread. It reads TDS messages, answers PRELOGIN and
/// LOGIN7, then runs SQL batches and sp_executesql calls against the SQLite connection that the
/// store opens for the login's database.
/// </summary>
class Session
{
    readonly TcpClient client;
    readonly Store store;
    readonly string user, password;
    NetworkStream stream;
    int packetSize = 4096;
    string database;
    SqliteConnection conn;

    public Session(TcpClient client, Store store, string user, string password)
    {
        this.client = client; this.store = store; this.user = user; this.password = password;
    }

    public void Run()
    {
        try
        {
            stream = client.GetStream();
            while (true)
            {
                byte[] payload = ReadMessage(out int type);
                if (payload == null) break;
                switch (type)
                {
                    case 0x12: Prelogin(); break;
                    case 0x10: if (!Login(payload)) return; break;
                    case 0x01: Batch(payload); break;
                    case 0x03: Rpc(payload); break;
                    case 0x06: var w = new TokenWriter(); w.Done(0xFD, 0x20, 0); Send(w); break;
                    default: Fail(0xFD, $"TDS message type {type} is not supported"); break;
                }
            }
        }
        catch (IOException) { }
        catch (Exception ex) { Console.Error.WriteLine(ex); }
        finally
        {
            conn?.Dispose();
            client.Close();
        }
    }

    byte[] ReadMessage(out int type)
    {
        type = 0;
        var message = new MemoryStream();
        var header = new byte[8];
        while (true)
        {
            if (!ReadExactly(header)) return null;
            type = header[0];
            int length = header[2] << 8 | header[3];
            var body = new byte[length - 8];
            if (!ReadExactly(body)) return null;
            message.Write(body);
            if ((header[1] & 0x01) != 0) return message.ToArray();
        }
    }

    bool ReadExactly(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    void Send(TokenWriter w) => Send(w.ToArray(), 0x04);

    void Send(byte[] data, int type)
    {
        int chunk = packetSize - 8, offset = 0, id = 1;
        do
        {
            int n = Math.Min(chunk, data.Length - offset);
            bool last = offset + n >= data.Length;
            var packet = new byte[n + 8];
            packet[0] = (byte)type; packet[1] = (byte)(last ? 1 : 0);
            packet[2] = (byte)((n + 8) >> 8); packet[3] = (byte)(n + 8);
            // Bytes 4 and 5, the server process id, stay zero here, while SQL Server puts the
            // session's id there.
            packet[6] = (byte)id++;
            Array.Copy(data, offset, packet, 8, n);
            stream.Write(packet);
            offset += n;
        } while (offset < data.Length);
    }

    void Prelogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
        byte[][] options = { new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        var w = new List<byte>();
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            w.AddRange(new[] { (byte)i, (byte)(offset >> 8), (byte)offset, (byte)0, (byte)options[i].Length });
            offset += options[i].Length;
        }
        w.Add(0xFF);
        foreach (byte[] o in options) w.AddRange(o);
        Send(w.ToArray(), 0x04);
    }

    bool Login(byte[] p)
    {
        int requested = BitConverter.ToInt32(p, 8);
        if (requested >= 512 && requested <= 32767) packetSize = requested;
        string login = Field(p, 40);
        int pwOffset = p[44] | p[45] << 8, pwChars = p[46] | p[47] << 8;
        var pw = new byte[pwChars * 2];
        for (int i = 0; i < pw.Length; i++)
        {
            int b = p[pwOffset + i] ^ 0xA5;
            pw[i] = (byte)((b << 4 & 0xF0) | (b >> 4));
        }
        string db = Field(p, 68);
        if (db == "") db = "master";
        var w = new TokenWriter();
        if (login != user || Encoding.Unicode.GetString(pw) != password)
        {
            w.Error(18456, 14, $"Login failed for user '{login}'.");
            w.Done(0xFD, 0x02, 0);
            Send(w);
            return false;
        }
        try
        {
            conn = store.Open(db);
        }
        catch (Exception ex)
        {
            w.Error(4060, 11, $"Cannot open database \"{db}\" requested by the login. {ex.Message}");
            w.Done(0xFD, 0x02, 0);
            Send(w);
            return false;
        }
        database = db;
        w.EnvChange(1, db, "master");
        w.CollationChange();
        w.EnvChange(2, "us_english", "");
        w.LoginAck();
        w.EnvChange(4, packetSize.ToString(), packetSize.ToString());
        w.Done(0xFD, 0, 0);
        Send(w);
        return true;
    }

    static string Field(byte[] p, int at)
    {
        int offset = p[at] | p[at + 1] << 8, chars = p[at + 2] | p[at + 3] << 8;
        return Encoding.Unicode.GetString(p, offset, chars * 2);
    }

    void Batch(byte[] p)
    {
        var r = new TdsReader(p, 0);
        r.SkipAllHeaders();
        string sql = Encoding.Unicode.GetString(p, r.Pos, p.Length - r.Pos);
        var w = new TokenWriter();
        Execute(w, sql, new Dictionary<string, object>(), 0xFD);
        Send(w);
    }

    void Rpc(byte[] p)
    {
        var r = new TdsReader(p, 0);
        r.SkipAllHeaders();
        int nameLength = r.U16();
        string proc = nameLength == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Ucs2(nameLength);
        r.U16();
        var values = new List<(string Name, object Value)>();
        while (!r.AtEnd)
        {
            string name = r.Ucs2(r.B());
            r.B();
            values.Add((name, r.Value(r.B())));
        }
        // Only sp_executesql is run; any other procedure gets error 2812, while SQL Server
        // executes stored procedures by name. Output parameters are never sent back.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0)
        {
            Fail(0xFE, $"Could not find stored procedure '{proc}'.");
            return;
        }
        var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (var v in values.Skip(2)) parameters[v.Name] = v.Value;
        var w = new TokenWriter();
        if (Execute(w, (string)values[0].Value, parameters, 0xFF))
        {
            w.ReturnStatus(0);
            w.Done(0xFE, 0, 0);
        }
        Send(w);
    }

    /// <summary>Runs a batch and writes each statement's result; false when a statement failed (its ERROR and final DONE written).</summary>
    bool Execute(TokenWriter w, string sql, Dictionary<string, object> parameters, int doneToken)
    {
        List<Statement> statements;
        try
        {
            statements = TSql.Translate(sql);
        }
        catch (Exception ex)
        {
            w.Error(102, 15, ex.Message);
            w.Done(doneToken == 0xFF ? 0xFE : 0xFD, 0x02, 0);
            return false;
        }
        // Errors carry number 50000 (102 when translation fails) instead of SQL Server's own
        // numbers. The batch stops at the first failing statement, while SQL Server goes on after
        // many statement-level errors.
        for (int i = 0; i < statements.Count; i++)
        {
            bool last = i == statements.Count - 1 && doneToken == 0xFD;
            try
            {
                Result result = store.Run(database, conn, statements[i], parameters);
                int status = last ? 0 : 0x01;
                if (result.Names != null)
                {
                    w.ColMetadata(result.Names, result.Types);
                    foreach (object[] row in result.Rows) w.Row(row, result.Types);
                    w.Done(doneToken, status | 0x10, result.Rows.Count);
                }
                else if (result.Affected >= 0) w.Done(doneToken, status | 0x10, result.Affected);
                else w.Done(doneToken, status, 0);
            }
            catch (Exception ex) when (ex is SqliteException || ex is InvalidOperationException || ex is IOException || ex is UnauthorizedAccessException)
            {
                Console.Error.WriteLine($"[{database}] {ex.Message}\n  {statements[i].Sql}");
                w.Error(50000, 16, ex.Message);
                w.Done(doneToken == 0xFF ? 0xFE : 0xFD, 0x02, 0);
                return false;
            }
        }
        if (statements.Count == 0 && doneToken == 0xFD) w.Done(0xFD, 0, 0);
        return true;
    }

    void Fail(int doneToken, string message)
    {
        var w = new TokenWriter();
        w.Error(2812, 16, message);
        w.Done(doneToken, 0x02, 0);
        Send(w);
    }
}
