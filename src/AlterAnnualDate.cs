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
            string nums = InspectionMonth;
            string num = string.Empty;
            for (int i = 0; i < nums.Length; i++)
            {
                if (nums[i].ToString() == "0" || nums[i].ToString() == "1" || nums[i].ToString() == "2" || nums[i].ToString() == "3" || nums[i].ToString() == "4" || nums[i].ToString() == "5" || nums[i].ToString() == "6" || nums[i].ToString() == "7" || nums[i].ToString() == "8" || nums[i].ToString() == "9")
                    num += nums[i].ToString().Trim();
            }
            if (num.Trim() != string.Empty)
                intInspectionMonth = Convert.ToInt32(num);

            return OldAnnualDate.AddMonths(intInspectionMonth);
        }
    }
}
