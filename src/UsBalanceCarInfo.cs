/*
 * Rolls stored vehicle due dates for insurance, maintenance and annual inspection forward past
 * today. Each public method loops: while the date is today or earlier, it asks a step function for
 * the next date and keeps it if it moved. The loop stops once a step returns the same date, which
 * can leave a past date in place. Maintenance steps are either computed here from a fixed period
 * and an estimated driving rate, or delegated to EthnicGroup; annual steps come from
 * AlterAnnualDate. A blank insurance or maintenance date is left as it was.
 */
using System;
using System.Windows.Forms;

namespace Member.MemberBLL
{
    public class UsBalanceCarInfo
    {
        /// <summary>
        /// 修改保险结算时间
        /// </summary>
        /// <returns></returns>
        private DateTime AlterCarInsureOverdue(DateTime carInsureOverdue)
        {
            return carInsureOverdue.AddYears(1);//会员保险结算时间实际增加一年
        }

       /// <summary>
       /// Example: a date 2 years and 1 month ago takes three passes of one year each and ends 11
       /// months from today. The result is the input object itself when it is blank or already in
       /// the future, otherwise a boxed DateTime.
       /// </summary>
       public object GetCarInsureOverdue(object carInsureOverdue)
        {
            //车辆保险结算时间
            if (carInsureOverdue != null && carInsureOverdue.ToString().Trim() != string.Empty)
            {
                DateTime oldInsureOverdue = DateTime.Today;

                // The test is <=, so a date equal to today still moves a full year.
                while (Convert.ToDateTime(carInsureOverdue) <= DateTime.Today)
                {
                    oldInsureOverdue = AlterCarInsureOverdue(Convert.ToDateTime(carInsureOverdue));
                    if (oldInsureOverdue == Convert.ToDateTime(carInsureOverdue))
                    {
                        //如果增加一年以后还是当时的日期，则跳出循环
                        break;
                    }
                    else
                    {
                        //否则作为当时的日期继续循环
                        carInsureOverdue = oldInsureOverdue;
                    }
                }
            }
            return carInsureOverdue;
        }

        /// <summary>
        /// 修改保养结算时间
        /// </summary>
        /// <param name="nextMaintenanceDate"></param>
        /// <param name="nextMaintenance"></param>
        /// <param name="lastMaintenanceDate1"></param>
        /// <param name="lastMaintenance1"></param>
        /// <param name="lastMaintenanceDate2"></param>
        /// <param name="lastMaintenance2"></param>
        /// <param name="vmt"></param>
        /// <param name="MaintainMileage"></param>
        /// <param name="MaintenancePeriod"></param>
        /// <returns></returns>
        private DateTime AlterMaintenance(object nextMaintenanceDate,decimal nextMaintenance,object lastMaintenanceDate1, decimal lastMaintenance1, object lastMaintenanceDate2, decimal lastMaintenance2, decimal vmt, int MaintainMileage, string MaintenancePeriod)
        {

            // A positive day count from the driving rate gives the mileage-based date; -1 leaves
            // it equal to nextMaintenanceDate, which marks it as not available.
            int expectedDays = GetExpectedDays(lastMaintenanceDate1, lastMaintenance1, lastMaintenanceDate2, lastMaintenance2, vmt, MaintainMileage);

            DateTime mileageDueDate = Convert.ToDateTime(nextMaintenanceDate);
            if (expectedDays > 0)
                mileageDueDate = Convert.ToDateTime(nextMaintenanceDate).AddDays(expectedDays);

            DateTime periodDueDate = Convert.ToDateTime(nextMaintenanceDate);
            // MaintenancePeriod is read as a number followed by 月 (months) or 年 (years), so "6月"
            // adds six months and "1年" adds one year. IndexOf must be greater than 0, so the unit
            // cannot be the first character, and non-numeric text before it makes Convert.ToInt32
            // throw. If both units appear, the 年 result overwrites the 月 one.
            if (MaintenancePeriod.IndexOf("月") > 0)
                periodDueDate = Convert.ToDateTime(nextMaintenanceDate).AddMonths(Convert.ToInt32(MaintenancePeriod.Substring(0, MaintenancePeriod.IndexOf("月"))));
            if (MaintenancePeriod.IndexOf("年") > 0)
                periodDueDate = Convert.ToDateTime(nextMaintenanceDate).AddYears(Convert.ToInt32(MaintenancePeriod.Substring(0, MaintenancePeriod.IndexOf("年"))));

            // If only one of the two dates moved, that one wins; if both moved, the earlier one
            // wins; if neither moved, the unchanged date is returned, which stops the caller's
            // loop. Example: a mileage date 90 days on and a period date 6 months on give the
            // 90-day date.
            if (mileageDueDate == Convert.ToDateTime(nextMaintenanceDate))
            {
                if (periodDueDate != Convert.ToDateTime(nextMaintenanceDate)) return periodDueDate;
            }
            else if (periodDueDate == Convert.ToDateTime(nextMaintenanceDate))
            {
                if (mileageDueDate != Convert.ToDateTime(nextMaintenanceDate)) return mileageDueDate;
            }
            else if (mileageDueDate < periodDueDate)
            {
                return mileageDueDate;
            }
            else
            {
                return periodDueDate;
            }
            return periodDueDate;
        }

