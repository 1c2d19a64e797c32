/*
 * Builds the SQL text for the member service screen and hands it to one ucSAForeground instance to
 * run. DataSel and DataSel2 each send a single batch of procedure calls and queries, keyed by card
 * number or by member ID. The DataSet tables follow statement order, so adding or moving a
 * statement shifts every later table. Card numbers and phone codes go into the text through
 * SqlQuote, and member IDs through long.TryParse. MemberSerchRecord appends its where clause as
 * given.
 */
using System;
using System.Data;
using System.Text;
using Member.MemberDAL;
using Member.Common;

namespace Member.MemberBLL
{
    /// <summary>
    /// 业务受理
    /// </summary>
    public class SAForeground
    {
        private ucSAForeground UcSAForeground = new ucSAForeground();

        public SAForeground()
        {

        }

        /// <summary>
        /// 数据准备
        /// </summary>
        public DataSet DataSel(string cardNo)
        {
            // Quotes are doubled once here, so every literal below holds the card number as text.
            cardNo = SqlQuote(cardNo);
            StringBuilder cmdText = new StringBuilder();
            cmdText.AppendLine("execute Member_Sel 4,'" + cardNo + "';");
            cmdText.AppendLine("execute CardInfo_Sel '" + cardNo + "';");
            cmdText.AppendLine("execute MemberOpinion_SelByCardNo '" + cardNo + "',1;");
            cmdText.AppendLine("execute MemberOpinion_SelByCardNo '" + cardNo + "',2;");
            cmdText.AppendLine("execute MemberReserve_SelByCardNo '" + cardNo + "';");
            cmdText.AppendLine("execute CardConsume_Sel '" + cardNo + "';");
            cmdText.AppendLine("execute CardIntegralAdjust_SelByCardNo '" + cardNo + "';");
            cmdText.AppendLine("execute CardInMoney_SelByCardNo '" + cardNo + "';");
            cmdText.AppendLine("execute MemberActivity_SelByCardNo '" + cardNo + "';");
            cmdText.AppendLine("execute GiftSendRecord_SelByCardNo '" + cardNo + "';");
            cmdText.AppendLine("execute CallRecord_SelByCardNo '" + cardNo + "';");
            cmdText.AppendLine("execute Message_Sel '" + cardNo + "';");
            cmdText.AppendLine("select IsReserve=cast((case when A.MemberID is null then 0 else 1 end) as bit) ");
            cmdText.AppendLine("from MemberReserve A inner join CardInfo B");
            cmdText.AppendLine("on A.MemberID=B.MemberID");
            // Style 120 cut to ten characters is the yyyy-mm-dd part, so only reservations dated
            // today with IsFinished 0 match. A row appears only when such a reservation exists, so
            // an empty table means none.
            cmdText.AppendLine("where Convert(varchar(10),ReserveTime,120)=Convert(varchar(10),getdate(),120)");
            cmdText.AppendLine("and CardNo='" + cardNo + "' and IsFinished=0;");
            // The card number sits in a literal inside the procedure's string argument, so its
            // quotes are doubled a second time. a'b becomes a''b above and a''''b here, which the
            // outer literal reads back as a''b, a quoted literal for a'b inside the filter.
            cmdText.AppendLine("exec USP_BreakTheRules_GetList 'c.cardno=''" + SqlQuote(cardNo) + "'' ");
            // These two lines limit IllegalDate to the current and previous month, with January
            // taking 12 as the previous month and last year as its year.
            cmdText.AppendLine(" and year(IllegalDate) in ((case month(getdate()) when 1 then year(getdate())-1 else year(getdate()) end ) ,year(getdate())) ");
            cmdText.AppendLine(" and month(IllegalDate) in ((case month(getdate()) when 1 then 12 else month(getdate())-1 end),month(getdate()))'");
            cmdText.AppendLine("execute USP_CarInfo_GetByCardNo '" + cardNo + "';");
            cmdText.AppendLine("select * from VIEW_CardUpgrade where CardNo='" + cardNo + "'");
            return UcSAForeground.DataSel(cmdText.ToString());
        }

