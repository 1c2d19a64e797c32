/*
 * Builds reminder lists. Each public query passes RemindList an inner select and the name of its
 * key date column. RemindList adds the day window from RemindSet, a check that the member is
 * active, and a filter against RemindedRecord. The SetRemindedRecord overloads write
 * RemindedRecord rows, so a record whose ActualDate falls on the key date drops that row from the
 * next list for the same model and member. DelRemindedRecord brings those rows back. The other
 * methods update CarInfo dates, read SMS templates and fetch data registered against a reminder.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:提醒
    /// </summary>
    public class Remind
    {
        /// <summary>
        /// Every inner query must expose MemberID, because RemindList matches members through
        /// T.MemberID; the name shown is taken from FirstName.
        /// </summary>
        private const string MemberColumns = "M.MemberID,MemberName=M.FirstName,M.Mobile";
        private const string CarFrom = " from CarInfo I inner join Member M on I.MemberID=M.MemberID";

        /// <summary>
        /// 查询提醒：取 sql 结果中关键日期列在该模块提醒天数（RemindSet）内的行（after 为真时为已过去的天数），
        /// 该会员此日期已有提醒记录的、已删除（state=0）的会员不列出
        /// </summary>
        private static DataTable RemindList(string model, string keyColumn, bool after, string sql, params SqlParameter[] parameters)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @Days int");
            // If RemindSet has no row for the model, @Days stays NULL, the between test is unknown
            // for every row and the list comes back empty.
            strSql.AppendLine("select @Days=Days from RemindSet where Model=@Model");
            // The caller's sql becomes a derived table, so its column names must be unique, and
            // the date to filter on must carry exactly the name passed as keyColumn.
            strSql.AppendLine("select * from (" + sql + ") T");
            // With after false the window runs from today to @Days days ahead; with after true it
            // covers the past @Days days. Example with @Days=7 and after false: a key date 3 days
            // ahead gives datediff 3 and is listed, while 10 days ahead is not. datediff(day)
            // counts day boundaries, so time of day is ignored.
            strSql.AppendLine("where " + (after ? "datediff(day,T." + keyColumn + ",getdate())" : "datediff(day,getdate(),T." + keyColumn + ")") + " between 0 and @Days");
            // Needed because the car-, card- and record-based inner queries do not filter on state
            // themselves.
            strSql.AppendLine("and exists(select 1 from Member D where D.MemberID=T.MemberID and D.state=1)");
            // A RemindedRecord suppresses the row only when it has the same model and member and
            // an ActualDate on the same calendar day as the key date; a NULL ActualDate never
            // matches.
            strSql.AppendLine("and not exists(select 1 from RemindedRecord R where R.Model=@Model and R.MemberID=T.MemberID and datediff(day,R.ActualDate,T." + keyColumn + ")=0)");
            strSql.AppendLine("order by T." + keyColumn);
            // @Model goes first and the caller's parameters follow it; with no extra parameters
            // the array has length 1.
            SqlParameter[] all = new SqlParameter[parameters.Length + 1];
            all[0] = new SqlParameter("@Model", model);
            parameters.CopyTo(all, 1);
            return DbHelper.Query(strSql.ToString(), all).Tables[0];
        }

        /// <summary>
        /// 生日提醒（BirthDate 为下一个生日）
        /// </summary>
        public DataTable BirthDayRemindSel()
        {
            // This is the anniversary of the birth date in the current year; SQL Server's dateadd
            // moves Feb 29 to Feb 28 in non-leap years.
            string next = "dateadd(year,datediff(year,M.BirthDate,getdate()),M.BirthDate)";
            // Adds one more year when this year's anniversary is before today's midnight, so
            // BirthDate becomes the next birthday on or after today. Example: born 1990-03-10,
            // today 2024-05-01, so the anniversary 2024-03-10 is earlier and BirthDate becomes
            // 2025-03-10, while Birthday keeps the original.
            return RemindList("生日提醒", "BirthDate", false, "select " + MemberColumns + ",Birthday=M.BirthDate,BirthDate=dateadd(year,datediff(year,M.BirthDate,getdate())+(case when "
                + next + "<cast(convert(varchar(10),getdate(),120) as datetime) then 1 else 0 end),M.BirthDate) from Member M where M.state=1 and M.BirthDate is not null");
        }

        /// <summary>
        /// 预约提醒（未完成的预约）
        /// </summary>
        public DataTable ReserveRemindSel()
        {
            // Only unfinished reservations are listed; ReserveTime is both a shown column and the
            // window date.
            return RemindList("预约提醒", "ReserveTime", false, "select A.ReserveID," + MemberColumns + ",A.ReserveTime,A.ReserveItem from MemberReserve A inner join Member M on A.MemberID=M.MemberID where A.IsFinished=0");
        }

        /// <summary>
        /// 赠送到期提醒（尚有剩余的开卡赠品）
        /// </summary>
        public DataTable GivenRemindSel()
        {
            // Only presents with BalanceAmount above zero are listed, and ValidityDate is the key
            // column.
            return RemindList("赠送到期提醒", "ValidityDate", false, "select P.PresentID,P.CardNo," + MemberColumns + ",P.PresentProject,P.BalanceAmount,P.ValidityDate"
                + " from PresntService P inner join CardInfo C on P.CardNo=C.CardNo inner join Member M on C.MemberID=M.MemberID where P.BalanceAmount>0");
        }

        /// <summary>
        /// 保单到期提醒
        /// </summary>
        public DataTable DueGuaranteeSlip()
        {
            // The insurance expiry date is both shown and used as the key column.
            return RemindList("保单到期提醒", "CarInsureOverdue", false, "select I.CarID,I.CarNo," + MemberColumns + ",I.InsureType,I.CarInsureOverdue" + CarFrom);
        }

        /// <summary>
        /// 保修到期提醒
        /// </summary>
        public DataTable DueWarranty()
        {
            // Warranty is aliased to RepairDate because RemindList filters and sorts on that name.
            return RemindList("保修到期提醒", "RepairDate", false, "select I.CarID,I.CarNo," + MemberColumns + ",I.WarrantyCourse,RepairDate=I.Warranty" + CarFrom);
        }

        /// <summary>
        /// 考勤提醒：新入会的会员
        /// </summary>
        public DataTable Attendance()
        {
            // after is true, so members created within the last @Days days are listed.
            return RemindList("考勤提醒", "CreateDate", true, "select " + MemberColumns + ",M.CreateDate from Member M where M.state=1");
        }

        /// <summary>
        /// 保养提醒（cardNo 为空时为全部会员）
        /// </summary>
        public DataSet CarMaturity(string cardNo)
        {
            // The @CardNo='' test lets one statement serve both cases. A null or empty cardNo
            // lists every car, and otherwise only the cars of the member owning that card are
            // listed. The method returns the DataSet that holds the result table.
            return RemindList("保养提醒", "RemindDate", false, "select I.CarID,I.CarNo," + MemberColumns + ",I.LastMaintenanceDate1,I.LastMaintenance1,I.NextMaintenance,RemindDate=I.NextMaintenanceDate"
                + CarFrom + " where @CardNo='' or exists(select 1 from CardInfo C where C.MemberID=M.MemberID and C.CardNo=@CardNo)", new SqlParameter("@CardNo", cardNo ?? string.Empty)).DataSet;
        }

        /// <summary>
        /// 年检提醒
        /// </summary>
        public DataTable VehicleSpection()
        {
            // AnnualDate is aliased to VehicleInspection so it can serve as the key column.
            return RemindList("年检提醒", "VehicleInspection", false, "select I.CarID,I.CarNo," + MemberColumns + ",VehicleInspection=I.AnnualDate" + CarFrom);
        }

        /// <summary>
        /// 会员卡套餐到期提醒
        /// </summary>
        public DataTable DateOfPayment()
        {
            return RemindList("会员卡套餐到期提醒", "DateOfPayment", false, "select C.CardNo," + MemberColumns + ",C.DateOfPayment from CardInfo C inner join Member M on C.MemberID=M.MemberID");
        }

        /// <summary>
        /// 首保提醒：未保养过的车，提车日期加首保期（SysSeting FirstMaintenancePeriod，如 6月）
        /// </summary>
        public DataTable FirstMaintenance()
        {
            // The first service date is CarTakeDate plus the month count from SysSeting, after
            // stripping 月 and casting to int. For example, 6月 and a take date of 2024-01-15 give
            // 2024-07-15. If the setting row is absent, RemindDate is NULL and no car is listed.
            // Only cars with no last maintenance date qualify.
            return RemindList("首保提醒", "RemindDate", false, "select I.CarID,I.CarNo," + MemberColumns + ",I.CarTakeDate,RemindDate=dateadd(month,(select cast(replace(Value,N'月','') as int)"
                + " from SysSeting where KeyWord='FirstMaintenancePeriod'),I.CarTakeDate)" + CarFrom + " where I.LastMaintenanceDate1 is null");
        }

        /// <summary>
        /// 售后回访提醒：近日的消费
        /// </summary>
        public DataTable AfterReturn()
        {
            // after is true, so this lists bills not undone whose CreateDate falls within the last
            // @Days days.
            return RemindList("售后回访提醒", "ConsumeDate", true, "select B.BillNo,B.CardNo," + MemberColumns + ",B.ServiceType,B.DiscountPrice,ConsumeDate=B.CreateDate"
                + " from CardConsume B inner join CardInfo C on B.CardNo=C.CardNo inner join Member M on C.MemberID=M.MemberID where B.IsUndo=0");
        }

        /// <summary>
        /// 销售回访提醒：近日提车的会员
        /// </summary>
        public DataTable SalesReturn()
        {
            // after is true, so this lists cars taken within the last @Days days.
            return RemindList("销售回访提醒", "CarTakeDate", true, "select I.CarID,I.CarNo," + MemberColumns + ",I.CarTakeDate" + CarFrom);
        }

        /// <summary>
        /// 回访日期提醒：提醒记录中约定的第二、三次回访日期
        /// </summary>
        public DataTable VisitbackDate()
        {
            string from = " from RemindedRecord A inner join Member M on A.MemberID=M.MemberID";
            // union all stacks the second and third callback dates as separate rows, and the
            // column takes the name VisitbackDate from the first select. A record with both dates
            // set can appear twice.
            return RemindList("回访日期提醒", "VisitbackDate", false, "select A.Model,A.CarID," + MemberColumns + ",VisitbackDate=A.CallDate2" + from
                + " union all select A.Model,A.CarID," + MemberColumns + ",A.CallDate3" + from);
        }

        /// <summary>
        /// 驾驶证年审提醒
        /// </summary>
        public DataTable DrivingLicenseAnnualDate()
        {
            // The key is the member's driving-licence annual review date, and only active members
            // are included.
            return RemindList("驾驶证年审提醒", "DrivingLicenseAnnualDate", false, "select " + MemberColumns + ",M.DrivingLicenseAnnualDate from Member M where M.state=1");
        }

        /// <summary>
        /// 积分到期提醒：消费单上尚未用完的积分
        /// </summary>
        public DataTable IntegralLimitDate()
        {
            // Lists bills that are not undone and still have points remaining; integralPeriod is
            // aliased to the key column name.
            return RemindList("积分到期提醒", "IntegralLimitDate", false, "select B.BillNo,B.CardNo," + MemberColumns + ",B.IntegralRemain,IntegralLimitDate=B.integralPeriod"
                + " from CardConsume B inner join CardInfo C on B.CardNo=C.CardNo inner join Member M on C.MemberID=M.MemberID where B.IsUndo=0 and B.IntegralRemain>0");
        }

        /// <summary>
        /// 空串为 NULL
        /// </summary>
        private static object Value(string value)
        {
            // Null or empty text becomes DBNull, so optional dates and the car ID are stored as
            // NULL instead of as empty strings.
            return string.IsNullOrEmpty(value) ? (object)DBNull.Value : value;
        }

        /// <summary>
        /// 增加提醒记录（电话、短信及回访日期）
        /// </summary>
        public int SetRemindedRecord(string model, string memberID, string isAutomatic, string actualDate, bool isCall, bool isSms, string callDate, string smsDate, string callDate2, string callDate3, string carID)
        {
            StringBuilder strSql = new StringBuilder();
            // Records the call and SMS flags and the agreed follow-up dates; CallDate2 and
            // CallDate3 are what VisitbackDate lists later.
            strSql.AppendLine("insert into RemindedRecord(Model,MemberID,IsAutomatic,ActualDate,IsCall,IsSms,CallDate,SmsDate,CallDate2,CallDate3,CarID,Creator)");
            strSql.AppendLine("values(@Model,@MemberID,@IsAutomatic,@ActualDate,@IsCall,@IsSms,@CallDate,@SmsDate,@CallDate2,@CallDate3,@CarID,@Creator)");
            // Creator is the current user taken from CommonFunction.UserID.
            SqlParameter[] parameters = {
                new SqlParameter("@Model", model), new SqlParameter("@MemberID", memberID), new SqlParameter("@IsAutomatic", isAutomatic),
                new SqlParameter("@ActualDate", Value(actualDate)), new SqlParameter("@IsCall", isCall), new SqlParameter("@IsSms", isSms),
                new SqlParameter("@CallDate", Value(callDate)), new SqlParameter("@SmsDate", Value(smsDate)), new SqlParameter("@CallDate2", Value(callDate2)),
                new SqlParameter("@CallDate3", Value(callDate3)), new SqlParameter("@CarID", Value(carID)), new SqlParameter("@Creator", CommonFunction.UserID) };
            return DbHelper.ExecuteSql(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 增加提醒记录（带编码，如短信编号）
        /// </summary>
        public int SetRemindedRecord(string model, string memberID, string isAutomatic, string code, string actualDate)
        {
            StringBuilder strSql = new StringBuilder();
            // This overload stores a Code instead of the contact flags and dates; the columns it
            // leaves out get their table defaults.
            strSql.AppendLine("insert into RemindedRecord(Model,MemberID,IsAutomatic,Code,ActualDate,Creator)");
            strSql.AppendLine("values(@Model,@MemberID,@IsAutomatic,@Code,@ActualDate,@Creator)");
            SqlParameter[] parameters = {
                new SqlParameter("@Model", model), new SqlParameter("@MemberID", memberID), new SqlParameter("@IsAutomatic", isAutomatic),
                new SqlParameter("@Code", code), new SqlParameter("@ActualDate", Value(actualDate)), new SqlParameter("@Creator", CommonFunction.UserID) };
            return DbHelper.ExecuteSql(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 删除该会员此模块的提醒记录
        /// </summary>
        public int DelRemindedRecord(string model, string memberID)
        {
            // Removes all of the model's records for the member, whatever their dates, so every
            // suppressed reminder of that model for the member can show again.
            return DbHelper.ExecuteSql("delete from RemindedRecord where Model=@Model and MemberID=@MemberID", new SqlParameter("@Model", model), new SqlParameter("@MemberID", memberID));
        }

        /// <summary>
        /// 修改下次保养日期、里程及最近三次保养
        /// </summary>
        public int AlterNextMaintenanceDate(string memberID, DateTime nextMaintenanceDate, decimal nextMaintenance, object lastMaintenanceDate1, object lastMaintenance1, object lastMaintenanceDate2, object lastMaintenance2, object lastMaintenanceDate3, object lastMaintenance3)
        {
            StringBuilder strSql = new StringBuilder();
            // The update matches rows by MemberID, so a member with several cars gets the same
            // values on each; the object parameters accept DBNull.Value for missing history.
            strSql.AppendLine("update CarInfo set NextMaintenanceDate=@NextMaintenanceDate,NextMaintenance=@NextMaintenance,LastMaintenanceDate1=@LastMaintenanceDate1,LastMaintenance1=@LastMaintenance1,");
            strSql.AppendLine("LastMaintenanceDate2=@LastMaintenanceDate2,LastMaintenance2=@LastMaintenance2,LastMaintenanceDate3=@LastMaintenanceDate3,LastMaintenance3=@LastMaintenance3 where MemberID=@MemberID");
            SqlParameter[] parameters = {
                new SqlParameter("@MemberID", memberID), new SqlParameter("@NextMaintenanceDate", nextMaintenanceDate), new SqlParameter("@NextMaintenance", nextMaintenance),
                new SqlParameter("@LastMaintenanceDate1", lastMaintenanceDate1), new SqlParameter("@LastMaintenance1", lastMaintenance1),
                new SqlParameter("@LastMaintenanceDate2", lastMaintenanceDate2), new SqlParameter("@LastMaintenance2", lastMaintenance2),
                new SqlParameter("@LastMaintenanceDate3", lastMaintenanceDate3), new SqlParameter("@LastMaintenance3", lastMaintenance3) };
            return DbHelper.ExecuteSql(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 修改保单到期时间
        /// </summary>
        public int AlterCarInsureOverdue(string memberID, DateTime carInsureOverdue)
        {
            // Matches by MemberID, like the other CarInfo updates, so it sets the date on all of
            // the member's cars.
            return DbHelper.ExecuteSql("update CarInfo set CarInsureOverdue=@Date where MemberID=@MemberID", new SqlParameter("@Date", carInsureOverdue), new SqlParameter("@MemberID", memberID));
        }

        /// <summary>
        /// 修改年检到期时间
        /// </summary>
        public int AlterAnnualDate(string memberID, DateTime annualDate)
        {
            return DbHelper.ExecuteSql("update CarInfo set AnnualDate=@Date where MemberID=@MemberID", new SqlParameter("@Date", annualDate), new SqlParameter("@MemberID", memberID));
        }

        /// <summary>
        /// 得到短信模版内容（无此模版时为空串）
        /// </summary>
        public string GetSMSContent(string smsID)
        {
            // Convert.ToString turns a missing row or a NULL Content into an empty string.
            return Convert.ToString(DbHelper.ExecuteScalar("select Content from SmsTemplate where SmsID=@SmsID", new SqlParameter("@SmsID", smsID)));
        }

        /// <summary>
        /// 该会员在此模块、此实际日期的提醒中登记的预约（表0）与意见（表1）
        /// </summary>
        public DataSet GetMemberReserveAndOpinionByRemind(string model, string memberID, string actualDate)
        {
            // Both selects share this where clause and parameter set; the comparison is by
            // calendar day, so any time of day on actualDate matches.
            string where = " where L.Model=@Model and L.MemberID=@MemberID and datediff(day,L.ActualDate,@ActualDate)=0";
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select A.* from MemberReserve A inner join RemindRegister L on A.ReserveID=L.ReserveID" + where);
            strSql.AppendLine("select A.* from MemberOpinion A inner join RemindRegister L on A.OpinionID=L.OpinionID" + where);
            // The batch yields two tables in order: reservations first, then opinions.
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@Model", model), new SqlParameter("@MemberID", memberID), new SqlParameter("@ActualDate", actualDate));
        }

        /// <summary>
        /// 查询车辆信息（含车主）
        /// </summary>
        public DataTable GetCarInfo()
        {
            // Uses the same join as the vehicle reminders but returns every CarInfo column.
            return DbHelper.Query("select I.*,MemberName=M.FirstName,M.Mobile" + CarFrom).Tables[0];
        }
    }
}
