/*
 * Reads traffic-violation records through a stored procedure, returns the SMS template for
 * violation reminders, and stamps records after a message is sent.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:违章记录
    /// </summary>
    public class BreakTheRules
    {
        /// <summary>
        /// 违章记录（A）及车辆（B）、会员卡（C）、车主，经 USP_BreakTheRules_GetList；strWhere 为条件
        /// </summary>
        public DataTable GetBreakTheRulesList(string strWhere)
        {
            // strWhere is passed as a procedure parameter, and only the first result table is
            // returned.
            return DbHelper.RunProcedureDaSet("USP_BreakTheRules_GetList", new IDataParameter[] { new SqlParameter("@strWhere", strWhere) }, "ds").Tables[0];
        }

        /// <summary>
        /// 违章提醒的短信模版（无模版时为空串）
        /// </summary>
        public string GetMessageContent()
        {
            // Convert.ToString turns a missing row (null) into an empty string.
            return Convert.ToString(DbHelper.ExecuteScalar("select Content from SmsTemplate where SmsID=N'违章提醒'"));
        }

        /// <summary>
        /// 记下这些违章记录已发短信
        /// </summary>
        public void SetSendMessageRemark(DataRow[] drs)
        {
            // Runs one update per row, each on its own connection. Each row must have an ID
            // column.
            foreach (DataRow dr in drs)
            {
                // The stamp is 已发短信 followed by the current server time. Style 120 cut to 16
                // characters gives yyyy-mm-dd hh:mi.
                DbHelper.ExecuteSql("update BreakTheRules set SendMessageRemark=N'已发短信 '+convert(varchar(16),getdate(),120) where ID=@ID", new SqlParameter("@ID", dr["ID"]));
            }
        }
    }
}
