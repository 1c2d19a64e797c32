using System;
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;

namespace Member.MemberBLL
{
    /// <summary>
    /// 提醒功能BLL组件
    /// </summary>
    public class Remind
    {
        /// <summary>
        /// One DAL instance serves all reminder queries of this object, and each method forwards to
        /// it.
        /// </summary>
        private Member.MemberDAL.Remind RemindDAL = new Member.MemberDAL.Remind();

        /// <summary>
        /// 查询生日提醒
        /// </summary>
        /// <returns></returns>
        public DataTable BirthDayRemindSel()
        {
            return RemindDAL.BirthDayRemindSel();
        }

        /// <summary>
        /// 查询预约提醒
        /// </summary>
        /// <returns></returns>
        public DataTable ReserveRemindSel()
        {
            return RemindDAL.ReserveRemindSel();
        }

        /// <summary>
        /// 查询赠送到期提醒
        /// </summary>
        /// <returns></returns>
        public DataTable GivenRemindSel()
        {
            return RemindDAL.GivenRemindSel();
        }

        /// <summary>
        /// 查询延保到期提醒，到期变成查保单
        /// </summary>
        /// <returns></returns>
        public DataTable DueGuaranteeSlip()
        {
            // Per its summary, an expired extended guarantee becomes a policy lookup.
            return RemindDAL.DueGuaranteeSlip();
        }

        /// <summary>
        /// 查询到保修到期提醒
        /// </summary>
        /// <returns></returns>
        public DataTable DueWarranty()
        {
            return RemindDAL.DueWarranty();
        }

        /// <summary>
        /// 查询考勤提醒，newmember
        /// </summary>
        /// <returns></returns>
        public DataTable Attendance()
        {
            return RemindDAL.Attendance();
        }

        /// <summary>
        /// 座驾到期提醒（保养提醒）
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public DataSet CarMaturity(string cardNo)
        {
            // Unlike the other reminder queries, this one takes a card number and returns a
            // DataSet rather than a DataTable.
            return RemindDAL.CarMaturity(cardNo);
        }

        /// <summary>
        /// 上路年检提醒
        /// </summary>
        /// <returns></returns>
        public DataTable VehicleSpection()
        {
            return RemindDAL.VehicleSpection();
        }

        /// <summary>
        /// 会员卡套餐到期提醒
        /// </summary>
        /// <returns></returns>
        public DataTable DateOfPayment()
        {
            return RemindDAL.DateOfPayment();
        }

        /// <summary>
        /// 首保提醒
        /// </summary>
        /// <returns></returns>
        public DataTable FirstMaintenance()
        {
            return RemindDAL.FirstMaintenance();
        }

        /// <summary>
        /// 售后回访提醒
        /// </summary>
        /// <returns></returns>
        public DataTable AfterReturn()
        {
            return RemindDAL.AfterReturn();
        }

        /// <summary>
        /// 销售回访提醒
        /// </summary>
        /// <returns></returns>
        public DataTable SalesReturn()
        {
            return RemindDAL.SalesReturn();
        }

        /// <summary>
        /// 回访日期提醒
        /// </summary>
        /// <returns></returns>
        public DataTable VisitbackDate()
        {
            return RemindDAL.VisitbackDate();
        }

        /// <summary>
        /// 保险到期提醒
        /// </summary>
        /// <returns></returns>
        public DataTable DrivingLicenseAnnualDate()
        {
            return RemindDAL.DrivingLicenseAnnualDate();
        }

        /// <summary>
        /// 积分到期提醒
        /// </summary>
        /// <returns></returns>
        public DataTable IntegralLimitDate()
        {
            return RemindDAL.IntegralLimitDate();
        }

        /// <summary>
        /// 设计提醒记录
        /// </summary>
        /// <param name="model"></param>
        /// <param name="memberID"></param>
        /// <param name="isAutomatic"></param>
        /// <param name="actualDate"></param>
        /// <param name="isCall"></param>
        /// <param name="isSms"></param>
        /// <param name="callDate"></param>
        /// <param name="smsDate"></param>
        /// <param name="callDate2"></param>
        /// <param name="callDate3"></param>
        /// <param name="carID"></param>
        public int SetRemindedRecord(string model, string memberID, string isAutomatic, string actualDate,
            bool isCall, bool isSms, string callDate, string smsDate, string callDate2, string callDate3, string carID)
        {
            // The long overload records whether a call or an SMS was made, plus up to three call
            // dates. All dates are strings and are forwarded unparsed, and isAutomatic is text
            // rather than a bool.
            return RemindDAL.SetRemindedRecord(model, memberID, isAutomatic, actualDate,
                isCall, isSms, callDate, smsDate, callDate2, callDate3, carID);
        }

