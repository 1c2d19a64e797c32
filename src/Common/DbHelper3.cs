/*
 * Gives a second set of call shapes for the same database when the connection type is "2". Each
 * method passes its SQL to DbHelper and then copies the result into a DataTable or DataSet that
 * the caller supplies, or returns a scalar.
 */
using System;
using System.Data;

namespace Member.Common
{
    /// <summary>
    /// 数据访问类（连接方式 "2"）：同一数据库的另一组调用形式，交由 DbHelper 执行
    /// </summary>
    public static class DbHelper3
    {
        /// <summary>
        /// 查询结果填入 DataTable
        /// </summary>
        public static void Query(string sql, DataTable dt)
        {
            // Merge keeps rows already in dt. If dt has a primary key, rows with matching keys are
            // updated instead of added.
            dt.Merge(DbHelper.Query(sql).Tables[0]);
        }

        /// <summary>
        /// 查询结果填入 DataSet
        /// </summary>
        public static void Query(string sql, DataSet ds)
        {
            ds.Merge(DbHelper.Query(sql));
        }

        public static int ExecuteNonQuery(string sql)
        {
            return DbHelper.ExecuteSql(sql);
        }

        /// <summary>
        /// 返回第一行第一列的文本（无记录时为空串）
        /// </summary>
        public static string ExecuteScalar(string sql)
        {
            object obj = DbHelper.ExecuteScalar(sql);
            // A missing row gives an empty string. A NULL value also gives an empty string,
            // because DBNull's text is empty.
            return obj == null ? string.Empty : obj.ToString();
        }

        /// <summary>
        /// Unlike ExecuteScalar, this returns the raw object, which can be null or DBNull.
        /// </summary>
        public static object ExecuteScalar2(string sql)
        {
            return DbHelper.ExecuteScalar(sql);
        }

        public static void RunProcedure(string storedProcName, IDataParameter[] parameters, DataSet ds)
        {
            // The procedure's first table is named "ds" before it is merged into ds.
            ds.Merge(DbHelper.RunProcedureDaSet(storedProcName, parameters, "ds"));
        }
    }
}
