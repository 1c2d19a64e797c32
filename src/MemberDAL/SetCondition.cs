/*
 * Runs SQL built by the caller for member-grouping conditions. CheckSql test-runs a condition and
 * reports database errors as null, while the other methods return either the first table or the
 * whole DataSet.
 */
using System;
using System.Data;
using System.Data.Common;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员分组条件
    /// </summary>
    public class SetCondition
    {
        /// <summary>
        /// 试运行条件语句：能执行时返回结果，出错时为 null
        /// </summary>
        public DataTable CheckSql(string sql)
        {
            try
            {
                return DbHelper.Query(sql).Tables[0];
            }
            catch (DbException)
            {
                // Only DbException, the base of SqlException, becomes null; any other exception
                // still reaches the caller.
                return null;
            }
        }

        /// <summary>
        /// 可作条件的列
        /// </summary>
        public DataTable GetConditionColumns(string strSql)
        {
            return DbHelper.Query(strSql).Tables[0];
        }

        /// <summary>
        /// 条件界面的初始化数据集
        /// </summary>
        public DataSet GetFrmConditionIniData(string strSql)
        {
            return DbHelper.Query(strSql);
        }

        /// <summary>
        /// 会员分组
        /// </summary>
        public DataTable GetMemberGroup(string strSql)
        {
            return DbHelper.Query(strSql).Tables[0];
        }
    }
}
