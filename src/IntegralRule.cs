/*
 * Works out how many points one unit of money earns for a consumption, from rule tables cached in
 * static fields. InitializeIntegralRule loads the cache from one seven-part batch and must run
 * before any lookup, since the rule tables start out null. GetIntegralRule picks the calculator
 * named by the UseRuleType setting, while rule 4 walks the configured order and uses the first
 * rule IsMatchCondition accepts. Each calculator reads a rate written as text "a/b" and returns a
 * divided by b rounded to two places, or 0 when no rule applies. When AccordingToReserve is "1",
 * rules 1 to 3 give points only to reserved consumption.
 */
using System;
using System.Data;
using System.Text;
using Member.Common;
using Member.MemberModel;

namespace Member.MemberBLL
{
    #region 积分规则业务逻辑类
    /// <summary>
    /// 积分规则业务逻辑类
    /// </summary>
    public class IntegralRule
    {
        /// <summary>
        /// This instance is kept only to call WeekToInt when turning the consumption day into a
        /// weekday number.
        /// </summary>
        private static CommonFunction CommonFunctionBLL = new CommonFunction();

        private static DataTable IntegralRuleOrder;	//使用顺序
        private static DataTable RuleType1;	//类型1
        private static DataTable RuleType2;	//类型2
        private static DataTable RuleType3;	//类型3
        private static string UseRuleType = string.Empty;	//使用哪种规则
        private static string AccordingToReserve = "0";	//是否根据预约消费 1：是 0：否
        private static string ReserveIntegral = string.Empty;	//实际预约积分比率

        /// <summary>
        /// 初始化积分规则
        /// </summary>
        public static void InitializeIntegralRule()
        {
            StringBuilder queryStr = new StringBuilder();
            // The seven result sets come back in this order and are read by position below; the
            // blank lines only separate statements.
            queryStr.AppendLine("select [Order],[RuleType] from IntegralRuleOrder order by [Order]");
            queryStr.AppendLine("");
            queryStr.AppendLine("Select Value from SysSeting where KeyWord='UseRuleType'");
            queryStr.AppendLine("");
            queryStr.AppendLine("Select CardType,ConsumeItem,Integral from ConsumeItem");
            queryStr.AppendLine("");
            // A stored BeginWeek of 7 is returned as 0, and the BeginWeek= lookups in rule 2 map a
            // weekday number of 7 to 0 the same way.
            queryStr.AppendLine("select BeginWeek=(case when BeginWeek=7 then 0 else BeginWeek end),EndWeek,BeginTime,EndTime,IntegralPerMoney from IntegralRules");
            queryStr.AppendLine("where RuleType=2");
            queryStr.AppendLine("");
            queryStr.AppendLine("select * from IntegralRules where RuleType=3");
            queryStr.AppendLine("");
            queryStr.AppendLine("select Value from SysSeting where KeyWord='AccordingToReserve'");
            queryStr.AppendLine("select Value from SysSeting where KeyWord='ReserveIntegral'");
            DataSet dsTotal = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(queryStr.ToString(), dsTotal);
            else
                dsTotal = DbHelper.Query(queryStr.ToString());

            // Only a complete set of seven tables updates the cache. Otherwise every field keeps
            // what it had, which on a first call means null tables.
            if (dsTotal.Tables.Count == 7)
            {
                IntegralRuleOrder = dsTotal.Tables[0];
                if (dsTotal.Tables[1].Rows.Count > 0)
                    UseRuleType = dsTotal.Tables[1].Rows[0][0].ToString().Trim();
                RuleType1 = dsTotal.Tables[2];
                RuleType2 = dsTotal.Tables[3];
                RuleType3 = dsTotal.Tables[4];
                if (dsTotal.Tables[5].Rows.Count > 0)
                    AccordingToReserve = dsTotal.Tables[5].Rows[0][0].ToString().Trim();
                if (dsTotal.Tables[6].Rows.Count > 0)
                    ReserveIntegral = dsTotal.Tables[6].Rows[0][0].ToString().Trim();
            }
        }

