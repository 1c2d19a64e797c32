// Stand-in for Microsoft SQL Server: runs this project's T-SQL on SQLite.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn;

internal sealed class Col
{
    public string Name, Type;
    public Col(string name, string type) { Name = name; Type = type; }
}

/// <summary>FROM 中的来源（表、视图或派生表）；Cols 为 null 时列不明</summary>
internal sealed class Src
{
    public string Alias, Table;
    public List<Col> Cols;
}

internal sealed class Scope
{
    public Scope Up;
    public readonly List<Src> S = new List<Src>();
}

/// <summary>译文 S 与推断的 SQL Server 类型 T（null 为不明）</summary>
internal struct X
{
    public string S, T;
    public X(string s, string t) { S = s; T = t; }
}

/// <summary>把一条 T-SQL 语句或表达式译成 SQLite SQL：变量成为参数，类型推断决定 + 的含义、日期串的换算与结果列的类型</summary>
internal sealed class Tx
{
    static readonly HashSet<string> Reserved = new HashSet<string>(Parser.Starts.Concat(("FROM WHERE GROUP HAVING ORDER UNION EXCEPT INTERSECT INTO VALUES "
        + "ON AS AND OR NOT IS IN LIKE BETWEEN THEN WHEN CASE JOIN INNER LEFT RIGHT FULL OUTER CROSS WITH OPTION FOR ASC DESC BY").Split(' ')));
    static readonly X Now = new X("strftime('%Y-%m-%d %H:%M:%f','now','localtime')", "datetime");

    /// <summary>T-SQL 函数 → SQLite 模板（{0} 全部参数，{1} {2} 第一、二个）= 结果类型（$ 为第一个参数的类型）</summary>
    static readonly Dictionary<string, string[]> Fns = ("GETDATE=" + Now.S + "=datetime;LEN=length(rtrim({0}))=int;DATALENGTH=length(CAST({0} AS BLOB))=int;"
        + "CHARINDEX=tsql('cidx',{0})=int;LEFT=substr({1},1,{2})=varchar;RIGHT=tsql('right',{0})=varchar;SUBSTRING=substr({0})=varchar;LTRIM=ltrim({0})=varchar;"
        + "RTRIM=rtrim({0})=varchar;UPPER=upper({0})=varchar;LOWER=lower({0})=varchar;REPLACE=replace({0})=varchar;STR=tsql('str',{0})=varchar;"
        + "YEAR=tsql('dpart','yy',{0})=int;MONTH=tsql('dpart','mm',{0})=int;DAY=tsql('dpart','dd',{0})=int;ROW_NUMBER=row_number()=bigint;FLOOR=floor({0})=$;CEILING=ceil({0})=$;"
        + "ROUND=round({1},{2})=$;ABS=abs({0})=$;SUM=sum({0})=$;MAX=max({0})=$;MIN=min({0})=$;NULLIF=nullif({0})=$;COUNT=count({0})=int;"
        + "OBJECT_ID=tsql('objid',{1})=int;NEWID=upper(hex(randomblob(4))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||"
        + "hex(randomblob(6)))=uniqueidentifier").Split(';').ToDictionary(e => e.Remove(e.IndexOf('=')), e => e.Substring(e.IndexOf('=') + 1).Split('='));
    static readonly string[] Cmp = { "=", "<>", "!=", "<", ">", "<=", ">=", "!<", "!>" };
    readonly Interp ip;
    readonly List<Tok> t;
    internal int p;
    Scope sc = new Scope(), qsc;
    public readonly Dictionary<string, object> Args = new Dictionary<string, object>();
    public readonly List<Col> Cols = new List<Col>();
    public readonly List<string> Assign = new List<string>();
    public string Table, IdCol, View, Into;
    public List<string> Dropped;

    public Tx(Interp ip, List<Tok> toks, int start = 0) { this.ip = ip; t = toks; p = start; }

    internal Tok C => t[p];
    internal Tok Nx(int k = 1) => t[Math.Min(p + k, t.Count - 1)];
    internal bool End => C.K == 'e' || C.Is(";");
    internal bool Acc(string u) { if (!C.Is(u)) return false; p++; return true; }
    internal void Exp(string u) { if (!Acc(u)) throw Syn(); }
    internal SqlServerException Syn() => SqlServerException.Syntax(C);
    internal void Done() { while (C.Is(";")) p++; if (C.K != 'e') throw Syn(); }
    static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    static string Nz(string s) => string.IsNullOrEmpty(s) ? null : s;
    internal static string Q(string s) => "'" + s.Replace("'", "''") + "'";
    internal static string Id(string s) => "[" + s + "]";
    string P(object v) { string n = "@p" + Args.Count; Args[n] = v; return n; }
    string List(Func<string> f) { var r = new List<string>(); do r.Add(f()); while (Acc(",")); return string.Join(", ", r); }
    List<X> XList() { var r = new List<X>(); do r.Add(Or()); while (Acc(",")); return r; }
    public X Whole() { var x = Or(); Done(); return x; }
    Src Find(string name) => sc.S.Find(s => Eq(s.Alias, name)) ?? sc.S.Find(s => Eq(s.Table, name));
    Src Target(string name) { var s = new Src { Alias = name, Table = name, Cols = ip.Cols(name) }; sc.S.Add(s); return s; }