        private int GetExpectedDays(object lastMaintenanceDate1, decimal lastMaintenance1, object lastMaintenanceDate2, decimal lastMaintenance2, decimal vmt, int MaintainMileage)
        {
            if (lastMaintenanceDate1 == null || lastMaintenanceDate1.ToString().Trim() == string.Empty) return -1;
            if (lastMaintenanceDate2 != null && lastMaintenanceDate2.ToString().Trim() != string.Empty && vmt > lastMaintenance1)
            {
                // lastMaintenanceDate2 is the older visit and becomes lastDate1, so lastDays spans
                // the two previous visits and days spans from the latest visit to today.
                DateTime lastDate1 = Convert.ToDateTime(lastMaintenanceDate2);
                DateTime lastDate2 = Convert.ToDateTime(lastMaintenanceDate1);
                DateTime today = DateTime.Today;
                TimeSpan lastTime = lastDate2.Subtract(lastDate1);
                int lastDays = lastTime.Days;
                // Zero-day spans return -1 before they can be used as divisors.
                if (lastDays == 0) return -1;
                TimeSpan time = today.Subtract(lastDate2);
                int days = time.Days;
                if (days == 0) return -1;
                decimal lastMileage = lastMaintenance1 - lastMaintenance2;
                decimal mileage = vmt - lastMaintenance1;
                // The result divides the interval MaintainMileage by the mean of the previous and
                // current daily rates. Example: a previous gap of 5000 over 100 days and a current
                // gap of 3000 over 60 days are both 50 per day, so MaintainMileage 5000 gives
                // 2*5000/100 = 100 days.
                decimal avgLast = lastMileage / lastDays;
                decimal avg = mileage / days;
                if ((avgLast + avg) == 0) return -1;
                return Convert.ToInt32(2 * MaintainMileage / (avgLast + avg));
            }
            else if (vmt > lastMaintenance1)
            {
                // With only one previous visit, the current rate is used alone: 3000 over 60 days
                // is 50 per day, so MaintainMileage 5000 gives 100 days. Convert.ToInt32 rounds
                // the decimal to the nearest whole day.
                DateTime lastDate = Convert.ToDateTime(lastMaintenanceDate1);
                DateTime today = DateTime.Today;
                TimeSpan time = today.Subtract(lastDate);
                int days = time.Days;
                if (days == 0) return -1;
                decimal mileage = vmt - lastMaintenance1;
                decimal avg = mileage / days;
                if (avg == 0) return -1;
                return Convert.ToInt32(MaintainMileage / avg);
            }
            // When vmt is not above lastMaintenance1, the method returns -1, so there is no
            // mileage-based date.
            return -1;
        }

