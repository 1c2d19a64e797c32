// Stand-in for Microsoft SQL Server: runs this project's T-SQL on SQLite.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn;

internal sealed class Var
{
    public string T;
    public object V;
    public Var(string t, object v) { T = t; V = v; }
}

/// <summary>变量作用域（批、存储过程或函数）</summary>
internal sealed class Frame
{
    public readonly Dictionary<string, Var> V = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
    public object Ret;
    public bool NoCount;
}

/// <summary>语句树：K 为 BLOCK/IF/WHILE/TRY 或叶子语句的首个关键字；T 为叶子或条件的词；Src 为 CREATE PROC 等的原文</summary>
internal sealed class Node
{
    public string K, Src;
    public List<Tok> T;
    public Node A, B;
    public List<Node> L;
}

internal sealed class Proc
{
    public string Ret;
    public readonly List<(string N, string T, List<Tok> D)> Ps = new List<(string, string, List<Tok>)>();
    public Node Body;
}

/// <summary>EXEC 实参：Out 为 OUTPUT 写回的变量，P 为对上的形参</summary>
internal sealed class Arg
{
    public string Name, Out, P;
    public object V;
    public bool Dflt;
}

/// <summary>把一批 T-SQL 建成语句树；T-SQL 不需要分号，语句边界按关键字找</summary>
internal sealed class Parser
{
    internal static readonly HashSet<string> Starts = new HashSet<string>(("SELECT INSERT UPDATE DELETE DECLARE SET IF ELSE BEGIN END WHILE EXEC EXECUTE RETURN PRINT "
        + "CREATE DROP ALTER TRUNCATE USE BACKUP COMMIT ROLLBACK RAISERROR BREAK CONTINUE SAVE GO").Split(' '));
    readonly List<Tok> t;
    readonly string text;
    int p;

    public Parser(string text) : this(Lexer.Lex(text), 0, text) { }
    public Parser(List<Tok> toks, int start, string text) { t = toks; p = start; this.text = text; }

    public Node All()
    {
        var r = new List<Node>();
        while (Semi().K != 'e') r.Add(Stmt());
        return new Node { K = "BLOCK", L = r };
    }

    Tok Semi() { while (t[p].Is(";")) p++; return t[p]; }
    Tok At(int i) => t[Math.Min(i, t.Count - 1)];

    Node Until(string end2)
    {
        var r = new List<Node>();
        for (var k = Semi(); !(k.Is("END") && (end2 == null || At(p + 1).Is(end2))); k = Semi())
            r.Add(k.K == 'e' ? throw SqlServerException.Syntax(k) : Stmt());
        p += end2 == null ? 1 : 2;
        return new Node { K = "BLOCK", L = r };
    }

    Node Stmt()
    {
        var k = Semi();
        var n1 = At(p + 1);
        if (k.Is("BEGIN") && n1.Is("TRY"))
        {
            p += 2;
            var a = Until("TRY");
            if (!Semi().Is("BEGIN") || !At(p + 1).Is("CATCH")) throw SqlServerException.Syntax(t[p]);
            p += 2;
            return new Node { K = "TRY", A = a, B = Until("CATCH") };
        }
        if (k.Is("BEGIN") && !n1.Is("TRAN") && !n1.Is("TRANSACTION")) { p++; return Until(null); }
        if (k.Is("IF") || k.Is("WHILE"))
        {
            int e = Bound(++p, k.U), s;
            var n = new Node { K = k.U, T = Slice(p, e) };
            p = e;
            n.A = Stmt();
            s = p;
            if (k.Is("IF") && Semi().Is("ELSE")) { p++; n.B = Stmt(); } else p = s;
            return n;
        }
        if (k.Is("ELSE") || k.Is("END") || k.K != 'w') throw SqlServerException.Syntax(k);
        bool module = (k.Is("CREATE") || k.Is("ALTER")) && new[] { "PROC", "PROCEDURE", "FUNCTION", "VIEW", "TRIGGER", "OR" }.Contains(n1.U);
        int end = module ? t.Count - 1 : Bound(p + 1, k.U);
        var leaf = new Node { K = k.U, T = Slice(p, end), Src = module ? text.Substring(k.P) : null };
        p = end;
        return leaf;
    }