    /// <summary>译一条 SELECT/INSERT/UPDATE/DELETE/TRUNCATE/CREATE/ALTER/DROP 语句</summary>
    public string Stmt()
    {
        string r = C.U switch
        {
            "SELECT" => HasInto() ? SelectInto() : Select(1, Cols, null),
            "INSERT" => Insert(),
            "UPDATE" => Update(),
            "DELETE" => Delete(),
            "TRUNCATE" => "DELETE FROM " + Id(Name(p += Nx().Is("TABLE") ? 2 : 1)),
            "CREATE" or "ALTER" => Create(),
            "DROP" => Drop(),
            _ => throw Syn()
        };
        Done();
        return r;
    }

    void Skip(params string[] stops)
    {
        for (int d = 0; C.K != 'e'; p++)
            if (C.Is("(")) d++;
            else if (C.Is(")")) { if (d-- == 0) return; }
            else if (d == 0 && (C.Is(";") || stops.Contains(C.K == 'w' ? C.U : C.S))) return;
    }

    bool HasInto()
    {
        for (int i = p, d = 0; t[i].K != 'e'; i++)
            if (t[i].Is("(")) d++;
            else if (t[i].Is(")")) d--;
            else if (d == 0 && (t[i].Is("INTO") || t[i].Is("FROM"))) return t[i].Is("INTO");
        return false;
    }

    string SelectInto()
    {
        string sel = Select(0, Cols, null), cols = string.Join(", ", Cols.Select(c => Id(c.Name) + " " + c.Type + (Ty.Str(c.Type) ? " COLLATE NOCASE" : "")));
        return "CREATE " + (Into.StartsWith("#") ? "TEMP " : "") + "TABLE " + Id(Into) + " (" + cols + ");INSERT INTO " + Id(Into) + " " + sel;
    }

    /// <summary>SELECT（含 UNION 与 ORDER BY）。mode：0 子查询，1 结果集（列名带类型标记），2 视图，3 给变量赋值；tgt 为 INSERT 目标列的类型</summary>
    internal string Select(int mode, List<Col> cols, List<string> tgt)
    {
        var outer = sc;
        var sb = new StringBuilder(Core(mode, cols, tgt, out string lim));
        while (C.Is("UNION") || C.Is("EXCEPT") || C.Is("INTERSECT"))
        {
            sb.Append(' ').Append(t[p++].U).Append(Acc("ALL") ? " ALL " : " ");
            sc = outer;
            sb.Append(Core(mode, new List<Col>(), tgt, out _));
        }
        if (Acc("ORDER")) { Exp("BY"); sb.Append(" ORDER BY ").Append(Order(mode == 1 ? cols : null)); }
        sc = outer;
        return sb.Append(lim != null ? " LIMIT " + lim : "").ToString();
    }

    string Core(int mode, List<Col> cols, List<string> tgt, out string lim)
    {
        Exp("SELECT");
        var sb = new StringBuilder("SELECT ");
        if (Acc("DISTINCT")) sb.Append("DISTINCT "); else Acc("ALL");
        lim = null;
        if (Acc("TOP"))
        {
            if (Acc("(")) { lim = Or().S; Exp(")"); } else lim = t[p++].S;
            // TOP n PERCENT drops the limit entirely and returns every row. SQL Server returns
            // only that percentage of the rows.
            if (Acc("PERCENT")) lim = null;
            // WITH TIES is consumed and ignored, so only the first n rows come back. SQL Server
            // also returns the rows that tie with the last one on the ORDER BY values.
            if (C.Is("WITH") && Nx().Is("TIES")) p += 2;
        }
        int items = p;
        Skip("INTO", "FROM", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "EXCEPT", "INTERSECT", "OPTION");
        int end = p;
        sc = new Scope { Up = sc };
        if (Acc("INTO")) Into = Name();
        string from = Acc("FROM") ? " FROM " + Sources() : "";
        int after = p;
        p = items;
        sb.Append(Items(mode, cols, tgt)).Append(from);
        if (p != end) throw Syn();
        p = after;
        if (Acc("WHERE")) sb.Append(" WHERE ").Append(Or().S);
        if (Acc("GROUP")) { Exp("BY"); sb.Append(" GROUP BY ").Append(List(() => Or().S)); }
        if (Acc("HAVING")) sb.Append(" HAVING ").Append(Or().S);
        return sb.ToString();
    }