        public void GetNextMaintenanceDate(string maintenanceType,ref object nextMaintenanceDate, ref decimal nextMaintenance, object lastMaintenanceDate1, decimal lastMaintenance1, object lastMaintenanceDate2, decimal lastMaintenance2, decimal vmt, int MaintainMileage, string MaintenancePeriod, object carTakeDate)
        {
            //车辆保养下次保养里程,保养下次保养时间
            if (nextMaintenanceDate != null && nextMaintenanceDate.ToString().Trim() != string.Empty)
            {

                // Type "1" uses the period and rate rules above; any other value defers to
                // EthnicGroup and passes a first-maintenance flag computed once from carTakeDate.
                if (maintenanceType == "1")
                {

                    DateTime oldNextMaintenanceDate = DateTime.Today;

                    while (Convert.ToDateTime(nextMaintenanceDate) <= DateTime.Today)
                    {
                        // Only nextMaintenanceDate changes inside this loop, so each pass moves
                        // the date by the same number of days or months.
                        oldNextMaintenanceDate = AlterMaintenance(nextMaintenanceDate, nextMaintenance, lastMaintenanceDate1, lastMaintenance1, lastMaintenanceDate2, lastMaintenance2, vmt, MaintainMileage, MaintenancePeriod);
                        if (oldNextMaintenanceDate == Convert.ToDateTime(nextMaintenanceDate))
                        {
                            //如果修改后的保养时间事当时的保养时间，则视无法修改，跳出
                            break;
                        }
                        else
                        {
                            //否则作为当时的保养时间继续循环
                            nextMaintenanceDate = oldNextMaintenanceDate;
                            // nextMaintenance grows by MaintainMileage for each step taken, so
                            // after two steps it is 2 * MaintainMileage higher.
                            if (MaintainMileage > 0)
                                nextMaintenance = nextMaintenance + MaintainMileage;
                        }
                    }
                }
                else
                {
                    // These working copies are updated by reference in EthnicGroup.NextMaintenance
                    // and are written back to the caller's arguments only after a step moves the
                    // date.
                    DateTime oldNextMaintenanceDate = Convert.ToDateTime(nextMaintenanceDate);
                    decimal oldNextMaintenance = nextMaintenance;

                    bool isFirstMaintenance = MemberBLL.EthnicGroup.IsFirstMaintenance(Convert.ToDateTime(carTakeDate));

                    while (Convert.ToDateTime(nextMaintenanceDate) <= DateTime.Today)
                    {
                        string ethnicGroupID = MemberBLL.EthnicGroup.GetEthnicGroupID(Convert.ToDateTime(nextMaintenanceDate));

                        MemberBLL.EthnicGroup.NextMaintenance(ref oldNextMaintenanceDate, ref oldNextMaintenance, ethnicGroupID, isFirstMaintenance, Convert.ToDateTime(nextMaintenanceDate));

                        // Dates are compared as short date strings, so a change in time of day
                        // alone counts as no change and ends the loop.
                        if (Convert.ToDateTime(nextMaintenanceDate).ToShortDateString() == oldNextMaintenanceDate.ToShortDateString())
                        {
                            //如果修改后的保养时间事当时的保养时间，则视无法修改，跳出
                            break;
                        }
                        else
                        {
                            //否则作为当时的保养时间继续循环
                            nextMaintenanceDate = oldNextMaintenanceDate;
                            nextMaintenance = oldNextMaintenance;
                        }
                    }
                }
            }
        }

       

        /// <summary>
        /// 会员年检日期更新操作
        /// </summary>
        /// <param name="annualDate"></param>
        /// <param name="carTakeDate"></param>
        /// <param name="inspectionMonth"></param>
        /// <param name="carFirstDate"></param>
        public object GetAnnualDate(object annualDate, object carTakeDate, object carFirstDate, string inspectionMonth)
        {
            AlterAnnualDate _alterAnnualDate = new AlterAnnualDate();
            
            if (annualDate != null && annualDate.ToString().Trim() != string.Empty)
            {
                DateTime oldAnnualDate = DateTime.Today;
                while (Convert.ToDateTime(annualDate) <= DateTime.Today)
                {
                    // carFirstDate.ToString() is called without a null check in both branches, so
                    // carFirstDate must not be null.
                    oldAnnualDate = _alterAnnualDate.SetAnnualDate(Convert.ToDateTime(annualDate), inspectionMonth, carFirstDate.ToString().Trim());
                    if (oldAnnualDate == Convert.ToDateTime(annualDate))
                    {
                        //如果修改后的年检时间事当时的年检时间，则视无法修改，跳出
                        break;
                    }
                    else
                    {
                        //否则作为当时的年检时间继续循环
                        annualDate = oldAnnualDate;
                    }
                }

            }
            else
            {
                // With no stored annual date, a first date is derived from carTakeDate and then
                // rolled forward the same way; if carTakeDate is null too, the blank input is
                // returned unchanged.
                if (carTakeDate != null)
                {
                    annualDate = _alterAnnualDate.SetAnnualDate(Convert.ToDateTime(carTakeDate), inspectionMonth, carFirstDate.ToString().Trim());

                    DateTime oldAnnualDate = DateTime.Today;
                    while (Convert.ToDateTime(annualDate) <= DateTime.Today)
                    {
                        oldAnnualDate = _alterAnnualDate.SetAnnualDate(Convert.ToDateTime(annualDate), inspectionMonth, carFirstDate.ToString().Trim());
                        if (oldAnnualDate == Convert.ToDateTime(annualDate))
                        {
                            //如果修改后的年检时间事当时的年检时间，则视无法修改，跳出
                            break;
                        }
                        else
                        {
                            //否则作为当时的年检时间继续循环
                            annualDate = oldAnnualDate;
                        }
                    }
                }
            }
            
            return annualDate;
        }
    }
}