        /// <summary>
        /// 数据准备
        /// </summary>
        public DataSet DataSel2(string MemberID)
        {
            long memberIDValue;
            // A value that is not a whole number parses as 0, so the batch then runs for member ID
            // 0. The rebuilt text holds only an optional minus sign and digits.
            long.TryParse(MemberID, out memberIDValue);
            MemberID = memberIDValue.ToString();
            StringBuilder cmdText = new StringBuilder();
            cmdText.AppendLine("execute Member_Sel 6,'" + MemberID + "';");
            cmdText.AppendLine("execute CardInfo_Sel2 " + MemberID + ";");
            cmdText.AppendLine("execute MemberOpinion_SelByCardNo '" + MemberID + "',3;");
            cmdText.AppendLine("execute MemberOpinion_SelByCardNo '" + MemberID + "',4;");
            cmdText.AppendLine("execute MemberReserve_SelByMemberID '" + MemberID + "';");
            cmdText.AppendLine("execute CardConsume_Sel2 " + MemberID + ";");
            cmdText.AppendLine("execute CardIntegralAdjust_SelByMemberID " + MemberID + ";");
            cmdText.AppendLine("execute CardInMoney_SelByMemberID " + MemberID + ";");
            cmdText.AppendLine("execute MemberActivity_SelByMemberID " + MemberID + ";");
            cmdText.AppendLine("execute GiftSendRecord_SelByMemberID " + MemberID + ";");
            cmdText.AppendLine("execute CallRecord_SelByMemberID '" + MemberID + "';");
            cmdText.AppendLine("execute Message_Sel2 " + MemberID + ";");
            cmdText.AppendLine("select IsReserve=cast((case when MemberID is null then 0 else 1 end) as bit) ");
            cmdText.AppendLine("from MemberReserve");
            cmdText.AppendLine("where Convert(varchar(10),ReserveTime,120)=Convert(varchar(10),getdate(),120)");
            cmdText.AppendLine("and MemberID=" + MemberID + " and IsFinished=0");
            cmdText.AppendLine("exec USP_BreakTheRules_GetList 'B.MemberID=" + MemberID + " ");
            cmdText.AppendLine(" and year(IllegalDate) in ((case month(getdate()) when 1 then year(getdate())-1 else year(getdate()) end ) ,year(getdate())) ");
            cmdText.AppendLine(" and month(IllegalDate) in ((case month(getdate()) when 1 then 12 else month(getdate())-1 end),month(getdate()))'");
            cmdText.AppendLine("execute USP_CarInfo_GetByMemberID " + MemberID + ";");
            // Unlike DataSel, the upgrade rows are reached through CardInfo, so a member with
            // several cards gets the upgrade rows of each.
            cmdText.AppendLine("select * from VIEW_CardUpgrade INNER JOIN CardInfo on CardInfo.CardNo=VIEW_CardUpgrade.CardNo where CardInfo.MemberID='" + MemberID + "'");
            return UcSAForeground.DataSel(cmdText.ToString());
        }

        /// <summary>
        /// 查询会员ID
        /// </summary>
        public DataTable MemberSerchRecord(string whereString)
        {
            // whereString is appended as is and must be a complete condition on
            // View_MemberCardInfo.
            string queryString = "Select MemberID from View_MemberCardInfo where " + whereString;
            DataTable dtResult = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(queryString, dtResult);
            else
                dtResult = DbHelper.Query(queryString).Tables[0];
            return dtResult;
        }

        /// <summary>
        /// 根据电话号码查询卡号
        /// </summary>
        public string CardNoSelByCode(string code)
        {
            code = SqlQuote(code);
            StringBuilder queryString = new StringBuilder();
            // Selects the last seven characters of each card number whose member has the code as
            // Mobile, WorkTel or HomeTel.
            queryString.Append("select right(CardNo,7)");
            queryString.Append(" from CardInfo A inner join Member B ");
            queryString.Append(" on A.MemberID=B.MemberID");
            queryString.Append(" where Mobile='" + code + "' or WorkTel='" + code + "' or HomeTel='" + code + "'");
            return UcSAForeground.CardNoSelByCode(queryString.ToString());
        }

        /// <summary>
        /// 根据电话号码查询会员ID
        /// </summary>
        public string MemberIDSelByCode(string code)
        {
            code = SqlQuote(code);
            StringBuilder queryString = new StringBuilder();
            queryString.AppendLine("select MemberID");
            queryString.AppendLine(" from Member");
            // Checks a different set of columns than CardNoSelByCode: Mobile, WorkTel, LinkManTel
            // and LinkManMobile, but not HomeTel.
            queryString.AppendLine(" where Mobile='" + code + "' or WorkTel='" + code + "' or LinkManTel='" + code + "' or LinkManMobile='" + code + "'");
            return UcSAForeground.MemberIDSelByCode(queryString.ToString());
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlQuote(string value)
        {
            // Null becomes an empty string; otherwise each single quote is doubled for a SQL
            // literal.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

    }
}
