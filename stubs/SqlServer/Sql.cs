// Part of the SQL Server stand-in: the T-SQL that Mimero sends, translated for SQLite, and its results
// typed the way SQL Server gives them.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

enum StatementKind { Select, Change, Other, Backup, Use }

record Statement(StatementKind Kind, string Sql, string Database = null, string Path = null);

class Result
{
    public string[] Names;
    public ColType[] Types;
    public List<object[]> Rows = new List<object[]>();
    public int Affected = -1;
}

static class TSql
{
    const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
    static readonly Regex Backup = new Regex(@"^\s*use\s+\[?\w+\]?\s+backup\s+database\s+\[(?<db>(?:[^\]]|\]\])+)\]\s+to\s+disk\s*=\s*(?:'(?<path>(?:[^']|'')*)'|(?<param>@\w+))\s*;?\s*$", I | RegexOptions.Singleline);
    static readonly Regex UseOnly = new Regex(@"^\s*use\s+\[?\w+\]?\s*;?\s*$", I);
    static readonly Regex Top = new Regex(@"\G\s+top\s+(\d+)\b", I);
    static readonly Regex CreateTable = new Regex(@"^create\s+table\b", I);
    static readonly Regex Identity = new Regex(@"\bint\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)\s+(?:not\s+null\s+)?primary\s+key\b", I);
    static readonly Regex TextType = new Regex(@"\b(n?varchar|n?char|n?text)\b(\s*\(\s*(\d+|max)\s*\))?", I);
    static readonly Regex UsDate = new Regex(@"^(\d{1,2})/(\d{1,2})/(\d{4}) (\d{1,2}):(\d{2}):(\d{2})(?: ?([AP])M)?$", I);
    static readonly Regex YmdDate = new Regex(@"^(\d{4})/(\d{1,2})/(\d{1,2}) (\d{1,2}):(\d{2}):(\d{2})$");

    public static List<Statement> Translate(string batch)
    {
        var list = new List<Statement>();
        Match backup = Backup.Match(batch);
        if (backup.Success)
        {
            string db = backup.Groups["db"].Value.Replace("]]", "]");
            string path = backup.Groups["path"].Success ? backup.Groups["path"].Value.Replace("''", "'") : null;
            list.Add(new Statement(StatementKind.Backup, batch, db, path ?? backup.Groups["param"].Value));
            return list;
        }
        if (UseOnly.IsMatch(batch))
        {
            list.Add(new Statement(StatementKind.Use, batch));
            return list;
        }
        var sb = new StringBuilder();
        var limits = new List<string> { null };
        int depth = 0, i = 0, n = batch.Length;
        void Flush()
        {
            if (limits[0] != null) sb.Append(" LIMIT ").Append(limits[0]);
            limits[0] = null;
            string sql = sb.ToString().Trim();
            sb.Clear();
            if (sql.Length == 0) return;
            string first = Regex.Match(sql, @"^\w+").Value.ToLowerInvariant();
            if (CreateTable.IsMatch(sql))
            {
                sql = Identity.Replace(sql, "INTEGER PRIMARY KEY AUTOINCREMENT");
                // Declared lengths other than max are kept but SQLite ignores them, so unlike SQL
                // Server, which rejects a value longer than its column, this stub stores it whole.
                // NOCASE folds case for ASCII letters only, while SQL Server's case-insensitive
                // collations also fold other letters.
                sql = TextType.Replace(sql, m => m.Groups[1].Value + (m.Groups[3].Value.Equals("max", StringComparison.OrdinalIgnoreCase) ? "" : m.Groups[2].Value) + " COLLATE NOCASE");
            }
            var kind = first == "select" ? StatementKind.Select : first is "insert" or "update" or "delete" ? StatementKind.Change : StatementKind.Other;
            list.Add(new Statement(kind, sql));
        }
        while (i < n)
        {
            char c = batch[i];
            if (c == '-' && i + 1 < n && batch[i + 1] == '-')
            {
                while (i < n && batch[i] != '\n') i++;
                continue;
            }
            if (c == '\'')
            {
                var literal = new StringBuilder();
                int j = i + 1;
                while (j < n)
                {
                    if (batch[j] == '\'')
                    {
                        if (j + 1 < n && batch[j + 1] == '\'') { literal.Append('\''); j += 2; continue; }
                        break;
                    }
                    literal.Append(batch[j++]);
                }
                if (j >= n) throw new InvalidOperationException("Unclosed quotation mark after the character string.");
                // Every quoted literal that looks like one of the date forms is rewritten, even
                // when it goes into a text column, whereas SQL Server keeps a string literal as
                // written.
                sb.Append('\'').Append(NormalizeDate(literal.ToString()).Replace("'", "''")).Append('\'');
                i = j + 1;
                continue;
            }
            if (c == '[')
            {
                var name = new StringBuilder();
                int j = i + 1;
                while (j < n && !(batch[j] == ']' && !(j + 1 < n && batch[j + 1] == ']')))
                {
                    name.Append(batch[j]);
                    j += batch[j] == ']' ? 2 : 1;
                }
                sb.Append('"').Append(name.ToString().Replace("\"", "\"\"")).Append('"');
                i = j + 1;
                continue;
            }
            if (c == '(')
            {
                depth++;
                if (limits.Count <= depth) limits.Add(null); else limits[depth] = null;
            }
            else if (c == ')' && depth > 0)
            {
                if (limits[depth] != null) sb.Append(" LIMIT ").Append(limits[depth]);
                limits[depth] = null;
                depth--;
            }
            else if (c == ';' && depth == 0)
            {
                Flush();
                i++;
                continue;
            }
            else if (char.IsLetter(c) || c == '_' || c == '@')
            {
                int j = i;
                while (j < n && (char.IsLetterOrDigit(batch[j]) || batch[j] == '_' || batch[j] == '@')) j++;
                string word = batch.Substring(i, j - i);
                sb.Append(word);
                i = j;
                if (word.Equals("select", StringComparison.OrdinalIgnoreCase))
                {
                    Match top = Top.Match(batch, i);
                    if (top.Success)
                    {
                        // Only TOP followed by plain digits becomes a LIMIT; TOP (n) and TOP @n,
                        // which SQL Server accepts, are left in the statement unchanged.
                        limits[depth] = top.Groups[1].Value;
                        i += top.Length;
                    }
                }
                continue;
            }
            sb.Append(c);
            i++;
        }
        Flush();
        return list;
    }