    List<Tok> Slice(int a, int b) { var r = t.GetRange(a, b - a); r.Add(t[t.Count - 1]); return r; }

    /// <summary>语句结尾：深度 0 的分号、右括号或另一条语句的首个关键字</summary>
    int Bound(int i, string first)
    {
        bool sel = false, set = false, val = false;
        for (int d = 0, cs = 0, i0 = i; ; i++)
        {
            var k = t[i];
            if (k.K == 'e') return i;
            if (k.Is("(")) d++;
            else if (k.Is(")")) { if (d-- == 0) return i; }
            else if (d > 0 || k.K != 'w') { if (d == 0 && k.Is(";")) return i; }
            else if (k.U == "CASE") cs++;
            else if (k.U == "END" && cs > 0) cs--;
            else if (k.U == "VALUES") val = true;
            else if (cs == 0 && Starts.Contains(k.U))
            {
                var pv = t[i - 1];
                if (k.U == "SELECT" && (pv.Is("UNION") || pv.Is("ALL") || pv.Is("EXCEPT") || pv.Is("INTERSECT") || first == "INSERT" && !sel && !val)) sel = true;
                else if (k.U == "SET" && first == "UPDATE" && !set) set = true;
                else if (!(k.U == "IF" && first == "DROP" && i == i0 + 1)) return i;
            }
        }
    }
}

/// <summary>T-SQL 解释器：控制流在这里执行，查询与 DML 译成 SQLite 执行；一次命令一个实例</summary>
internal sealed class Interp
{
    [ThreadStatic] internal static Interp Cur;
    [ThreadStatic] internal static Exception Pending;
    const int Next = 0, Brk = 1, Cont = 2, Ret = 3;
    static readonly (string Re, int N, string Msg)[] Errors =
    {
        (@"^no such table: (?:\w+\.)?(.+)$", 208, "Invalid object name '{1}'."),
        (@"^(?:no such column: |table \S+ has no column named )([^.]+)$", 207, "Invalid column name '{1}'."),
        (@"^no such column: (.+)$", 4104, "The multi-part identifier \"{1}\" could not be bound."),
        (@"^NOT NULL constraint failed: ([^.]+)\.(.+)$", 515, "Cannot insert the value NULL into column '{2}', table 'Member.dbo.{1}'; column does not allow nulls. {0} fails."),
        ("near \"(.*)\": syntax error", 102, "Incorrect syntax near '{1}'."),
        (@"^ambiguous column name: (.+)$", 209, "Ambiguous column name '{1}'."),
        (@"^(?:table|view|index|trigger) \[?([^\] ]+)\]? already exists$", 2714, "There is already an object named '{1}' in the database."),
        (@"^no such (?:view|index): (.+)$", 3701, "Cannot drop '{1}', because it does not exist or you do not have permission."),
        (@"^no such function: (.+)$", 195, "'{1}' is not a recognized built-in function name."),
        (@"^CHECK constraint failed: (.+)$", 8115, "Arithmetic overflow error converting expression to data type int."),
    };
    readonly SqlServerConnection c;
    internal readonly List<DataTable> Results = new List<DataTable>();
    internal int Rows = -1;
    Frame f = new Frame();
    int rowcount, error;
    SqlServerException err;

    public Interp(SqlServerConnection c) { this.c = c; }

    static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    static string Norm(string n) => n.StartsWith("@") ? n : "@" + n;