        /// <summary>
        /// 设计提醒记录
        /// </summary>
        /// <param name="model"></param>
        /// <param name="memberID"></param>
        /// <param name="isAutomatic"></param>
        /// <param name="code"></param>
        /// <param name="actualDate"></param>
        public int SetRemindedRecord(string model, string memberID, string isAutomatic, string code,
                                     string actualDate)
        {
            // The short overload takes a code in place of the call and SMS details.
            return RemindDAL.SetRemindedRecord(model, memberID, isAutomatic, code, actualDate);
        }

        /// <summary>
        /// 删除提醒记录
        /// </summary>
        /// <param name="model"></param>
        /// <param name="memberID"></param>
        public int DelRemindedRecord(string model, string memberID)
        {
            // Deletes by module and member together, not by member alone.
            return RemindDAL.DelRemindedRecord(model, memberID);
        }

        /// <summary>
        /// 修改下次保养时间
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="NextMaintenanceDate"></param>
        /// <param name="NextMaintenance"></param>
        /// <param name="LastMaintenanceDate1"></param>
        /// <param name="LastMaintenance1"></param>
        /// <param name="LastMaintenanceDate2"></param>
        /// <param name="LastMaintenance2"></param>
        /// <param name="LastMaintenanceDate3"></param>
        /// <param name="LastMaintenance3"></param>
        public int AlterNextMaintenanceDate(string memberID, DateTime NextMaintenanceDate, decimal NextMaintenance,
                                      object LastMaintenanceDate1, object LastMaintenance1, object LastMaintenanceDate2,
                                      object LastMaintenance2, object LastMaintenanceDate3, object LastMaintenance3)
        {
            // Only the next date and amount are typed. The three previous-maintenance pairs are
            // objects and are forwarded untouched.
            return RemindDAL.AlterNextMaintenanceDate(memberID, NextMaintenanceDate, NextMaintenance, LastMaintenanceDate1, LastMaintenance1, LastMaintenanceDate2,
                                            LastMaintenance2, LastMaintenanceDate3, LastMaintenance3);
        }

        /// <summary>
        /// 修改保单到期时间
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="CarInsureOverdue"></param>
        public int AlterCarInsureOverdue(string memberID, DateTime CarInsureOverdue)
        {
            return RemindDAL.AlterCarInsureOverdue(memberID, CarInsureOverdue);
        }

        /// <summary>
        /// 修改年检到期时间
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="AnnualDate"></param>
        public int AlterAnnualDate(string memberID, DateTime AnnualDate)
        {
            return RemindDAL.AlterAnnualDate(memberID, AnnualDate);
        }

        /// <summary>
        /// 得到短信数据
        /// </summary>
        /// <param name="SmsID"></param>
        /// <returns></returns>
        public string GetSMSContent(string SmsID)
        {
            return RemindDAL.GetSMSContent(SmsID);
        }

        /// <summary>
        /// 根据模块名获得实际时间的关键列名
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string KeyColumn(string model)
        {
            string keyColumn = string.Empty;
            // Module names must match these captions exactly. Any other name, including 回访日期提醒 or
            // 积分到期提醒, returns an empty string, which callers must handle.
            switch (model)
            {
                case "生日提醒":
                    keyColumn = "BirthDate";
                    break;
                case "预约提醒":
                    keyColumn = "ReserveTime";
                    break;
                case "赠送到期提醒":
                    keyColumn = "ValidityDate";
                    break;
                // 保养提醒 and 首保提醒 both read RemindDate.
                case "保养提醒":
                    keyColumn = "RemindDate";
                    break;
                case "保单到期提醒":
                    keyColumn = "CarInsureOverdue";
                    break;
                case "保修到期提醒":
                    keyColumn = "RepairDate";
                    break;
                case "年检提醒":
                    keyColumn = "VehicleInspection";
                    break;
                case "会员卡套餐到期提醒":
                    keyColumn = "DateOfPayment";
                    break;
                case "首保提醒":
                    keyColumn = "RemindDate";
                    break;
            }
            return keyColumn;
        }

        /// <summary>
        /// 根据模块,会员ID，实际回访日期,获得该会员的预约，建议记录
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="model"></param>
        /// <param name="actualDate"></param>
        /// <returns></returns>
        public DataSet GetMemberReserveAndOpinionByRemind(string model, string memberID, string actualDate)
        {
            // model, memberID and actualDate are forwarded in that order, which differs from the
            // documented parameter order.
            return RemindDAL.GetMemberReserveAndOpinionByRemind(model, memberID, actualDate);
        }

        /// <summary>
        /// 查询车辆信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetCarInfo()
        {
            return RemindDAL.GetCarInfo();
        }
    }
}
