// Stand-in for Microsoft SQL Server: runs this project's T-SQL on SQLite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>提供程序工厂：App.config 中以 invariant "SqlServerStandIn" 登记</summary>
public sealed class SqlServerFactory : DbProviderFactory
{
    public static readonly SqlServerFactory Instance = new SqlServerFactory();
    public override DbConnection CreateConnection() => new SqlServerConnection();
    public override DbCommand CreateCommand() => new SqlServerCommand();
    public override DbParameter CreateParameter() => new SqlServerParameter();
    public override DbDataAdapter CreateDataAdapter() => new SqlServerDataAdapter();
}

/// <summary>SQL Server 的错误：Number 为错误号</summary>
public sealed class SqlServerException : DbException
{
    public SqlServerException(int number, string message, int severity = 16) : base(message) { Number = number; Class = severity; }
    public int Number { get; }
    public int Class { get; }
    public override int ErrorCode => Number;
    internal static SqlServerException Syntax(Tok k) => new SqlServerException(102, "Incorrect syntax near " + (k.K == 'e' ? "the end of the input." : "'" + k.S + "'."), 15);
}

/// <summary>连接：Data Source 为 SQLite 文件（或 :memory:）</summary>
public sealed class SqlServerConnection : DbConnection
{
    string cs = "";
    internal SqliteConnection Db;
    internal int TranCount;
    internal object Ident;
    internal SqlServerTransaction Tran;
    internal readonly Dictionary<string, List<Col>> Cat = new Dictionary<string, List<Col>>(StringComparer.OrdinalIgnoreCase);
    internal readonly Dictionary<string, Proc> Procs = new Dictionary<string, Proc>(StringComparer.OrdinalIgnoreCase);

    public SqlServerConnection() { }
    public SqlServerConnection(string connectionString) { ConnectionString = connectionString; }
    public override string ConnectionString { get => cs; set => cs = value ?? ""; }
    /// <summary>
    /// Always reports a fixed database name, and ChangeDatabase below does nothing, whereas
    /// SqlConnection reports the Initial Catalog and actually switches databases.
    /// </summary>
    public override string Database => "Member";
    public override string DataSource => new DbConnectionStringBuilder { ConnectionString = cs }.TryGetValue("Data Source", out var v) ? v.ToString() : ":memory:";
    /// <summary>
    /// A fixed version string is reported whatever SQLite runs underneath, while SqlConnection
    /// reports the connected server's version.
    /// </summary>
    public override string ServerVersion => "10.50.1600";
    public override ConnectionState State => Db == null ? ConnectionState.Closed : ConnectionState.Open;
    protected override DbProviderFactory DbProviderFactory => SqlServerFactory.Instance;
    public override void ChangeDatabase(string databaseName) { }
    /// <summary>
    /// The isolation level is ignored and the transaction only bumps the shared nesting count, so a
    /// second BeginTransaction succeeds here, whereas SqlConnection throws because it does not
    /// support parallel transactions.
    /// </summary>
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new SqlServerTransaction(this);
    protected override DbCommand CreateDbCommand() => new SqlServerCommand { Connection = this };

    public override void Open()
    {
        if (Db != null) throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
        Fn.Register();
        Db = new SqliteConnection("Data Source=" + DataSource + ";Version=3");
        Db.Open();
        Sql("CREATE TABLE IF NOT EXISTS __tsql_objects(name TEXT PRIMARY KEY COLLATE NOCASE, kind TEXT, definition TEXT)");
        Sql("CREATE TABLE IF NOT EXISTS __tsql_ident(name TEXT PRIMARY KEY COLLATE NOCASE, value INTEGER)");
    }

