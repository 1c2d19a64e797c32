/*
 * Wraps the configured ADO.NET provider for the rest of the program. Every call builds a command
 * on a new, already-opened connection, runs it, and disposes the connection. Query, ExecuteSql and
 * ExecuteScalar take SQL text with optional parameters. RunProcedureDaSet runs a stored procedure,
 * and GetModel maps the first result row onto an object by property name.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace Member.Common
{
    /// <summary>
    /// 数据访问基础类：连接串与数据提供程序取自配置文件 connectionStrings 的 "Member" 项
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// The configuration is read again on every call. If there is no "Member" entry, this
        /// returns null and the calls below fail.
        /// </summary>
        private static ConnectionStringSettings Setting
        {
            get { return ConfigurationManager.ConnectionStrings["Member"]; }
        }

        /// <summary>
        /// The command comes back with its connection already open, so every caller must dispose
        /// cmd.Connection. Null parameter values are replaced with DBNull.Value, because the
        /// provider does not accept a plain null as a value.
        /// </summary>
        private static DbCommand CreateCommand(string sql, IDataParameter[] parameters)
        {
            DbProviderFactory factory = DbProviderFactories.GetFactory(Setting.ProviderName);
            DbConnection conn = factory.CreateConnection();
            conn.ConnectionString = Setting.ConnectionString;
            DbCommand cmd = factory.CreateCommand();
            cmd.Connection = conn;
            cmd.CommandText = sql;
            if (parameters != null)
            {
                foreach (IDataParameter p in parameters)
                {
                    if (p.Value == null)
                        p.Value = DBNull.Value;
                    cmd.Parameters.Add(p);
                }
            }
            conn.Open();
            return cmd;
        }

        /// <summary>
        /// The using block disposes the connection after the fill. Clearing Parameters frees the
        /// parameter objects, because a parameter can only belong to one collection at a time.
        /// </summary>
        private static DataSet Fill(DbCommand cmd, string tableName)
        {
            using (cmd.Connection)
            {
                DbDataAdapter adapter = DbProviderFactories.GetFactory(Setting.ProviderName).CreateDataAdapter();
                adapter.SelectCommand = cmd;
                DataSet ds = new DataSet();
                adapter.Fill(ds, tableName);
                cmd.Parameters.Clear();
                return ds;
            }
        }

        /// <summary>
        /// 执行查询语句，返回DataSet
        /// </summary>
        public static DataSet Query(string sql, params IDataParameter[] parameters)
        {
            // The result table is named "ds". Callers usually read Tables[0].
            return Fill(CreateCommand(sql, parameters), "ds");
        }

        /// <summary>
        /// 执行SQL语句，返回影响的记录数
        /// </summary>
        public static int ExecuteSql(string sql, params IDataParameter[] parameters)
        {
            DbCommand cmd = CreateCommand(sql, parameters);
            using (cmd.Connection)
            {
                // The return value is the provider's affected-row count, which is 0 when no row
                // matches.
                int rows = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return rows;
            }
        }

        /// <summary>
        /// 执行查询，返回第一行第一列（无记录时为 null）
        /// </summary>
        public static object ExecuteScalar(string sql, params IDataParameter[] parameters)
        {
            DbCommand cmd = CreateCommand(sql, parameters);
            using (cmd.Connection)
            {
                // ExecuteScalar returns null when there are no rows, and DBNull.Value when the
                // first column is NULL.
                object obj = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return obj;
            }
        }

        /// <summary>
        /// 执行存储过程，返回DataSet
        /// </summary>
        public static DataSet RunProcedureDaSet(string storedProcName, IDataParameter[] parameters, string tableName)
        {
            DbCommand cmd = CreateCommand(storedProcName, parameters);
            // The command type is set after CreateCommand has opened the connection. The name is
            // then run as a procedure, with no SQL text around it.
            cmd.CommandType = CommandType.StoredProcedure;
            return Fill(cmd, tableName);
        }

        /// <summary>
        /// 查询第一行，按列名填入实体的同名属性；无记录时返回 null
        /// </summary>
        public static T GetModel<T>(string sql, params IDataParameter[] parameters) where T : class, new()
        {
            // Only the first row is used. Any later rows are ignored.
            DataTable dt = Query(sql, parameters).Tables[0];
            if (dt.Rows.Count == 0)
                return null;
            T model = new T();
            foreach (PropertyInfo p in typeof(T).GetProperties())
            {
                // A property is skipped if no column has its name or if the value is NULL, so it
                // keeps its default value.
                if (dt.Columns.Contains(p.Name) && dt.Rows[0][p.Name] != DBNull.Value)
                {
                    object value = dt.Rows[0][p.Name];
                    // A nullable property is converted to its underlying type. For example, a
                    // decimal column goes into an int? property through ChangeType to int.
                    Type type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                    // Guid goes through its string form because Convert.ChangeType does not
                    // produce Guid values.
                    p.SetValue(model, type == typeof(Guid) ? new Guid(value.ToString()) : Convert.ChangeType(value, type));
                }
            }
            return model;
        }
    }
}
