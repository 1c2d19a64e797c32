/*
 * Runs query text built by the caller through DbHelper and adds no filtering of its own, so each
 * result depends wholly on strSql; two methods return one scalar as a string, DataSel returns
 * every result set.
 */
using System;
using System.Data;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:业务受理（前台）
    /// </summary>
    public class ucSAForeground
    {
        /// <summary>
        /// 按电话取卡号（无则为空串）
        /// </summary>
        public string CardNoSelByCode(string strSql)
        {
            // Convert.ToString turns a null or DBNull scalar into an empty string, never null.
            return Convert.ToString(DbHelper.ExecuteScalar(strSql));
        }

        /// <summary>
        /// 前台数据准备：执行各查询，返回全部结果集
        /// </summary>
        public DataSet DataSel(string strSql)
        {
            return DbHelper.Query(strSql);
        }

        /// <summary>
        /// 按电话取会员编号（无则为空串）
        /// </summary>
        public string MemberIDSelByCode(string strSql)
        {
            return Convert.ToString(DbHelper.ExecuteScalar(strSql));
        }
    }
}