        /// <summary>
        /// 获取消费积分比率
        /// </summary>
        /// <remarks>
        /// 1消费1元得到多少积分
        /// </remarks>
        /// <param name="cardTypeCode">会员卡类型代码</param>
        /// <param name="consumeItem">消费项目</param>
        /// <param name="consumeDate">消费时间</param>
        /// <param name="isReserve">是否预约</param>
        public static decimal GetIntegralRule(int cardTypeCode, string consumeItem, DateTime consumeDate, bool isReserve)
        {
            decimal resultIntegral = 0.00M;

            // Any value other than "1" to "4", including the empty default, gives 0.
            switch (UseRuleType)
            {
                case "1":
                    resultIntegral = IntegralRuleType1(cardTypeCode, consumeItem, isReserve);
                    break;
                case "2":
                    resultIntegral = IntegralRuleType2(consumeDate, isReserve);
                    break;
                case "3":
                    resultIntegral = IntegralRuleType3(consumeDate, isReserve);
                    break;
                case "4":
                    resultIntegral = IntegralRuleType4(cardTypeCode, consumeItem, consumeDate, isReserve);
                    break;
            }
            return resultIntegral;
        }

        /// <summary>
        /// 获取预约积分比率
        /// </summary>
        /// <param name="isReserve">是否预约</param>
        public static decimal GetIntegral(bool isReserve)
        {
            // Returns the reserve rate whatever rule type is active; a non-numeric ReserveIntegral
            // setting makes decimal.Parse throw.
            if (isReserve && ReserveIntegral != string.Empty)
            {
                return decimal.Parse(ReserveIntegral);
            }
            else
            {
                return 0.00M;
            }
        }

        /// <summary>
        /// 规则1计算积分
        /// </summary>
        /// <remarks>
        /// 规则1：1元得到多少积分，按卡类型/消费项目
        /// </remarks>
        /// <param name="cardTypeCode">会员卡类型代码</param>
        /// <param name="consumeItem">消费项目</param>
        /// <param name="isReserve">是否预约</param>
        private static decimal IntegralRuleType1(int cardTypeCode, string consumeItem, bool isReserve)
        {
            // With AccordingToReserve "1", consumption without a reservation earns nothing under
            // this rule.
            if (!isReserve && AccordingToReserve=="1")
                return 0.00M;
            decimal resultIntegral = 0.00M;
            // Matches on card type and consumption item, with the item's quotes doubled for the
            // DataTable filter; only the first matching row is used.
            DataRow[] rowIntegral = RuleType1.Select("CardType=" + cardTypeCode + " and ConsumeItem='" + consumeItem.Replace("'", "''") + "'");
            if (rowIntegral.Length <= 0)
            {
                return resultIntegral;
            }
            string rowsIntegral = rowIntegral[0]["Integral"].ToString().Trim();
            string[] strSplit = rowsIntegral.Split('/');
            // Integral is read as "points/money": "3/2" gives 1.5 and "1/3" gives 0.33. Text
            // without a slash or with 0 after it gives 0, parts after a second slash are ignored,
            // and a non-numeric part throws.
            if (strSplit.Length > 1 && Convert.ToDecimal(strSplit[1]) != 0)
                resultIntegral = Math.Round(Convert.ToDecimal(strSplit[0]) / Convert.ToDecimal(strSplit[1]), 2);
            else
                resultIntegral = 0.00M;
            return resultIntegral;
        }

