// Stand-in for Microsoft SQL Server: turns the T-SQL that LizardControls sends into SQLite's
// dialect, and answers SQL Server's catalog views (sysobjects, syscolumns, systypes,
// sys.databases) from the catalog's own tables.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

static class Translator
{
    static readonly Regex StatementStart = new Regex(@"^\s*(SELECT|INSERT|UPDATE|DELETE|CREATE|DROP|ALTER|BEGIN|COMMIT|ROLLBACK)\b", RegexOptions.IgnoreCase);

    // A batch holds statements split by ';' or by a line break before a statement's first word,
    // as in "DELETE FROM A WHERE id=1\r\nDELETE FROM B WHERE aId=1".
    public static List<string> Split(string batch)
    {
        var statements = new List<string>();
        var current = new StringBuilder();
        bool quoted = false;
        int depth = 0;
        // Statements are cut apart only at a top-level ';' or where a line begins with a
        // StatementStart keyword, so two statements on one line without ';' stay one, whereas SQL
        // Server parses such a batch into both.
        foreach (string line in batch.Replace("\r\n", "\n").Split('\n'))
        {
            if (!quoted && depth == 0 && StatementStart.IsMatch(line))
                Add(statements, current);
            foreach (char c in line)
            {
                if (TopLevel(c, ref quoted, ref depth) && c == ';') { Add(statements, current); continue; }
                current.Append(c);
            }
            current.Append('\n');
        }
        Add(statements, current);
        return statements;
    }

    // Follows quotes and parentheses; true when c is outside both and is neither.
    static bool TopLevel(char c, ref bool quoted, ref int depth)
    {
        if (c == '\'') quoted = !quoted;
        else if (!quoted && c == '(') depth++;
        else if (!quoted && c == ')') depth--;
        else return !quoted && depth == 0;
        return false;
    }

    static void Add(List<string> statements, StringBuilder current)
    {
        if (current.ToString().Trim().Length > 0)
            statements.Add(current.ToString().Trim());
        current.Clear();
    }

    public static string Translate(string sql, SqliteConnection db, Settings settings)
    {
        if (Regex.IsMatch(sql, @"\bsys(objects|columns|types)\b", RegexOptions.IgnoreCase))
            CatalogViews(db);
        if (Regex.IsMatch(sql, @"\bsys\.databases\b", RegexOptions.IgnoreCase))
        {
            Databases(db, settings);
            sql = Regex.Replace(sql, @"\bsys\.databases\b", "sys_databases", RegexOptions.IgnoreCase);
        }
        // IDENT_CURRENT becomes a read of sqlite_sequence, which has a row only for AUTOINCREMENT
        // tables that have taken an insert; otherwise this gives NULL, where SQL Server returns
        // the table's current identity or its seed.
        sql = Regex.Replace(sql, @"IDENT_CURRENT\s*\(\s*'([^']*)'\s*\)",
            "(SELECT seq FROM sqlite_sequence WHERE name = '$1' COLLATE NOCASE)", RegexOptions.IgnoreCase);
        // INSERT INTO T(T.col) VALUES(...): SQLite takes plain column names.
        sql = Regex.Replace(sql, @"^(\s*INSERT\s+INTO\s+\w+\s*\()([^)]*)\)", m =>
            m.Groups[1].Value + Regex.Replace(m.Groups[2].Value, @"\w+\.(\w+)", "$1") + ")", RegexOptions.IgnoreCase);
        return SelectAliases(sql);
    }

    // T-SQL's "SELECT alias=expression" becomes "SELECT expression AS alias".
    static string SelectAliases(string sql)
    {
        // Only a statement that itself starts with SELECT is rewritten; alias=expression inside
        // INSERT ... SELECT or a subquery passes through unchanged, though SQL Server accepts it
        // there.
        var select = Regex.Match(sql, @"^\s*SELECT\s+(DISTINCT\s+)?", RegexOptions.IgnoreCase);
        if (!select.Success)
            return sql;
        int start = select.Length;
        int end = TopLevelWord(sql, start, "FROM");
        var items = new List<string>();
        int itemStart = start;
        int depth = 0;
        bool quoted = false;
        for (int i = start; i <= end; i++)
        {
            char c = i < end ? sql[i] : ',';
            if (TopLevel(c, ref quoted, ref depth) && c == ',')
            {
                items.Add(sql.Substring(itemStart, i - itemStart));
                itemStart = i + 1;
            }
        }
        var list = items.Select(item =>
        {
            var alias = Regex.Match(item, @"^\s*(\w+)\s*=\s*(.+?)\s*$", RegexOptions.Singleline);
            return alias.Success ? " " + alias.Groups[2].Value + " AS " + alias.Groups[1].Value : item;
        });
        return sql.Substring(0, start) + string.Join(",", list).TrimStart() + " " + sql.Substring(end);
    }

