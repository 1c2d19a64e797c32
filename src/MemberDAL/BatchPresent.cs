/*
 * Stores batch gifts and reports on them. AddBatchPresent sends a single SQL batch to the server.
 * The batch inserts the header row, adds one detail row per card, and then applies the gift
 * according to GivenType. Integral and given money are added to CardInfo, and any other type
 * becomes rows in PresntService. The detail query shows each card's current balance for that gift
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员批量赠送
    /// </summary>
    public class BatchPresent
    {
        /// <summary>
        /// 添加批量赠送并赠给每张卡：积分、赠送金记入会员卡，其它作为赠品记入 PresntService；返回批量赠送编号
        /// </summary>
        public string AddBatchPresent(Member.MemberModel.BatchPresent model, ArrayList cardNoList)
        {
            // One parameter list serves the whole batch, and the @CardNo0, @CardNo1, … entries are
            // added in the loop below. CardCount is the list length, including any duplicate card
            // numbers.
            List<SqlParameter> parameters = new List<SqlParameter> {
                new SqlParameter("@GivenType", model.GivenType),
                new SqlParameter("@GivenValue", model.GivenValue),
                new SqlParameter("@PresentProject", model.PresentProject),
                new SqlParameter("@ValidityDate", model.ValidityDate),
                new SqlParameter("@CardCount", cardNoList.Count),
                new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@Creator", CommonFunction.UserID),
                new SqlParameter("@OID", CommonFunction.OrgID) };
            StringBuilder strSql = new StringBuilder();
            // The header, the detail rows and the balance changes are all committed together.
            strSql.AppendLine("BEGIN TRANSACTION");
            strSql.AppendLine("insert into BatchPresent(GivenType,GivenValue,PresentProject,ValidityDate,CardCount,Remark,Creator,OID)");
            strSql.AppendLine("values(@GivenType,@GivenValue,@PresentProject,@ValidityDate,@CardCount,@Remark,@Creator,@OID)");
            strSql.AppendLine("declare @ID int");
            // SCOPE_IDENTITY takes the new BatchPresent ID, and every detail row links to that ID.
            strSql.AppendLine("set @ID=SCOPE_IDENTITY()");
            // Each card gets its own numbered parameter. For example, two cards produce @CardNo0
            // and @CardNo1. An empty list gives no details, so the updates below change nothing.
            for (int i = 0; i < cardNoList.Count; i++)
            {
                strSql.AppendLine("insert into BatchPresentDetail(BatchPresentID,CardNo) values(@ID,@CardNo" + i + ")");
                parameters.Add(new SqlParameter("@CardNo" + i, cardNoList[i].ToString()));
            }
            // Filters to the cards in this batch. Because the filter uses "in", a card listed
            // twice is still credited only once by the CardInfo updates.
            string cards = " where CardNo in (select CardNo from BatchPresentDetail where BatchPresentID=@ID)";
            // The values 积分 and 赠送金 change card balances. Any other type is handled as a service
            // gift.
            if (model.GivenType == "积分")
                strSql.AppendLine("update CardInfo set SumIntegral=SumIntegral+@GivenValue,BalanceIntegral=BalanceIntegral+@GivenValue" + cards);
            else if (model.GivenType == "赠送金")
                strSql.AppendLine("update CardInfo set SumGiven=SumGiven+@GivenValue,BalanceGiven=BalanceGiven+@GivenValue" + cards);
            else
            {
                // Inserts one gift row per detail row, with the amount and the remaining balance
                // both starting at GivenValue. A duplicated card number therefore gets two rows
                // here.
                strSql.AppendLine("insert into PresntService(CardNo,PresentType,PresentProject,PresentAmount,BalanceAmount,ValidityDate,Creator,OID)");
                strSql.AppendLine("select CardNo,@GivenType,@PresentProject,@GivenValue,@GivenValue,@ValidityDate,@Creator,@OID from BatchPresentDetail where BatchPresentID=@ID");
            }
            strSql.AppendLine("COMMIT");
            // Returns the new batch ID as the batch's scalar result.
            strSql.AppendLine("select @ID");
            return DbHelper.ExecuteScalar(strSql.ToString(), parameters.ToArray()).ToString();
        }

        /// <summary>
        /// 批量赠送明细：每张卡、会员与该赠送类型的当前余额（积分、赠送金或赠品剩余次数）
        /// </summary>
        public DataSet GetBatchPresentDetail(int id, string giventype)
        {
            StringBuilder strSql = new StringBuilder();
            // Both M.FirstName+M.LastName and the Balance column depend on the gift type passed
            // in.
            strSql.AppendLine("select D.CardNo,M.FirstName+M.LastName as MemberName,M.Mobile,B.GivenType,B.GivenValue,B.PresentProject,");
            strSql.AppendLine("Balance=(case @GivenType when '积分' then C.BalanceIntegral when '赠送金' then C.BalanceGiven");
            // For service gifts, this sums all of the card's remaining amounts for the same
            // project, so gifts from other batches are counted too. If the card has no matching
            // rows, the result is NULL.
            strSql.AppendLine("else (select sum(BalanceAmount) from PresntService S where S.CardNo=D.CardNo and S.PresentProject=B.PresentProject) end)");
            strSql.AppendLine("from BatchPresentDetail D inner join BatchPresent B on D.BatchPresentID=B.ID");
            // Left joins keep a detail row even when its card or member is missing. Those columns
            // are then NULL.
            strSql.AppendLine("left join CardInfo C on D.CardNo=C.CardNo left join Member M on C.MemberID=M.MemberID");
            strSql.AppendLine("where D.BatchPresentID=@ID order by D.CardNo");
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@ID", id), new SqlParameter("@GivenType", giventype));
        }

        /// <summary>
        /// 批量赠送列表
        /// </summary>
        public DataSet GetBatchPresentList(string sqlwhere)
        {
            // A blank condition lists everything. Newest batches come first because the list is
            // ordered by ID descending.
            return DbHelper.Query("select * from BatchPresent" + (sqlwhere.Trim() != string.Empty ? " where " + sqlwhere : string.Empty) + " order by ID desc");
        }
    }
}
