// Stand-in for Microsoft SQL Server: runs this project's T-SQL on SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>SQL Server 类型（类型名字符串，如 "decimal(18,2)"）与值的换算；日期存为 yyyy-MM-dd HH:mm:ss.fff 文本</summary>
internal static class Ty
{
    internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly string[] DateForms = ("yyyy-M-d H:m:s.FFFFFFF|yyyy-M-d H:m:s|yyyy-M-d H:m|yyyy-M-d|yyyy/M/d H:m:s.FFFFFFF|yyyy/M/d H:m:s|yyyy/M/d H:m|"
        + "yyyy/M/d|yyyyMMdd|yyyyMMdd H:m:s|yyyy-M-dTH:m:s.FFFFFFF|yyyy.M.d|H:m:s|H:m|yyyy/M/d h:m:s tt|M/d/yyyy|M/d/yyyy H:m:s|M/d/yyyy h:m:s tt").Split('|');
    static readonly Dictionary<string, string> Parts = ("y=yy yyyy year|q=qq q quarter|m=mm m month|dy=dy y dayofyear|d=dd d day|wk=wk ww week|dw=dw w weekday|"
        + "h=hh hour|mi=mi n minute|s=ss s second|ms=ms millisecond").Split('|').SelectMany(e => e.Substring(e.IndexOf('=') + 1).Split(' ')
        .Select(a => (a, e.Remove(e.IndexOf('='))))).ToDictionary(x => x.a, x => x.Item2);
    static readonly Dictionary<string, string> Styles = ("101=MM/dd/yyyy|102=yyyy.MM.dd|103=dd/MM/yyyy|104=dd.MM.yyyy|105=dd-MM-yyyy|111=yyyy/MM/dd|112=yyyyMMdd|"
        + "8=HH:mm:ss|108=HH:mm:ss|114=HH:mm:ss:fff|20=yyyy-MM-dd HH:mm:ss|120=yyyy-MM-dd HH:mm:ss|21=yyyy-MM-dd HH:mm:ss.fff|121=yyyy-MM-dd HH:mm:ss.fff|"
        + "23=yyyy-MM-dd|126=yyyy-MM-ddTHH:mm:ss.fff").Split('|').ToDictionary(e => e.Remove(e.IndexOf('=')), e => e.Substring(e.IndexOf('=') + 1));

    public static string B(string t) => string.IsNullOrEmpty(t) ? "" : t.Split('(', ' ')[0].ToLowerInvariant();
    static bool In(string t, string list) => B(t) is var b && b != "" && (" " + list + " ").Contains(" " + b + " ");
    public static bool Str(string t) => In(t, "varchar nvarchar char nchar text ntext sysname xml uniqueidentifier");
    public static bool Date(string t) => In(t, "datetime smalldatetime date datetime2");
    public static bool Int(string t) => In(t, "int bigint smallint tinyint integer");
    public static bool Dec(string t) => In(t, "decimal numeric money smallmoney");
    public static bool Num(string t) => Int(t) || Dec(t) || In(t, "bit float real");
    public static int Scale(string t) => In(t, "money smallmoney") ? 4 : t.IndexOf(',') is int i && i > 0 ? int.Parse(t.Substring(i + 1).TrimEnd(')', ' ')) : 0;

    public static int Len(string t) => t.IndexOf('(') is int i && i > 0 && int.TryParse(t.Substring(i + 1).TrimEnd(')'), out int n) ? n : -1;

    static int Rank(string t) => In(t, "float real") ? 5 : Dec(t) ? 4 : B(t) == "bigint" ? 3 : Int(t) ? 2 : B(t) == "bit" ? 1 : 0;

    public static string Wider(string a, string b) => a == null ? b : b == null ? a : Rank(b) > Rank(a) && Rank(a) > 0 ? b : a;

    /// <summary>算术结果类型：int 仍为 int，有 money/decimal 为 decimal</summary>
    public static string Arith(string a, string b, string op)
    {
        if (!Num(a) || !Num(b)) return null;
        int r = Math.Max(Rank(a), Rank(b)), s = Math.Max(Scale(a), Scale(b));
        if (r != 4) return r == 5 ? "float" : r == 3 ? "bigint" : "int";
        if (B(a) == "money" && Rank(b) < 4 || B(b) == "money" && Rank(a) < 4 || B(a) == "money" && B(b) == "money") return "money";
        return "decimal(38," + (op == "*" ? Math.Min(Scale(a) + Scale(b), 12) : op == "/" ? Math.Max(6, s) : s) + ")";
    }