    /// <summary>执行命令（文本可有 GO，或存储过程名）；参数按名绑定并写回；结束时仍开着的事务回滚</summary>
    internal void Run(string text, CommandType type, IList<IDataParameter> ps)
    {
        var args = new List<Arg>();
        foreach (var q in ps.Where(q => q.Direction != ParameterDirection.ReturnValue))
        {
            string ty = PType(q), n = Norm(q.ParameterName);
            f.V[n] = new Var(ty, q.Direction == ParameterDirection.Output ? null : Ty.ToDb(q.Value, ty));
            args.Add(new Arg { Name = n, V = f.V[n].V, Out = q.Direction == ParameterDirection.Input ? null : n });
        }
        try
        {
            // Text is split at GO, and all batches share one frame, so variables declared before
            // GO keep their values after it; SqlClient would send GO to SQL Server, where it is a
            // syntax error.
            if (type == CommandType.StoredProcedure)
            {
                object ret = CallProc(Lexer.Lex(text).Last(k => k.Name).S, args);
                foreach (var q in ps.Where(q => q.Direction == ParameterDirection.ReturnValue)) q.Value = Convert.ToInt32(ret);
            }
            else foreach (var b in Lexer.Batches(text)) Exec(new Parser(b).All());
            foreach (var q in ps.Where(q => q.Direction == ParameterDirection.Output || q.Direction == ParameterDirection.InputOutput))
                q.Value = Ty.ToClr(f.V[Norm(q.ParameterName)].V, f.V[Norm(q.ParameterName)].T);
        }
        finally
        {
            // SQL Server leaves a transaction opened by a batch active on the connection after the
            // batch ends; here it is rolled back when c.Tran is null.
            if (c.TranCount > 0 && c.Tran == null) c.Rollback();
        }
    }

    static string PType(IDataParameter q) => q.DbType switch
    {
        DbType.Date or DbType.DateTime or DbType.DateTime2 or DbType.DateTimeOffset => "datetime",
        DbType.Boolean => "bit",
        DbType.Byte or DbType.SByte or DbType.Int16 or DbType.Int32 or DbType.UInt16 => "int",
        DbType.Int64 or DbType.UInt32 or DbType.UInt64 => "bigint",
        DbType.Decimal or DbType.Currency or DbType.VarNumeric => "decimal(38," + (q.Value is decimal m ? (decimal.GetBits(m)[3] >> 16) & 255 : 4) + ")",
        DbType.Double or DbType.Single => "float",
        DbType.Guid => "uniqueidentifier",
        DbType.Binary => "varbinary",
        _ => "nvarchar"
    };

    internal Var Find(string name) => f.V.TryGetValue(name, out var v) ? v : null;

    void Assign(string name, object v) =>
        (Find(name) ?? throw new SqlServerException(137, "Must declare the scalar variable \"" + name + "\".", 15)).V = Ty.ToDb(v, Find(name).T);

    internal Var Sys(string n) => n.ToUpperInvariant() switch
    {
        "@@ROWCOUNT" => new Var("int", (long)rowcount),
        "@@ERROR" => new Var("int", (long)error),
        "@@IDENTITY" => new Var("decimal(38,0)", c.Ident),
        "@@TRANCOUNT" => new Var("int", (long)c.TranCount),
        _ => new Var("nvarchar", null)
    };

    /// <summary>
    /// ERROR_PROCEDURE is always NULL here, and every other name, such as ERROR_LINE or
    /// ERROR_STATE, gives 1, whereas SQL Server reports the procedure name, line and state of the
    /// error.
    /// </summary>
    internal object ErrorInfo(string fn) => err == null ? null : fn == "ERROR_MESSAGE" ? err.Message : fn == "ERROR_NUMBER" ? err.Number
        : fn == "ERROR_SEVERITY" ? err.Class : fn == "ERROR_PROCEDURE" ? null : (object)1;

    /// <summary>执行语句树，返回 Next/Brk/Cont/Ret；TRY 中的错误转到 CATCH，其外结束整批</summary>
    int Exec(Node n)
    {
        switch (n.K)
        {
            case "BLOCK":
                foreach (var s in n.L) if (Exec(s) is int fl && fl != Next) return fl;
                return Next;
            case "IF": return Cond(n.T) ? Exec(n.A) : n.B != null ? Exec(n.B) : Next;
            case "WHILE":
                while (Cond(n.T)) if (Exec(n.A) is int fl && (fl == Brk || fl == Ret)) return fl == Ret ? Ret : Next;
                return Next;
            case "TRY":
                try { return Exec(n.A); }
                catch (SqlServerException e)
                {
                    var old = err;
                    error = (err = e).Number;
                    try { return Exec(n.B); } finally { err = old; }
                }
        }
        try { int fl = Leaf(n); error = 0; return fl; }
        catch (SqlServerException e) { error = e.Number; throw; }
    }