    /// <summary>Date-time literals as the code writes them ('12/10/2026 16:38:43', '12/10/2026 4:38:43 PM', '2026/12/10 16:38:43') become one sortable form.</summary>
    static string NormalizeDate(string text)
    {
        int year, month, day, hour;
        Match m = UsDate.Match(text);
        if (m.Success)
        {
            month = int.Parse(m.Groups[1].Value); day = int.Parse(m.Groups[2].Value); year = int.Parse(m.Groups[3].Value);
            hour = int.Parse(m.Groups[4].Value);
            if (m.Groups[7].Success) hour = hour % 12 + (char.ToUpperInvariant(m.Groups[7].Value[0]) == 'P' ? 12 : 0);
        }
        else if ((m = YmdDate.Match(text)).Success)
        {
            year = int.Parse(m.Groups[1].Value); month = int.Parse(m.Groups[2].Value); day = int.Parse(m.Groups[3].Value);
            hour = int.Parse(m.Groups[4].Value);
        }
        else return text;
        return $"{year:D4}-{month:D2}-{day:D2} {hour:D2}:{m.Groups[5].Value}:{m.Groups[6].Value}";
    }
}

/// <summary>The data folder: one SQLite file per database, with one lock each so that a result is read whole before another connection writes.</summary>
class Store
{
    static readonly string[] DateFormats = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd" };
    readonly string folder;
    readonly Dictionary<string, string> inits;
    readonly Dictionary<string, object> locks = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    public Store(string folder, Dictionary<string, string> inits)
    {
        this.folder = folder; this.inits = inits;
        Directory.CreateDirectory(folder);
    }

    object LockFor(string db)
    {
        lock (locks)
        {
            if (!locks.TryGetValue(db, out object l)) locks[db] = l = new object();
            return l;
        }
    }

    public SqliteConnection Open(string db)
    {
        if (!Regex.IsMatch(db, @"^[A-Za-z0-9_\-]+$")) throw new InvalidOperationException("Invalid database name.");
        lock (LockFor(db))
        {
            string path = System.IO.Path.Combine(folder, db + ".db");
            bool created = !File.Exists(path);
            var conn = new SqliteConnection("Data Source=" + path + ";Pooling=False");
            conn.Open();
            // A database that does not exist is created on first open, empty or from its --init
            // script, where SQL Server refuses a login to a missing database; the script runs only
            // when the file is new.
            if (created && inits.TryGetValue(db, out string script))
            {
                foreach (Statement s in TSql.Translate(File.ReadAllText(script)))
                {
                    using var cmd = conn.CreateCommand();
                    cmd.CommandText = s.Sql;
                    cmd.ExecuteNonQuery();
                }
                Console.WriteLine($"created database {db} from {script}");
            }
            return conn;
        }
    }