    string Items(int mode, List<Col> cols, List<string> tgt)
    {
        var r = new List<string>();
        do
        {
            int q = p;
            while (t[q].Name && t[q + 1].Is(".")) q += 2;
            if (t[q].Is("*"))
            {
                string qual = q > p ? t[q - 2].S : null;
                p = q + 1;
                var srcs = sc.S.Where(s => qual == null || Eq(s.Alias, qual) || Eq(s.Table, qual)).ToList();
                if (srcs.Count == 0) r.Add(Id(qual ?? "") + ".*");
                foreach (var s in srcs)
                    if (s.Cols == null) r.Add(Id(s.Alias) + ".*");
                    else foreach (var c in s.Cols) Emit(mode, cols, r, new X(Id(s.Alias) + "." + Id(c.Name), Nz(c.Type)), c.Name, false);
                continue;
            }
            string alias = null, v = null;
            if (Nx().Is("=") && (C.K == 'v' || C.Name || C.K == 's')) { if (C.K == 'v') v = C.S; else alias = C.S; p += 2; }
            int st = p;
            var x = Or();
            if (Acc("AS") || (C.Name || C.K == 's') && !Reserved.Contains(C.U)) alias = t[p++].S;
            bool isRef = true;
            for (int i = st; i < p; i++) isRef &= t[i].Name || t[i].Is(".");
            string name = alias ?? (isRef ? t[p - 1].S : "");
            if (v != null) Assign.Add(name = v);
            if (tgt != null && r.Count < tgt.Count) x.S = Co(x, tgt[r.Count]);
            Emit(mode, cols, r, x, name, alias != null);
        }
        while (Acc(","));
        return string.Join(", ", r);
    }

    static void Emit(int mode, List<Col> cols, List<string> r, X x, string name, bool named)
    {
        cols.Add(new Col(name, x.T));
        r.Add(mode == 1 ? "(" + x.S + ") COLLATE NOCASE AS [" + name + "\u0001" + x.T + "]" : mode == 2 && name != "" || named ? x.S + " AS " + Id(name) : x.S);
    }

    /// <summary>ORDER BY：结果集中按列别名排序时换成列序号（结果列名带有类型标记）</summary>
    string Order(List<Col> cols) => List(() =>
    {
        int i = cols != null && C.Name && !Nx().Is(".") && !Nx().Is("(") ? cols.FindIndex(c => Eq(c.Name, C.S)) : -1;
        string s = i >= 0 ? (i + 1).ToString() : Or().S;
        if (i >= 0) p++;
        return Acc("DESC") ? s + " DESC" : Acc("ASC") ? s : s;
    });

    string Sources()
    {
        var sb = new StringBuilder(Source());
        while (true)
        {
            if (Acc(",")) { sb.Append(", ").Append(Source()); continue; }
            int s0 = p;
            var kw = new StringBuilder();
            while (C.Is("INNER") || C.Is("LEFT") || C.Is("RIGHT") || C.Is("FULL") || C.Is("OUTER") || C.Is("CROSS")) kw.Append(t[p++].U).Append(' ');
            if (!Acc("JOIN")) { p = s0; return sb.ToString(); }
            sb.Append(' ').Append(kw).Append("JOIN ").Append(Source());
            if (Acc("ON")) sb.Append(" ON ").Append(Or().S);
        }
    }

    string Source()
    {
        var src = new Src();
        string sql;
        if (Acc("("))
        {
            if (!C.Is("SELECT")) { sql = "(" + Sources() + ")"; Exp(")"); return sql; }
            sql = "(" + Select(0, src.Cols = new List<Col>(), null) + ")";
            Exp(")");
        }
        else if (Eq(src.Table = Name(), "sysobjects"))
        {
            sql = "(SELECT name, rowid AS id, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' ELSE 'X' END AS xtype FROM sqlite_master "
                + "UNION ALL SELECT name, rowid + 1000000, kind FROM __tsql_objects WHERE kind <> 'VT')";
            src.Cols = new List<Col> { new Col("name", "nvarchar"), new Col("id", "int"), new Col("xtype", "nvarchar") };
        }
        else { sql = Id(src.Table); src.Cols = ip.Cols(src.Table); }
        Acc("AS");
        src.Alias = (C.Name || C.K == 's') && !Reserved.Contains(C.U) ? t[p++].S : src.Table ?? throw Syn();
        Hints();
        sc.S.Add(src);
        return sql + " AS " + Id(src.Alias);
    }

    /// <summary>
    /// Table hints such as WITH (NOLOCK) are skipped and have no effect. SQL Server applies them to
    /// locking and reading.
    /// </summary>
    void Hints()
    {
        if (!(C.Is("WITH") && Nx().Is("(") || C.Is("(") && Nx().Is("NOLOCK"))) return;
        Acc("WITH");
        Exp("(");
        Skip();
        Exp(")");
    }

    List<Tok> Parts()
    {
        if (!C.Name) throw Syn();
        var r = new List<Tok> { t[p++] };
        while (C.Is(".") && (Nx().Name || Nx().Is("."))) if (t[++p].Name) r.Add(t[p++]);
        return r;
    }

    internal string Name(int at = -1)
    {
        if (at >= 0) p = at;
        var r = Parts();
        return r[r.Count - 1].S;
    }