    bool Cond(List<Tok> toks)
    {
        var x = new Tx(this, toks);
        return Convert.ToInt64(Row("SELECT CASE WHEN " + x.Whole().S + " THEN 1 ELSE 0 END", x.Args)[0]) == 1;
    }

    object Eval(Tx x) => Row("SELECT " + x.Whole().S, x.Args)[0];

    object[] Values(Tx x)
    {
        var es = new List<string>();
        do es.Add(x.Or().S); while (x.Acc(","));
        return Row("SELECT " + string.Join(", ", es), x.Args);
    }

    int Leaf(Node n)
    {
        var t = n.T;
        switch (n.K)
        {
            case "SELECT": Select(t); break;
            case "INSERT": case "UPDATE": case "DELETE": case "TRUNCATE": Dml(t); break;
            case "CREATE": case "ALTER": case "DROP": Ddl(n); break;
            case "DECLARE": Declare(new Tx(this, t, 1)); break;
            case "SET": Set(t); break;
            case "EXEC": case "EXECUTE": ExecStmt(new Tx(this, t, 1)); break;
            case "RETURN": if (t.Count > 2) f.Ret = Eval(new Tx(this, t, 1)); return Ret;
            // PRINT evaluates its expression but sends no message, whereas SQL Server returns it
            // as an informational message.
            case "PRINT": Eval(new Tx(this, t, 1)); break;
            case "RAISERROR": Raise(t); break;
            case "BEGIN": c.Begin(); break;
            case "COMMIT": c.Commit(); break;
            case "ROLLBACK": c.Rollback(); break;
            case "BREAK": return Brk;
            case "CONTINUE": return Cont;
            // USE switches no database and SAVE TRANSACTION sets no savepoint here; both are
            // accepted and skipped.
            case "USE": case "SAVE": break;
            case "BACKUP": Backup(t); break;
            default: throw SqlServerException.Syntax(t[0]);
        }
        return Next;
    }

    /// <summary>SELECT @v = ...：逐行赋值，最后一行为准，无行时不变</summary>
    void Select(List<Tok> t)
    {
        var x = new Tx(this, t);
        int i = t[1].Is("TOP") ? (t[2].Is("(") ? 5 : 3) : 1;
        if (t[i].K == 'v' && t[i + 1].Is("="))
        {
            string sql = x.Select(3, new List<Col>(), null);
            x.Done();
            rowcount = Db(sql, x.Args, cmd =>
            {
                int k = 0;
                using (var r = cmd.ExecuteReader())
                    for (; r.Read(); k++)
                        for (int j = 0; j < x.Assign.Count; j++) Assign(x.Assign[j], Raw(r, j));
                return k;
            });
            return;
        }
        string s = x.Stmt();
        if (x.Into != null) { rowcount = NonQuery(s, x.Args); c.Cat.Clear(); return; }
        var dt = Db(s, x.Args, cmd => { using (var r = cmd.ExecuteReader()) return Table(r); });
        Results.Add(dt);
        rowcount = dt.Rows.Count;
    }

    void Dml(List<Tok> t)
    {
        var x = new Tx(this, t);
        int n = rowcount = NonQuery(x.Stmt(), x.Args);
        if (!f.NoCount) Rows = Math.Max(Rows, 0) + n;
        if (t[0].Is("INSERT") && n > 0 && x.IdCol != null)
            c.Ident = Row("SELECT " + Tx.Id(x.IdCol) + " FROM " + Tx.Id(x.Table) + " WHERE rowid = last_insert_rowid()", null)[0];
    }

