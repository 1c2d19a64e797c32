/*
 * Holds the logged-in user's values in static fields that the data classes read, plus two helpers:
 * one maps a weekday name to a 1–7 number and one writes a row to SysLog.
 */
using System;
using System.Data.SqlClient;

namespace Member.Common
{
    /// <summary>
    /// 公共函数与登录信息（登录时设置）
    /// </summary>
    public class CommonFunction
    {
        /// <summary>
        /// 数据库连接方式："2" 使用 DbHelper3，其它使用 DbHelper
        /// </summary>
        public static string DataBaseConnectionType = "1";
        /// <summary>
        /// Process-wide login state, with no per-user copy. CardInMoney and BatchPresent use UserID
        /// and OrgID as the creator and OID on new rows.
        /// </summary>
        public static int OrgID;
        public static string UserID = string.Empty;
        public static string UserName = string.Empty;
        public static string UserGroup = string.Empty;
        public static string CompanyID = string.Empty;
        public static string CompanyNature = string.Empty;
        public static bool IsICCard;

        /// <summary>
        /// 星期名称转为数字（星期一至星期日为1至7，与积分规则的星期一致）
        /// </summary>
        public int WeekToInt(string week)
        {
            // Parses an English DayOfWeek name, ignoring case, so "sunday" gives 0 and "Monday"
            // gives 1. A name that is not a weekday throws ArgumentException.
            int day = (int)Enum.Parse(typeof(DayOfWeek), week, true);
            // Sunday is moved from 0 to 7, which keeps Monday through Sunday at 1 through 7.
            return day == 0 ? 7 : day;
        }

        /// <summary>
        /// 写系统日志
        /// </summary>
        public static void WriteLog(string information, string module)
        {
            // Records the operator as machine name, a colon, then UserName, for example
            // "PC01:管理员".
            DbHelper.ExecuteSql("Insert into SysLog(Infomation,OperateModule,OperateMan) values(@Infomation,@OperateModule,@OperateMan)",
                new SqlParameter("@Infomation", information), new SqlParameter("@OperateModule", module),
                new SqlParameter("@OperateMan", Environment.MachineName + ":" + UserName));
        }
    }
}