    internal string TypeName()
    {
        if (!C.Name) throw Syn();
        var sb = new StringBuilder(t[p++].S.ToLowerInvariant());
        if (C.Is("("))
            for (; ; p++)
            {
                if (C.K == 'e') throw Syn();
                sb.Append(C.S.ToLowerInvariant());
                if (C.Is(")")) { p++; break; }
            }
        return sb.ToString();
    }

    internal X Or()
    {
        var l = And();
        while (Acc("OR")) l = new X(l.S + " OR " + And().S, "bool");
        return l;
    }

    X And()
    {
        var l = Pred();
        while (Acc("AND")) l = new X(l.S + " AND " + Pred().S, "bool");
        return l;
    }

    /// <summary>比较两个字符串时不分大小写</summary>
    X Pred()
    {
        if (Acc("NOT")) return new X("NOT " + Pred().S, "bool");
        if (Acc("EXISTS")) { Exp("("); var s = Select(0, new List<Col>(), null); Exp(")"); return new X("EXISTS (" + s + ")", "bool"); }
        var l = Add();
        if (C.K == 'o' && Cmp.Contains(C.S))
        {
            string op = t[p++].S switch { "!=" => "<>", "!<" => ">=", "!>" => "<=", var o => o };
            var r = Add();
            Dates(ref l, ref r);
            // Strings are compared as they are, so 'a' = 'a ' is false here. SQL Server pads the
            // shorter string with spaces before comparing, which makes that comparison true.
            if (Ty.Str(l.T) && Ty.Str(r.T)) l.S = "(" + l.S + ") COLLATE NOCASE";
            return new X(l.S + " " + op + " " + r.S, "bool");
        }
        string not = Acc("NOT") ? "NOT " : "";
        if (Acc("BETWEEN"))
        {
            X a = Add(), l2 = l;
            Exp("AND");
            var b = Add();
            Dates(ref l, ref a);
            Dates(ref l2, ref b);
            return new X(l.S + " " + not + "BETWEEN " + a.S + " AND " + b.S, "bool");
        }
        if (Acc("IN"))
        {
            Exp("(");
            string s = C.Is("SELECT") ? Select(0, new List<Col>(), null) : List(() => { X l3 = l, x = Add(); Dates(ref l3, ref x); return x.S; });
            Exp(")");
            return new X(l.S + " " + not + "IN (" + s + ")", "bool");
        }
        // The pattern goes straight to SQLite's LIKE, which knows only % and _. SQL Server's LIKE
        // also treats [abc] and [a-z] as character classes, which this stub matches as literal
        // text.
        if (Acc("LIKE")) return new X(l.S + " " + not + "LIKE " + Add().S + (Acc("ESCAPE") ? " ESCAPE " + Add().S : ""), "bool");
        if (not != "") throw Syn();
        if (!Acc("IS")) return l;
        bool nn = Acc("NOT");
        Exp("NULL");
        return new X(l.S + (nn ? " IS NOT NULL" : " IS NULL"), "bool");
    }

    /// <summary>日期与字符串比较时，字符串读成日期</summary>
    void Dates(ref X a, ref X b)
    {
        if (Ty.Date(a.T) && !Ty.Date(b.T)) b = ToDate(b);
        else if (Ty.Date(b.T) && !Ty.Date(a.T)) a = ToDate(a);
    }

    X Add()
    {
        var l = Mul();
        while (C.K == 'o' && (C.S == "+" || C.S == "-" || C.S == "&" || C.S == "|"))
        {
            string op = t[p++].S;
            var r = Mul();
            l = op == "+" ? Plus(l, r) : op == "-" && Ty.Date(l.T) && !Ty.Date(r.T) ? new X("tsql('dadd','d',-(" + r.S + ")," + l.S + ")", l.T)
                : new X("(" + l.S + " " + op + " " + r.S + ")", op == "-" ? Ty.Arith(l.T ?? r.T, r.T ?? l.T, op) : "int");
        }
        return l;
    }

    /// <summary>+：有字符串一方时连接，日期加天数，否则相加；两边类型都不明时运行时决定</summary>
    X Plus(X l, X r) =>
        Ty.Str(l.T) || Ty.Str(r.T) ? new X("(" + l.S + " || " + r.S + ")", "varchar")
        : Ty.Date(l.T) ? new X("tsql('dadd','d'," + r.S + "," + l.S + ")", l.T)
        : Ty.Date(r.T) ? new X("tsql('dadd','d'," + l.S + "," + r.S + ")", r.T)
        : l.T == null && r.T == null && l.S != "NULL" && r.S != "NULL" ? new X("tsql('add'," + l.S + "," + r.S + ")", null)
        : new X("(" + l.S + " + " + r.S + ")", Ty.Arith(l.T ?? r.T, r.T ?? l.T, "+"));

    X Mul()
    {
        var l = Unary();
        while (C.K == 'o' && (C.S == "*" || C.S == "/" || C.S == "%"))
        {
            string op = t[p++].S;
            var r = Unary();
            string ty = Ty.Arith(l.T, r.T, op);
            l = new X("(" + (op == "/" && ty != null && !Ty.Int(ty) ? "CAST(" + l.S + " AS REAL)" : l.S) + " " + op + " " + r.S + ")", ty);
        }
        return l;
    }