    /// <summary>过程与函数的原文存进 __tsql_objects；表与视图译成 SQLite，并存下视图列的类型</summary>
    void Ddl(Node n)
    {
        var t = n.T;
        int i = t[1].Is("OR") ? 3 : 1;
        string kind = t[i].U;
        if (kind == "TRIGGER") throw new SqlServerException(102, "Triggers are not supported by the SQL Server stand-in.");
        if (kind == "PROC" || kind == "PROCEDURE" || kind == "FUNCTION")
        {
            var x = new Tx(this, t, i + 1);
            bool ie = n.K == "DROP" && x.Acc("IF") && x.Acc("EXISTS");
            do
            {
                string nm = x.Name();
                if (n.K != "DROP")
                {
                    if (n.K == "CREATE" && i == 1 && ObjectId(nm) != null) throw new SqlServerException(2714, "There is already an object named '" + nm + "' in the database.");
                    // ALTER of a procedure or function that does not exist creates it here,
                    // whereas SQL Server fails with error 208.
                    NonQuery("INSERT OR REPLACE INTO __tsql_objects(name, kind, definition) VALUES (@n, @k, @d)", Map("@n", nm, "@k", kind == "FUNCTION" ? "FN" : "P", "@d", n.Src));
                    break;
                }
                if (NonQuery("DELETE FROM __tsql_objects WHERE name = @n AND kind <> 'VT'", Map("@n", nm)) == 0 && !ie)
                    throw new SqlServerException(3701, "Cannot drop the procedure '" + nm + "', because it does not exist or you do not have permission.");
            }
            while (x.Acc(","));
            c.Procs.Clear();
            return;
        }
        var tx = new Tx(this, t);
        NonQuery(tx.Stmt(), tx.Args);
        c.Cat.Clear();
        foreach (var v in kind == "VIEW" ? tx.Dropped ?? new List<string> { tx.View } : new List<string>())
            NonQuery(tx.View == null ? "DELETE FROM __tsql_objects WHERE name = @n AND kind = 'VT'" : "INSERT OR REPLACE INTO __tsql_objects VALUES (@n, 'VT', @d)",
                Map("@n", v, "@d", string.Join("\n", tx.Cols.Select(col => col.Name + "\u0001" + col.Type))));
    }

    /// <summary>没有初值的重复 DECLARE（如循环里）不清掉原值</summary>
    void Declare(Tx x)
    {
        do
        {
            string name = x.C.K == 'v' ? x.C.S : throw x.Syn();
            x.p++;
            x.Acc("AS");
            string ty = x.TypeName();
            if (ty == "table" || ty == "cursor") throw new SqlServerException(102, "Table variables and cursors are not supported by the SQL Server stand-in.");
            // A second DECLARE of the same name in one batch is accepted here, whereas SQL Server
            // rejects it with error 134.
            if (x.Acc("=")) f.V[name] = new Var(ty, Ty.ToDb(Row("SELECT " + x.Or().S, x.Args)[0], ty));
            else if (!f.V.ContainsKey(name)) f.V[name] = new Var(ty, null);
        }
        while (x.Acc(","));
        x.Done();
    }

    /// <summary>SET @v = expr（及 += 等）；SET NOCOUNT；其他 SET 选项不起作用</summary>
    void Set(List<Tok> t)
    {
        if (t[1].K != 'v')
        {
            if (t[1].Is("NOCOUNT")) f.NoCount = t[2].Is("ON");
            return;
        }
        var toks = t;
        if (t[2].S.Length == 2 && t[2].S[1] == '=')
        {
            toks = new List<Tok> { t[0], t[1], new Tok('o', "="), t[1], new Tok('o', t[2].S.Substring(0, 1)), new Tok('o', "(") };
            toks.AddRange(t.GetRange(3, t.Count - 4));
            toks.AddRange(new[] { new Tok('o', ")"), t[t.Count - 1] });
        }
        else if (!t[2].Is("=")) throw SqlServerException.Syntax(t[2]);
        Assign(t[1].S, Eval(new Tx(this, toks, 3)));
        rowcount = 1;
    }

