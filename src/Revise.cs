/*
 * Re-estimates the next maintenance date from the mileage driven per day and stores it through the
 * ReviseNextMaintenanceDate stored procedure. ReviseMaintenanceDate checks its inputs, works out a
 * daily average and then calls UpdateNextMaintenanceDate. Every outcome, including exceptions,
 * comes back as a message string instead of being thrown.
 */
using System;
using System.Text;
using Member.MemberModel;
using Member.MemberDAL;
using Member.Common;

namespace Member.MemberBLL
{
    /// <summary>
    /// 应客户要求修改算法 BLL
    /// </summary>
    public class Revise
    {
        /// <summary>
        /// 修正保养日期
        /// </summary>
        /// <param name="computativeDate">计算日期</param>
        /// <param name="currentCourse">当前行使里程</param>
        /// <param name="computativeCourse">计算里程</param>
        /// <param name="maintenanceCourse">保养间隔里程</param>
        /// <param name="MaintenanceDate">确认保养是的日期</param>
        /// <param name="memberID">memberID</param>
        /// <param name="modelName">模块名称</param>
        /// <returns></returns>
        public string ReviseMaintenanceDate(DateTime computativeDate, decimal currentCourse, decimal computativeCourse, decimal maintenanceCourse, DateTime MaintenanceDate, string memberID, string modelName)
        {
            try
            {
                // Worked example: currentCourse 12000, computativeCourse 15000 and
                // maintenanceCourse 5000 give 12000 − 10000 = 2000. Zero or less stops with an
                // error text.
                decimal decreaseCourse = currentCourse - (computativeCourse - maintenanceCourse);
                if (decreaseCourse <= 0)
                    return "填写的行使里程有误！";//行使里程有变化的时候才能执行修正操作

                //计算保养日期之间的差
                TimeSpan span = Convert.ToDateTime(DateTime.Today.ToShortDateString()) - Convert.ToDateTime(computativeDate.ToShortDateString());
                // Both dates are cut to whole days before subtracting, so a computativeDate of
                // today gives 0 days and stops here before any division.
                if (span.Days == 0)
                    return "今天已做修正！";
                //平均每日行使里程
                decimal averageCourse = decreaseCourse / span.Days;
                // A computativeDate in the future gives negative days and therefore a negative
                // average, which is caught here.
                if (averageCourse <= 0)
                    return "修正失败！";
                //还差多少天保养
                int diffDay = Convert.ToInt32(maintenanceCourse / averageCourse);
                //新保养日期
                DateTime newMaintenanceDate = computativeDate.AddDays(diffDay);
                // Continuing the example, 2000 over 40 days averages 50 a day, so 5000 / 50 places
                // the date 100 days after computativeDate. Convert.ToInt32 rounds halves to the
                // even number.
                UpdateNextMaintenanceDate(modelName, memberID, MaintenanceDate.ToShortDateString(), newMaintenanceDate.ToShortDateString());
                return "修正完成！";
            }
            catch (Exception err)
            {
                return err.Message;
            }
        }

        /// <summary>
        /// 更新下次保养日期
        /// </summary>
        /// <param name="modelName">模块名称</param>
        /// <param name="MemberID">会员编号</param>
        /// <param name="ActualDate">实际保养日期</param>
        /// <param name="NextMaintenanceDate">下次保养日期</param>
        public void UpdateNextMaintenanceDate(string modelName, string MemberID, string ActualDate, string NextMaintenanceDate)
        {
            // Arguments follow the procedure's order: module name, member ID, actual date, user
            // ID, next date. Each one is escaped by SqlText.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("execute ReviseNextMaintenanceDate '"
                + SqlText(modelName) + "','" + SqlText(MemberID)
                + "','" + SqlText(ActualDate) + "','"
                + SqlText(CommonFunction.UserID) + "','"
                + SqlText(NextMaintenanceDate) + "'");

            if (CommonFunction.DataBaseConnectionType != "2")
                DbHelper.ExecuteSql(strSql.ToString());
            else
                DbHelper3.ExecuteNonQuery(strSql.ToString());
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
