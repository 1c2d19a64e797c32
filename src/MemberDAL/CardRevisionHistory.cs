/*
 * Lists card term extensions from ExtandDays, newest first, with each card's end date and holder
 * name joined in.
 */
using System;
using System.Data;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员卡期限调整（延期）历史
    /// </summary>
    public class CardRevisionHistory
    {
        /// <summary>
        /// 查询期限调整历史（含持卡人姓名与当前有效期），新的在前
        /// </summary>
        public DataTable GetCardRevisionHistoryList(string whereSql)
        {
            // The joins sit inside the derived table A, so whereSql can filter on the computed
            // CustomerName and on EndDate. A null or empty whereSql returns all rows.
            string strSql = "select * from (select E.*,CustomerName=M.FirstName+M.LastName,C.EndDate from ExtandDays E left join CardInfo C on E.CardNo=C.CardNo left join Member M on C.MemberID=M.MemberID) A"
                + (string.IsNullOrEmpty(whereSql) ? string.Empty : " where " + whereSql) + " order by CreateDate desc";
            return DbHelper.Query(strSql).Tables[0];
        }
    }
}