    void ExecStmt(Tx x)
    {
        if (x.C.Is("("))
        {
            var saved = f;
            string sql = Convert.ToString(Eval(x));
            f = new Frame { NoCount = saved.NoCount };
            try { Exec(new Parser(sql).All()); } finally { f = saved; }
            return;
        }
        string ret = null;
        if (x.C.K == 'v' && x.Nx().Is("=")) { ret = x.C.S; x.p += 2; }
        string name = x.Name();
        var args = new List<Arg>();
        var es = new List<string>();
        while (!x.End)
        {
            var a = new Arg();
            if (x.C.K == 'v' && x.Nx().Is("=")) { a.Name = x.C.S; x.p += 2; }
            if (!(a.Dflt = x.Acc("DEFAULT")))
            {
                var first = x.C;
                es.Add(x.Or().S);
                if (x.Acc("OUTPUT") || x.Acc("OUT")) a.Out = first.S;
            }
            args.Add(a);
            if (!x.Acc(",")) break;
        }
        x.Done();
        var vals = es.Count > 0 ? Row("SELECT " + string.Join(", ", es), x.Args) : null;
        int k = 0;
        foreach (var a in args.Where(a => !a.Dflt)) a.V = vals[k++];
        // System procedures such as sp_executesql are looked up in __tsql_objects like any other
        // name, so unless they are defined there they fail with error 2812.
        var r = CallProc(name, args);
        if (ret != null) Assign(ret, r);
    }

    /// <summary>从 __tsql_objects 取原文并解析（按连接缓存）</summary>
    Proc Load(string name, bool fn)
    {
        if (c.Procs.TryGetValue(name, out var pr)) return pr;
        if (!(Row("SELECT definition FROM __tsql_objects WHERE name = @n AND kind = @k", Map("@n", name, "@k", fn ? "FN" : "P"))[0] is string def))
            throw fn ? new SqlServerException(4121, "Cannot find either column \"dbo\" or the user-defined function or aggregate \"dbo." + name + "\", or the name is ambiguous.")
                : new SqlServerException(2812, "Could not find stored procedure '" + name + "'.");
        var t = Lexer.Lex(def);
        var x = new Tx(this, t, t[1].Is("OR") ? 4 : 2);
        pr = new Proc();
        x.Name();
        bool paren = x.Acc("(");
        while (x.C.K == 'v')
        {
            string pn = t[x.p++].S;
            x.Acc("AS");
            string ty = x.TypeName();
            List<Tok> d = null;
            if (x.Acc("="))
            {
                int s = x.p;
                x.p += x.C.Is("-") ? 2 : 1;
                d = t.GetRange(s, x.p - s);
                d.Add(t[t.Count - 1]);
            }
            if (!x.Acc("OUTPUT")) x.Acc("OUT");
            pr.Ps.Add((pn, ty, d));
            if (!x.Acc(",")) break;
        }
        if (paren) x.Exp(")");
        if (fn) { x.Exp("RETURNS"); pr.Ret = x.TypeName(); }
        while (!x.C.Is("AS") && x.C.K != 'e') x.p++;
        x.Exp("AS");
        pr.Body = new Parser(t, x.p, def).All();
        return c.Procs[name] = pr;
    }

    Frame Bind(Proc pr, List<Arg> args, string name)
    {
        var fr = new Frame { NoCount = f.NoCount };
        int npos = args.TakeWhile(a => a.Name == null).Count();
        if (args.Count > pr.Ps.Count) throw new SqlServerException(8144, "Procedure or function " + name + " has too many arguments specified.");
        for (int i = 0; i < pr.Ps.Count; i++)
        {
            var (pn, ty, d) = pr.Ps[i];
            var a = i < npos ? args[i] : args.Find(q => q.Name != null && Eq(q.Name, pn));
            if (a != null) a.P = pn;
            object v = a != null && !a.Dflt ? a.V : d != null ? Eval(new Tx(this, d))
                : throw new SqlServerException(201, "Procedure or function '" + name + "' expects parameter '" + pn + "', which was not supplied.");
            fr.V[pn] = new Var(ty, Ty.ToDb(v, ty));
        }
        if (args.FirstOrDefault(a => a.P == null) is Arg bad) throw new SqlServerException(8145, bad.Name + " is not a parameter for procedure " + name + ".");
        return fr;
    }

    Frame Call(Proc pr, Frame fr)
    {
        var saved = f;
        f = fr;
        try { Exec(pr.Body); } finally { f = saved; }
        return fr;
    }

    internal object CallProc(string name, List<Arg> args)
    {
        var pr = Load(name, false);
        var fr = Call(pr, Bind(pr, args, name));
        foreach (var a in args.Where(a => a.Out != null)) Assign(a.Out, fr.V[a.P].V);
        return fr.Ret ?? 0L;
    }