    X Unary()
    {
        if (Acc("+")) return Unary();
        if (!C.Is("-") && !C.Is("~")) return Prim();
        string op = t[p++].S;
        var x = Unary();
        return new X(op + "(" + x.S + ")", x.T);
    }

    X Prim()
    {
        var k = C;
        p++;
        if (k.K == 's') return new X(Q(k.S), "varchar");
        if (k.K == 'n')
            return new X(k.S, k.S.Contains(".") ? "decimal(38," + (k.S.Length - k.S.IndexOf('.') - 1) + ")"
                : long.TryParse(k.S, out long n) ? (n > int.MaxValue ? "bigint" : "int") : "decimal(38,0)");
        if (k.K == 'v')
        {
            var v = k.S.StartsWith("@@") ? ip.Sys(k.S) : ip.Find(k.S) ?? throw new SqlServerException(137, "Must declare the scalar variable \"" + k.S + "\".", 15);
            return new X(P(v.V), v.T);
        }
        if (k.Is("("))
        {
            var cols = new List<Col>();
            var x = C.Is("SELECT") ? new X("(" + Select(0, cols, null) + ")", cols.FirstOrDefault()?.Type) : Or();
            Exp(")");
            return new X(x.S[0] == '(' && cols.Count > 0 ? x.S : "(" + x.S + ")", x.T);
        }
        if (k.Is("NULL")) return new X("NULL", null);
        if (k.Is("CASE")) return Case();
        if (k.Is("CURRENT_TIMESTAMP")) return Now;
        p--;
        if (!k.Name || k.K == 'w' && Reserved.Contains(k.U) && !Nx().Is("(")) throw Syn();
        var parts = Parts();
        return C.Is("(") ? Call(parts) : Ref(parts);
    }

    /// <summary>列引用：按作用域定类型；UPDATE ... FROM 中补上来源别名</summary>
    X Ref(List<Tok> parts)
    {
        string name = parts[parts.Count - 1].S, q = parts.Count > 1 ? parts[parts.Count - 2].S : null;
        for (var s = sc; s != null; s = s.Up)
            foreach (var src in s.S)
            {
                if (q != null && !Eq(src.Alias, q) && !Eq(src.Table, q)) continue;
                var c = src.Cols?.Find(x => Eq(x.Name, name));
                if (q == null && c == null) continue;
                return new X((q != null || s == qsc ? Id(src.Alias) + "." : "") + Id(name), Nz(c?.Type));
            }
        return new X((q != null ? Id(q) + "." : "") + Id(name), null);
    }

    X Case()
    {
        var sb = new StringBuilder("CASE");
        string ty = null;
        X op = default;
        bool simple = !C.Is("WHEN");
        if (simple) sb.Append(' ').Append((op = Or()).S);
        while (Acc("WHEN"))
        {
            var w = Or();
            if (simple) Dates(ref op, ref w);
            Exp("THEN");
            var r = Or();
            ty = Ty.Wider(ty, r.T);
            sb.Append(" WHEN ").Append(w.S).Append(" THEN ").Append(r.S);
        }
        if (Acc("ELSE")) { var r = Or(); ty = Ty.Wider(ty, r.T); sb.Append(" ELSE ").Append(r.S); }
        Exp("END");
        return new X(sb.Append(" END").ToString(), ty);
    }

