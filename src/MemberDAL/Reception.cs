/*
 * Runs reception-order SQL through DbHelper. Adding and querying use statements built by the
 * caller, and cancelling uses a parameterized update that marks an order by putting a minus sign
 * in front of its bill number.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:接车
    /// </summary>
    public class Reception
    {
        /// <summary>
        /// 执行接车语句，返回其结果（成功或错误信息）
        /// </summary>
        public string AddReception(string strSql)
        {
            DataSet ds = DbHelper.Query(strSql);
            // Takes the first cell of the last result table, so a batch can end with a status
            // select whose single value becomes the returned message; that table needs at least
            // one row.
            return ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString();
        }

        /// <summary>
        /// 撤单：单号前加“-”
        /// </summary>
        public string CancelReception(string id)
        {
            // The left(BillNo,1)<>'-' guard makes a repeat cancel match no row, so 'A100' becomes
            // '-A100' once and never '--A100', and the caller then gets the not-found message.
            int rows = DbHelper.ExecuteSql("update Reception set BillNo='-'+BillNo where ID=@ID and left(BillNo,1)<>'-'", new SqlParameter("@ID", id));
            return rows > 0 ? "成功" : "记录不存在或已撤单";
        }

        /// <summary>
        /// 查询接车单
        /// </summary>
        public DataTable GetReception(StringBuilder strSql)
        {
            return DbHelper.Query(strSql.ToString()).Tables[0];
        }

        /// <summary>
        /// 查询会员卡未结算的接车单
        /// </summary>
        public DataTable GetReceptionByCardNo(StringBuilder strSql)
        {
            return DbHelper.Query(strSql.ToString()).Tables[0];
        }
    }
}
