/*
 * Data access for member cards, covering the CardInfo rows, their status flags, point details, the
 * card-number pool, and keep-level processing, which moves a card between levels of the same card
 * type name. Public methods build parameterized SQL and hand it to DbHelper, and private helpers
 * share the common patterns: Scalar reads one value by card number, Any counts a card matching a
 * fixed condition, and RunTran wraps a batch in a transaction. SetState changes a flag or number
 * and writes a SysLog entry in the same batch. Several list methods append caller-supplied filter
 * text verbatim, and the current user and organisation come from CommonFunction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员卡
    /// </summary>
    public class CardInfo
    {
        /// <summary>
        /// 增加一张会员卡；给出套餐编号时同时记下该卡的套餐销售与套餐服务次数
        /// </summary>
        public int Add(Member.MemberModel.CardInfo model, string comboID)
        {
            // The insert and the optional package sale run as one batch. @ComboID and @Machine are
            // added even when comboID is empty, in which case the batch does not use them. The
            // result is 1 when DbHelper.ExecuteSql reports any affected rows, otherwise 0.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID,SaleMan,IniIntegral,SumIntegral,BalanceIntegral,SumInMoney,BalanceMoney,SumGiven,BalanceGiven,");
            strSql.AppendLine("TotalConsume,ConsumeTimes,IsLoss,IsPause,IsUntread,IssueDate,EndDate,DateOfPayment,Remark,Creator)");
            strSql.AppendLine("values(@CardNo,@MemberID,@CardTypeCode,@OID,@SaleMan,@IniIntegral,@SumIntegral,@BalanceIntegral,@SumInMoney,@BalanceMoney,@SumGiven,@BalanceGiven,");
            // isnull stamps the current server time when no issue date is given and stores an
            // empty remark instead of NULL.
            strSql.AppendLine("@TotalConsume,@ConsumeTimes,@IsLoss,@IsPause,@IsUntread,isnull(@IssueDate,getdate()),@EndDate,@DateOfPayment,isnull(@Remark,''),@Creator)");
            if (!string.IsNullOrEmpty(comboID))
            {
                // Runs after the insert in the same batch, so the procedure already sees the new
                // card row for @CardNo.
                strSql.AppendLine("exec USP_RecordSalesPackage_Add_zhongxy '',@CardNo,@ComboID,@Creator,@Machine,@OID,'',0");
            }
            List<SqlParameter> parameters = new List<SqlParameter>(Parameters(model));
            parameters.Add(new SqlParameter("@ComboID", comboID));
            parameters.Add(new SqlParameter("@Machine", Environment.MachineName));
            return DbHelper.ExecuteSql(strSql.ToString(), parameters.ToArray()) > 0 ? 1 : 0;
        }

        /// <summary>
        /// 更新一张会员卡
        /// </summary>
        public void Update(Member.MemberModel.CardInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            // CardNo is only the key here and cannot be changed by this statement, since
            // renumbering goes through MoveCard. An unset issue date keeps the stored one, unlike
            // Add, which stamps getdate().
            strSql.AppendLine("update CardInfo set MemberID=@MemberID,CardTypeCode=@CardTypeCode,OID=@OID,SaleMan=@SaleMan,IniIntegral=@IniIntegral,SumIntegral=@SumIntegral,");
            strSql.AppendLine("BalanceIntegral=@BalanceIntegral,SumInMoney=@SumInMoney,BalanceMoney=@BalanceMoney,SumGiven=@SumGiven,BalanceGiven=@BalanceGiven,TotalConsume=@TotalConsume,");
            strSql.AppendLine("ConsumeTimes=@ConsumeTimes,IsLoss=@IsLoss,IsPause=@IsPause,IsUntread=@IsUntread,IssueDate=isnull(@IssueDate,IssueDate),EndDate=@EndDate,");
            strSql.AppendLine("DateOfPayment=@DateOfPayment,Remark=isnull(@Remark,''),Creator=@Creator where CardNo=@CardNo");
            DbHelper.ExecuteSql(strSql.ToString(), Parameters(model));
        }

        /// <summary>
        /// Shared by Add and Update, so every name here must appear in both statements. An
        /// IssueDate of DateTime.MinValue, the default of an unset DateTime, is sent as null so
        /// that the isnull in either statement supplies the date.
        /// </summary>
        private static SqlParameter[] Parameters(Member.MemberModel.CardInfo model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", model.CardNo),
                new SqlParameter("@MemberID", model.MemberID),
                new SqlParameter("@CardTypeCode", model.CardTypeCode),
                new SqlParameter("@OID", model.OID),
                new SqlParameter("@SaleMan", model.SaleMan),
                new SqlParameter("@IniIntegral", model.IniIntegral),
                new SqlParameter("@SumIntegral", model.SumIntegral),
                new SqlParameter("@BalanceIntegral", model.BalanceIntegral),
                new SqlParameter("@SumInMoney", model.SumInMoney),
                new SqlParameter("@BalanceMoney", model.BalanceMoney),
                new SqlParameter("@SumGiven", model.SumGiven),
                new SqlParameter("@BalanceGiven", model.BalanceGiven),
                new SqlParameter("@TotalConsume", model.TotalConsume),
                new SqlParameter("@ConsumeTimes", model.ConsumeTimes),
                new SqlParameter("@IsLoss", model.IsLoss),
                new SqlParameter("@IsPause", model.IsPause),
                new SqlParameter("@IsUntread", model.IsUntread),
                new SqlParameter("@IssueDate", model.IssueDate == DateTime.MinValue ? null : (object)model.IssueDate),
                new SqlParameter("@EndDate", model.EndDate),
                new SqlParameter("@DateOfPayment", model.DateOfPayment),
                new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@Creator", model.Creator) };
            return parameters;
        }

        /// <summary>
        /// 删除一张会员卡及其服务次数、套餐、附属卡关系；成功返回空串，否则返回错误信息
        /// </summary>
        public string Delete(string cardNo)
        {
            // Service times, combo services, package sales and main-card links are deleted before
            // the CardInfo row, and RunTran makes all five deletes succeed or fail together.
            return RunTran("delete from CardServiceTimes where CardNo=@CardNo delete from CardComboService where CardNo=@CardNo delete from RecordSalesPackage where CardNo=@CardNo"
                + " delete from CardInfoJoin where MainCard=@CardNo delete from CardInfo where CardNo=@CardNo",
                new SqlParameter("@CardNo", cardNo));
        }

        /// <summary>
        /// 在事务中执行语句：成功返回空串，出错回滚并返回错误信息
        /// </summary>
        private static string RunTran(string sql, params SqlParameter[] parameters)
        {
            // On success the batch commits and selects an empty string. When a statement raises an
            // error caught by CATCH, the batch rolls back and selects ERROR_MESSAGE(), so the
            // caller tells success from failure by whether the text is empty.
            string strSql = "BEGIN TRY\nBEGIN TRAN\n" + sql + "\nCOMMIT\nSELECT ''\nEND TRY\nBEGIN CATCH\nROLLBACK\nSELECT ERROR_MESSAGE()\nEND CATCH";
            return Convert.ToString(DbHelper.ExecuteScalar(strSql, parameters));
        }

        /// <summary>
        /// 执行查询，返回第一行第一列（无记录时为 null）
        /// </summary>
        private static object Scalar(string sql, string cardNo)
        {
            // Returns the raw scalar; callers wrap it in Convert, which turns the null of a
            // missing row into an empty string or zero instead of throwing.
            return DbHelper.ExecuteScalar(sql, new SqlParameter("@CardNo", cardNo));
        }

        /// <summary>
        /// 是否存在该卡号
        /// </summary>
        public bool Exists(string cardNo)
        {
            return Any(cardNo, "1=1");
        }

        /// <summary>
        /// 该会员是否已有会员卡
        /// </summary>
        public bool Exists(int memberid)
        {
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1) from CardInfo where MemberID=@MemberID", new SqlParameter("@MemberID", memberid))) > 0;
        }

        /// <summary>
        /// 返回已存在的卡号（按库中的写法），不存在时为空串
        /// </summary>
        public string ExistsCard(string cardNo)
        {
            // Convert.ToString turns the null of a missing row into an empty string, so callers
            // test for empty rather than null.
            return Convert.ToString(Scalar("select CardNo from CardInfo where CardNo=@CardNo", cardNo));
        }

        /// <summary>
        /// 卡是否挂失
        /// </summary>
        public bool IsLoss(string cardNo)
        {
            return Any(cardNo, "IsLoss=1");
        }

        /// <summary>
        /// 卡是否止付
        /// </summary>
        public bool IsUntread(string cardNo)
        {
            return Any(cardNo, "IsUntread=1");
        }

        /// <summary>
        /// 卡是否挂失或暂停
        /// </summary>
        public bool CardState(string cardNo)
        {
            return Any(cardNo, "(IsLoss=1 or IsPause=1)");
        }

        /// <summary>
        /// 该卡是否满足条件
        /// </summary>
        private static bool Any(string cardNo, string condition)
        {
            // condition is appended as SQL text, and the callers in this class pass only fixed
            // expressions; Exists uses 1=1 to count the card whatever its flags. Example: IsLoss
            // passes IsLoss=1, giving 1 for a lost card and 0 for a working or unknown one.
            return Convert.ToInt32(Scalar("select count(1) from CardInfo where CardNo=@CardNo and " + condition, cardNo)) > 0;
        }

        /// <summary>
        /// 卡的有效期（yyyy-MM-dd HH:mm:ss），无有效期时为空串
        /// </summary>
        public string CardEndDate(string cardno)
        {
            // Style 120 gives the yyyy-mm-dd hh:mi:ss form, which fits varchar(19) exactly; a NULL
            // EndDate or a missing card yields an empty string.
            return Convert.ToString(Scalar("select convert(varchar(19),EndDate,120) from CardInfo where CardNo=@CardNo", cardno));
        }

        /// <summary>
        /// 卡的剩余余额
        /// </summary>
        public decimal GetBalanceMoney(string cardno)
        {
            // An aggregate over no rows still returns one row holding NULL, so isnull turns an
            // unknown card into 0 instead of DBNull, which Convert.ToDecimal would reject.
            return Convert.ToDecimal(Scalar("select isnull(sum(BalanceMoney),0) from CardInfo where CardNo=@CardNo", cardno));
        }

        /// <summary>
        /// 卡的充值总金额
        /// </summary>
        public int GetSumInMoney(string cardno)
        {
            // Convert.ToInt32 rounds the money total to the nearest integer with halves going to
            // the even neighbour, so 100.50 becomes 100 and 101.50 becomes 102.
            return Convert.ToInt32(Scalar("select isnull(sum(SumInMoney),0) from CardInfo where CardNo=@CardNo", cardno));
        }

        /// <summary>
        /// 取卡的当前剩余积分（积分明细的累计积分以此为基数）
        /// </summary>
        public int getPoints(string cardNo)
        {
            // Same isnull-over-sum pattern, so an unknown card reads as 0 points.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select isnull(sum(BalanceIntegral),0) from CardInfo where CardNo=@CardNo",
                new System.Data.SqlClient.SqlParameter("@CardNo", cardNo)));
        }

        /// <summary>
        /// 得到一个会员卡实体（含持卡人姓名）
        /// </summary>
        public Member.MemberModel.CardInfo GetModel(string cardNo)
        {
            // The left join keeps cards without a member row, and CustomerName is then NULL. It is
            // also NULL when either name part is NULL under the default concatenation rules.
            return DbHelper.GetModel<Member.MemberModel.CardInfo>("select C.*,CustomerName=M.FirstName+M.LastName from CardInfo C left join Member M on C.MemberID=M.MemberID where C.CardNo=@CardNo",
                new SqlParameter("@CardNo", cardNo));
        }

        /// <summary>
        /// 最近发行的 100 张卡
        /// </summary>
        public DataSet GetTopList()
        {
            return DbHelper.Query("select top 100 * from CardInfo order by IssueDate desc");
        }

        /// <summary>
        /// 获得数据列表（joinString 为连接其他表的子句）
        /// </summary>
        public DataSet GetList(string strWhere, string joinString)
        {
            // joinString goes between the table and the filter, and strWhere must not be null,
            // while a blank strWhere returns every card. Example: strWhere IsLoss=1 with an empty
            // joinString selects all lost cards.
            return DbHelper.Query("select * from CardInfo " + joinString + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 获得会员卡积分
        /// </summary>
        public DataSet GetIntegral(string strWhere)
        {
            // Same blank-means-all rule as GetList.
            return DbHelper.Query("select CardNo,MemberID,SumIntegral,BalanceIntegral from CardInfo" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 执行调用方拼好的查询（会员与卡信息）
        /// </summary>
        public DataSet GetCardAndMemberInfo(string strSql)
        {
            // Runs strSql exactly as the caller built it, with no parameters.
            return DbHelper.Query(strSql);
        }

        /// <summary>
        /// 执行调用方拼好的查询（会员卡查询列表集）
        /// </summary>
        public DataSet GetMemberCardInfo(string strSql)
        {
            return DbHelper.Query(strSql);
        }

        /// <summary>
        /// 执行查询设置值的语句，返回值文本（无该设置时为空串）
        /// </summary>
        public string MustApplicationForm(string strSql)
        {
            // A missing row gives null, returned as an empty string; other values are trimmed, so
            // any padding is dropped before callers compare the text.
            object obj = DbHelper.ExecuteScalar(strSql);
            return obj == null ? string.Empty : obj.ToString().Trim();
        }

        /// <summary>
        /// 读取欠工本费的卡
        /// </summary>
        public DataSet GetOweNickInsurance(string whereStr)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select N.*,OweMoney=N.NickInsurance-N.PaidMoney,MemberName=M.FirstName+M.LastName,M.Mobile from NickInsurance N");
            strSql.AppendLine("inner join CardInfo C on N.CardNo=C.CardNo inner join Member M on C.MemberID=M.MemberID");
            // whereStr is joined with and because the base filter, which keeps only rows where the
            // fee exceeds the amount paid, is always present. The inner joins drop fee rows whose
            // card or member is missing. Example: a fee of 20 with 5 paid gives OweMoney 15.
            strSql.AppendLine("where N.NickInsurance>N.PaidMoney" + (whereStr.Trim() != string.Empty ? " and " + whereStr : string.Empty));
            return DbHelper.Query(strSql.ToString());
        }

        /// <summary>
        /// 更新会员卡剩余积分（加上 integral，可为负）
        /// </summary>
        public void UpdateIntegral(string cardNo, decimal integral)
        {
            // The change is added in SQL rather than written as a computed balance; an unknown
            // card number changes no row and raises no error.
            DbHelper.ExecuteSql("update CardInfo set BalanceIntegral=BalanceIntegral+@Integral where CardNo=@CardNo", new SqlParameter("@CardNo", cardNo), new SqlParameter("@Integral", integral));
        }

        /// <summary>
        /// 更新会员卡余额（加上 money，可为负）
        /// </summary>
        public void UpdateMoney(string cardNo, int money)
        {
            // Same relative update for the balance; money is a whole number here, so fractions
            // cannot be passed.
            DbHelper.ExecuteSql("update CardInfo set BalanceMoney=BalanceMoney+@Money where CardNo=@CardNo", new SqlParameter("@CardNo", cardNo), new SqlParameter("@Money", money));
        }

        /// <summary>
        /// 增加一条积分明细（操作员、门店取当前登录；累计积分为卡的当前剩余积分加本次积分）
        /// </summary>
        public int InsertPointsDetail(string cardNo, string itemName, int points, int pointsType)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into New_PointsDetail(CardNo,ItemName,CreateTime,Points,Operator,OID,PointsType,TotalScore)");
            // TotalScore is computed in the same insert as the card's BalanceIntegral plus
            // @Points, so it equals the new balance only if the card has not yet been credited: a
            // balance of 200 and 50 points give 250. Calling UpdateIntegral first would count the
            // points twice, and an unknown card gives TotalScore equal to the points.
            strSql.AppendLine("select @CardNo,@ItemName,getdate(),@Points,@Operator,@OID,@PointsType,isnull((select BalanceIntegral from CardInfo where CardNo=@CardNo),0)+@Points");
            // Operator and OID come from the logged-in session, not from the caller.
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", cardNo),
                new SqlParameter("@ItemName", itemName),
                new SqlParameter("@Points", points),
                new SqlParameter("@Operator", CommonFunction.UserName),
                new SqlParameter("@OID", CommonFunction.OrgID),
                new SqlParameter("@PointsType", pointsType) };
            return DbHelper.ExecuteSql(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 增加一条购买套餐的积分明细，项目名后列出所购套餐的名称
        /// </summary>
        public int InsertPointsDetail(string cardNo, string itemName, int points, int pointsType, DataRow[] buyPackage)
        {
            List<string> names = new List<string>();
            // One query per package row reads its ComboName, and an ID with no combo adds an empty
            // name. Example: rows for combos named A and B turn itemName X into X(A,B), and an
            // empty array gives X().
            foreach (DataRow row in buyPackage)
                names.Add(Convert.ToString(DbHelper.ExecuteScalar("select ComboName from Combo where ID=@ID", new SqlParameter("@ID", row["ComboID"].ToString().Trim()))));
            return InsertPointsDetail(cardNo, itemName + "(" + string.Join(",", names.ToArray()) + ")", points, pointsType);
        }

        /// <summary>
        /// 增加一条积分折现的积分明细
        /// </summary>
        public int InsertPointsDetail(string cardNo, int points, int pointsType)
        {
            return InsertPointsDetail(cardNo, "积分折现", points, pointsType);
        }

        /// <summary>
        /// 改变卡状态并把操作与原因记入系统日志，返回改变的卡数
        /// </summary>
        private static int SetState(string update, string operateType, string cardNo, string why, decimal balanceMoney = 0, decimal balanceGiven = 0, string after = "", string oldCardNo = null)
        {
            // The caller's update runs first, and its @@ROWCOUNT is saved into @n at once because
            // the statements after it would reset the count.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @n int");
            strSql.AppendLine(update);
            strSql.AppendLine("set @n=@@ROWCOUNT");
            // The log entry and the caller's after statements run only when the update changed at
            // least one row. after is placed directly before end, so it must finish with a line
            // break, as MoveCard's AppendLine output does.
            strSql.AppendLine("if @n>0 begin");
            strSql.AppendLine("insert into SysLog(Infomation,OperateModule,OperateMan) values(@OperateType+',卡号:'+@CardNo+','+@Reason,'会员卡',@Creator)");
            strSql.AppendLine(after + "end");
            strSql.AppendLine("select @n");
            // All seven parameters are always sent, although @BalanceMoney, @BalanceGiven and
            // @OldCardNo are used only by the statements of Untread and MoveCard. @Creator joins
            // the machine name and the user name with a colon.
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", cardNo),
                new SqlParameter("@OperateType", operateType),
                new SqlParameter("@Reason", why),
                new SqlParameter("@BalanceMoney", balanceMoney),
                new SqlParameter("@BalanceGiven", balanceGiven),
                new SqlParameter("@Creator", Environment.MachineName + ":" + CommonFunction.UserName),
                new SqlParameter("@OldCardNo", oldCardNo) };
            // Returns @n, the rows changed by the update alone, not by the log insert or the after
            // statements.
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), parameters));
        }

        /// <summary>
        /// 会员卡挂失
        /// </summary>
        public int SetLoss(string cardno, string why)
        {
            return SetState("update CardInfo set IsLoss=1 where CardNo=@CardNo", "挂失", cardno, why);
        }

        /// <summary>
        /// 副卡挂失
        /// </summary>
        public int SetLoss2(string joinCardNo, string why)
        {
            // Acts on CardInfoJoin by JoinCard, so @CardNo is bound to the sub-card number and the
            // log shows that number.
            return SetState("update CardInfoJoin set IsLoss=1 where JoinCard=@CardNo", "副卡挂失", joinCardNo, why);
        }

        /// <summary>
        /// 会员卡暂停（停用）
        /// </summary>
        public int SetPause(string cardno)
        {
            // Pause records an empty reason, so the log text ends with the separator comma.
            return SetState("update CardInfo set IsPause=1 where CardNo=@CardNo", "暂停", cardno, string.Empty);
        }

        /// <summary>
        /// 撤销挂失（isLoss 为假时撤销暂停）
        /// </summary>
        public int ReUesCard(string cardno, bool isLoss, string why)
        {
            // isLoss picks both the column and the log label: false builds update CardInfo set
            // IsPause=0 where CardNo=@CardNo and logs the pause-undo label.
            return SetState("update CardInfo set " + (isLoss ? "IsLoss" : "IsPause") + "=0 where CardNo=@CardNo", isLoss ? "撤销挂失" : "撤销暂停", cardno, why);
        }

        /// <summary>
        /// 副卡撤销挂失
        /// </summary>
        public int ReUseCard2(string joinCardNo, string why)
        {
            return SetState("update CardInfoJoin set IsLoss=0 where JoinCard=@CardNo", "副卡撤销挂失", joinCardNo, why);
        }

        /// <summary>
        /// 卡止付：退还余额与赠送金并置止付；成功返回空串，否则返回错误信息
        /// </summary>
        public string Untread(string cardNo, string why, decimal balanceMoney, decimal balanceGiven)
        {
            // The refunded amounts are subtracted in the same update that sets IsUntread: a
            // BalanceMoney of 300 with balanceMoney 300 leaves 0, and a smaller amount leaves the
            // rest on the card.
            SetState("update CardInfo set IsUntread=1,BalanceMoney=BalanceMoney-@BalanceMoney,BalanceGiven=BalanceGiven-@BalanceGiven where CardNo=@CardNo", "止付", cardNo, why, balanceMoney, balanceGiven);
            return string.Empty;
        }

        /// <summary>
        /// 挂失补卡：卡及其服务次数、套餐、赠品、附属卡转到新卡号，并撤销挂失
        /// </summary>
        public int SetToReplenishCard(string oldCardNo, string newCardNo)
        {
            // The set fragment ends with a comma so it joins the CardNo assignment, giving update
            // CardInfo set IsLoss=0,CardNo=@CardNo where CardNo=@OldCardNo.
            return MoveCard("IsLoss=0,", "补卡", oldCardNo, newCardNo);
        }

        /// <summary>
        /// 换卡：卡及其服务次数、套餐、赠品、附属卡转到新卡号
        /// </summary>
        public int SetToReplaceCard(string oldCardNo, string newCardNo)
        {
            return MoveCard(string.Empty, "换卡", oldCardNo, newCardNo);
        }

        private static int MoveCard(string set, string operateType, string oldCardNo, string newCardNo)
        {
            StringBuilder strSql = new StringBuilder();
            // The child-table renames become SetState's after text, so they run only when the
            // CardInfo row itself was renumbered, and an unknown old number leaves every table
            // unchanged.
            foreach (string table in new string[] { "CardServiceTimes", "CardComboService", "RecordSalesPackage", "PresntService" })
                strSql.AppendLine("update " + table + " set CardNo=@CardNo where CardNo=@OldCardNo");
            strSql.AppendLine("update CardInfoJoin set MainCard=@CardNo where MainCard=@OldCardNo");
            // @CardNo carries the new number and @OldCardNo the old one, so the log shows the new
            // card with the old number in its reason. Example: old A1 and new B2 log card B2 with
            // A1 as the original number.
            return SetState("update CardInfo set " + set + "CardNo=@CardNo where CardNo=@OldCardNo", operateType, newCardNo, "原卡号:" + oldCardNo, 0, 0, strSql.ToString(), oldCardNo);
        }

        /// <summary>
        /// 卡号库增加一个卡号
        /// </summary>
        public int AddCardNoList(Member.MemberModel.CardNoList model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", model.CardNo),
                new SqlParameter("@DecryptionCardNo", model.DecryptionCardNo),
                new SqlParameter("@ICCardID", model.ICCardID) };
            return DbHelper.ExecuteSql("insert into CardNoList(CardNo,DecryptionCardNo,ICCardID) values(@CardNo,@DecryptionCardNo,@ICCardID)", parameters);
        }

        /// <summary>
        /// 卡号库中是否有该卡号（按是否已发行）
        /// </summary>
        public bool GetCardNoList(string cardno, int isPublish)
        {
            // isPublish selects issued or unissued numbers, and the count is tested as above zero,
            // so duplicate rows still read as true.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1) from CardNoList where CardNo=@CardNo and IsPublish=@IsPublish",
                new SqlParameter("@CardNo", cardno), new SqlParameter("@IsPublish", isPublish))) > 0;
        }

        /// <summary>
        /// 取卡号对应的加密卡号，无时为空串
        /// </summary>
        public string GetDecryptionCardNo2(string cardno)
        {
            // Empty string when the number is not in the pool.
            return Convert.ToString(Scalar("select DecryptionCardNo from CardNoList where CardNo=@CardNo", cardno));
        }

        /// <summary>
        /// 从卡号库删除卡号
        /// </summary>
        public int DeleteCardNoList(string cardno)
        {
            return DbHelper.ExecuteSql("delete from CardNoList where CardNo=@CardNo", new SqlParameter("@CardNo", cardno));
        }

        /// <summary>
        /// 会员从原分组转到新分组
        /// </summary>
        public void UpdateGroupMember(string memberID, string oldGroupID, string newGroupID)
        {
            // Only a membership in oldGroupID moves; a member not in that group is left unchanged
            // and gains no new group row.
            DbHelper.ExecuteSql("update GroupAddMember set GroupID=@NewGroupID where MemberID=@MemberID and GroupID=@OldGroupID",
                new SqlParameter("@MemberID", memberID), new SqlParameter("@OldGroupID", oldGroupID), new SqlParameter("@NewGroupID", newGroupID));
        }

        /// <summary>
        /// 通过电话或手机号取卡信息
        /// </summary>
        public DataSet getCardIfnbyMobile(string strMobile)
        {
            // One value is compared with both mobile columns and the contact phone column of
            // View_MemberCardInfo, so a card matching any of them is returned.
            return DbHelper.Query("select * from View_MemberCardInfo where 手机号码=@Mobile or 手机号码2=@Mobile or 联系电话=@Mobile", new SqlParameter("@Mobile", strMobile));
        }

        /// <summary>
        /// 指定门店当天的积分明细
        /// </summary>
        public DataSet getPointsDetail(int OID)
        {
            // datediff by day is 0 for rows on the server's current calendar day, whatever their
            // time of day.
            return DbHelper.Query("select * from New_PointsDetail where OID=@OID and datediff(day,CreateTime,getdate())=0 order by ID", new SqlParameter("@OID", OID));
        }

        /// <summary>
        /// 指定门店指定日期段（含两端日期）的积分明细
        /// </summary>
        public DataSet getPointsDetail(int OID, string startDate, string endDate)
        {
            // Both strings go through DateTime.Parse with the current culture, which throws
            // FormatException on unreadable text, and are cut to midnight. The range runs from the
            // start midnight up to, but excluding, the midnight after endDate, so the whole end
            // day is included.
            return DbHelper.Query("select * from New_PointsDetail where OID=@OID and CreateTime>=@StartDate and CreateTime<dateadd(day,1,@EndDate) order by ID",
                new SqlParameter("@OID", OID), new SqlParameter("@StartDate", DateTime.Parse(startDate).Date), new SqlParameter("@EndDate", DateTime.Parse(endDate).Date));
        }

        #region 保级（按期间积分升降级）

        /// <summary>
        /// 卡的最早等级生效时间（未升降级过的卡以发卡日期计）
        /// </summary>
        public object getMinDateFromCardInfo()
        {
            // Takes the earliest of each card's KeepLevelDate, or its IssueDate when that is NULL;
            // an empty table yields DBNull, which is returned as is.
            return DbHelper.ExecuteScalar("select min(isnull(KeepLevelDate,IssueDate)) from CardInfo");
        }

        /// <summary>
        /// 做保级升降级所需的卡数据（未挂失、未止付的卡）
        /// </summary>
        public DataSet getCardInfo_quanovel()
        {
            StringBuilder strSql = new StringBuilder();
            // KeepLevelDate falls back to IssueDate here too. The inner joins leave out cards
            // whose type or member row is missing, besides the lost and untread cards filtered
            // below.
            strSql.AppendLine("select C.CardNo,C.CardTypeCode,T.CardTypeName,T.CardLevel,KeepLevelDate=isnull(C.KeepLevelDate,C.IssueDate),C.SumIntegral,C.BalanceIntegral,");
            strSql.AppendLine("CustomerName=M.FirstName+M.LastName from CardInfo C inner join CardType T on C.CardTypeCode=T.TypeCode inner join Member M on C.MemberID=M.MemberID");
            strSql.AppendLine("where C.IsLoss=0 and C.IsUntread=0 order by C.CardNo");
            return DbHelper.Query(strSql.ToString());
        }

        /// <summary>
        /// 卡在时间段内的积分明细
        /// </summary>
        public DataSet getNew_PointsDetail_quanovel(string cardNo, DateTime statDate, DateTime endDate)
        {
            // Both ends are inclusive here, unlike the day-based range of getPointsDetail, and
            // rows come oldest first.
            return DbHelper.Query("select * from New_PointsDetail where CardNo=@CardNo and CreateTime>=@StartDate and CreateTime<=@EndDate order by CreateTime",
                new SqlParameter("@CardNo", cardNo), new SqlParameter("@StartDate", statDate), new SqlParameter("@EndDate", endDate));
        }

        /// <summary>
        /// 各卡类型（等级）的保级积分与升级积分
        /// </summary>
        public DataSet getKeepPoints_quanovel()
        {
            // No filter is added; @Value is still sent, with a null value the SQL does not use.
            return KeepPoints(string.Empty, null);
        }

        /// <summary>
        /// 指定卡类别各等级的保级积分与升级积分
        /// </summary>
        public DataSet getKeepPoints_quanovel(string cardTypeName)
        {
            return KeepPoints("where T.CardTypeName=@Value", cardTypeName);
        }

        /// <summary>
        /// 指定卡类型的保级积分与升级积分
        /// </summary>
        public DataSet getKeepPoints_quanovel(int cardTypeCode)
        {
            return KeepPoints("where T.TypeCode=@Value", cardTypeCode);
        }

        /// <summary>
        /// where is one of the fixed fragments from the three overloads. CardLevel is cast to int
        /// for ordering, so level 10 sorts after 2 instead of between 1 and 2 as text would, and
        /// every CardLevel must hold integer text for the cast.
        /// </summary>
        private static DataSet KeepPoints(string where, object value)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select T.TypeCode,T.CardTypeName,T.CardLevel,K.KeepPoints,K.UpPoints from CardType T inner join KeepLevelPoints K on T.TypeCode=K.CardTypeCode");
            strSql.AppendLine(where + " order by T.CardTypeName,cast(T.CardLevel as int)");
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@Value", value));
        }

        /// <summary>
        /// 把卡升降到同一卡类别的 newLevel 等级（按设置重设等级生效时间），返回改变的卡数
        /// </summary>
        public int KeepLevel_Method_quanovel(string cardNo, int newLevel)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @TypeCode int");
            strSql.AppendLine("select @TypeCode=N.TypeCode from CardInfo C inner join CardType T on C.CardTypeCode=T.TypeCode");
            // @TypeCode becomes the code of the type that shares the card's CardTypeName at level
            // @NewLevel. With no such type it stays null, and the @TypeCode is not null test
            // leaves the card unchanged.
            strSql.AppendLine("    inner join CardType N on N.CardTypeName=T.CardTypeName and N.CardLevel=@NewLevel where C.CardNo=@CardNo");
            // KeepLevelDate is reset to now only when the KeepLevel_ResetDate setting holds the
            // text 1, which UpdateKeepLevel_Setting(int) writes; any other value keeps the old
            // date.
            strSql.AppendLine("update CardInfo set CardTypeCode=@TypeCode,KeepLevelDate=case when (select Value from SysSeting where KeyWord='KeepLevel_ResetDate')='1'");
            strSql.AppendLine("    then getdate() else KeepLevelDate end where CardNo=@CardNo and @TypeCode is not null");
            // newLevel is sent as text to match the CardLevel column it is compared with, so level
            // 3 becomes '3'.
            return DbHelper.ExecuteSql(strSql.ToString(), new SqlParameter("@CardNo", cardNo), new SqlParameter("@NewLevel", newLevel.ToString()));
        }

        /// <summary>
        /// 保级参数（SysSeting 中 KeepLevel 开头的设置）
        /// </summary>
        public DataSet getKeepLevel_parameter_quanovel()
        {
            // like 'KeepLevel%' matches every keyword starting with KeepLevel, KeepLevel_ResetDate
            // among them.
            return DbHelper.Query("select KeyWord,Value from SysSeting where KeyWord like 'KeepLevel%'");
        }

        /// <summary>
        /// 记下一条保级升降级记录，返回编号
        /// </summary>
        public int RecordKeepLevel_quanovel(Member.MemberModel.RecordKeepLevel keepLevelModel)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into RecordKeepLevel(CardNo,OldLevel,NewLevel,Points,KeepPoints,BeginDate,EndDate,KeepLevel_flag,Flag,Remark,Creator)");
            strSql.AppendLine("values(@CardNo,@OldLevel,@NewLevel,@Points,@KeepPoints,@BeginDate,@EndDate,@KeepLevel_flag,@Flag,@Remark,@Creator)");
            // select @@IDENTITY returns the identity value produced in this session, converted to
            // int as the new record's ID.
            strSql.AppendLine("select @@IDENTITY");
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", keepLevelModel.CardNo),
                new SqlParameter("@OldLevel", keepLevelModel.OldLevel),
                new SqlParameter("@NewLevel", keepLevelModel.NewLevel),
                new SqlParameter("@Points", keepLevelModel.Points),
                new SqlParameter("@KeepPoints", keepLevelModel.KeepPoints),
                new SqlParameter("@BeginDate", keepLevelModel.BeginDate),
                new SqlParameter("@EndDate", keepLevelModel.EndDate),
                new SqlParameter("@KeepLevel_flag", keepLevelModel.KeepLevel_flag),
                new SqlParameter("@Flag", keepLevelModel.Flag),
                new SqlParameter("@Remark", keepLevelModel.Remark),
                new SqlParameter("@Creator", keepLevelModel.Creator) };
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), parameters));
        }

        /// <summary>
        /// 修改某批保级升降级记录的处理标识
        /// </summary>
        public int UpdateKeepLevel_flag_quanovel(string keepLevel_flag, int flag)
        {
            // Changes Flag on every record that shares the batch value keepLevel_flag.
            return DbHelper.ExecuteSql("update RecordKeepLevel set Flag=@Flag where KeepLevel_flag=@KeepLevel_flag",
                new SqlParameter("@KeepLevel_flag", keepLevel_flag), new SqlParameter("@Flag", flag));
        }

        /// <summary>
        /// 各卡的保级处理标识
        /// </summary>
        public DataSet getKeepLevel_flagInfo()
        {
            return DbHelper.Query("select * from KeepLevelFlag order by CardNo");
        }

        /// <summary>
        /// 修改卡的保级处理标识，返回该卡的标识（无标识时为空表）
        /// </summary>
        public DataSet getKeepLevel_flagInfo_Update(string cardNo, int flag)
        {
            // When the card has no flag row, the update changes nothing and the following select
            // returns an empty table.
            return KeepLevelFlag("update KeepLevelFlag set Flag=@Flag,UpdateDate=getdate() where CardNo=@CardNo", cardNo, flag);
        }

        /// <summary>
        /// 卡尚无保级处理标识时新增，返回该卡的标识
        /// </summary>
        public DataSet getKeepLevel_flagInfo_Insert(string cardNo, int flag)
        {
            // The exists check stops a second call from adding a duplicate row and leaves an
            // existing Flag as it was: inserting flag 2 for a card already at 1 returns its row
            // with Flag 1.
            return KeepLevelFlag("if not exists(select 1 from KeepLevelFlag where CardNo=@CardNo) insert into KeepLevelFlag(CardNo,Flag) values(@CardNo,@Flag)", cardNo, flag);
        }

        private static DataSet KeepLevelFlag(string sql, string cardNo, int flag)
        {
            // The change and a select of the card's flag row run in one batch, so the returned
            // table shows the state right after the change.
            return DbHelper.Query(sql + "\nselect * from KeepLevelFlag where CardNo=@CardNo", new SqlParameter("@CardNo", cardNo), new SqlParameter("@Flag", flag));
        }

        /// <summary>
        /// 设置升降级时是否重设卡的等级生效时间
        /// </summary>
        public int UpdateKeepLevel_Setting(int flag)
        {
            // The int is written as text, so 1 becomes '1', the value KeepLevel_Method_quanovel
            // tests for.
            return UpdateKeepLevel_Setting("KeepLevel_ResetDate", flag.ToString());
        }

        /// <summary>
        /// 修改一项保级设置
        /// </summary>
        public int UpdateKeepLevel_Setting(string keyWord, string value)
        {
            // An unknown keyword matches no row, and no setting is created.
            return DbHelper.ExecuteSql("update SysSeting set Value=@Value where KeyWord=@KeyWord", new SqlParameter("@KeyWord", keyWord), new SqlParameter("@Value", value));
        }

        /// <summary>
        /// 保级升降级记录（含持卡人姓名）
        /// </summary>
        public DataSet getKeepLevel_Detail_quanovel()
        {
            // Left joins keep records whose card or member was removed, with CustomerName NULL,
            // and the newest records come first.
            return DbHelper.Query("select R.*,CustomerName=M.FirstName+M.LastName from RecordKeepLevel R left join CardInfo C on R.CardNo=C.CardNo left join Member M on C.MemberID=M.MemberID order by R.ID desc");
        }

        /// <summary>
        /// 卡类别的最大与最小等级
        /// </summary>
        public DataSet getMaxMinLevelByCardType_quanovel(string cardTypeName)
        {
            // Levels are compared as integers; an unknown type name gives one row with both values
            // NULL.
            return DbHelper.Query("select MaxLevel=max(cast(CardLevel as int)),MinLevel=min(cast(CardLevel as int)) from CardType where CardTypeName=@CardTypeName",
                new SqlParameter("@CardTypeName", cardTypeName));
        }

        /// <summary>
        /// 卡类别中是否有指定等级的卡类型
        /// </summary>
        public DataSet getExtSameCardLevel_quanovel(string cardTypeName, string cardTypeCode)
        {
            // cardTypeCode is bound to @CardLevel and compared with CardLevel, not with a type
            // code.
            return DbHelper.Query("select * from CardType where CardTypeName=@CardTypeName and CardLevel=@CardLevel",
                new SqlParameter("@CardTypeName", cardTypeName), new SqlParameter("@CardLevel", cardTypeCode));
        }

        #endregion
    }
}
