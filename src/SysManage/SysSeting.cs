/*
 * Reads system settings and points rules through DbHelper: key/value pairs from SysSeting, rules
 * from IntegralRules and their order of use from IntegralRuleOrder. Each method is a single read,
 * and the class keeps no state between calls, so they can be called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace SysManage.BLL
{
    /// <summary>
    /// 系统设置
    /// </summary>
    public class SysSeting
    {
        /// <summary>
        /// 获得全部系统设置（KeyWord, Value）
        /// </summary>
        public DataSet GetAllList()
        {
            return DbHelper.Query("select * from SysSeting");
        }

        /// <summary>
        /// 获得某项设置的值，没有该项时返回空串
        /// </summary>
        public string GetSetingValue(string keyWord)
        {
            object obj = DbHelper.ExecuteScalar("select Value from SysSeting where KeyWord=@KeyWord", new SqlParameter("@KeyWord", keyWord));
            // A null or DBNull result gives an empty string; any other value is trimmed, so " 10 "
            // comes back as "10".
            return obj == null || obj == DBNull.Value ? string.Empty : obj.ToString().Trim();
        }

        /// <summary>
        /// 获得积分规则：时间规则(3)、星期时段规则(2)、生日规则(4)、会员日规则(5)，共4个表
        /// </summary>
        public DataSet GetIntegralRules()
        {
            StringBuilder strSql = new StringBuilder();
            // The order 3, 2, 4, 5 fixes the table positions: Tables[0] holds RuleType 3,
            // Tables[1] RuleType 2, Tables[2] RuleType 4 and Tables[3] RuleType 5.
            foreach (int ruleType in new[] { 3, 2, 4, 5 })
            {
                strSql.AppendLine("select * from IntegralRules where RuleType=" + ruleType);
            }
            return DbHelper.Query(strSql.ToString());
        }

        /// <summary>
        /// 获得积分规则的使用顺序
        /// </summary>
        public DataTable GetIntegralRuleOrder()
        {
            // [Order] is bracketed because ORDER is a reserved word in T-SQL; rows come back
            // sorted by it.
            return DbHelper.Query("select [Order],[RuleType] from IntegralRuleOrder order by [Order]").Tables[0];
        }
    }
}
