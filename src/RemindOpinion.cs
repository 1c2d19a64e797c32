/*
 * Stores an opinion on a module reminder by calling the AddRemindOpinion stored procedure with the
 * current user's ID. The call goes through whichever database helper
 * CommonFunction.DataBaseConnectionType selects.
 */
using System;
using Member.MemberDAL;
using Member.MemberModel;
using Member.Common;

namespace Member.MemberBLL
{
    /// <summary>
    /// 模块提醒的意见
    /// </summary>
    public class RemindOpinion
    {

        /// <summary>
        /// 添加模块提醒的意见
        /// </summary>
        /// <param name="opinionID"></param>
        /// <param name="model"></param>
        /// <param name="memberID"></param>
        /// <param name="actualDate"></param>
        public void AddRemindOpinion(string opinionID, string model, string memberID, DateTime actualDate)
        {
            // Arguments go in the order model, memberID, date, user ID, opinionID, which differs
            // from the method's parameter order. ToShortDateString formats the date, so its text
            // follows the current culture.
            string strSql = "execute AddRemindOpinion '" + SqlText(model) + "','" + SqlText(memberID)
                + "','" + actualDate.ToShortDateString() + "','"
                + SqlText(CommonFunction.UserID) + "','" + SqlText(opinionID) + "'";
            if (CommonFunction.DataBaseConnectionType != "2")
                DbHelper.ExecuteSql(strSql); 
            else
                DbHelper3.ExecuteNonQuery(strSql);

        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
