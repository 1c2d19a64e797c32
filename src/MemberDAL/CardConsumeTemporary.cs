/*
 * Cancels temporary bills that have not been settled, and runs list and detail queries that are
 * built by the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class CardConsumeTemporary
    {
        /// <summary>
        /// 取消未结算的临时消费单
        /// </summary>
        public string CancelCardConsumteTemporary(int id)
        {
            StringBuilder strSql = new StringBuilder();
            // A settled bill is left unchanged. Otherwise the bill is marked voided, and the
            // returned text tells which case happened.
            strSql.AppendLine("if exists(select 1 from CardConsumeTemporary where ID=@ID and IsAccount=1)");
            strSql.AppendLine("    select '该消费单已结算，不能取消'");
            strSql.AppendLine("else");
            strSql.AppendLine("begin");
            strSql.AppendLine("    update CardConsumeTemporary set IsUndo=1 where ID=@ID");
            strSql.AppendLine("    select '成功'");
            strSql.AppendLine("end");
            return DbHelper.ExecuteScalar(strSql.ToString(), new SqlParameter("@ID", id)).ToString();
        }

        /// <summary>
        /// 临时消费单明细（BLL 给出整条查询）
        /// </summary>
        public DataSet GetCardConsumeTemporaryDetailList(string strSql)
        {
            // strSql is a complete query, and every table it returns is passed back.
            return DbHelper.Query(strSql);
        }

        /// <summary>
        /// 临时消费单列表（BLL 给出整条查询）
        /// </summary>
        public DataTable GetCardConsumeTemporaryList(string strSql)
        {
            // Only the first table of the caller's query is returned.
            return DbHelper.Query(strSql).Tables[0];
        }
    }
}