    /// <summary>dbo.f(...) 为标量函数（tsql('fn') 回调解释器），其余查函数表</summary>
    X Call(List<Tok> parts)
    {
        string f = parts[parts.Count - 1].S, u = f.ToUpperInvariant();
        p++;
        if (u == "CAST") { var x = Or(); Exp("AS"); string ty = TypeName(); Exp(")"); return Conv(x, ty, null); }
        if (u == "CONVERT") { string ty = TypeName(); Exp(","); var x = Or(); string st = Acc(",") ? Or().S : null; Exp(")"); return Conv(x, ty, st); }
        string part = parts.Count == 1 && u.StartsWith("DATE") && u.Length <= 8 ? Q(t[p++].S) + (Acc(",") ? "," : "") : "";
        string dist = Acc("DISTINCT") ? "DISTINCT " : "";
        var ar = C.Is(")") ? new List<X>() : C.Is("*") ? new List<X> { new X(t[p++].S, null) } : XList();
        Exp(")");
        var x0 = ar.Count > 0 ? ar[0] : new X("NULL", null);
        string all = dist + string.Join(",", ar.Select(v => v.S)), over = "";
        if (Acc("OVER"))
        {
            Exp("(");
            if (Acc("PARTITION")) { Exp("BY"); over = "PARTITION BY " + List(() => Or().S) + " "; }
            if (Acc("ORDER")) { Exp("BY"); over += "ORDER BY " + Order(null); }
            Exp(")");
            over = " OVER (" + over + ")";
        }
        if (parts.Count > 1) return new X("tsql('fn'," + Q(f) + (all != "" ? "," + all : "") + ")", ip.FnType(f));
        // The function table's ROUND template uses only the first two arguments. A third argument,
        // as in ROUND(x, 2, 1), is dropped, so the value is rounded. In SQL Server a non-zero
        // third argument truncates instead.
        if (Fns.TryGetValue(u, out var fn)) return new X(string.Format(fn[0], all, x0.S, ar.Count > 1 ? ar[1].S : "") + over, fn[1] == "$" ? x0.T : fn[1]);
        if (u == "ISNULL" || u == "COALESCE")
        {
            string ft = ar.Select(v => v.T).FirstOrDefault(v => v != null);
            return new X((u == "ISNULL" ? "ifnull(" : "coalesce(") + string.Join(",", ar.Select(v => Co(v, ft))) + ")", ft);
        }
        // DATEADD is always typed datetime here. In SQL Server the result keeps the type of the
        // date argument, so a date stays a date.
        if (part != "") return new X("tsql('" + (u == "DATEADD" ? "dadd" : u == "DATEDIFF" ? "ddiff" : "dpart") + "'," + part + all + ")", u == "DATEADD" ? "datetime" : "int");
        if (u == "AVG") return new X(Ty.Int(x0.T) ? "CAST(avg(" + all + ") AS INTEGER)" : "avg(" + all + ")", x0.T);
        if (u.StartsWith("ERROR_")) return new X(P(ip.ErrorInfo(u)), u == "ERROR_MESSAGE" || u == "ERROR_PROCEDURE" ? "nvarchar" : "int");
        // SCOPE_IDENTITY and IDENT_CURRENT both return @@IDENTITY, and IDENT_CURRENT's table
        // argument is ignored. In SQL Server, SCOPE_IDENTITY is limited to the current scope, and
        // IDENT_CURRENT gives the last identity generated for the named table.
        if (u == "SCOPE_IDENTITY" || u == "IDENT_CURRENT") return new X(P(ip.Sys("@@IDENTITY").V), "decimal(38,0)");
        return new X(u.ToLowerInvariant() + "(" + all + ")" + over, null);
    }

    /// <summary>CAST / CONVERT；日期转字符串按样式（120、23、112 等）</summary>
    X Conv(X x, string ty, string style)
    {
        string b = Ty.B(ty);
        if (Ty.Str(ty) && b != "uniqueidentifier")
        {
            string s = Ty.Date(x.T) ? "tsql('fmt'," + x.S + "," + (style ?? "0") + ")"
                : Ty.Dec(x.T) ? "tsql('num'," + x.S + "," + (Ty.B(x.T) == "money" ? 2 : Ty.Scale(x.T)) + ")" : Ty.Str(x.T) ? x.S : "CAST(" + x.S + " AS TEXT)";
            int n = ty.Contains("(") ? Ty.Len(ty) : 30;
            return new X(n > 0 ? "substr(" + s + ",1," + n + ")" : s, ty);
        }
        if (Ty.Str(x.T) && Ty.Num(ty)) return new X("tsql('to'," + x.S + "," + Q(ty) + ")", ty);
        if (Ty.Date(ty)) return b == "date" ? new X("tsql('dt'," + x.S + ",1)", "date") : Ty.Date(x.T) ? new X(x.S, ty) : ToDate(x);
        // A decimal target becomes a REAL rounded to the scale, so digits beyond what a double
        // holds (about 15 to 17) are lost. SQL Server's decimal is exact up to 38 digits.
        return new X(Ty.Int(ty) ? "CAST(" + x.S + " AS INTEGER)" : b == "bit" ? (x.S == "0" || x.S == "1" ? x.S : "tsql('to'," + x.S + ",'bit')")
            : Ty.Dec(ty) ? "round(CAST(" + x.S + " AS REAL)," + Ty.Scale(ty) + ")" : b == "float" || b == "real" ? "CAST(" + x.S + " AS REAL)" : x.S, ty);
    }

    X ToDate(X x, bool dateOnly = false)
    {
        string s = x.S;
        while (s.Length > 2 && s[0] == '(' && s[s.Length - 1] == ')') s = s.Substring(1, s.Length - 2);
        bool lit = s.Length >= 2 && s[0] == '\'' && s[s.Length - 1] == '\'' && s.Substring(1, s.Length - 2).Replace("''", "").IndexOf('\'') < 0;
        return lit && Ty.TryDate(s.Substring(1, s.Length - 2).Replace("''", "'"), out var d) ? new X(Q(Ty.Canon(dateOnly ? d.Date : d)), "datetime")
            : new X("tsql('dt'," + x.S + (dateOnly ? ",1" : "") + ")", "datetime");
    }

    /// <summary>按目标列的类型换算：日期串成日期，'' 成 0</summary>
    internal string Co(X x, string tt) => Ty.Date(tt) && !Ty.Date(x.T) && x.S != "NULL" ? ToDate(x, Ty.B(tt) == "date").S
        : Ty.B(tt) == "bit" && Ty.Str(x.T) ? "tsql('to'," + x.S + ",'bit')" : Ty.Num(tt) && x.S == "''" ? "0" : x.S;

