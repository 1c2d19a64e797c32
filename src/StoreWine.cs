/*
 * Builds SQL text for wine-storage lookups and hands it to the StoreWine data-access object to
 * run. GetStoreWine joins card, member, card type, storage and organization data for one card
 * number. The record queries all share one base SELECT in GetStoreWineRecord(string), and the
 * other overloads only supply an optional where clause. AddStoreWineRecord passes straight through
 * to the data layer.
 */
using System;
using System.Linq;
using System.Text;
using Member.MemberDAL;
using System.Data;
using Member.Common;

namespace Member.MemberBLL
{
    public class StoreWine
    {
        Member.MemberDAL.StoreWine StoreWineDAL = new Member.MemberDAL.StoreWine();

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlLiteral(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 通过会员卡号取得存酒信息
        /// </summary>
        public DataTable GetStoreWine(string cardNo)
        {
            System.Text.StringBuilder strCmd = new System.Text.StringBuilder();
            // StoreWine is left-joined, so a card with no storage row still returns, with
            // StorageCapacity 0 through IsNull and null EndDate and StoreWineID. The other joins
            // are inner, so a card with no matching member, card type or organization row returns
            // nothing. Style 120 with varchar(10) keeps only the yyyy-mm-dd part of EndDate.
            strCmd.AppendLine("select A.CardNo,C.CardLevel,B.MemberID,B.FirstName+B.LastName as MemberName,B.Sex,"); ;
            strCmd.AppendLine("A.BalanceMoney,A.BalanceIntegral,B.Mobile,B.WorkTel,");
            strCmd.AppendLine("IsNull(D.StorageCapacity,0) as StorageCapacity,Convert(varchar(10),D.EndDate,120) as EndDate,");
            strCmd.AppendLine("D.[ID] as StoreWineID,E.OrganizationName");
            strCmd.AppendLine("from CardInfo A inner join");
            strCmd.AppendLine("Member B on A.MemberID=B.MemberID inner join ");
            strCmd.AppendLine("CardType C on A.CardTypeCode=C.TypeCode left join ");
            strCmd.AppendLine("StoreWine D on A.MemberID=D.MemberID inner join");
            strCmd.AppendLine("Organization E on B.OID=E.OrganizationID");
            strCmd.AppendLine("where A.CardNo='" + SqlLiteral(cardNo) + "'");
            return StoreWineDAL.GetStoreWine(strCmd.ToString());
        }

        #region 2012-10-12 modified
        /// <summary>
        /// 根据存酒ID获取取酒记录
        /// </summary>
        public DataTable GetStoreWineRecordByStoreWineID(string StoreWineID)
        {
            System.Text.StringBuilder strWhere = new System.Text.StringBuilder();
            // An empty ID adds no clause, so every record comes back.
            if (StoreWineID != string.Empty)
                strWhere.AppendLine("where StoreWineID='" + SqlLiteral(StoreWineID) + "'");
            return GetStoreWineRecord(strWhere.ToString());
        }

        /// <summary>
        /// 获取存酒记录
        /// </summary>
        public DataTable GetStoreWineRecord(string whereString)
        {
            // E is the member's organization and F, returned as StoreShop, is the organization on
            // the record itself through A.OID. The CardInfo join is on MemberID, so a member
            // holding several cards gets each record once per card.
            System.Text.StringBuilder strCmd = new System.Text.StringBuilder();
            strCmd.AppendLine("select A.*,D.CardNo,E.OrganizationName,F.OrganizationName as StoreShop,");
            strCmd.AppendLine("FirstName+LastName as MemberName,Sex,Mobile,WorkTel");
            strCmd.AppendLine("from StoreWineRecord A inner join StoreWine B");
            strCmd.AppendLine("on A.StoreWineID=B.[ID] inner join Member C");
            strCmd.AppendLine("on B.MemberID=C.MemberID inner join CardInfo D");
            strCmd.AppendLine("on C.MemberID=D.MemberID inner join Organization E");
            strCmd.AppendLine("on C.OID=E.OrganizationID inner join Organization F");
            strCmd.AppendLine("on A.OID=F.OrganizationID");
            // The text is appended as-is before ORDER BY, so callers must include the where
            // keyword themselves.
            if (whereString != string.Empty)
                strCmd.AppendLine(whereString);
            strCmd.AppendLine("order by [ID] desc");
            return StoreWineDAL.GetStoreWineRecord(strCmd.ToString());
        }

        /// <summary>
        /// 获取所有存酒记录
        /// </summary>
        public DataTable GetAllStoreWineRecord()
        {
            return GetStoreWineRecord(string.Empty);
        }

        /// <summary>
        /// 根据查询条件获取存酒记录
        /// </summary>
        public DataTable GetStoreWineRecord(string cardNo, string beginDate, string endDate)
        {
            string strWhere = string.Empty;

            if (cardNo != string.Empty)
            {
                strWhere += "D.CardNo='" + SqlLiteral(cardNo) + "'";
            }

            // The date range applies only when both bounds are given. For example, a card number
            // with only beginDate set filters by card alone. BETWEEN includes both end values.
            if (beginDate != string.Empty && endDate != string.Empty)
            {
                strWhere += (strWhere != string.Empty ? " and " : string.Empty) +
                            "A.StoreDateTime between '" + SqlLiteral(beginDate) + "' and '" + SqlLiteral(endDate) + "'";
            }

            // The where prefix is added only when some condition exists. With all three inputs
            // empty, every record is returned.
            if (strWhere.Trim() != string.Empty)
                strWhere = " where " + strWhere;

            return GetStoreWineRecord(strWhere);
        }
        #endregion

        /// <summary>
        /// 添加会员存酒取酒记录
        /// </summary>
        /// <param name="storeWineRecordModel">会员存酒取酒记录信息模型</param>
        /// <param name="memberID">会员ID</param>
        /// <returns>返回DataSet数据集</returns>
        public DataSet AddStoreWineRecord(Member.MemberModel.StoreWineRecord storeWineRecordModel, string memberID)
        {
            return StoreWineDAL.AddStoreWineRecord(storeWineRecordModel, memberID);
        }
    }
}