    static int TopLevelWord(string sql, int from, string word)
    {
        int depth = 0;
        bool quoted = false;
        for (int i = from; i < sql.Length; i++)
        {
            if (TopLevel(sql[i], ref quoted, ref depth) && string.Compare(sql, i, word, 0, word.Length, true) == 0
                && (i == 0 || !char.IsLetterOrDigit(sql[i - 1]))
                && (i + word.Length == sql.Length || !char.IsLetterOrDigit(sql[i + word.Length])))
                return i;
        }
        return sql.Length;
    }

    static readonly (string name, int xtype, int length)[] Types =
    {
        ("int", 56, 4), ("bit", 104, 1), ("datetime", 61, 8), ("float", 62, 8), ("real", 59, 4),
        ("money", 60, 8), ("smallmoney", 122, 4), ("varchar", 167, 0), ("nvarchar", 231, 0),
        ("char", 175, 0), ("nchar", 239, 0), ("text", 35, 16), ("ntext", 99, 16), ("bigint", 127, 8),
        ("smallint", 52, 2), ("tinyint", 48, 1), ("decimal", 106, 17), ("numeric", 108, 17), ("date", 40, 3)
    };

    // sysobjects, syscolumns and systypes rebuilt from each table's declared columns: varchar(50)
    // gives type varchar and length 50, int 4, bit 1, datetime 8, float 8, money 8.
    static void CatalogViews(SqliteConnection db)
    {
        Run(db, @"DROP TABLE IF EXISTS temp.sysobjects; DROP TABLE IF EXISTS temp.syscolumns; DROP TABLE IF EXISTS temp.systypes;
            CREATE TEMP TABLE sysobjects(id INTEGER, name TEXT COLLATE NOCASE, xtype TEXT);
            CREATE TEMP TABLE syscolumns(id INTEGER, name TEXT COLLATE NOCASE, colid INTEGER, xtype INTEGER, length INTEGER, isnullable INTEGER);
            CREATE TEMP TABLE systypes(xtype INTEGER, name TEXT);");
        foreach (var t in Types)
            Run(db, "INSERT INTO systypes VALUES(@x, @n)", ("@x", t.xtype), ("@n", t.name));

        var tables = Query(db, "SELECT name FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name");
        // sysobjects lists only tables, numbered 1 to n in name order each time it is rebuilt,
        // while SQL Server also lists views, procedures and constraints and keeps fixed object
        // ids.
        for (int id = 1; id <= tables.Count; id++)
        {
            string table = (string)tables[id - 1][0];
            Run(db, "INSERT INTO sysobjects VALUES(@id, @n, 'U')", ("@id", id), ("@n", table));
            foreach (var column in Query(db, "SELECT cid, name, type, \"notnull\", pk FROM pragma_table_info(@t)", ("@t", table)))
            {
                string declared = (string)column[2];
                int paren = declared.IndexOf('(');
                string baseName = BaseType(declared);
                if (baseName == "integer")
                    baseName = "int";
                var type = Types.FirstOrDefault(x => x.name == baseName);
                if (type.name == null)
                    type = Types.First(x => x.name == "nvarchar");
                int length = type.length;
                if (paren >= 0)
                    int.TryParse(declared.Substring(paren + 1).Split(',', ')')[0].Trim(), out length);
                bool nullable = (long)column[3] == 0 && (long)column[4] == 0;
                Run(db, "INSERT INTO syscolumns VALUES(@id, @n, @c, @x, @l, @nul)", ("@id", id), ("@n", column[1]),
                    ("@c", (long)column[0] + 1), ("@x", type.xtype), ("@l", length), ("@nul", nullable ? 1 : 0));
            }
        }
    }

    // "VarChar(50)" gives "varchar".
    internal static string BaseType(string declared)
    {
        string name = (declared ?? "").ToLowerInvariant();
        int paren = name.IndexOf('(');
        return (paren < 0 ? name : name.Substring(0, paren)).Trim();
    }

    // sys.databases: the four system databases, then one row for each catalog file.
    static void Databases(SqliteConnection db, Settings settings)
    {
        Run(db, "DROP TABLE IF EXISTS temp.sys_databases; CREATE TEMP TABLE sys_databases(name TEXT COLLATE NOCASE, database_id INTEGER)");
        var names = Settings.SystemCatalogs.Concat(settings.CatalogNames()).ToList();
        for (int i = 0; i < names.Count; i++)
            Run(db, "INSERT INTO sys_databases VALUES(@n, @i)", ("@n", names[i]), ("@i", i + 1));
    }

    internal static void Run(SqliteConnection db, string sql, params (string, object)[] parameters)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, value) in parameters)
            cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    static List<object[]> Query(SqliteConnection db, string sql, params (string, object)[] parameters)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, value) in parameters)
            cmd.Parameters.AddWithValue(name, value);
        using var reader = cmd.ExecuteReader();
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        return rows;
    }
}

