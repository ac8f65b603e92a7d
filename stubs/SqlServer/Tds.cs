// Part of the SQL Server stand-in: the TDS packets and tokens it reads and writes.
using System.Text;

namespace SqlServerStandIn;

enum ColType { Int, Long, Bool, Double, DateTime, String }

/// <summary>Builds a token stream (little-endian, UCS-2 text) that Session sends as one message.</summary>
class TokenWriter
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // us_english, case-insensitive
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);
    readonly MemoryStream ms = new MemoryStream();

    public int Length => (int)ms.Length;
    public byte[] ToArray() => ms.ToArray();
    public void B(int v) => ms.WriteByte((byte)v);
    public void U16(int v) { B(v); B(v >> 8); }
    public void I32(int v) => ms.Write(BitConverter.GetBytes(v));
    public void I64(long v) => ms.Write(BitConverter.GetBytes(v));
    public void Bytes(byte[] b) => ms.Write(b);
    public void BVarChar(string s) { B(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    void Token(int type, TokenWriter body) { B(type); U16(body.Length); Bytes(body.ToArray()); }

    public void EnvChange(int type, string newValue, string oldValue)
    {
        var t = new TokenWriter();
        t.B(type); t.BVarChar(newValue); t.BVarChar(oldValue);
        Token(0xE3, t);
    }

    public void CollationChange()
    {
        var t = new TokenWriter();
        t.B(7); t.B(Collation.Length); t.Bytes(Collation); t.B(0);
        Token(0xE3, t);
    }

    public void LoginAck()
    {
        var t = new TokenWriter();
        t.B(1);
        t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
        t.BVarChar("Microsoft SQL Server");
        t.Bytes(new byte[] { 11, 0, 0x0C, 0x38 });
        Token(0xAD, t);
    }

    public void Error(int number, int severity, string message)
    {
        var t = new TokenWriter();
        t.I32(number); t.B(1); t.B(severity);
        // Server name, procedure name and line number are fixed here, while SQL Server reports its
        // own instance name, the procedure and the line in the batch.
        t.UsVarChar(message); t.BVarChar("MIMERO"); t.BVarChar(""); t.I32(1);
        Token(0xAA, t);
    }

    /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF); status 0x01 more, 0x02 error, 0x10 count, 0x20 attention.</summary>
    public void Done(int token, int status, long count)
    {
        B(token); U16(status); U16(0); I64(count);
    }

    public void ReturnStatus(int value) { B(0x79); I32(value); }

    public void ColMetadata(string[] names, ColType[] types)
    {
        B(0x81); U16(names.Length);
        for (int i = 0; i < names.Length; i++)
        {
            // Every column is sent as nullable with user type 0, and all text as nvarchar(max),
            // whatever the declared type. SQL Server reports each column's real type, length and
            // nullability.
            I32(0); U16(0x0001);
            switch (types[i])
            {
                case ColType.Int: B(0x26); B(4); break;
                case ColType.Long: B(0x26); B(8); break;
                case ColType.Bool: B(0x68); B(1); break;
                case ColType.Double: B(0x6D); B(8); break;
                case ColType.DateTime: B(0x6F); B(8); break;
                default: B(0xE7); U16(0xFFFF); Bytes(Collation); break;
            }
            BVarChar(names[i].Length > 128 ? names[i].Substring(0, 128) : names[i]);
        }
    }

    public void Row(object[] values, ColType[] types)
    {
        B(0xD1);
        for (int i = 0; i < values.Length; i++)
        {
            object v = values[i];
            switch (types[i])
            {
                case ColType.Int: if (v == null) B(0); else { B(4); I32((int)v); } break;
                case ColType.Long: if (v == null) B(0); else { B(8); I64((long)v); } break;
                case ColType.Bool: if (v == null) B(0); else { B(1); B((bool)v ? 1 : 0); } break;
                case ColType.Double: if (v == null) B(0); else { B(8); Bytes(BitConverter.GetBytes((double)v)); } break;
                case ColType.DateTime:
                    if (v == null) { B(0); break; }
                    var d = (DateTime)v;
                    B(8); I32((d.Date - Epoch).Days);
                    I32((int)Math.Round(d.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0)));
                    break;
                default:
                    if (v == null) { I64(-1); break; }
                    byte[] text = Encoding.Unicode.GetBytes((string)v);
                    I64(text.Length);
                    if (text.Length > 0) { I32(text.Length); Bytes(text); }
                    I32(0);
                    break;
            }
        }
    }
}

/// <summary>Reads the typed values of RPC parameters as SqlClient sends them.</summary>
class TdsReader
{
    readonly byte[] p;
    public int Pos;

    public TdsReader(byte[] payload, int pos) { p = payload; Pos = pos; }

    public bool AtEnd => Pos >= p.Length;
    public int B() => p[Pos++];
    public int U16() { int v = p[Pos] | p[Pos + 1] << 8; Pos += 2; return v; }
    public int I32() { int v = BitConverter.ToInt32(p, Pos); Pos += 4; return v; }
    public byte[] Take(int n) { var b = new byte[n]; Array.Copy(p, Pos, b, 0, n); Pos += n; return b; }
    public string Ucs2(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

    /// <summary>Skips the ALL_HEADERS block that opens SQL batches and RPC requests.</summary>
    public void SkipAllHeaders()
    {
        int total = BitConverter.ToInt32(p, Pos);
        if (total >= 4 && total <= p.Length - Pos) Pos += total;
    }

    public object Value(int type)
    {
        switch (type)
        {
            case 0x26: // INTN
            {
                B(); int len = B();
                if (len == 0) return null;
                byte[] b = Take(len);
                return len switch { 1 => (long)b[0], 2 => (long)BitConverter.ToInt16(b), 4 => (long)BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
            }
            case 0x68: // BITN
            {
                B(); int len = B();
                return len == 0 ? null : Take(len)[0] != 0;
            }
            case 0x6D: // FLTN
            {
                B(); int len = B();
                if (len == 0) return null;
                return BitConverter.ToDouble(Take(len));
            }
            case 0x6F: // DATETIMN
            {
                B(); int len = B();
                if (len == 0) return null;
                int d = I32(), ticks = I32();
                return new DateTime(1900, 1, 1).AddDays(d).AddTicks((long)Math.Round(ticks * (TimeSpan.TicksPerSecond / 300.0)));
            }
            case 0xE7: // NVARCHAR
            {
                int max = U16(); Take(5);
                byte[] raw;
                if (max == 0xFFFF)
                {
                    long total = BitConverter.ToInt64(p, Pos); Pos += 8;
                    if (total == -1) return null;
                    var all = new MemoryStream();
                    for (int chunk = I32(); chunk > 0; chunk = I32()) all.Write(Take(chunk));
                    raw = all.ToArray();
                }
                else
                {
                    int len = U16();
                    if (len == 0xFFFF) return null;
                    raw = Take(len);
                }
                return Encoding.Unicode.GetString(raw);
            }
            // Parameter types other than these five end in NotSupportedException, while SQL Server
            // also accepts types such as decimal, varbinary and datetime2.
            default:
                throw new NotSupportedException($"parameter type 0x{type:X2} is not supported");
        }
    }
}
