/*
 * Records card top-ups through a stored procedure and can void them. It also upgrades a card's
 * type when one top-up reaches a higher threshold in the same card family, and reverses that
 * upgrade when the top-up is voided. The list and single-record reads share one joined query that
 * adds member and card-type details.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class CardInMoney
    {
        /// <summary>
        /// 充值记录连同会员姓名、卡级别、卡类型
        /// </summary>
        private const string SelectSql = "select * from (select A.*,CustomerName=M.FirstName+M.LastName,T.CardLevel,T.CardTypeName from CardInMoney A"
            + " left join CardInfo C on A.CardNo=C.CardNo left join Member M on C.MemberID=M.MemberID left join CardType T on C.CardTypeCode=T.TypeCode) V";

        /// <summary>
        /// 充值：记录并计入会员卡余额与赠送金，返回编号
        /// </summary>
        public int Add(Member.MemberModel.CardInMoney model)
        {
            // A normal top-up passes on the model's given amount and proposal.
            return Add(model, model.Given, model.ProposalID);
        }

        /// <summary>
        /// 结算时充值：只计入余额，不赠送，返回编号
        /// </summary>
        public int AddJS(Member.MemberModel.CardInMoney model)
        {
            // A top-up made during settlement always uses a given amount of 0 and no proposal.
            return Add(model, 0, null);
        }

        /// <summary>
        /// The creator falls back to the logged-in user when the model has none, and OID always
        /// comes from the login. The procedure returns the new ID through an output parameter,
        /// which the batch then selects.
        /// </summary>
        private int Add(Member.MemberModel.CardInMoney model, decimal given, int? proposalID)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", model.CardNo), new SqlParameter("@InType", model.InType),
                new SqlParameter("@InMoney", model.InMoney), new SqlParameter("@Given", given),
                new SqlParameter("@ProposalID", proposalID), new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@Creator", model.Creator ?? CommonFunction.UserID), new SqlParameter("@OID", CommonFunction.OrgID) };
            return Convert.ToInt32(DbHelper.ExecuteScalar("declare @ID int execute UP_CardInMoney_ADD @CardNo,@InType,@InMoney,@Given,@ProposalID,@Remark,@Creator,@OID,@ID output select @ID", parameters));
        }

        /// <summary>
        /// 充值升级：按本次充值金额升到同名卡类型中一次性金额门槛最高的一级，记下升级记录
        /// </summary>
        public void CardTypeUpdate(string cardno, decimal cardInMoney, int cardInMoneyID, string upgradeType)
        {
            // Only types with the card's current type name are considered. Their threshold must be
            // above the current one and at most this top-up. For example, with the current type at
            // 0, types at 1000 and 5000, and a top-up of 3000, the card moves to the 1000 type.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @Old int,@New int");
            strSql.AppendLine("select @Old=CardTypeCode from CardInfo where CardNo=@CardNo");
            strSql.AppendLine("select top 1 @New=N.TypeCode from CardType N inner join CardType O on N.CardTypeName=O.CardTypeName");
            strSql.AppendLine("where O.TypeCode=@Old and N.UpOnceConsume>O.UpOnceConsume and N.UpOnceConsume<=@InMoney order by N.UpOnceConsume desc");
            // If no type qualifies, @New stays NULL and the card is not changed.
            strSql.AppendLine("if @New is not null");
            strSql.AppendLine("begin");
            // Records the old and new levels with this top-up's ID, so a later void can find and
            // undo the upgrade.
            strSql.AppendLine("    insert into CardUpgrade(CardNo,CustomerName,OldLevel,NewLevel,OldTypeCode,NewTypeCode,CardInMoneyID,UpgradeType,IsUpgrade,Reason,Creator)");
            strSql.AppendLine("    select @CardNo,M.FirstName+M.LastName,(select CardLevel from CardType where TypeCode=@Old),(select CardLevel from CardType where TypeCode=@New),");
            strSql.AppendLine("        @Old,@New,@CardInMoneyID,@UpgradeType,1,'充值升级',@Creator from CardInfo C left join Member M on C.MemberID=M.MemberID where C.CardNo=@CardNo");
            strSql.AppendLine("    update CardInfo set CardTypeCode=@New where CardNo=@CardNo");
            strSql.AppendLine("end");
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", cardno), new SqlParameter("@InMoney", cardInMoney), new SqlParameter("@CardInMoneyID", cardInMoneyID),
                new SqlParameter("@UpgradeType", upgradeType), new SqlParameter("@Creator", CommonFunction.UserID) };
            DbHelper.ExecuteSql(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 作废时取消升级：升级类型为 3 的改为 4，会员卡退回原卡类型
        /// </summary>
        public void CardTypeUpdateReturn(string cardno, int cardUpgradeID)
        {
            // The card is restored before the upgrade type changes to 4. In the other order, the
            // exists check for type 3 would fail and the card would keep its new type.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("update CardInfo set CardTypeCode=(select OldTypeCode from CardUpgrade where ID=@ID)");
            strSql.AppendLine("where CardNo=@CardNo and exists(select 1 from CardUpgrade where ID=@ID and UpgradeType='3')");
            strSql.AppendLine("update CardUpgrade set UpgradeType='4' where ID=@ID and UpgradeType='3'");
            DbHelper.ExecuteSql(strSql.ToString(), new SqlParameter("@CardNo", cardno), new SqlParameter("@ID", cardUpgradeID));
        }

        /// <summary>
        /// 作废充值（假删）：退回会员卡余额与赠送金，返回该充值引起的升级记录
        /// </summary>
        public DataTable Delete(int ID)
        {
            // The undo procedure and the upgrade query run as one batch. The returned table is the
            // first result set of that batch.
            return DbHelper.Query("execute UP_CardInMoney_Undo @ID select * from CardUpgrade where CardInMoneyID=@ID", new SqlParameter("@ID", ID)).Tables[0];
        }

        /// <summary>
        /// 获得充值记录列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return DbHelper.Query(SelectSql + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 得到一个充值记录实体
        /// </summary>
        public Member.MemberModel.CardInMoney GetModel(int ID)
        {
            // ID here is the CardInMoney ID from A.*, because the view does not expose any other
            // ID column.
            return DbHelper.GetModel<Member.MemberModel.CardInMoney>(SelectSql + " where ID=@ID", new SqlParameter("@ID", ID));
        }

        /// <summary>
        /// 修改充值方式与备注
        /// </summary>
        public void Update(Member.MemberModel.CardInMoney model)
        {
            // Only the top-up method and the note change. Amounts and balances stay as they are.
            DbHelper.ExecuteSql("update CardInMoney set InType=@InType,Remark=@Remark where ID=@ID",
                new SqlParameter("@InType", model.InType), new SqlParameter("@Remark", model.Remark), new SqlParameter("@ID", model.ID));
        }
    }
}
