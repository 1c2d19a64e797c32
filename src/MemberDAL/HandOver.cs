/*
 * Stores a cashier's shift hand-over totals and fetches the transactions behind them.
 * GetCashierDetail returns the consumption and top-up records for a cashier and time span.
 * AddHandOver writes one row with the sums per payment type, stamped with CommonFunction.UserID
 * and OrgID.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:交接班
    /// </summary>
    public class HandOver
    {
        /// <summary>
        /// 记下一次交班及各付款方式的消费、充值合计
        /// </summary>
        public int AddHandOver(string cashier, string workTimeFrom, string workTimeTo, decimal totalConsumeCash, decimal totalConsumeCredit, decimal totalConsumeCheck, decimal totalConsumeCard, decimal totalInMoneyCash, decimal totalInMoneyCredit, decimal totalInMoneyCheck)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into HandOver(Cashier,WorkTimeFrom,WorkTimeTo,TotalConsumeCash,TotalConsumeCredit,TotalConsumeCheck,TotalConsumeCard,");
            strSql.AppendLine("TotalInMoneyCash,TotalInMoneyCredit,TotalInMoneyCheck,Creator,OID)");
            strSql.AppendLine("values(@Cashier,@WorkTimeFrom,@WorkTimeTo,@TotalConsumeCash,@TotalConsumeCredit,@TotalConsumeCheck,@TotalConsumeCard,");
            strSql.AppendLine("@TotalInMoneyCash,@TotalInMoneyCredit,@TotalInMoneyCheck,@Creator,@OID)");
            SqlParameter[] parameters = {
                new SqlParameter("@Cashier", cashier),
                new SqlParameter("@WorkTimeFrom", Convert.ToDateTime(workTimeFrom)),
                new SqlParameter("@WorkTimeTo", Convert.ToDateTime(workTimeTo)),
                new SqlParameter("@TotalConsumeCash", totalConsumeCash),
                new SqlParameter("@TotalConsumeCredit", totalConsumeCredit),
                new SqlParameter("@TotalConsumeCheck", totalConsumeCheck),
                new SqlParameter("@TotalConsumeCard", totalConsumeCard),
                new SqlParameter("@TotalInMoneyCash", totalInMoneyCash),
                new SqlParameter("@TotalInMoneyCredit", totalInMoneyCredit),
                new SqlParameter("@TotalInMoneyCheck", totalInMoneyCheck),
                new SqlParameter("@Creator", CommonFunction.UserID),
                new SqlParameter("@OID", CommonFunction.OrgID) };
            // Returns the affected row count from ExecuteSql, not the new record's id.
            return DbHelper.ExecuteSql(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 收银员在收银时段内的消费单与充值记录（不含撤销的）
        /// </summary>
        public DataSet GetCashierDetail(string cashier, string workTimeFrom, string workTimeTo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select BillNo,CardNo,PayType,SumFee,DiscountPrice,GivenPart,CreateDate from CardConsume");
            // between includes both ends of the span, and IsUndo=0 leaves out undone records.
            strSql.AppendLine("where Creator=@Cashier and IsUndo=0 and CreateDate between @From and @To order by CreateDate");
            strSql.AppendLine("select ID,CardNo,InType,InMoney,Given,CreateDate from CardInMoney");
            strSql.AppendLine("where Creator=@Cashier and IsUndo=0 and CreateDate between @From and @To order by CreateDate");
            // Two selects in one batch give a DataSet with two tables, both ordered by CreateDate:
            // Tables[0] holds consumption bills and Tables[1] holds top-ups.
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@Cashier", cashier), new SqlParameter("@From", Convert.ToDateTime(workTimeFrom)), new SqlParameter("@To", Convert.ToDateTime(workTimeTo)));
        }
    }
}
