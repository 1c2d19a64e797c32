/*
 * Manages prestore-gift proposals, each pairing a prepaid amount with a gift amount for a card,
 * and the card totals they feed. A proposal counts as used once PrestoreGivenDetail holds a row
 * with its ID; GetEligibleList and IsUsed both test that. UpdateCardInfo adds a gift to a card's
 * running totals, and the gift-to-principal ratio is read and written as a text value in
 * SysSeting.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class PrestoreGiven
    {
        /// <summary>
        /// 增加一条预存赠送申请，返回编号
        /// </summary>
        public int Add(Member.MemberModel.PrestoreGivenProposal model)
        {
            // Creator falls back to the current user when the model leaves it null; @ID is
            // supplied but the insert does not use it.
            return Convert.ToInt32(DbHelper.ExecuteScalar("insert into PrestoreGivenProposal(CardNo,Prestore,Given,Remark,Creator,OID) values(@CardNo,@Prestore,@Given,@Remark,@Creator,@OID) select @@IDENTITY",
                Parameters(model)));
        }

        /// <summary>
        /// 删除一条申请，返回删除的条数
        /// </summary>
        public int Delete(int ID)
        {
            return DbHelper.ExecuteSql("delete from PrestoreGivenProposal where ID=@ID", new SqlParameter("@ID", ID));
        }

        /// <summary>
        /// 某会员卡的累计赠送金额、剩余赠送金额与赠送积分
        /// </summary>
        public DataSet GetCardPrestoreGivenInfo(string cardNo)
        {
            // The DataSet's first table holds one row for a known card and none otherwise.
            return DbHelper.Query("select CardNo,SumGiven,BalanceGiven,IniIntegral from CardInfo where CardNo=@CardNo", new SqlParameter("@CardNo", cardNo));
        }

        /// <summary>
        /// 可用的赠送申请：未使用，预存不超过 prestore、赠送不超过 given
        /// </summary>
        public DataSet GetEligibleList(string whereString, string prestore, string given)
        {
            StringBuilder strSql = new StringBuilder();
            // not exists keeps only proposals with no detail row, so proposals already used are
            // left out.
            strSql.AppendLine("select * from PrestoreGivenProposal P where not exists(select 1 from PrestoreGivenDetail D where D.ProposalID=P.ID)");
            // Both limits arrive as strings and are cast to money in SQL; with prestore 1000 and
            // given 200 a proposal of 800/150 matches but 1000/250 does not, and a non-numeric
            // string makes the cast fail.
            strSql.AppendLine("and Prestore<=cast(@Prestore as money) and Given<=cast(@Given as money)" + (whereString.Trim() != string.Empty ? " and " + whereString : string.Empty));
            // The largest prestore at or under the limit comes first.
            strSql.AppendLine("order by Prestore desc");
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@Prestore", prestore), new SqlParameter("@Given", given));
        }

        /// <summary>
        /// 赠送金额占本金的比例（系统设置 GivenPrincipal）
        /// </summary>
        public string GetGivenPrincipal()
        {
            // The ratio is returned as the stored text, so callers parse it.
            return DbHelper.ExecuteScalar("select Value from SysSeting where KeyWord='GivenPrincipal'").ToString();
        }

        /// <summary>
        /// 获得申请列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return DbHelper.Query("select * from PrestoreGivenProposal" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 得到一条申请
        /// </summary>
        public Member.MemberModel.PrestoreGivenProposal GetModel(int ID)
        {
            return DbHelper.GetModel<Member.MemberModel.PrestoreGivenProposal>("select * from PrestoreGivenProposal where ID=@ID", new SqlParameter("@ID", ID));
        }

        /// <summary>
        /// 某会员卡的申请
        /// </summary>
        public DataTable GetProposalByCardNo(string cardNo)
        {
            return DbHelper.Query("select * from PrestoreGivenProposal where CardNo=@CardNo", new SqlParameter("@CardNo", cardNo)).Tables[0];
        }

        /// <summary>
        /// 申请是否已用于充值（PrestoreGivenDetail 中有记录）
        /// </summary>
        public bool IsUsed(int proposalID)
        {
            // True as soon as one detail row references the proposal.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1) from PrestoreGivenDetail where ProposalID=@ID", new SqlParameter("@ID", proposalID))) > 0;
        }

        /// <summary>
        /// 写入赠送金额占本金的比例
        /// </summary>
        public void SetGivenPrincipal(string givenPrincipal)
        {
            // Only changes an existing GivenPrincipal row; if that row is missing, nothing is
            // written.
            DbHelper.ExecuteSql("update SysSeting set Value=@Value where KeyWord='GivenPrincipal'", new SqlParameter("@Value", givenPrincipal));
        }

        /// <summary>
        /// 更新一条申请，返回更新的条数
        /// </summary>
        public int Update(Member.MemberModel.PrestoreGivenProposal model)
        {
            // Creator and OID keep the values set when the proposal was added.
            return DbHelper.ExecuteSql("update PrestoreGivenProposal set CardNo=@CardNo,Prestore=@Prestore,Given=@Given,Remark=@Remark where ID=@ID", Parameters(model));
        }

        private static SqlParameter[] Parameters(Member.MemberModel.PrestoreGivenProposal model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@ID", model.ID), new SqlParameter("@CardNo", model.CardNo),
                new SqlParameter("@Prestore", model.Prestore), new SqlParameter("@Given", model.Given),
                new SqlParameter("@Remark", model.Remark), new SqlParameter("@Creator", model.Creator ?? CommonFunction.UserID),
                new SqlParameter("@OID", CommonFunction.OrgID) };
            return parameters;
        }

        /// <summary>
        /// 赠送金额记入会员卡的累计与剩余赠送金，返回更新的条数
        /// </summary>
        public int UpdateCardInfo(string cardNo, decimal given)
        {
            // Both totals grow by the same amount in one statement, e.g. SumGiven 300 and
            // BalanceGiven 100 plus a gift of 50 become 350 and 150.
            return DbHelper.ExecuteSql("update CardInfo set SumGiven=SumGiven+@Given,BalanceGiven=BalanceGiven+@Given where CardNo=@CardNo",
                new SqlParameter("@CardNo", cardNo), new SqlParameter("@Given", given));
        }
    }
}