    public Result Run(string db, SqliteConnection conn, Statement s, Dictionary<string, object> parameters)
    {
        var result = new Result();
        if (s.Kind == StatementKind.Use) return result;
        if (s.Kind == StatementKind.Backup)
        {
            string path = s.Path.StartsWith("@") ? System.Convert.ToString(parameters.GetValueOrDefault(s.Path)) : s.Path;
            // The backup is a SQLite copy made with VACUUM INTO, not a SQL Server backup file, and
            // a file already at the path is replaced, while SQL Server's BACKUP DATABASE TO DISK
            // appends to an existing file by default.
            if (File.Exists(path)) File.Delete(path);
            bool same = s.Database.Equals(db, StringComparison.OrdinalIgnoreCase);
            SqliteConnection source = same ? conn : Open(s.Database);
            try
            {
                lock (LockFor(s.Database))
                {
                    using var cmd = source.CreateCommand();
                    cmd.CommandText = "VACUUM INTO @path";
                    cmd.Parameters.AddWithValue("@path", path);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (!same) source.Dispose();
            }
            return result;
        }
        lock (LockFor(db))
        {
            using var cmd = conn.CreateCommand();
            cmd.CommandText = s.Sql;
            foreach (var p in parameters) cmd.Parameters.AddWithValue(p.Key, Bind(p.Value));
            using SqliteDataReader reader = cmd.ExecuteReader();
            if (reader.FieldCount == 0)
            {
                result.Affected = s.Kind == StatementKind.Change ? reader.RecordsAffected : -1;
                return result;
            }
            int count = reader.FieldCount;
            var raw = new List<object[]>();
            var declared = new string[count];
            while (reader.Read())
            {
                var row = new object[count];
                for (int c = 0; c < count; c++)
                {
                    row[c] = reader.IsDBNull(c) ? null : reader.GetValue(c);
                    declared[c] ??= reader.GetDataTypeName(c);
                }
                raw.Add(row);
            }
            result.Names = new string[count];
            result.Types = new ColType[count];
            for (int c = 0; c < count; c++)
            {
                result.Names[c] = reader.GetName(c);
                result.Types[c] = TypeOf(declared[c] ?? SafeTypeName(reader, c), raw.Select(r => r[c]).FirstOrDefault(v => v != null));
            }
            foreach (object[] row in raw)
            {
                for (int c = 0; c < count; c++) row[c] = Convert(row[c], result.Types[c]);
                result.Rows.Add(row);
            }
        }
        return result;
    }

    static string SafeTypeName(SqliteDataReader reader, int c)
    {
        try { return reader.GetDataTypeName(c); } catch (InvalidOperationException) { return ""; }
    }

    static object Bind(object value) => value switch
    {
        null => DBNull.Value,
        bool b => b ? 1L : 0L,
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
        _ => value
    };

    /// <summary>Column type from the declared type (int, datetime, text...), or from the value when the column is an expression.</summary>
    static ColType TypeOf(string declared, object sample)
    {
        string d = (declared ?? "").ToUpperInvariant();
        if (d.Contains("BIGINT")) return ColType.Long;
        if (d.Contains("INT")) return sample is long l && (l > int.MaxValue || l < int.MinValue) ? ColType.Long : ColType.Int;
        if (d.Contains("BIT")) return ColType.Bool;
        if (d.Contains("REAL") || d.Contains("FLOA") || d.Contains("DOUB")) return ColType.Double;
        if (d.Contains("DATE") || d.Contains("TIME")) return ColType.DateTime;
        if (d.Contains("CHAR") || d.Contains("TEXT") || d.Contains("CLOB")) return ColType.String;
        return sample switch { long => ColType.Int, double => ColType.Double, _ => ColType.String };
    }

    static object Convert(object v, ColType type)
    {
        if (v == null) return null;
        switch (type)
        {
            case ColType.Int:
            case ColType.Long:
            case ColType.Bool:
                long n;
                if (v is long l) n = l;
                else if (v is double f) n = (long)f;
                else if (!long.TryParse(System.Convert.ToString(v, CultureInfo.InvariantCulture), out n)) return null;
                return type == ColType.Int ? (object)(int)n : type == ColType.Long ? n : n != 0;
            case ColType.Double:
                return System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
            case ColType.DateTime:
                string text = System.Convert.ToString(v, CultureInfo.InvariantCulture);
                if (DateTime.TryParseExact(text, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt)) return dt;
                return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) ? dt : null;
            default:
                return v is byte[] bytes ? Encoding.UTF8.GetString(bytes) : System.Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }
}
