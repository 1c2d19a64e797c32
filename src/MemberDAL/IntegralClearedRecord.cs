/*
 * Clears card points earned up to a cut-off date and can undo that, keeping a per-card backup
 * keyed by a caller-supplied record ID. IntegralCleared first writes backup rows, then subtracts
 * the backed-up amounts from CardInfo, then writes a summary record. IntegralClearedRollback adds
 * the same amounts back from the backup and flags the record. Both batches go through Run, which
 * wraps them in one transaction so a failure leaves no partial change and comes back as error
 * text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class IntegralClearedRecord
    {
        /// <summary>
        /// 查询积分清零记录的备份（每张卡清零前的剩余积分与清掉的积分）
        /// </summary>
        public DataTable GetIntegralClearedBackupList(string integralClearedRecordID)
        {
            return DbHelper.Query("select CardNo,BalanceIntegral,ClearedIntegral from IntegralClearedBackup where IntegralClearedRecordID=@ID order by CardNo",
                new SqlParameter("@ID", integralClearedRecordID)).Tables[0];
        }

        /// <summary>
        /// 查询积分清零记录，新的在前
        /// </summary>
        public DataTable GetIntegralClearedRecordList()
        {
            return DbHelper.Query("select * from IntegralClearedRecord order by CreateDate desc").Tables[0];
        }

        /// <summary>
        /// 积分清零：清掉各卡截止日期前得到的剩余积分（截止日期后结算、积分调整、批量赠送与积分明细得到的积分保留，
        /// 预约积分在调整与明细中各记一次，只算明细），先备份再清零；返回“成功”或错误信息
        /// </summary>
        public string IntegralCleared(string id, DateTime endDate)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into IntegralClearedBackup(IntegralClearedRecordID,CardNo,BalanceIntegral,ClearedIntegral)");
            // The cleared amount is the current balance minus every positive gain dated after
            // @EndDate in four sources; e.g. balance 500 with 120 from later consumption and 30
            // from a later adjustment backs up ClearedIntegral 350 and leaves 150.
            strSql.AppendLine("select @ID,CardNo,BalanceIntegral,BalanceIntegral-isnull((select sum(Points) from New_PointsDetail P");
            strSql.AppendLine("  where P.CardNo=C.CardNo and P.Points>0 and P.CreateTime>@EndDate),0)");
            strSql.AppendLine("  -isnull((select sum(Integral) from CardConsume S where S.CardNo=C.CardNo and S.Integral>0 and S.IsUndo=0 and S.CreateDate>@EndDate),0)");
            strSql.AppendLine("  -isnull((select sum(Integral) from CardIntegralAdjust A where A.CardNo=C.CardNo and A.Integral>0 and A.CreateDate>@EndDate");
            // isnull keeps adjustments with no type in the sum, since a NULL compared with <>
            // would otherwise drop them.
            strSql.AppendLine("  and isnull(A.AdjustType,'')<>N'预约积分'),0)");
            strSql.AppendLine("  -isnull((select sum(B.GivenValue) from BatchPresentDetail D inner join BatchPresent B on D.BatchPresentID=B.ID");
            strSql.AppendLine("  where D.CardNo=C.CardNo and B.GivenType=N'积分' and B.GivenValue>0 and B.CreateDate>@EndDate),0)");
            strSql.AppendLine("from CardInfo C where BalanceIntegral>0");
            // Cards whose later gains meet or exceed their balance get zero or a negative result;
            // deleting those rows means such cards are neither reduced nor counted.
            strSql.AppendLine("delete from IntegralClearedBackup where IntegralClearedRecordID=@ID and ClearedIntegral<=0");
            // Must follow the delete, because the amount subtracted is read from whichever backup
            // rows remain for this record.
            strSql.AppendLine("update CardInfo set BalanceIntegral=BalanceIntegral-(select ClearedIntegral from IntegralClearedBackup B");
            strSql.AppendLine("  where B.IntegralClearedRecordID=@ID and B.CardNo=CardInfo.CardNo)");
            strSql.AppendLine("where CardNo in (select CardNo from IntegralClearedBackup where IntegralClearedRecordID=@ID)");
            strSql.AppendLine("insert into IntegralClearedRecord(ID,EndDate,CardCount,Integral,Creator,OID)");
            // Count and total come from the remaining backup rows; with none, CardCount is 0 and
            // isnull makes Integral 0, so a summary row is still written.
            strSql.AppendLine("select @ID,@EndDate,count(1),isnull(sum(ClearedIntegral),0),@Creator,@OID from IntegralClearedBackup where IntegralClearedRecordID=@ID");
            return Run(strSql.ToString(), new SqlParameter("@ID", id), new SqlParameter("@EndDate", endDate),
                new SqlParameter("@Creator", CommonFunction.UserID), new SqlParameter("@OID", CommonFunction.OrgID));
        }

        /// <summary>
        /// 积分清零回滚：按备份把清掉的积分加回各卡，标记已回滚；返回“成功”或错误信息
        /// </summary>
        public string IntegralClearedRollback(string id)
        {
            StringBuilder strSql = new StringBuilder();
            // Restores exactly the ClearedIntegral stored per card, not a recomputed amount, so
            // balance changes made since the clearing are kept.
            strSql.AppendLine("update CardInfo set BalanceIntegral=BalanceIntegral+(select ClearedIntegral from IntegralClearedBackup B");
            strSql.AppendLine("  where B.IntegralClearedRecordID=@ID and B.CardNo=CardInfo.CardNo)");
            strSql.AppendLine("where CardNo in (select CardNo from IntegralClearedBackup where IntegralClearedRecordID=@ID)");
            strSql.AppendLine("update IntegralClearedRecord set IsRollback=1 where ID=@ID");
            return Run(strSql.ToString(), new SqlParameter("@ID", id));
        }

        /// <summary>
        /// 在事务中执行语句，成功返回“成功”，出错回滚并返回错误信息
        /// </summary>
        private static string Run(string body, params SqlParameter[] parameters)
        {
            // The body must end with a line break, as AppendLine output does, or its last
            // statement would run into COMMIT; on success 成功 is selected after the commit,
            // otherwise any open transaction is rolled back and ERROR_MESSAGE() becomes the
            // scalar.
            string sql = "BEGIN TRANSACTION\nBEGIN TRY\n" + body + "COMMIT TRANSACTION\nselect '成功'\nEND TRY\nBEGIN CATCH\n"
                + "IF @@TRANCOUNT>0 ROLLBACK TRANSACTION\nselect ERROR_MESSAGE()\nEND CATCH";
            return DbHelper.ExecuteScalar(sql, parameters).ToString();
        }
    }
}