    public override void Close()
    {
        Db?.Dispose();
        Db = null;
        TranCount = 0;
        Tran = null;
        Cat.Clear();
        Procs.Clear();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) Close();
        base.Dispose(disposing);
    }

    void Sql(string sql)
    {
        using (var cmd = Db.CreateCommand()) { cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
    }

    internal void Begin() { if (TranCount++ == 0) Sql("BEGIN"); }

    internal void Commit()
    {
        if (TranCount == 0) throw new SqlServerException(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--TranCount == 0) Sql("COMMIT");
    }

    internal void Rollback()
    {
        if (TranCount == 0) throw new SqlServerException(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        TranCount = 0;
        Sql("ROLLBACK");
    }
}

/// <summary>事务：与 T-SQL 的 BEGIN TRAN / COMMIT / ROLLBACK 共用计数</summary>
public sealed class SqlServerTransaction : DbTransaction
{
    readonly SqlServerConnection c;
    internal SqlServerTransaction(SqlServerConnection c) { this.c = c; c.Begin(); c.Tran = this; }
    protected override DbConnection DbConnection => c;
    public override IsolationLevel IsolationLevel => IsolationLevel.ReadCommitted;
    public override void Commit() { c.Tran = null; c.Commit(); }
    public override void Rollback() { c.Tran = null; if (c.TranCount > 0) c.Rollback(); }

    protected override void Dispose(bool disposing)
    {
        if (disposing && c.Tran == this) Rollback();
        base.Dispose(disposing);
    }
}

public sealed class SqlServerCommand : DbCommand
{
    readonly SqlServerParameterCollection ps = new SqlServerParameterCollection();
    public override string CommandText { get; set; } = "";
    public override int CommandTimeout { get; set; } = 30;
    public override CommandType CommandType { get; set; } = CommandType.Text;
    public override UpdateRowSource UpdatedRowSource { get; set; }
    public override bool DesignTimeVisible { get; set; }
    protected override DbConnection DbConnection { get; set; }
    protected override DbParameterCollection DbParameterCollection => ps;
    protected override DbTransaction DbTransaction { get; set; }
    /// <summary>
    /// Cancel and Prepare do nothing and CommandTimeout is never passed on, unlike SqlCommand.
    /// </summary>
    public override void Cancel() { }
    public override void Prepare() { }
    protected override DbParameter CreateDbParameter() => new SqlServerParameter();
    public override int ExecuteNonQuery() => Run().Rows;

    public override object ExecuteScalar()
    {
        var r = Run().Results;
        return r.Count > 0 && r[0].Rows.Count > 0 ? r[0].Rows[0][0] : null;
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
        var r = Run().Results;
        // The whole command has already run into in-memory tables, so CloseConnection closes the
        // connection at once, whereas SqlCommand streams rows and closes it only when the reader
        // is closed.
        if ((behavior & CommandBehavior.CloseConnection) != 0) Connection.Close();
        return new DataTableReader(r.Count > 0 ? r.ToArray() : new[] { new DataTable() });
    }

    Interp Run()
    {
        if (!(Connection is SqlServerConnection c) || c.State != ConnectionState.Open)
            throw new InvalidOperationException("ExecuteNonQuery requires an open and available Connection.");
        var ip = new Interp(c);
        ip.Run(CommandText, CommandType, ps.Items);
        return ip;
    }
}

public sealed class SqlServerParameter : DbParameter
{
    DbType? type;
    public override DbType DbType
    {
        get => type ?? (Value is DateTime ? DbType.DateTime : Value is bool ? DbType.Boolean : Value is int ? DbType.Int32 : Value is long ? DbType.Int64
            : Value is decimal ? DbType.Decimal : Value is double ? DbType.Double : Value is Guid ? DbType.Guid : Value is byte[] ? DbType.Binary : DbType.String);
        set => type = value;
    }
    public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
    public override bool IsNullable { get; set; }
    public override string ParameterName { get; set; } = "";
    public override int Size { get; set; }
    public override string SourceColumn { get; set; } = "";
    public override bool SourceColumnNullMapping { get; set; }
    public override object Value { get; set; }
    public override void ResetDbType() => type = null;
}

/// <summary>参数集合：接受任何 IDataParameter（如 SqlParameter），按名绑定</summary>
public sealed class SqlServerParameterCollection : DbParameterCollection
{
    internal readonly List<IDataParameter> Items = new List<IDataParameter>();
    public override int Count => Items.Count;
    public override object SyncRoot => Items;
    public override int Add(object value) { Items.Add((IDataParameter)value); return Items.Count - 1; }
    public override void AddRange(Array values) { foreach (var v in values) Add(v); }
    public override void Clear() => Items.Clear();
    public override bool Contains(object value) => Items.Contains((IDataParameter)value);
    public override bool Contains(string value) => IndexOf(value) >= 0;
    public override void CopyTo(Array array, int index) => ((ICollection)Items).CopyTo(array, index);
    public override IEnumerator GetEnumerator() => Items.GetEnumerator();
    protected override DbParameter GetParameter(int index) => (DbParameter)Items[index];
    protected override DbParameter GetParameter(string parameterName) => (DbParameter)Items[IndexOf(parameterName)];
    public override int IndexOf(object value) => Items.IndexOf((IDataParameter)value);
    public override int IndexOf(string parameterName) =>
        Items.FindIndex(q => string.Equals(q.ParameterName.TrimStart('@'), parameterName.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
    public override void Insert(int index, object value) => Items.Insert(index, (IDataParameter)value);
    public override void Remove(object value) => Items.Remove((IDataParameter)value);
    public override void RemoveAt(int index) => Items.RemoveAt(index);
    public override void RemoveAt(string parameterName) => Items.RemoveAt(IndexOf(parameterName));
    protected override void SetParameter(int index, DbParameter value) => Items[index] = value;
    protected override void SetParameter(string parameterName, DbParameter value) => Items[IndexOf(parameterName)] = value;
}

public sealed class SqlServerDataAdapter : DbDataAdapter
{
    public SqlServerDataAdapter() { }
    public SqlServerDataAdapter(DbCommand selectCommand) { SelectCommand = selectCommand; }
}