    /// <summary>标量函数：在 SQLite 函数回调里于同一连接上执行</summary>
    internal object CallFn(string name, object[] args)
    {
        var pr = Load(name, true);
        return Ty.ToDb(Call(pr, Bind(pr, args.Select(v => new Arg { V = v }).ToList(), name)).Ret, pr.Ret);
    }

    internal string FnType(string name) => Load(name, true).Ret;

    internal object ObjectId(string name) => Lexer.Lex(name ?? "").LastOrDefault(k => k.Name) is Tok n ? Row("SELECT rowid FROM sqlite_master WHERE name = @n "
        + "COLLATE NOCASE AND type IN ('table','view') UNION ALL SELECT rowid + 1000000 FROM __tsql_objects WHERE name = @n AND kind <> 'VT' LIMIT 1", Map("@n", n.S))[0] : null;

    void Raise(List<Tok> t)
    {
        var x = new Tx(this, t, 1);
        x.Exp("(");
        var a = Values(x);
        x.Exp(")");
        int k = 3;
        // A numeric first argument is used as the message text, whereas SQL Server looks the
        // number up in sys.messages.
        string msg = Regex.Replace(Convert.ToString(a[0]), @"%%|%[-+ 0#]*\d*(?:\.\d+)?(?:I64|h|l)?[sdiuxXo]",
            m => m.Value == "%%" ? "%" : k < a.Length ? Convert.ToString(a[k++], Ty.Inv) : "(null)");
        // At severity 10 or below nothing is raised and the text is dropped, whereas SQL Server
        // returns it as an informational message.
        if (Convert.ToInt32(a[1]) >= 11) throw new SqlServerException(50000, msg, Convert.ToInt32(a[1]));
    }