    string Insert()
    {
        Table = Name(p + 1 + (Nx().Is("INTO") ? 1 : 0));
        var tc = ip.Cols(Table);
        List<string> names = null;
        if (C.Is("(") && !Nx().Is("SELECT")) { p++; names = new List<string>(); do names.Add(Name()); while (Acc(",")); Exp(")"); }
        IdCol = tc?.FirstOrDefault(c => c.Type.Contains("identity"))?.Name;
        names ??= tc?.Where(c => !c.Type.Contains("identity")).Select(c => c.Name).ToList();
        var tgt = names?.Select(n => tc?.Find(c => Eq(c.Name, n))?.Type).ToList();
        string head = "INSERT INTO " + Id(Table) + (names != null ? " (" + string.Join(", ", names.Select(Id)) + ")" : "");
        if (Acc("DEFAULT")) { Exp("VALUES"); return "INSERT INTO " + Id(Table) + " DEFAULT VALUES"; }
        if (!Acc("VALUES")) return head + " " + Select(0, new List<Col>(), tgt);
        return head + " VALUES " + List(() =>
        {
            Exp("(");
            int i = 0;
            string row = List(() => Co(Or(), tgt != null && i < tgt.Count ? tgt[i++] : null));
            Exp(")");
            return "(" + row + ")";
        });
    }

    string Head(out string lim)
    {
        p++;
        lim = null;
        if (Acc("TOP")) { Exp("("); lim = Or().S; Exp(")"); }
        Acc("FROM");
        string target = Name();
        Hints();
        return target;
    }

    static string Where(string table, string where, string lim) => lim != null
        ? " WHERE rowid IN (SELECT rowid FROM " + Id(table) + (where != null ? " WHERE " + where : "") + " LIMIT " + lim + ")" : where != null ? " WHERE " + where : "";

    /// <summary>UPDATE a SET ... FROM t a JOIN ...：按 rowid 改写成子查询</summary>
    string Update()
    {
        string target = Head(out string lim), from = null;
        Exp("SET");
        int set = p;
        Skip("FROM", "WHERE", "OPTION");
        Src ts = null;
        if (Acc("FROM"))
        {
            from = Sources();
            qsc = sc;
            if ((ts = Find(target)) == null)
            {
                sc.S.Insert(0, ts = new Src { Alias = target, Table = target, Cols = ip.Cols(target) });
                from = Id(target) + " AS " + Id(target) + ", " + from;
            }
        }
        else Target(target);
        var tc = ip.Cols(ts?.Table ?? target);
        int after = p;
        p = set;
        var sets = new List<(string C, string V)>();
        do
        {
            string cn = Name(), ct = tc?.Find(c => Eq(c.Name, cn))?.Type;
            Exp("=");
            sets.Add((Id(cn), Co(Or(), ct)));
        }
        while (Acc(","));
        p = after;
        string where = Acc("WHERE") ? Or().S : null;
        if (ts == null) return "UPDATE " + Id(target) + " SET " + string.Join(", ", sets.Select(q => q.C + " = " + q.V)) + Where(target, where, lim);
        string key = " WHERE " + Id(ts.Alias) + ".rowid = [__u].rowid" + (where != null ? " AND (" + where + ")" : "");
        return "UPDATE " + Id(ts.Table) + " AS [__u] SET " + string.Join(", ", sets.Select(q => q.C + " = (SELECT " + q.V + " FROM " + from + key + ")"))
            + " WHERE rowid IN (SELECT " + Id(ts.Alias) + ".rowid FROM " + from + (where != null ? " WHERE " + where : "") + ")";
    }

    /// <summary>DELETE a FROM t a JOIN ...：改写成 rowid IN (SELECT ...)</summary>
    string Delete()
    {
        string target = Head(out string lim);
        if (!Acc("FROM"))
        {
            Target(target);
            return "DELETE FROM " + Id(target) + Where(target, Acc("WHERE") ? Or().S : null, lim);
        }
        string from = Sources();
        var ts = Find(target);
        return "DELETE FROM " + Id(ts?.Table ?? target) + " WHERE rowid IN (SELECT " + Id(ts?.Alias ?? target) + ".rowid FROM " + from
            + (Acc("WHERE") ? " WHERE " + Or().S : "") + ")";
    }

    string Create()
    {
        bool alter = t[p++].Is("ALTER") || Acc("OR") && Acc("ALTER");
        if (Acc("TABLE")) return CreateTable();
        if (Acc("VIEW"))
        {
            View = Name();
            Exp("AS");
            string sel = Select(2, Cols, null);
            return (alter ? "DROP VIEW IF EXISTS " + Id(View) + ";" : "") + "CREATE VIEW " + Id(View) + " AS " + sel;
        }
        // Any CREATE that is neither TABLE nor VIEW, when the statement contains INDEX, translates
        // to an empty string, so no index is built. SQL Server creates the index, and a UNIQUE
        // index rejects duplicate keys.
        p = t.FindIndex(k => k.Is("INDEX")) >= 0 ? t.Count - 1 : throw Syn();
        return "";
    }

