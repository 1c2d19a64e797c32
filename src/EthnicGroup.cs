/*
 * Keeps a static, process-wide cache of the EthnicGroup table and three maintenance settings,
 * filled by IniData from one batched query. Every other method answers from that cache alone.
 * GetEthnicGroupID picks a group row from the days elapsed since a date. IsFirstMaintenance tests
 * a take date against the first-maintenance period, and NextMaintenance turns the group's Average
 * and a mileage setting into a next date and mileage. Until IniData runs, NextMaintenance leaves
 * its ref arguments untouched, IsFirstMaintenance returns false, and GetEthnicGroupID throws on
 * the null table.
 */
using System;
using System.Data;
using System.Text;

namespace Member.MemberBLL
{
    /// <summary>
    /// 民族组业务逻辑类
    /// </summary>
    public class EthnicGroup
    {
        /// <summary>
        /// These defaults of 0 and empty stay in force when IniData finds no matching setting row.
        /// </summary>
        private static decimal MaintenanceMileage = 0.00M;
        private static decimal FirstMaintenanceMileage = 0.00M;
        private static string FirstMaintenancePeriod = string.Empty;
        private static DataTable EthnicGroupDT;

        /// <summary>
        /// 初始化数据
        /// </summary>
        public static void IniData()
        {
            StringBuilder cmdText = new StringBuilder();
            cmdText.AppendLine("select * from EthnicGroup");
            cmdText.AppendLine("select [Value] from SysSeting where KeyWord='MaintainMileage'");
            cmdText.AppendLine("select [Value] from SysSeting where KeyWord='FirstMaintainMileage'");
            cmdText.AppendLine("select [Value] from SysSeting where KeyWord='FirstMaintenancePeriod'");
            DataSet dsResult = new DataSet();

            // Connection type "2" makes DbHelper3 fill the DataSet created above; any other value
            // replaces it with the one DbHelper.Query returns.
            if (Member.Common.CommonFunction.DataBaseConnectionType == "2")
                Member.Common.DbHelper3.Query(cmdText.ToString(), dsResult);
            else
                dsResult = Member.Common.DbHelper.Query(cmdText.ToString());
            // Table positions follow the order of the four SELECTs, and each is checked on its
            // own. A missing result set only leaves that one value at its previous setting.
            if (dsResult.Tables.Count >= 1)
                EthnicGroupDT = dsResult.Tables[0];
            if (dsResult.Tables.Count >= 2 && dsResult.Tables[1].Rows.Count > 0)
                MaintenanceMileage = dsResult.Tables[1].Rows[0][0].ToString().Trim() == string.Empty ? 0.00M : Convert.ToDecimal(dsResult.Tables[1].Rows[0][0]);
            if (dsResult.Tables.Count >= 3 && dsResult.Tables[2].Rows.Count > 0)
                FirstMaintenanceMileage = dsResult.Tables[2].Rows[0][0].ToString().Trim() == string.Empty ? 0.00M : Convert.ToDecimal(dsResult.Tables[2].Rows[0][0]);
            if (dsResult.Tables.Count >= 4 && dsResult.Tables[3].Rows.Count > 0)
                FirstMaintenancePeriod = dsResult.Tables[3].Rows[0][0].ToString().Trim();
        }

        /// <summary>
        /// 计算下次保养的日期和里程
        /// </summary>
        /// <param name="nextMaintenanceDate">下次保养的日期</param>
        /// <param name="nextMaintenanceCourse">距上次保养的里程</param>
        /// <param name="ethnicGroupID">民族组ID</param>
        /// <param name="isFirstMaintenance">是否起保</param>
        /// <param name="addedTime">登记时间</param>
        public static void NextMaintenance(ref DateTime nextMaintenanceDate, ref decimal nextMaintenanceCourse,string ethnicGroupID,bool isFirstMaintenance, DateTime addedTime)
        {
            if (EthnicGroupDT == null)
                return;
            DataRow[] rows = EthnicGroupDT.Select("ID='" + ethnicGroupID + "'");
            if (rows.Length==0)
                return;
            // Average is used as mileage per day. The days until the next maintenance are the
            // interval mileage divided by it, e.g. 5000 / 50 = 100 days after addedTime.
            decimal average = Convert.ToDecimal(rows[0]["Average"]);
            if (average <= 0)
                return;
            decimal timing = (isFirstMaintenance ? FirstMaintenanceMileage : MaintenanceMileage) / average;
            // Zero arises when the chosen mileage setting is 0 or was never loaded; both ref
            // values are then left as they were.
            if (timing <= 0)
                return;
            nextMaintenanceDate = addedTime.AddDays(Convert.ToDouble(timing));
            // The mileage target builds on the value passed in, e.g. 12000 + 5000 = 17000.
            if (isFirstMaintenance)
                nextMaintenanceCourse = nextMaintenanceCourse + FirstMaintenanceMileage;
            else
                nextMaintenanceCourse = nextMaintenanceCourse + MaintenanceMileage;
        }

        /// <summary>
        /// 是否起保
        /// </summary>
        /// <param name="carTakeDate">提车日期</param>
        public static bool IsFirstMaintenance(DateTime carTakeDate)
        {
            if (FirstMaintenancePeriod == string.Empty)
                return false;
            // The period is an integer followed by one unit character. A trailing 月 means months,
            // and any other trailing character means years. A value whose prefix is not an
            // integer, such as a single character, throws.
            if (FirstMaintenancePeriod.Substring(FirstMaintenancePeriod.Length - 1, 1) == "月")
            {
                // True only while the end of the period is still after today. With 6月, a car taken
                // four months ago gives true, and one taken six months ago today gives false.
                if (carTakeDate.AddMonths(Convert.ToInt32(FirstMaintenancePeriod.Substring(0,FirstMaintenancePeriod.Length-1))).CompareTo(DateTime.Today) > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                if (carTakeDate.AddYears(Convert.ToInt32(FirstMaintenancePeriod.Substring(0, FirstMaintenancePeriod.Length - 1))).CompareTo(DateTime.Today) > 0)
                    return true;
                else
                    return false;

            }
        }

        /// <summary>
        /// 根据车辆购买日期获取所属民族组ID
        /// </summary>
        public static string GetEthnicGroupID(DateTime sourceDate)
        {
            int minMonth = 0; int maxMonth = 0;
            foreach (DataRow row in EthnicGroupDT.Rows)
            {
                minMonth = Convert.ToInt32(row["MinMonth"]);
                maxMonth = Convert.ToInt32(row["MaxMonth"]);
                // ToShortDateString drops the time of day, so the difference is a whole number of
                // days. MinMonth and MaxMonth are compared against that day count.
                TimeSpan tsUseMonth = Convert.ToDateTime(DateTime.Today.ToShortDateString()) - Convert.ToDateTime(sourceDate.ToShortDateString());
                // MaxMonth -1 means no upper bound; otherwise the range excludes MinMonth and
                // includes MaxMonth, e.g. 400 days matches a row with 365 and 730. Rows are tried
                // in table order, the first match wins, and no match gives an empty string.
                if (maxMonth == -1)
                {
                    if (tsUseMonth.Days > minMonth)
                        return row["ID"].ToString().Trim();
                }
                else
                {
                    if (tsUseMonth.Days > minMonth && tsUseMonth.Days <= maxMonth)
                        return row["ID"].ToString().Trim();
                }
            }
            return string.Empty;
        }
    }
}