// A result column's SQL Server type, chosen from the column's declared type or, for an
// expression, from its values; it writes the TYPE_INFO and each value as TDS sends them.
class SqlType
{
    byte token;
    int length;

    public static SqlType For(string declared, IEnumerable<object> values)
    {
        string name = Translator.BaseType(declared);
        bool wide = values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue));
        switch (name)
        {
            case "int": case "integer": case "smallint": case "tinyint":
                return new SqlType { token = 0x26, length = wide ? 8 : 4 };
            case "bigint": return new SqlType { token = 0x26, length = 8 };
            case "bit": return new SqlType { token = 0x68, length = 1 };
            case "float": case "real": case "double": case "decimal": case "numeric":
                return new SqlType { token = 0x6D, length = 8 };
            case "money": case "smallmoney": return new SqlType { token = 0x6E, length = 8 };
            case "datetime": case "date": case "smalldatetime": case "datetime2":
                return new SqlType { token = 0x6F, length = 8 };
        }
        if (name.Contains("char") || name.Contains("text"))
            return new SqlType { token = 0xE7 };
        // A column whose declared type is none of the above is typed from its first non-null
        // value, and an empty or all-null result becomes nvarchar; SQL Server types an expression
        // from the expression itself.
        object first = values.FirstOrDefault(v => v != null && v != DBNull.Value);
        if (first is long)
            return new SqlType { token = 0x26, length = wide ? 8 : 4 };
        if (first is double)
            return new SqlType { token = 0x6D, length = 8 };
        return new SqlType { token = 0xE7 };
    }

    public void WriteTypeInfo(Stream s)
    {
        s.WriteByte(token);
        if (token == 0xE7)
        {
            s.Write(BitConverter.GetBytes((ushort)8000));
            s.Write(TdsSession.CollationBytes);
        }
        else
            s.WriteByte((byte)length);
    }

    public void WriteValue(Stream s, object value)
    {
        if (value == null || value == DBNull.Value)
        {
            if (token == 0xE7)
                s.Write(BitConverter.GetBytes((ushort)0xFFFF));
            else
                s.WriteByte(0);
            return;
        }
        var inv = CultureInfo.InvariantCulture;
        byte[] bytes;
        switch (token)
        {
            case 0x26:
                long l = Convert.ToInt64(value, inv);
                bytes = length == 8 ? BitConverter.GetBytes(l) : BitConverter.GetBytes((int)l);
                break;
            case 0x68:
                bytes = new[] { (byte)(value is string b ? (bool.TryParse(b, out bool t) ? (t ? 1 : 0) : (b.Trim() == "0" ? 0 : 1)) : (Convert.ToInt64(value, inv) != 0 ? 1 : 0)) };
                break;
            case 0x6D:
                bytes = BitConverter.GetBytes(Convert.ToDouble(value, inv));
                break;
            case 0x6E:
                long money = (long)decimal.Round(Convert.ToDecimal(value, inv) * 10000m);
                bytes = BitConverter.GetBytes((int)(money >> 32)).Concat(BitConverter.GetBytes((int)money)).ToArray();
                break;
            case 0x6F:
                DateTime d = value is string text ? DateTime.Parse(text, inv) : DateTime.FromOADate(Convert.ToDouble(value, inv));
                int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                uint ticks = (uint)(d.TimeOfDay.TotalMilliseconds * 0.3);
                bytes = BitConverter.GetBytes(days).Concat(BitConverter.GetBytes(ticks)).ToArray();
                break;
            default:
                string str = Convert.ToString(value, inv);
                // Text is cut to 4000 characters, where SQL Server returns the whole value.
                if (str.Length > 4000)
                    str = str.Substring(0, 4000);
                bytes = Encoding.Unicode.GetBytes(str);
                s.Write(BitConverter.GetBytes((ushort)bytes.Length));
                s.Write(bytes);
                return;
        }
        s.WriteByte((byte)bytes.Length);
        s.Write(bytes);
    }
}
