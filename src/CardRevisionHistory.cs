/*
 * Builds an optional CreateDate day-range filter and hands it to the card term-adjustment history
 * data class. The all-history query uses the same path with both bounds null.
 */
using System;
using System.Data;
using Member.MemberDAL;

namespace Member.MemberBLL
{
    /// <summary>
    /// 卡期限调整历史BLL组件
    /// </summary>
    public class CardRevisionHistory
    {
        /// <summary>
        /// 会员卡期限调整历史DAL
        /// </summary>
        private Member.MemberDAL.CardRevisionHistory CardRevisionHistoryDAL = new Member.MemberDAL.CardRevisionHistory();

        /// <summary>
        /// 查询所有会员卡期限调整历史
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllCardRevisionHistoryList()
        {
            return GetCardRevisionHistoryList(null, null);
        }

        /// <summary>
        /// 查询会员期限调整历史
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable GetCardRevisionHistoryList(object beginDate, object endDate)
        {
            string whereSql = string.Empty;
            // The filter is added only when both bounds are given, so a single null bound yields
            // an empty fragment, the same as asking for all history. Convert.ToDateTime takes a
            // boxed DateTime or a parseable string, and each bound is compared as a whole day in
            // yyyy-MM-dd form.
            if (beginDate != null && endDate != null)
                whereSql = "CONVERT(VARCHAR(10),CreateDate,120) BETWEEN '" + Convert.ToDateTime(beginDate).ToString("yyyy-MM-dd") + "' AND '" + Convert.ToDateTime(endDate).ToString("yyyy-MM-dd") + "'";
            return CardRevisionHistoryDAL.GetCardRevisionHistoryList(whereSql);
        }
    }
}