        /// <summary>
        /// 规则2计算积分
        /// </summary>
        /// <remarks>
        /// 规则2：按消费的星期及时间段
        /// </remarks>
        /// <param name="consumeDate">消费时间</param>
        /// <param name="isReserve">是否预约</param>
        private static decimal IntegralRuleType2(DateTime consumeDate, bool isReserve)
        {
            if (!isReserve && AccordingToReserve == "1")
                return 0.00M;
            decimal resultIntegral = 0.00M;
            string[] strSplit = null;
            string strWeek = consumeDate.DayOfWeek.ToString();
            int intWeekSec = CommonFunctionBLL.WeekToInt(strWeek);

            // First try: a range whose BeginWeek and EndWeek lie strictly on either side of the
            // day, so time of day doesn't matter, e.g. 1 to 5 covers weekday 3.
            DataRow[] dataRowS = RuleType2.Select("BeginWeek<" + intWeekSec + " and EndWeek>" + intWeekSec);
            if (dataRowS.Length > 0)
            {
                string strIntegral = dataRowS[0]["IntegralPerMoney"].ToString().Trim();
                strSplit = strIntegral.Split('/');
            }
            else
            {
                // Second try: a range starting on this day whose BeginTime is at or before the
                // consumption time, compared with its short time text.
                dataRowS = RuleType2.Select("BeginWeek=" + (intWeekSec == 7 ? 0 : intWeekSec) + " and BeginTime<='" + consumeDate.ToShortTimeString() + "'");
                if (dataRowS.Length > 0)
                {
                    string strIntegral = dataRowS[0]["IntegralPerMoney"].ToString().Trim();
                    strSplit = strIntegral.Split('/');
                }
                else
                {
                    // Third try: a range ending on this day whose EndTime is later than the
                    // consumption time.
                    dataRowS = RuleType2.Select("EndWeek=" + intWeekSec + " and EndTime>'" + consumeDate.ToShortTimeString() + "'");
                    if (dataRowS.Length > 0)
                    {
                        string strIntegral = dataRowS[0]["IntegralPerMoney"].ToString().Trim();
                        strSplit = strIntegral.Split('/');
                    }
                }
            }

            // strSplit is still null when none of the three lookups matched, giving 0.
            if (strSplit != null && strSplit.Length > 1 && Convert.ToDecimal(strSplit[1]) != 0)
                resultIntegral = Math.Round(Convert.ToDecimal(strSplit[0]) / Convert.ToDecimal(strSplit[1]), 2);
            else
                resultIntegral = 0.00M;
            return resultIntegral;
        }

        /// <summary>
        /// 规则3计算积分
        /// </summary>
        /// <remarks>
        /// 规则3：按消费日期所在的日期段
        /// </remarks>
        /// <param name="consumeDate">消费时间</param>
        /// <param name="isReserve">是否预约</param>
        private static decimal IntegralRuleType3(DateTime consumeDate,bool isReserve)
        {
            if (!isReserve && AccordingToReserve == "1")
                return 0.00M;
            // Both ends of the date range are inclusive, and the consumption date is compared as
            // short date text.
            DataRow[] dataRowS = RuleType3.Select("BeginDate <= '" + consumeDate.ToShortDateString() + "' and EndDate>='" + consumeDate.ToShortDateString() + "'");
            if (dataRowS.Length <= 0)
            {
                return 0.00M;
            }
            string strIntegral = dataRowS[0]["IntegralPerMoney"].ToString().Trim();
            string[] strSplit = strIntegral.Split('/');
            decimal resultIntegral = 0.00M;
            if (strSplit.Length > 1 && Convert.ToDecimal(strSplit[1]) != 0)
                resultIntegral = Math.Round(Convert.ToDecimal(strSplit[0]) / Convert.ToDecimal(strSplit[1]),2);
            else
                resultIntegral = 0.00M;
            return resultIntegral;
        }