    public static Type Clr(string t) => B(t) switch
    {
        "int" or "smallint" or "tinyint" or "integer" => typeof(int),
        "bigint" => typeof(long),
        "bit" => typeof(bool),
        "float" or "real" => typeof(double),
        "uniqueidentifier" => typeof(Guid),
        "image" or "varbinary" or "binary" or "timestamp" => typeof(byte[]),
        _ => Dec(t) ? typeof(decimal) : Date(t) ? typeof(DateTime) : Str(t) ? typeof(string) : null
    };

    public static string Canon(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);

    /// <summary>读日期串：yyyy-M-d、yyyy/M/d H:mm:ss（zh-CN）、yyyyMMdd 等；空串为 1900-01-01</summary>
    public static bool TryDate(string s, out DateTime d)
    {
        s = s.Trim();
        d = new DateTime(1900, 1, 1);
        if (s == "") return true;
        if (!DateTime.TryParseExact(s, DateForms, Inv, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault, out var r))
            return DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out d);
        d = r.Year == 1 ? d + r.TimeOfDay : r;
        return true;
    }

    public static DateTime? Date(object v) => v is DateTime d ? d : v is string s ? (TryDate(s, out var r) ? r : null)
        : v is long || v is double || v is int || v is decimal ? new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v)) : null;

    public static SqlServerException Bad(object v, string t) => Date(t)
        ? new SqlServerException(241, "Conversion failed when converting date and/or time from character string.")
        : Int(t) ? new SqlServerException(245, "Conversion failed when converting the varchar value '" + v + "' to data type " + B(t) + ".")
        : new SqlServerException(8114, "Error converting data type varchar to " + B(t) + ".");

    /// <summary>换成类型 t 的存储形式（long/double/string/byte[]/null）</summary>
    public static object ToDb(object v, string t)
    {
        if (v == null || v is DBNull) return null;
        string b = B(t);
        if (v is string s0 && (Int(t) || Dec(t) || b == "float" || b == "real"))
        {
            if (Int(t)) return long.TryParse(s0.Trim(), NumberStyles.Integer, Inv, out long l) ? l : throw Bad(v, t);
            v = double.TryParse(s0.Trim(), NumberStyles.Float, Inv, out double dv) ? dv : throw Bad(v, t);
        }
        if (Date(t)) return Canon(Date(v) is DateTime d ? (b == "date" ? d.Date : d) : throw Bad(v, t));
        // Values are stored as long for every integer type with no range check, so 300 into
        // tinyint or 3000000000 into int is kept here, whereas SQL Server raises an arithmetic
        // overflow error.
        if (Int(t)) return v is bool bo ? (bo ? 1L : 0L) : Convert.ToInt64(v is double dd ? Math.Truncate(dd) : v is decimal m ? decimal.Truncate(m) : v, Inv);
        if (b == "bit")
            return v is string s2 ? (s2 == "1" || s2.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1L
                : s2 == "0" || s2.Equals("false", StringComparison.OrdinalIgnoreCase) ? 0L : throw Bad(v, t))
                : (v is bool b2 ? b2 : Convert.ToDouble(v, Inv) != 0) ? 1L : 0L;
        // Decimal, numeric and money values are rounded to their scale and stored as double, so
        // digits beyond about 15 significant places are lost, unlike SQL Server's exact decimal
        // storage.
        if (Dec(t)) return Math.Round(Convert.ToDouble(v, Inv), Scale(t), MidpointRounding.AwayFromZero);
        if (b == "float" || b == "real") return Convert.ToDouble(v, Inv);
        if (Str(t))
        {
            string s = v is DateTime d2 ? Canon(d2) : v is bool b3 ? (b3 ? "1" : "0") : v is Guid g ? g.ToString().ToUpperInvariant()
                : v is double x ? x.ToString("G15", Inv) : Convert.ToString(v, Inv);
            return Len(t) is int n && n > 0 && s.Length > n ? s.Substring(0, n) : s;
        }
        return v is DateTime d3 ? Canon(d3) : v is bool b4 ? (b4 ? 1L : 0L) : v is decimal m2 ? (double)m2 : v is Guid g2 ? g2.ToString().ToUpperInvariant()
            : v is int || v is short || v is byte ? Convert.ToInt64(v) : v is float ? Convert.ToDouble(v) : v;
    }

    /// <summary>换成 SQL Server 客户端看到的 .NET 值；类型不明时按值</summary>
    public static object ToClr(object v, string t)
    {
        if (v == null || v is DBNull) return DBNull.Value;
        var c = Clr(t);
        try
        {
            if (c == null) return v is long l ? (l >= int.MinValue && l <= int.MaxValue ? (int)l : l) : v is double d0 ? Convert.ToDecimal(d0) : v;
            if (c == typeof(string)) return v is DateTime d ? Canon(d) : v is double x ? x.ToString("G15", Inv) : Convert.ToString(v, Inv);
            if (c == typeof(DateTime)) return Date(v) ?? (object)DBNull.Value;
            if (c == typeof(Guid)) return v is Guid ? v : Guid.TryParse(v.ToString(), out var g) ? g : DBNull.Value;
            if (c == typeof(bool)) return v is bool ? v : v is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToDouble(v, Inv) != 0;
            if (c == typeof(byte[])) return v is byte[] ? v : System.Text.Encoding.UTF8.GetBytes(v.ToString());
            if (c == typeof(int) && v is double d1) return (int)Math.Truncate(d1);
            if (c != typeof(decimal)) return Convert.ChangeType(v is string s4 ? s4.Trim() : v, c, Inv);
            int sc = Scale(t);
            var m = decimal.Round(v is string s3 ? decimal.Parse(s3, NumberStyles.Float, Inv) : Convert.ToDecimal(v, Inv), sc, MidpointRounding.AwayFromZero);
            return m + new decimal(0, 0, 0, false, (byte)sc);
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
        {
            return DBNull.Value;
        }
    }

    static string Part(object p) => Parts.TryGetValue(Convert.ToString(p).ToLowerInvariant(), out var r) ? r
        : throw new SqlServerException(155, "'" + p + "' is not a recognized datepart option.", 15);

    static long Wk(DateTime d) => (long)Math.Floor((d.Date - new DateTime(1900, 1, 7)).TotalDays / 7);

    static long Ticks(DateTime a, DateTime b, long unit) => b.Ticks / unit - a.Ticks / unit;

    /// <summary>SQLite 没有的 T-SQL 函数：tsql('op', 参数...)</summary>
    public static object Lib(object[] a)
    {
        string op = (string)a[0];
        if (op == "fn") return Interp.Cur.CallFn((string)a[1], a.Skip(2).Select(x => x is DBNull ? null : x).ToArray());
        if (op == "objid") return Interp.Cur.ObjectId(a[1] as string);
        if (a.Skip(1).Any(x => x == null || x is DBNull)) return null;
        DateTime D(int i) => Date(a[i]) ?? throw Bad(a[i], "datetime");
        string S(int i) => Convert.ToString(a[i], Inv);
        int I(int i) => (int)Convert.ToDouble(a[i], Inv);
        switch (op)
        {
            // When either operand is a string this stub concatenates, so '1'+2 gives "12"; SQL
            // Server converts the string to the numeric type by precedence and gives 3.
            case "add": return a[1] is string || a[2] is string ? S(1) + S(2) : a[1] is long x && a[2] is long y ? x + y : Convert.ToDouble(a[1], Inv) + Convert.ToDouble(a[2], Inv);
            case "dt": return Canon(a.Length > 2 ? D(1).Date : D(1));
            case "dadd":
                var d = D(3);
                int k = I(2);
                return Canon(Part(a[1]) switch
                {
                    "y" => d.AddYears(k), "q" => d.AddMonths(3 * k), "m" => d.AddMonths(k), "wk" => d.AddDays(7 * k), "h" => d.AddHours(k),
                    "mi" => d.AddMinutes(k), "s" => d.AddSeconds(k), "ms" => d.AddMilliseconds(k), _ => d.AddDays(k)
                });
            case "ddiff":
                DateTime p = D(2), q = D(3);
                return Part(a[1]) switch
                {
                    "y" => q.Year - p.Year, "q" => q.Year * 4 + (q.Month - 1) / 3 - p.Year * 4 - (p.Month - 1) / 3, "m" => q.Year * 12 + q.Month - p.Year * 12 - p.Month,
                    "wk" => Wk(q) - Wk(p), "h" => Ticks(p, q, TimeSpan.TicksPerHour), "mi" => Ticks(p, q, TimeSpan.TicksPerMinute),
                    "s" => Ticks(p, q, TimeSpan.TicksPerSecond), "ms" => Ticks(p, q, TimeSpan.TicksPerMillisecond), _ => (long)(q.Date - p.Date).TotalDays
                };
            case "dpart":
                var e = D(2);
                // Weekday and week number always count from Sunday here, whereas SQL Server's
                // DATEPART results for these parts follow the session's SET DATEFIRST.
                return (long)(Part(a[1]) switch
                {
                    "y" => e.Year, "q" => (e.Month - 1) / 3 + 1, "m" => e.Month, "dy" => e.DayOfYear, "h" => e.Hour, "mi" => e.Minute, "s" => e.Second, "ms" => e.Millisecond,
                    "wk" => (e.DayOfYear - 1 + (int)new DateTime(e.Year, 1, 1).DayOfWeek) / 7 + 1, "dw" => (int)e.DayOfWeek + 1, _ => e.Day
                });
            case "fmt":
                if (!(Date(a[1]) is DateTime f)) return S(1);
                // Styles missing from the table, such as 106 or 110, fall back to the style-0
                // layout here, while SQL Server has its own layout for each of them.
                if (Styles.TryGetValue(S(2), out var fs)) return f.ToString(fs, Inv);
                int h = f.Hour % 12 == 0 ? 12 : f.Hour % 12;
                return f.ToString("MMM", Inv) + " " + f.Day.ToString().PadLeft(2) + " " + f.Year + " " + h.ToString().PadLeft(2) + f.ToString(":mm", Inv) + (f.Hour < 12 ? "AM" : "PM");
            case "num": return Convert.ToDecimal(a[1], Inv).ToString("F" + S(2), Inv);
            case "str":
                int w = a.Length > 2 ? I(2) : 10, dc = a.Length > 3 ? I(3) : 0;
                string s = Math.Round(Convert.ToDouble(a[1], Inv), dc, MidpointRounding.AwayFromZero).ToString("F" + dc, Inv);
                return s.Length > w ? new string('*', w) : s.PadLeft(w);
            // A negative length is clamped to 0 and gives an empty string, whereas SQL Server's
            // RIGHT raises an invalid-length error.
            case "right": return S(1).Substring(Math.Max(0, S(1).Length - Math.Max(0, I(2))));
            case "cidx":
                int st = a.Length > 3 ? Math.Max(1, I(3)) - 1 : 0;
                // The search always ignores case here, whereas SQL Server's CHARINDEX follows the
                // collation and is case-sensitive under a case-sensitive collation.
                return st >= S(2).Length ? 0L : S(2).IndexOf(S(1), st, StringComparison.OrdinalIgnoreCase) + 1L;
            case "to": return ToDb(a[1], S(2));
        }
        throw new SqlServerException(195, "'" + op + "' is not a recognized built-in function name.", 15);
    }
}

/// <summary>SQLite 函数 tsql(op, ...)；出错时由执行它的语句抛出</summary>
[SqliteFunction(Name = "tsql", Arguments = -1, FuncType = FunctionType.Scalar)]
internal sealed class Fn : SqliteFunction
{
    static bool registered;

    internal static void Register()
    {
        if (!registered) RegisterFunction(typeof(Fn));
        registered = true;
    }

    public override object Invoke(object[] args)
    {
        if (Interp.Pending != null) return null;
        try { return Ty.Lib(args); }
        catch (Exception e)
        {
            Interp.Pending = e as SqlServerException ?? new SqlServerException(8115, e.Message);
            return null;
        }
    }
}