    /// <summary>BACKUP DATABASE x TO DISK = 'path'：VACUUM INTO 写出副本</summary>
    void Backup(List<Tok> t)
    {
        int i = t.FindIndex(k => k.Is("DISK"));
        if (i < 0 || !t[i + 1].Is("=")) throw SqlServerException.Syntax(t[Math.Max(i, 1)]);
        var x = new Tx(this, t, i + 2);
        string path = Convert.ToString(Row("SELECT " + x.Or().S, x.Args)[0]);
        if (c.TranCount > 0) throw new SqlServerException(3021, "Cannot perform a backup or restore operation within a transaction.");
        if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path))))
            throw new SqlServerException(3201, "Cannot open backup device '" + path + "'. Operating system error 3(The system cannot find the path specified.).");
        // The database name and WITH options such as INIT are ignored, and an existing file is
        // replaced, whereas SQL Server appends a backup set to it by default.
        File.Delete(path);
        NonQuery("VACUUM INTO @p", Map("@p", path));
    }

    /// <summary>表或视图的列与类型（视图列类型为建视图时的推断），按连接缓存</summary>
    internal List<Col> Cols(string table)
    {
        if (c.Cat.TryGetValue(table, out var r)) return r;
        var cols = Db("PRAGMA table_info(" + Tx.Id(table) + ")", null, cmd =>
        {
            var l = new List<Col>();
            using (var rd = cmd.ExecuteReader()) while (rd.Read()) l.Add(new Col(rd.GetString(1), rd.IsDBNull(2) ? "" : rd.GetString(2)));
            return l.Count > 0 ? l : null;
        });
        if (cols != null && Row("SELECT definition FROM __tsql_objects WHERE name = @n AND kind = 'VT'", Map("@n", table))[0] is string vt)
            foreach (var kv in vt.Split('\n').Select(l => l.Split('\u0001')))
                if (cols.Find(x => Eq(x.Name, kv[0])) is Col col && kv[1] != "") col.Type = kv[1];
        return c.Cat[table] = cols;
    }

    static Dictionary<string, object> Map(params object[] kv)
    {
        var d = new Dictionary<string, object>();
        for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
        return d;
    }

    /// <summary>在 SQLite 上执行；错误换成 SQL Server 的错误</summary>
    T Db<T>(string sql, Dictionary<string, object> args, Func<SqliteCommand, T> run)
    {
        var saved = Cur;
        var pend = Pending;
        Cur = this;
        Pending = null;
        try
        {
            using (var cmd = c.Db.CreateCommand())
            {
                cmd.CommandText = sql;
                foreach (var kv in args ?? Map()) cmd.Parameters.Add(new SqliteParameter(kv.Key, kv.Value ?? DBNull.Value));
                var r = run(cmd);
                return Pending == null ? r : throw Pending;
            }
        }
        catch (SqliteException e) { throw Pending ?? MapError(e.Message.Substring(e.Message.LastIndexOf('\n') + 1), sql); }
        finally { Cur = saved; Pending = pend; }
    }

    int NonQuery(string sql, Dictionary<string, object> a) => sql == "" ? 0 : Db(sql, a, cmd => cmd.ExecuteNonQuery());

    object[] Row(string sql, Dictionary<string, object> a) => Db(sql, a, cmd =>
    {
        using (var r = cmd.ExecuteReader())
        {
            var o = new object[r.FieldCount];
            if (r.Read()) for (int i = 0; i < o.Length; i++) o[i] = Raw(r, i);
            return o;
        }
    });

    static object Raw(SqliteDataReader r, int i)
    {
        if (r.IsDBNull(i)) return null;
        try { return r.GetValue(i); }
        catch (FormatException) { return r.GetString(i); }
    }

    /// <summary>结果集成为 DataTable：列类型取自列名中的类型标记或声明类型；列名同 SqlDataAdapter</summary>
    static DataTable Table(SqliteDataReader r)
    {
        int n = r.FieldCount;
        var names = new string[n];
        var types = new string[n];
        for (int i = 0; i < n; i++)
        {
            string s = r.GetName(i);
            int k = s.IndexOf('\u0001');
            names[i] = k < 0 ? s : s.Remove(k);
            types[i] = k < 0 ? r.GetDataTypeName(i) : s.Substring(k + 1);
        }
        var rows = new List<object[]>();
        while (r.Read()) rows.Add(Enumerable.Range(0, n).Select(i => Ty.ToClr(Raw(r, i), types[i])).ToArray());
        var dt = new DataTable();
        for (int i = 0; i < n; i++)
        {
            string nm = names[i], b = nm == "" ? "Column" : nm;
            for (int u = 1; nm == "" || dt.Columns.Contains(nm); u++) nm = b + u;
            dt.Columns.Add(nm, Ty.Clr(types[i]) ?? Common(rows, i));
        }
        dt.BeginLoadData();
        foreach (var a in rows) dt.LoadDataRow(a, true);
        dt.EndLoadData();
        return dt;
    }

    static Type Common(List<object[]> rows, int i) =>
        rows.Select(a => a[i]).Where(v => !(v is DBNull)).Select(v => v.GetType()).Distinct().ToList() is var ts && ts.Count == 1 ? ts[0] : ts.Count == 0 ? typeof(string) : typeof(object);

    SqlServerException MapError(string m, string sql)
    {
        // Every UNIQUE failure is reported as a PRIMARY KEY violation, error 2627, also for a
        // UNIQUE constraint or unique index, where SQL Server names a UNIQUE KEY constraint or
        // raises 2601.
        var u = Regex.Match(m, @"^UNIQUE constraint failed: ([^.]+)\.");
        if (u.Success)
        {
            string tn = u.Groups[1].Value, ddl = Convert.ToString(Row("SELECT sql FROM sqlite_master WHERE name = @n", Map("@n", tn))[0]);
            string pk = Regex.Match(ddl, @"CONSTRAINT \[([^\]]+)\] PRIMARY KEY").Groups[1].Value;
            return new SqlServerException(2627, "Violation of PRIMARY KEY constraint '" + (pk != "" ? pk : "PK_" + tn) + "'. Cannot insert duplicate key in object 'dbo." + tn + "'.", 14);
        }
        foreach (var (re, num, msg) in Errors)
            if (Regex.Match(m, re) is Match g && g.Success)
                return new SqlServerException(num, string.Format(msg, sql.StartsWith("UPDATE") ? "UPDATE" : "INSERT", g.Groups[1].Value, g.Groups[2].Value), num == 102 ? 15 : 16);
        return new SqlServerException(m.Contains("constraint") ? 547 : 8000, m);
    }
}