        /// <summary>
        /// 规则4计算积分
        /// </summary>
        /// <remarks>
        /// 规则4：根据参数表的内容使用(规则1，规则2，规则3)的一种或多种
        /// </remarks>
        /// <param name="cardTypeCode">会员卡类型代码</param>
        /// <param name="consumeItem">消费项目</param>
        /// <param name="consumeDate">消费时间</param>
        /// <param name="isReserve">是否预约</param>
        private static decimal IntegralRuleType4(int cardTypeCode, string consumeItem, DateTime consumeDate, bool isReserve)
        {
            decimal resultIntegral = 0.00M;

            // Rows are visited in ascending [Order], as loaded.
            foreach (DataRow rowOrder in IntegralRuleOrder.Rows)
            {
                string strUseRuleType = rowOrder["RuleType"].ToString().Trim();
                if (IsMatchCondition(strUseRuleType, consumeDate, isReserve))
                {
                    switch (strUseRuleType)
                    {
                        case "1":
                            resultIntegral = IntegralRuleType1(cardTypeCode, consumeItem, isReserve);
                            break;
                        case "2":
                            resultIntegral = IntegralRuleType2(consumeDate, isReserve);
                            break;
                        case "3":
                            resultIntegral = IntegralRuleType3(consumeDate, isReserve);
                            break;
                    }
                    // Leaves the loop after the first rule whose condition matches, even if that
                    // rule then yields 0. Since rule 1 always matches, any rule ordered after it
                    // is never tried.
                    break;
                }
            }
            // An empty order table leaves the result at 0.
            return resultIntegral;
        }

        /// <summary>
        /// 规则条件匹配
        /// </summary>
        /// <param name="useRuleType">使用的规则类型</param>
        /// <param name="consumeDate">消费时间</param>
        /// <param name="isReserve">是否预约</param>
        private static bool IsMatchCondition(string useRuleType, DateTime consumeDate, bool isReserve)
        {
            DataRow[] dataRowS = null;
            bool result = false;
            switch (useRuleType)
            {
                case "1":
                    // Rule 1 is accepted without checking the reserve setting or whether a
                    // card-type row exists. Those checks happen only inside IntegralRuleType1,
                    // which may then return 0.
                    result = true;
                    break;
                case "2":
                    // Equivalent to: not (AccordingToReserve is "1" and the consumption is
                    // unreserved), the same gate the calculators apply.
                    if ((AccordingToReserve == "1" && isReserve) || AccordingToReserve!="1")
                    {
                        string strWeek = consumeDate.DayOfWeek.ToString();
                        int intWeekSec = CommonFunctionBLL.WeekToInt(strWeek);
                        // Repeats the three weekday lookups of IntegralRuleType2 without reading
                        // the rate, so a match here means that method finds a row, though its rate
                        // may still give 0.
                        dataRowS = RuleType2.Select("BeginWeek<" + intWeekSec + " and EndWeek>" + intWeekSec);
                        if (dataRowS.Length > 0)
                        {
                            result = true;
                        }
                        else
                        {
                            dataRowS = RuleType2.Select("BeginWeek=" + (intWeekSec == 7 ? 0 : intWeekSec) + " and BeginTime<='" + consumeDate.ToShortTimeString() + "'");
                            if (dataRowS.Length > 0)
                            {
                                result = true;
                            }
                            else
                            {
                                dataRowS = RuleType2.Select("EndWeek=" + intWeekSec + " and EndTime>'" + consumeDate.ToShortTimeString() + "'");
                                if (dataRowS.Length > 0)
                                {
                                    result = true;
                                }
                            }
                        }
                    }
                    break;
                case "3":
                    if ((AccordingToReserve == "1" && isReserve) || AccordingToReserve != "1")
                    {
                        // The same inclusive date-range test as IntegralRuleType3.
                        dataRowS = RuleType3.Select("BeginDate <= '" + consumeDate.ToShortDateString() + "' and EndDate>='" + consumeDate.ToShortDateString() + "'");
                        if (dataRowS.Length > 0)
                        {
                            result=true;
                        }
                    }
                    break;
            }
            // Any other rule type in the order table stays false and is skipped.
            return result;
        }
    }
    #endregion
}
