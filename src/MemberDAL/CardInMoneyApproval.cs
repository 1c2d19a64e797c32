/*
 * Moves card top-up requests through approval in CardInMoneyTemporary, where State 0 is pending, 1
 * approved and 2 cancelled. Add stores a pending request and returns its new ID. Approval posts
 * the request through UP_CardInMoney_ADD and links the resulting record. UnApproval undoes that
 * record through UP_CardInMoney_Undo and returns the request to pending, and CancelApproval closes
 * a pending request. The three state changes go through Run and each returns the message text its
 * batch selects.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class CardInMoneyApproval
    {
        /// <summary>
        /// 提交充值申请（待审批），返回申请编号
        /// </summary>
        public string Add(Member.MemberModel.CardInMoney model)
        {
            StringBuilder strSql = new StringBuilder();
            // The key is generated on the server with newid(), and the final select @ID makes it
            // the scalar result, so the caller gets the GUID as text without a second query.
            strSql.AppendLine("declare @ID uniqueidentifier set @ID=newid()");
            strSql.AppendLine("insert into CardInMoneyTemporary(ID,CardNo,InType,InMoney,Given,ProposalID,Remark,Creator,OID)");
            strSql.AppendLine("values(@ID,@CardNo,@InType,@InMoney,@Given,@ProposalID,@Remark,@Creator,@OID)");
            strSql.AppendLine("select @ID");
            // Creator falls back to the logged-in user when the model leaves it null, while OID
            // always comes from the current organisation and not from the model.
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", model.CardNo), new SqlParameter("@InType", model.InType),
                new SqlParameter("@InMoney", model.InMoney), new SqlParameter("@Given", model.Given),
                new SqlParameter("@ProposalID", model.ProposalID), new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@Creator", model.Creator ?? CommonFunction.UserID), new SqlParameter("@OID", CommonFunction.OrgID) };
            return DbHelper.ExecuteScalar(strSql.ToString(), parameters).ToString();
        }

        /// <summary>
        /// 审批通过：按申请充值，申请改为已审批
        /// </summary>
        public string Approval(string id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @CardNo varchar(50),@InType nvarchar(20),@InMoney money,@Given money,@ProposalID int,@Remark nvarchar(500),@Creator varchar(50),@OID int,@NewID int");
            // Only a State=0 row is read, so @CardNo stays null for an unknown ID or for a request
            // that is no longer pending, and the check below turns that into the refusal text.
            strSql.AppendLine("select @CardNo=CardNo,@InType=InType,@InMoney=InMoney,@Given=Given,@ProposalID=ProposalID,@Remark=Remark,@Creator=Creator,@OID=OID");
            strSql.AppendLine("from CardInMoneyTemporary where ID=@ID and State=0");
            strSql.AppendLine("if @CardNo is null");
            strSql.AppendLine("    select '只能审批待审批的申请'");
            strSql.AppendLine("else");
            strSql.AppendLine("begin");
            // The posting procedure must run before the update, because the update stores its
            // @NewID output in CardInMoneyID, the link that UnApproval later reads.
            strSql.AppendLine("    execute UP_CardInMoney_ADD @CardNo,@InType,@InMoney,@Given,@ProposalID,@Remark,@Creator,@OID,@NewID output");
            strSql.AppendLine("    update CardInMoneyTemporary set State=1,CardInMoneyID=@NewID,Approver=@User,ApprovalDate=getdate() where ID=@ID");
            strSql.AppendLine("    select '审批成功'");
            strSql.AppendLine("end");
            return Run(strSql.ToString(), id);
        }

        /// <summary>
        /// 取消待审批的申请
        /// </summary>
        public string CancelApproval(string id)
        {
            StringBuilder strSql = new StringBuilder();
            // The State=0 filter makes a second cancel affect no rows; @@ROWCOUNT has to be read
            // in the very next statement, since any statement in between would reset it.
            strSql.AppendLine("update CardInMoneyTemporary set State=2,Approver=@User,ApprovalDate=getdate() where ID=@ID and State=0");
            strSql.AppendLine("select case when @@ROWCOUNT>0 then '取消成功' else '只能取消待审批的申请' end");
            return Run(strSql.ToString(), id);
        }

        /// <summary>
        /// 充值申请列表（连同会员姓名、卡类型）
        /// </summary>
        public DataTable GetCardInMoneyTemporaryData(string whereString)
        {
            // The join is wrapped as derived table V so whereString can name computed columns such
            // as CustomerName or CardTypeName; a blank whereString lists every request, and left
            // joins keep requests whose card, member or type row is missing.
            return DbHelper.Query("select * from (select A.*,CustomerName=M.FirstName+M.LastName,T.CardTypeName,T.CardLevel from CardInMoneyTemporary A"
                + " left join CardInfo C on A.CardNo=C.CardNo left join Member M on C.MemberID=M.MemberID left join CardType T on C.CardTypeCode=T.TypeCode) V"
                + (whereString.Trim() != string.Empty ? " where " + whereString : string.Empty)).Tables[0];
        }

        /// <summary>
        /// 反审批：作废审批时的充值，申请退回待审批
        /// </summary>
        public string UnApproval(string id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @InMoneyID int");
            strSql.AppendLine("select @InMoneyID=CardInMoneyID from CardInMoneyTemporary where ID=@ID and State=1");
            strSql.AppendLine("if @InMoneyID is null");
            strSql.AppendLine("    select '只能反审批已审批的申请'");
            strSql.AppendLine("else");
            strSql.AppendLine("begin");
            strSql.AppendLine("    execute UP_CardInMoney_Undo @InMoneyID");
            // The request goes back to pending with its link cleared, so Approval accepts it again
            // and would post a new record.
            strSql.AppendLine("    update CardInMoneyTemporary set State=0,CardInMoneyID=null,Approver=@User,ApprovalDate=getdate() where ID=@ID");
            strSql.AppendLine("    select '反审批成功'");
            strSql.AppendLine("end");
            return Run(strSql.ToString(), id);
        }

        private static string Run(string sql, string id)
        {
            return DbHelper.ExecuteScalar(sql, new SqlParameter("@ID", id), new SqlParameter("@User", CommonFunction.UserID)).ToString();
        }
    }
}