    /// <summary>CREATE TABLE：保留 SQL Server 列类型，文本列 NOCASE</summary>
    string CreateTable()
    {
        string tn = Name(), tmp = tn.StartsWith("#") ? "TEMP " : "";
        var defs = new List<string>();
        var trig = new StringBuilder();
        Exp("(");
        do
            if (C.Is(")")) break;
            else if (C.Is("CONSTRAINT") || C.Is("PRIMARY") || C.Is("UNIQUE") || C.Is("FOREIGN") || C.Is("CHECK")) { if (Constraint() is string k) defs.Add(k); }
            else defs.Add(Column(tn, tmp, trig));
        while (Acc(","));
        Exp(")");
        p = t.Count - 1;
        return "CREATE " + tmp + "TABLE " + Id(tn) + " (" + string.Join(", ", defs) + ")" + trig;
    }

    /// <summary>IDENTITY 列声明为 "int identity"，插入后由触发器取发出过的最大值 + 增量（记在 __tsql_ident，删去的值不再发出）</summary>
    string Column(string tn, string tmp, StringBuilder trig)
    {
        // In the loop below, a column's COLLATE clause is skipped and text columns get NOCASE
        // instead. CHECK and REFERENCES clauses are skipped as well. SQL Server uses the stated
        // collation, which may be case-sensitive, and enforces those check and foreign-key rules.
        string cn = Name(), ty = TypeName().Replace("(max)", ""), attrs = "";
        bool ident = false;
        while (!C.Is(",") && !C.Is(")") && C.K != 'e')
            if (Acc("IDENTITY"))
            {
                string seed = "1", inc = "1";
                if (Acc("(")) { seed = Unary().S; Exp(","); inc = Unary().S; Exp(")"); }
                ident = true;
                trig.Append(";CREATE " + tmp + "TRIGGER " + Id("__id_" + tn) + " AFTER INSERT ON " + Id(tn) + " FOR EACH ROW WHEN NEW." + Id(cn) + " IS NULL BEGIN UPDATE "
                    + Id(tn) + " SET " + Id(cn) + " = (SELECT ifnull(max(v) + " + inc + ", " + seed + ") FROM (SELECT " + Id(cn) + " AS v FROM " + Id(tn)
                    + " UNION ALL SELECT value FROM __tsql_ident WHERE name = " + Q(tn) + ")) WHERE rowid = NEW.rowid; INSERT OR REPLACE INTO __tsql_ident SELECT "
                    + Q(tn) + ", " + Id(cn) + " FROM " + Id(tn) + " WHERE rowid = NEW.rowid; END");
            }
            else if (Acc("NOT")) { Exp("NULL"); attrs += ident ? "" : " NOT NULL"; }
            else if (Acc("PRIMARY")) { Exp("KEY"); if (!Acc("CLUSTERED")) Acc("NONCLUSTERED"); attrs += " PRIMARY KEY"; }
            else if (Acc("UNIQUE")) { if (!Acc("CLUSTERED")) Acc("NONCLUSTERED"); attrs += " UNIQUE"; }
            else if (Acc("DEFAULT")) attrs += " DEFAULT (" + Co(Unary(), ty) + ")";
            else if (Acc("CONSTRAINT") || Acc("COLLATE")) p++;
            else if (C.Is("CHECK") || C.Is("REFERENCES")) Skip(",");
            else if (!Acc("NULL") && !Acc("ROWGUIDCOL")) throw Syn();
        if (ty == "int") attrs += " CHECK (" + Id(cn) + " BETWEEN -2147483648 AND 2147483647)"; // SQL Server 的 int 取值范围，超出为算术溢出（8115）
        return Id(cn) + " " + (ident ? Ty.B(ty) + " identity" : ty + (Ty.Str(ty) ? " COLLATE NOCASE" : "")) + attrs.Replace(ident ? " NOT NULL" : "\0", "");
    }

    string Constraint()
    {
        string name = Acc("CONSTRAINT") ? Name() : null, kind = Acc("PRIMARY") ? "PRIMARY KEY" : Acc("UNIQUE") ? "UNIQUE" : null;
        // Table-level FOREIGN KEY and CHECK constraints are skipped and left out of the table. SQL
        // Server enforces them.
        if (kind == null) { Skip(","); return null; }
        Acc("KEY");
        if (!Acc("CLUSTERED")) Acc("NONCLUSTERED");
        Exp("(");
        string cols = List(() => { string c = Id(Name()); if (!Acc("ASC")) Acc("DESC"); return c; });
        Exp(")");
        Skip(",");
        return (name != null ? "CONSTRAINT " + Id(name) + " " : "") + kind + " (" + cols + ")";
    }

    string Drop()
    {
        string what = t[++p].U;
        bool ie = Nx().Is("IF") && Nx(2).Is("EXISTS");
        p += ie ? 3 : 1;
        Dropped = new List<string>();
        do Dropped.Add(Name()); while (Acc(","));
        return string.Join(";", Dropped.Select(n => "DROP " + what + (ie ? " IF EXISTS " : " ") + Id(n)));
    }
}
