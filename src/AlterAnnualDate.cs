/*
 * Computes the next annual-inspection date by adding a month count to the previous date. The count
 * starts at 24, is narrowed by vehicle age when no interval text is given, and is then replaced by
 * any digits found in the interval text.
 */
using System;
using Member.Common;
using Member.MemberDAL;
using Member.MemberModel;
using DevExpress.XtraGrid.Views.Grid;
using System.Windows.Forms;

namespace Member.MemberBLL
{
    /// <summary>
    /// 修改年检日期
    /// </summary>
    public class AlterAnnualDate
    {
        /// <summary>
        /// 设置年检时间
        /// </summary>
        /// <param name="OldAnnualDate">旧年检时间</param>
        /// <param name="InspectionMonth">年检月数</param>
        /// <returns>返回年检时间</returns>
        public DateTime SetAnnualDate(DateTime OldAnnualDate, string InspectionMonth,string CarFirstDate)
        {
            int intInspectionMonth = 24;
            if (InspectionMonth == string.Empty)
            {
                if (CarFirstDate != string.Empty)
                {
                    // Age counts calendar years only, ignoring month and day. Over 15 years gives
                    // 6 months, 7 to 15 gives 12, and 6 or less keeps 24. CarFirstDate must parse
                    // as a date here.
                    int Year = DateTime.Today.Year - Convert.ToDateTime(CarFirstDate).Year;
                    if (Year > 6)
                    {
                        if(Year>15)
                            intInspectionMonth=6;
                        else
                            intInspectionMonth=12; 
                    }
                }
            }
            string num = string.Empty;
            // InspectionMonth must not be null because its Length is read. Every digit is joined
            // wherever it appears, so "12个月" gives 12, which overrides the age-based value.
            for (int i = 0; i < InspectionMonth.Length; i++)
            {
                if (InspectionMonth[i].ToString() == "0" || InspectionMonth[i].ToString() == "1" || InspectionMonth[i].ToString() == "2" || InspectionMonth[i].ToString() == "3" || InspectionMonth[i].ToString() == "4" || InspectionMonth[i].ToString() == "5" || InspectionMonth[i].ToString() == "6" || InspectionMonth[i].ToString() == "7" || InspectionMonth[i].ToString() == "8" || InspectionMonth[i].ToString() == "9")
                    num += InspectionMonth[i].ToString().Trim();
            }
            if (num.Trim() != string.Empty)
                intInspectionMonth = Convert.ToInt32(num);

            return OldAnnualDate.AddMonths(intInspectionMonth);
        }
    }
}
