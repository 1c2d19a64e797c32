/*
 * Tests the reminder queries and related business classes against the DbTestBase database. Most
 * tests seed one member inside a reminder window and one outside it, using dates relative to the
 * server clock through getdate(), and then compare the MemberIDs a Remind query returns. Ids keeps
 * row order, so comparing arrays also checks the order of the results. Other tests cover reminded
 * records that hide members from a list, reservation and opinion lookups by reminder, maintenance
 * dates revised from mileage, reservations, activity invite lists, violations and SMS text, and
 * database backup and clearing.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using DevExpress.XtraGrid.Views.Grid;
using Member.MemberBLL;
using Xunit;
using ActivityModel = Member.MemberModel.MemberActivity;
using ReserveModel = Member.MemberModel.MemberReserve;

namespace Member.Tests
{
    /// <summary>
    /// 提醒、提醒意见、保养日期修正、预约、活动、违章、备份与清除
    /// </summary>
    public class RemindersTests : DbTestBase
    {
        /// <summary>
        /// 新会员（可带一张卡与一辆车），返回会员编号
        /// </summary>
        private static int NewMember(string name, string cardNo = null, string carNo = null)
        {
            // Every member gets mobile '139' and OID 1. The new id is read back as the highest
            // MemberID, and any card is given type code 1.
            Sql("insert into Member(FirstName,Mobile,OID) values('" + name + "','139',1)");
            int id = Convert.ToInt32(Scalar("select max(MemberID) from Member"));
            if (cardNo != null)
                Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID) values('" + cardNo + "'," + id + ",1,1)");
            if (carNo != null)
                Sql("insert into CarInfo(MemberID,CarNo) values(" + id + ",'" + carNo + "')");
            return id;
        }

        private static int[] Ids(DataTable dt)
        {
            // Keeps the table's row order, so comparisons with Assert.Equal also check ordering.
            int[] ids = new int[dt.Rows.Count];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = Convert.ToInt32(dt.Rows[i]["MemberID"]);
            return ids;
        }

        [Fact]
        public void Remind_BirthdayWindowAndRemindedRecord()
        {
            int near = NewMember("近");
            int far = NewMember("远");
            // Birthdays thirty years back fall 3 days and 20 days ahead this year. Only the 3-day
            // one is inside the window.
            Sql("update Member set BirthDate=dateadd(year,-30,dateadd(day,3,getdate())) where MemberID=" + near);
            Sql("update Member set BirthDate=dateadd(year,-30,dateadd(day,20,getdate())) where MemberID=" + far);
            Remind bll = new Remind();
            DataTable dt = bll.BirthDayRemindSel();
            Assert.Equal(new[] { near }, Ids(dt));
            // KeyColumn maps a reminder name to the result column holding the date it is due, here
            // this year's birthday, today + 3.
            Assert.Equal(DateTime.Today.AddDays(3), Convert.ToDateTime(dt.Rows[0][bll.KeyColumn("生日提醒")]).Date);

            string actual = dt.Rows[0]["BirthDate"].ToString();
            // Recording the reminder with the member's actual BirthDate hides them from the list,
            // and deleting the record brings them back.
            Assert.Equal(1, bll.SetRemindedRecord("生日提醒", near.ToString(), "0", "SMS01", actual));
            Assert.Empty(bll.BirthDayRemindSel().Rows);
            Assert.Equal(1, bll.DelRemindedRecord("生日提醒", near.ToString()));
            Assert.Single(bll.BirthDayRemindSel().Rows);
        }

        [Fact]
        public void Remind_CarDatesWithinWindowAndAlter()
        {
            int near = NewMember("近", "RC1", "京A1");
            int far = NewMember("远", "RC2", "京A2");
            // Near's insurance, inspection and warranty are due in 10 days and maintenance in 3.
            // Far's are 60 days, already 1 day past for inspection, and 9 days for maintenance,
            // and none of them fall in the windows.
            Sql("update CarInfo set CarInsureOverdue=dateadd(day,10,getdate()),AnnualDate=dateadd(day,10,getdate()),Warranty=dateadd(day,10,getdate()),NextMaintenanceDate=dateadd(day,3,getdate()) where MemberID=" + near);
            Sql("update CarInfo set CarInsureOverdue=dateadd(day,60,getdate()),AnnualDate=dateadd(day,-1,getdate()),Warranty=dateadd(day,60,getdate()),NextMaintenanceDate=dateadd(day,9,getdate()) where MemberID=" + far);
            Remind bll = new Remind();
            Assert.Equal(new[] { near }, Ids(bll.DueGuaranteeSlip()));
            Assert.Equal(new[] { near }, Ids(bll.VehicleSpection()));
            Assert.Equal(new[] { near }, Ids(bll.DueWarranty()));
            // CarMaturity takes a card number filter, where "" means all cards. RC2 gives nothing
            // while its maintenance is 9 days out.
            Assert.Equal(new[] { near }, Ids(bll.CarMaturity("").Tables[0]));
            Assert.Empty(bll.CarMaturity("RC2").Tables[0].Rows);

            // The Alter methods take the member id as a string and report one row changed.
            Assert.Equal(1, bll.AlterCarInsureOverdue(far.ToString(), DateTime.Today.AddDays(5)));
            Assert.Equal(1, bll.AlterAnnualDate(far.ToString(), DateTime.Today.AddDays(1)));
            // Sets the next maintenance to today + 2 at 15000, and the last maintenance to today
            // at 10000.
            Assert.Equal(1, bll.AlterNextMaintenanceDate(far.ToString(), DateTime.Today.AddDays(2), 15000m, DateTime.Today, 10000m, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value));
            // Far now comes first: its new dates, +5 and +1, are earlier than near's +10, so
            // results are expected soonest first.
            Assert.Equal(new[] { far, near }, Ids(bll.DueGuaranteeSlip()));
            Assert.Equal(new[] { far, near }, Ids(bll.VehicleSpection()));
            DataTable car = bll.CarMaturity("RC2").Tables[0];
            Assert.Equal(15000m, car.Rows[0]["NextMaintenance"]);
            Assert.Equal(DateTime.Today, car.Rows[0]["LastMaintenanceDate1"]);
            Assert.Equal(2, bll.GetCarInfo().Rows.Count);
            // Deleting a member removes them from the reminder lists.
            new CustomerInfo().Delete(near);
            Assert.Equal(new[] { far }, Ids(bll.DueGuaranteeSlip()));
        }

        [Fact]
        public void Remind_ReserveGivenPaymentPointsLicence()
        {
            int a = NewMember("甲", "RG1");
            int b = NewMember("乙", "RG2");
            // A reservation in 1 hour is due and one in 5 days is not.
            Sql("insert into MemberReserve(MemberID,ReserveTime) values(" + a + ",dateadd(hour,1,getdate()))");
            Sql("insert into MemberReserve(MemberID,ReserveTime) values(" + b + ",dateadd(day,5,getdate()))");
            // Both gifts expire in 10 days, but only RG1 has a balance left (1 of 3), so only a is
            // reminded.
            Sql("insert into PresntService(CardNo,PresentProject,PresentAmount,BalanceAmount,ValidityDate) values('RG1','洗车',3,1,dateadd(day,10,getdate()))");
            Sql("insert into PresntService(CardNo,PresentProject,PresentAmount,BalanceAmount,ValidityDate) values('RG2','洗车',3,0,dateadd(day,10,getdate()))");
            // Payment is due in 20 days for RG1 and 40 for RG2. Only the 20-day one is in the
            // window.
            Sql("update CardInfo set DateOfPayment=dateadd(day,case CardNo when 'RG1' then 20 else 40 end,getdate())");
            // RG2's points expire in 15 days and RG1's in 45, so only b is listed. b's licence is
            // also due in 29 days.
            Sql("insert into CardConsume(BillNo,CardNo,IntegralRemain,integralPeriod) values('B1','RG2',50,dateadd(day,15,getdate()))");
            Sql("insert into CardConsume(BillNo,CardNo,IntegralRemain,integralPeriod) values('B2','RG1',50,dateadd(day,45,getdate()))");
            Sql("update Member set DrivingLicenseAnnualDate=dateadd(day,29,getdate()) where MemberID=" + b);
            Remind bll = new Remind();
            Assert.Equal(new[] { a }, Ids(bll.ReserveRemindSel()));
            Assert.Equal(new[] { a }, Ids(bll.GivenRemindSel()));
            Assert.Equal(new[] { a }, Ids(bll.DateOfPayment()));
            Assert.Equal(new[] { b }, Ids(bll.IntegralLimitDate()));
            Assert.Equal(new[] { b }, Ids(bll.DrivingLicenseAnnualDate()));
            // Deleting a empties the three lists where only a appeared.
            new CustomerInfo().Delete(a);
            Assert.Empty(bll.ReserveRemindSel().Rows);
            Assert.Empty(bll.GivenRemindSel().Rows);
            Assert.Empty(bll.DateOfPayment().Rows);
        }

        [Fact]
        public void Remind_AfterEventsAndFirstMaintenance()
        {
            int a = NewMember("甲", "RA1", "京B1");
            int b = NewMember("乙", "RA2", "京B2");
            // b joined 30 days ago. The visits were 2 days ago for a and 5 days ago for b. a took
            // its car yesterday, and b took its car six months ago less three days.
            Sql("update Member set CreateDate=dateadd(day,-30,getdate()) where MemberID=" + b);
            Sql("insert into CardConsume(BillNo,CardNo,CreateDate) values('B1','RA1',dateadd(day,-2,getdate()))");
            Sql("insert into CardConsume(BillNo,CardNo,CreateDate) values('B2','RA2',dateadd(day,-5,getdate()))");
            Sql("update CarInfo set CarTakeDate=dateadd(day,-1,getdate()) where MemberID=" + a);
            Sql("update CarInfo set CarTakeDate=dateadd(day,3,dateadd(month,-6,getdate())) where MemberID=" + b);
            Remind bll = new Remind();
            Assert.Equal(new[] { a }, Ids(bll.Attendance()));
            Assert.Equal(new[] { a }, Ids(bll.AfterReturn()));
            Assert.Equal(new[] { a }, Ids(bll.SalesReturn()));
            // Only b, close to six months after taking its car with no maintenance on record,
            // needs a first maintenance.
            Assert.Equal(new[] { b }, Ids(bll.FirstMaintenance()));
            // Once a maintenance date is recorded, b drops off the list.
            Sql("update CarInfo set LastMaintenanceDate1=getdate() where MemberID=" + b);
            Assert.Empty(bll.FirstMaintenance().Rows);
        }

        [Fact]
        public void Remind_CallRecordGivesVisitbackDate()
        {
            int a = NewMember("甲");
            Remind bll = new Remind();
            string tomorrow = DateTime.Today.AddDays(1).ToString();
            // This overload records a call without an SMS and with no car. Tomorrow is the only
            // future date passed, and VisitbackDate then lists the member under Model 保养提醒.
            Assert.Equal(1, bll.SetRemindedRecord("保养提醒", a.ToString(), "0", DateTime.Today.ToShortDateString(), true, false, DateTime.Now.ToString(), "", tomorrow, "", ""));
            Assert.Equal(1, Convert.ToInt32(Scalar("select count(1) from RemindedRecord where IsCall=1 and SmsDate is null and CarID is null")));
            DataTable dt = bll.VisitbackDate();
            Assert.Equal(new[] { a }, Ids(dt));
            Assert.Equal("保养提醒", dt.Rows[0]["Model"]);
        }

        [Fact]
        public void Remind_SmsContentAndKeyColumn()
        {
            Remind bll = new Remind();
            // The template holds placeholders such as [会员姓名]. An unknown reminder name gives an
            // empty string, and so does KeyColumn for an unknown name.
            Assert.StartsWith("尊敬的[会员姓名]", bll.GetSMSContent("违章提醒"));
            Assert.Equal("", bll.GetSMSContent("无"));
            Assert.Equal("CarInsureOverdue", bll.KeyColumn("保单到期提醒"));
            Assert.Equal("", bll.KeyColumn("其他"));
        }

        [Fact]
        public void RemindOpinionAndReserve_ByRemind()
        {
            int a = NewMember("甲");
            Sql("insert into MemberOpinion(MemberID,Opinion) values(" + a + ",'等太久')");
            // ReserveInsert returns the new reservation id, which RemindReserve then links to the
            // reminder.
            int reserveID = new MemberReserve().ReserveInsert(new ReserveModel { MemberID = a, ReserveTime = DateTime.Now.AddDays(2), ReserveItem = "保养" });
            DateTime actual = DateTime.Today.AddDays(3);
            // The opinion and the reservation are both tied to the reminder name, the member and
            // the actual date.
            new RemindOpinion().AddRemindOpinion("1", "保养提醒", a.ToString(), actual);
            new MemberReserve().RemindReserve("保养提醒", a.ToString(), actual.ToShortDateString(), reserveID.ToString());

            // Returns two tables: reservations first, then opinions.
            DataSet ds = new Remind().GetMemberReserveAndOpinionByRemind("保养提醒", a.ToString(), actual.ToString());
            Assert.Equal("保养", ds.Tables[0].Rows[0]["ReserveItem"]);
            Assert.Equal("等太久", ds.Tables[1].Rows[0]["Opinion"]);
            // Asking with a different actual date finds no opinion.
            Assert.Empty(new Remind().GetMemberReserveAndOpinionByRemind("保养提醒", a.ToString(), DateTime.Today.ToString()).Tables[1].Rows);
        }

        [Fact]
        public void Revise_MaintenanceDateFromMileage()
        {
            int a = NewMember("甲", null, "京C1");
            Revise bll = new Revise();
            // The first call is rejected as bad mileage. A start date of today is rejected as
            // already revised today.
            Assert.Equal("填写的行使里程有误！", bll.ReviseMaintenanceDate(DateTime.Today.AddDays(-10), 10000, 15000, 5000, DateTime.Today, a.ToString(), "保养提醒"));
            Assert.Equal("今天已做修正！", bll.ReviseMaintenanceDate(DateTime.Today, 12000, 15000, 5000, DateTime.Today, a.ToString(), "保养提醒"));
            // 10 天行驶 2000 公里，每天 200，5000 公里还需 25 天
            Assert.Equal("修正完成！", bll.ReviseMaintenanceDate(DateTime.Today.AddDays(-10), 12000, 15000, 5000, DateTime.Today, a.ToString(), "保养提醒"));
            // The 25 days are counted from the start date ten days ago, landing on today + 15.
            Assert.Equal(DateTime.Today.AddDays(15), Convert.ToDateTime(Scalar("select NextMaintenanceDate from CarInfo where MemberID=" + a)));
            // Exactly one record is expected, so neither rejected call writes one.
            Assert.Equal(1, Convert.ToInt32(Scalar("select count(1) from RemindedRecord where Model='保养提醒' and Creator='admin'")));
        }

        [Fact]
        public void MemberReserve_InsertUpdateSelectDelete()
        {
            int a = NewMember("甲", "MR1");
            Sql("insert into ServiceItem(ItemCode,ItemName) values('01','保养')");
            MemberReserve bll = new MemberReserve();
            int id = bll.ReserveInsert(new ReserveModel { MemberID = a, ReserveTime = DateTime.Now.AddDays(1), ReserveItem = "保养" });
            Assert.Equal("保养", bll.ReserveSel(id).Rows[0]["ReserveItem"]);
            Assert.Single(bll.ReserveUndoSel().Rows);
            // A reservation for tomorrow is open (IsMemberReserve) but not current (IsReserve).
            // Moving it to now makes IsReserve true.
            Assert.False(bll.IsReserve("MR1"));
            Assert.True(bll.IsMemberReserve("MR1"));

            Assert.Equal(1, bll.ReserveUpdate(new ReserveModel { ReserveID = id, MemberID = a, ReserveTime = DateTime.Now, ReserveItem = "洗车" }));
            Assert.True(bll.IsReserve("MR1"));
            Assert.Equal("洗车", bll.GetMemberReserve("MR1").Tables[0].Rows[0]["ReserveItem"]);
            // ReserveItem lists the ServiceItem rows.
            Assert.Equal("保养", bll.ReserveItem().Rows[0]["ItemName"]);
            // Marking the reservation finished removes it from the undone list and from
            // IsMemberReserve.
            Assert.Equal(1, bll.ReserveUpdate(new ReserveModel { ReserveID = id, MemberID = a, ReserveTime = DateTime.Now, IsFinished = true }));
            Assert.Empty(bll.ReserveUndoSel().Rows);
            Assert.False(bll.IsMemberReserve("MR1"));

            Assert.Equal(1, bll.ReserveDelete(id));
            // ReserveSel(0) is expected to be empty once the only reservation is deleted.
            Assert.Empty(bll.ReserveSel(0).Rows);
        }

        [Fact]
        public void MemberReserve_IsReserveIntegralWithinTimeDifference()
        {
            int a = NewMember("甲", "MI1");
            MemberReserve bll = new MemberReserve();
            int id = bll.ReserveInsert(new ReserveModel { MemberID = a, ReserveTime = DateTime.Now.AddMinutes(10) });
            // A reservation 10 minutes away earns reservation points only after both settings are
            // 1.
            Assert.False(bll.IsReserveIntegral("MI1"));
            Sql("update SysSeting set Value='1' where KeyWord in ('AccordingToReserve','PrintVoucherInMApplication')");
            Assert.True(bll.IsReserveIntegral("MI1"));
            // A second reservation a week ahead leaves the result unchanged.
            bll.ReserveInsert(new ReserveModel { MemberID = a, ReserveTime = DateTime.Now.AddDays(7) });
            Assert.True(bll.IsReserveIntegral("MI1"));
            // A reservation 2 hours in the past no longer counts. Neither does a current one whose
            // ReserviceState is 1.
            Sql("update MemberReserve set ReserveTime=dateadd(hour,-2,getdate())");
            Assert.False(bll.IsReserveIntegral("MI1"));
            Sql("update MemberReserve set ReserveTime=getdate(),ReserviceState=1");
            Assert.False(bll.IsReserveIntegral("MI1"));
        }

        [Fact]
        public void MemberActivity_InviteListInsertUpdateDelete()
        {
            int a = NewMember("甲", "MA1");
            int b = NewMember("乙", "MA2");
            Sql("insert into MemberGroup(GroupName) values('金卡')");
            // Builds an invite list shaped like the selection grid.
            DataTable list = new DataTable();
            list.Columns.Add("CardNo"); list.Columns.Add("MemberName"); list.Columns.Add("Selected", typeof(bool));
            list.Columns.Add("IsParticipate", typeof(bool)); list.Columns.Add("MemberID", typeof(int));
            list.Rows.Add("MA1", "甲", true, true, a);
            // The table is attached to a DataSet and its changes are accepted, so the seeded row
            // starts Unchanged and later edits show as Added, Modified or Deleted.
            new DataSet().Tables.Add(list);
            list.AcceptChanges();

            MemberActivity bll = new MemberActivity();
            ActivityModel model = new ActivityModel { ActivityName = "自驾游", ActivityDate = DateTime.Today, TeachingMaterialFee = 50m };
            // The insert returns the new ActivityID, which is stored back on the model for the
            // updates.
            model.ActivityID = bll.MemberActivityInsert(model, list);
            Assert.Equal("自驾游", bll.MemberActivitySel(model.ActivityID).Rows[0]["ActivityName"]);
            Assert.Equal("金卡", bll.MemberGroup().Rows[0]["GroupName"]);
            Assert.Equal(a, Convert.ToInt32(bll.GetInviteList(model.ActivityID.ToString()).Rows[0]["MemberID"]));

            // b is added and a's Selected is cleared. The update still leaves two invitees, and
            // the 50 fee for each gives a total of 100.
            list.Rows.Add("MA2", "乙", true, true, b);
            list.Rows[0]["Selected"] = false;
            model.ActivityName = "秋季自驾游";
            Assert.Equal(1, bll.MemberActivityUpdate(model, list, 1));
            Assert.Equal(2, bll.GetInviteList(model.ActivityID.ToString()).Rows.Count);
            Assert.Equal(100m, bll.GetTeachingMaterialFee("A.ActivityName='秋季自驾游'").Rows[0]["报名费合计"]);

            // Sets the SMS-invite flag and inviter for member b only.
            bll.SetInviteState(model.ActivityID.ToString(), true, DateTime.Now.ToString(), "小王", false, "", "", b.ToString());
            DataRow row = bll.GetInviteList(model.ActivityID.ToString()).Select("MemberID=" + b)[0];
            Assert.True((bool)row["短信邀请"]);
            Assert.Equal("小王", row["短信邀请人"]);

            // Deleting a's row and updating leaves only b. The ActivityListTemporary table is
            // expected to be empty afterwards.
            list.Rows[0].Delete();
            Assert.Equal(1, bll.MemberActivityUpdate(model, list, 2));
            Assert.Equal(new[] { b }, Ids(bll.GetInviteList(model.ActivityID.ToString())));
            Assert.Equal(0, Convert.ToInt32(Scalar("select count(1) from ActivityListTemporary")));

            // Deleting the activity also removes its invite rows.
            Assert.True(bll.MemberActivityDel(model.ActivityID) > 0);
            Assert.Empty(bll.MemberActivitySel(0).Rows);
            Assert.Empty(bll.GetInviteList(model.ActivityID.ToString()).Rows);
        }

        [Fact]
        public void BreakTheRules_ListMessageAndRemark()
        {
            // The member gets card BR1 and car 京D1 from NewMember, plus a second card BR2 here.
            // The list still has two rows, one for each violation.
            Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID) values('BR2'," + NewMember("甲", "BR1", "京D1") + ",1,1)");
            Sql("insert into BreakTheRules(CarNo,IllegalDate,Place,Fine,Points) values('京D1',getdate(),'长安街',200,3)");
            Sql("insert into BreakTheRules(CarNo,IllegalDate,Place,CreateDate) values('京D2',getdate(),'二环',dateadd(day,-10,getdate()))");
            BreakTheRules bll = new BreakTheRules();
            Assert.Equal(2, bll.GetBreakTheRulesList().Rows.Count);
            // Both violations happened today, but 京D2 was created 10 days ago. The range keeps
            // only 京D1, so it filters on CreateDate.
            DataTable dt = bll.GetBreakTheRulesList(DateTime.Today.AddDays(-1), DateTime.Today);
            Assert.Single(dt.Rows);
            Assert.Equal("BR1", dt.Rows[0]["CardNo"]);

            // GetMessageContent reads the grid's columns, putting captions into items and field
            // names into columns. content gets a template containing [违章地点].
            dt.Columns["MemberName"].Caption = "会员姓名";
            dt.Columns["CarNo"].Caption = "车牌号码";
            GridView gv = new GridView { DataSource = dt };
            ArrayList items = new ArrayList(), columns = new ArrayList();
            string content = null;
            bll.GetMessageContent(ref items, ref columns, ref content, gv);
            Assert.Contains("[违章地点]", content);
            Assert.Equal(new object[] { "会员姓名", "车牌号码" }, items.ToArray());
            Assert.Equal(new object[] { "MemberName", "CarNo" }, columns.ToArray());

            // Only the rows passed in are marked as sent, so 京D2's remark stays null.
            bll.SetSendMessageRemark(dt.Select());
            Assert.StartsWith("已发短信", bll.GetBreakTheRulesList().Select("CarNo='京D1'")[0]["SendMessageRemark"].ToString());
            Assert.Equal(DBNull.Value, bll.GetBreakTheRulesList().Select("CarNo='京D2'")[0]["SendMessageRemark"]);
        }

        [Fact]
        public void ClearData_Backup()
        {
            // A unique temp path keeps runs apart, and the file is deleted after its size is
            // checked.
            string path = Path.Combine(Path.GetTempPath(), "member-backup-" + Guid.NewGuid().ToString("N") + ".bak");
            // BackupDatabase returns "0" on success, as do the ClearData methods below.
            Assert.Equal("0", new ClearData().BackupDatabase(path, "Member"));
            Assert.True(new FileInfo(path).Length > 0);
            File.Delete(path);
        }

        [Fact]
        public void ClearData_OperateCardsAndCustomers()
        {
            int a = NewMember("甲", "CD1");
            // Fills every counter so the reset to initial values can be seen.
            Sql("update CardInfo set IniIntegral=10,SumIntegral=80,BalanceIntegral=50,SumInMoney=500,BalanceMoney=300,SumGiven=20,BalanceGiven=5,DateOfPayment=getdate()");
            Sql("insert into CardInMoney(CardNo,InMoney) values('CD1',500)");
            Sql("insert into MemberReserve(MemberID,ReserveTime) values(" + a + ",getdate())");
            Sql("insert into RemindedRecord(Model,MemberID) values('生日提醒'," + a + ")");
            ClearData bll = new ClearData();
            // Removes deposits, reservations and reminded records. It resets both point fields to
            // IniIntegral (10), zeroes money and gifts, and clears DateOfPayment, but leaves the
            // card itself.
            Assert.Equal("0", bll.ClearCustomerOperate());
            Assert.Equal(0, Convert.ToInt32(Scalar("select (select count(1) from CardInMoney)+(select count(1) from MemberReserve)+(select count(1) from RemindedRecord)")));
            DataRow card = Member.Common.DbHelper.Query("select * from CardInfo").Tables[0].Rows[0];
            Assert.Equal(new object[] { 10m, 10m, 0m, 0m, 0m, 0m, DBNull.Value }, new[] { card["SumIntegral"], card["BalanceIntegral"], card["SumInMoney"], card["BalanceMoney"], card["SumGiven"], card["BalanceGiven"], card["DateOfPayment"] });

            // After the operations are cleared, cards and then members can be removed.
            Assert.Equal("0", bll.ClearCardInfo());
            Assert.Equal(0, Convert.ToInt32(Scalar("select count(1) from CardInfo")));
            Assert.Equal("0", bll.ClearCustomerInfo());
            Assert.Equal(0, Convert.ToInt32(Scalar("select count(1) from Member")));
        }
    }
}
