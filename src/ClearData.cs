/*
 * Runs database maintenance scripts: one backup and three deletion batches, each built as T-SQL
 * text. Each script is sent through DbHelper3 when CommonFunction.DataBaseConnectionType is "2",
 * otherwise through DbHelper. Every script ends with select @@error, and the scalar is returned to
 * the caller as a string. Each of the three deletion batches wraps its work in a transaction that
 * commits at the end of TRY and rolls back in CATCH. No method needs another to have run first.
 */
using Member.MemberDAL;
using System.Text;
using Member.Common;

namespace Member.MemberBLL
{
    /// <summary>
    /// 数据备份与清除类
    /// </summary>
    public class ClearData
    {
        /// <summary>
        /// 备份数据库
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="databaseName">数据库名称</param>
        public string BackupDatabase(string path, string databaseName)
        {
            StringBuilder stb = new StringBuilder();
            stb.AppendLine("Use [Master] ");
            // databaseName goes into the statement unquoted, while path has its single quotes
            // doubled so it stays inside the disk='...' literal.
            stb.AppendLine(" Backup Database " + databaseName + " To disk='" + (path == null ? null : path.Replace("'", "''")) + "'");
            // select @@error returns the error code of the statement just before it, which the
            // caller receives as the method's result.
            stb.AppendLine(";select @@error");

            // DbHelper3.ExecuteScalar's value is returned directly, while DbHelper's is converted
            // with ToString(), so both branches give the caller text.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(stb.ToString());
            else
                return DbHelper.ExecuteScalar(stb.ToString()).ToString();
        }

        /// <summary>
        /// 清除客户经营信息
        /// </summary>
        public string ClearCustomerOperate()
        {
            StringBuilder stb = new StringBuilder();
            stb.AppendLine("BEGIN");
            stb.AppendLine("   Begin Transaction;");
            stb.AppendLine();
            stb.AppendLine("   Begin Try");
            // Tables are emptied in the listed order inside one transaction. If any delete fails,
            // for example on a constraint, control jumps to CATCH and every delete and the update
            // below are rolled back together, so a table added in a bad position makes the whole
            // clear fail.
            stb.AppendLine("      Delete from ActivityListTemporary;");
            stb.AppendLine("      Delete from ActivityList;");
            stb.AppendLine("      Delete from CallRecord;");
            stb.AppendLine("      Delete from CardComboService;");
            stb.AppendLine("      Delete from CardConsumeItem;");
            stb.AppendLine("      Delete from CardConsume;");
            stb.AppendLine("      Delete from CardInMoney;");
            stb.AppendLine("      Delete from CardIntegralAdjust;");
            stb.AppendLine("      Delete from CardPresentedItem;");
            stb.AppendLine("      Delete from CardProposal;");
            stb.AppendLine("      Delete from CardServiceTimes;");
            stb.AppendLine("      Delete from CardUpgrade;");
            stb.AppendLine("      Delete from ExtandDays;");
            stb.AppendLine("      Delete from GiftSendRecord;");
            stb.AppendLine("      Delete from MemberOpinion;");
            stb.AppendLine("      Delete from MemberReserve;");
            stb.AppendLine("      Delete from PresntService;");
            stb.AppendLine("      Delete from RecordSalesPackage;");
            stb.AppendLine("      Delete from RemindedRecord;");
            // Card rows are kept but their running totals are reset: both integral fields go back
            // to IniIntegral, the money and given fields to 0, and DateOfPayment to null.
            stb.AppendLine("      Update CardInfo set SumIntegral=IniIntegral,BalanceIntegral=IniIntegral,SumInMoney=0,BalanceMoney=0,SumGiven=0,BalanceGiven=0,DateOfPayment=null;");
            stb.AppendLine("      Commit;");
            stb.AppendLine("   End Try");
            stb.AppendLine();
            stb.AppendLine("   BEGIN CATCH");
            // On failure this select yields the error number as a result set before the rollback,
            // ahead of the final select @@error.
            stb.AppendLine("      select ERROR_NUMBER()");
            stb.AppendLine("      ROLLBACK");
            stb.AppendLine("   END CATCH");
            stb.AppendLine("END");
            // This trailing select runs after the block whether it committed or rolled back.
            stb.AppendLine(";select @@error");

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(stb.ToString());
            else
                return DbHelper.ExecuteScalar(stb.ToString()).ToString();
        }

        /// <summary>
        /// 清会员卡信息
        /// </summary>
        public string ClearCardInfo()
        {
            StringBuilder stb = new StringBuilder();
            stb.AppendLine("BEGIN");
            stb.AppendLine("   Begin Transaction;");
            stb.AppendLine();
            stb.AppendLine("   Begin Try");
            // CardInfoJoin is emptied before CardInfo in the same transaction, so a failure in
            // either leaves both tables unchanged.
            stb.AppendLine("      Delete from CardInfoJoin;");
            stb.AppendLine("      Delete from CardInfo;");
            stb.AppendLine("      Commit;");
            stb.AppendLine("   End Try");
            stb.AppendLine();
            stb.AppendLine("   BEGIN CATCH");
            stb.AppendLine("      select ERROR_NUMBER()");
            stb.AppendLine("      ROLLBACK");
            stb.AppendLine("   END CATCH");
            stb.AppendLine("END");
            stb.AppendLine(";select @@error");

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(stb.ToString());
            else
                return DbHelper.ExecuteScalar(stb.ToString()).ToString();
        }

        /// <summary>
        /// 清客户资料
        /// </summary>
        public string ClearCustomerInfo()
        {
            StringBuilder stb = new StringBuilder();
            stb.AppendLine("BEGIN");
            stb.AppendLine("   Begin Transaction;");
            stb.AppendLine();
            stb.AppendLine("   Begin Try");
            // Only the Member table is cleared here; card and operation data are cleared by the
            // other methods.
            stb.AppendLine("      Delete from Member;");
            stb.AppendLine("      Commit;");
            stb.AppendLine("   End Try");
            stb.AppendLine();
            stb.AppendLine("   BEGIN CATCH");
            stb.AppendLine("      select ERROR_NUMBER()");
            stb.AppendLine("      ROLLBACK");
            stb.AppendLine("   END CATCH");
            stb.AppendLine("END");
            stb.AppendLine(";select @@error");

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(stb.ToString());
            else
                return DbHelper.ExecuteScalar(stb.ToString()).ToString();
        }
    }
}
