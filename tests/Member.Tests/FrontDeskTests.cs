/*
 * Exercises the front-desk business classes against a database prepared by DbTestBase. The areas
 * covered are opening-gift records with approval and consume rules, batch gifts, vehicle
 * reception, the SA front-desk lookup, maintenance bills, cashier hand-over, goods storage and
 * wine storage. Most tests start from MemberWithCard and add further rows by raw SQL, then compare
 * what each class writes or answers with values read back through Scalar or Dec. The fixed ids in
 * that SQL, such as member 1, reserve 1 and reception 1, assume each test starts from emptied
 * tables. The maintenance theory reruns its checks with connection type "1" and "2".
 */
using System;
using System.Collections;
using System.Data;
using Member.Common;
using Member.MemberBLL;
using Xunit;

namespace Member.Tests
{
    /// <summary>
    /// 开卡赠送、批量赠送、接车、前台查询、保修单、交班、物品寄存、存酒
    /// </summary>
    public class FrontDeskTests : DbTestBase
    {
        /// <summary>
        /// 会员 1（手机 139001）持卡 C1（卡类型 1），积分 100
        /// </summary>
        private static void MemberWithCard()
        {
            // Card type 1, member 1 and card C1000001 are created in this order so the fixed ids
            // in the CardInfo insert match the identity values.
            Sql("insert into CardType(CardTypeName,CardLevel) values('金卡','A')");
            Sql("insert into Member(FirstName,LastName,Mobile,OID) values('张','三','139001',1)");
            Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID,SumIntegral,BalanceIntegral) values('C1000001',1,1,1,100,100)");
        }

        /// <summary>
        /// Reads a single value by SQL and converts it, so the balance checks can compare against
        /// decimal literals.
        /// </summary>
        private static decimal Dec(string sql)
        {
            return Convert.ToDecimal(Scalar(sql));
        }

        [Fact]
        public void IniPresent_AddUpdateListDelete()
        {
            MemberWithCard();
            IniPresent bll = new IniPresent();
            Member.MemberModel.IniPresent model = new Member.MemberModel.IniPresent { MemberID = 1, CardNo = "C1000001", CardTypeCode = 1, IntroCardNo = "C0009", GivenMoney = 300m, PresentContent = "洗车3次" };
            // Add answers a DataSet holding the saved row; its balance of given money starts equal
            // to GivenMoney, 300.
            DataRow row = bll.Add(model).Tables[0].Rows[0];
            Assert.Equal(300m, row["BalanceGivenMoney"]);
            model.ID = Convert.ToInt32(row["ID"]);

            // Simulates 50 of the given money already spent, leaving balance 250.
            Sql("update IniPresent set BalanceGivenMoney=250 where ID=" + model.ID);
            model.GivenMoney = 400m;
            Assert.True(bll.Update(model));
            // Raising GivenMoney from 300 to 400 moves the balance by the same 100, 250 + 100 =
            // 350, so spent money is kept.
            Assert.Equal(350m, bll.GetIniGinvenMonye(1).Rows[0]["BalanceGivenMoney"]);
            Assert.Equal("C0009", bll.SelectIntroCardNo(model.ID.ToString()));
            Assert.Equal("张三", bll.GetIniPresentList(1).Tables[0].Rows[0]["MemberName"]);
            // The date-range overload also filters by its third argument: 1 finds today's record
            // and 2 finds none; a past range with 0 is empty.
            Assert.Single(bll.GetIniPresentList(DateTime.Today, DateTime.Today.AddDays(1), 1).Tables[0].Rows);
            Assert.Empty(bll.GetIniPresentList(DateTime.Today, DateTime.Today.AddDays(1), 2).Tables[0].Rows);
            Assert.Empty(bll.GetIniPresentList(DateTime.Today.AddDays(-9), DateTime.Today.AddDays(-1), 0).Tables[0].Rows);

            Assert.Equal("成功", bll.DelIniPresent(model.ID.ToString()));
            Assert.Empty(bll.GetIniPresentList().Tables[0].Rows);
            // Deleting again answers "记录不存在" rather than "成功", so a missing id is reported as
            // text.
            Assert.Equal("记录不存在", bll.DelIniPresent(model.ID.ToString()));
        }

        [Fact]
        public void IniPresent_AutographApproveAndConsumeItems()
        {
            MemberWithCard();
            IniPresent bll = new IniPresent();
            string id = bll.Add(new Member.MemberModel.IniPresent { MemberID = 1, CardNo = "C1000001", GivenMoney = 100m }).Tables[0].Rows[0]["ID"].ToString();

            Assert.Equal("成功", bll.AddAutograph(id, "FinanceDepartment", "王会计"));
            Assert.Equal("成功", bll.AddAutograph(id, "MarketingDepartment", "李经理"));
            // Cancelling the marketing signature clears that column to DBNull while the finance
            // signature stays.
            Assert.Equal("成功", bll.CancelAutograph(id, "MarketingDepartment"));
            Assert.Equal("成功", bll.ExamineAndApprove(id, "已审批"));
            DataRow row = bll.GetIniPresentList("A.ID=" + id).Tables[0].Rows[0];
            Assert.Equal("王会计", row["FinanceDepartment"]);
            Assert.Equal(DBNull.Value, row["MarketingDepartment"]);
            Assert.Equal("已审批", row["Status"]);
            // Four approval requirement rows are expected from the seeded data.
            Assert.Equal(4, bll.GetExamineAndApproveRequire().Rows.Count);

            // 同一组合的同一消费项目再写时替换原设置
            DataTable items = bll.GetConsumeItem();
            // Rows are added as consume item, use type 1, use type 2 and the combination key
            // "Default".
            items.Rows.Add("维修", "10/100", DBNull.Value, "Default");
            items.Rows.Add("保养", DBNull.Value, 50m, "Default");
            bll.AddConsumeItem(items);
            items.Rows[0]["UseType1"] = "20/100";
            bll.AddConsumeItem(items);
            items = bll.GetConsumeItem();
            Assert.Equal(2, items.Rows.Count);
            Assert.Equal("20/100", items.Select("ConsumeItem='维修'")[0]["UseType1"]);
            Assert.Equal(50m, items.Select("ConsumeItem='保养'")[0]["UseType2"]);
        }

        [Fact]
        public void BatchPresent_GivesPointsGivenMoneyAndPresents()
        {
            MemberWithCard();
            Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID) values('C1000002',1,1,1)");
            BatchPresent bll = new BatchPresent();
            ArrayList cards = new ArrayList { "C1000001", "C1000002" };
            // AddBatchPresent answers the batch id as a string, parsed below for the detail query.
            string points = bll.AddBatchPresent(new Member.MemberModel.BatchPresent { GivenType = "积分", GivenValue = 50m }, cards);
            bll.AddBatchPresent(new Member.MemberModel.BatchPresent { GivenType = "赠送金", GivenValue = 20m }, cards);
            string wash = bll.AddBatchPresent(new Member.MemberModel.BatchPresent { GivenType = "服务项目", GivenValue = 3m, PresentProject = "洗车" }, new ArrayList { "C1000002" });

            // Points go to both cards: C1000001 rises 100 + 50 = 150, and C1000002, seeded without
            // points, reaches 50.
            Assert.Equal(150m, Dec("select BalanceIntegral from CardInfo where CardNo='C1000001'"));
            Assert.Equal(50m, Dec("select SumIntegral from CardInfo where CardNo='C1000002'"));
            Assert.Equal(20m, Dec("select BalanceGiven from CardInfo where CardNo='C1000002'"));
            // A service item gift creates a PresntService row only for the listed card, so
            // C1000001 has none.
            Assert.Equal(3m, Dec("select BalanceAmount from PresntService where CardNo='C1000002' and PresentProject='洗车'"));
            Assert.Equal(0m, Dec("select count(1) from PresntService where CardNo='C1000001'"));

            Assert.Equal(3, bll.GetBatchPresentList("").Tables[0].Rows.Count);
            // Each batch is one list row, and CardCount counts its cards: 2 for the points batch.
            Assert.Equal(2, bll.GetBatchPresentList("GivenType='积分'").Tables[0].Rows[0]["CardCount"]);
            DataTable detail = bll.GetBatchPresentDetail(int.Parse(points), "积分").Tables[0];
            Assert.Equal(2, detail.Rows.Count);
            Assert.Equal("张三", detail.Rows[0]["MemberName"]);
            // The detail's Balance is the card's current balance (150), not the amount given by
            // the batch.
            Assert.Equal(150m, Convert.ToDecimal(detail.Rows[0]["Balance"]));
            Assert.Equal(3m, Convert.ToDecimal(bll.GetBatchPresentDetail(int.Parse(wash), "服务项目").Tables[0].Rows[0]["Balance"]));
        }

        [Fact]
        public void Reception_AddWithReserveIntegral_ListAndCancel()
        {
            MemberWithCard();
            Sql("insert into CarInfo(CarID,MemberID,CarNo,CarVinNo) values('6F9619FF-8B86-D011-B42D-00C04FC964FF',1,'京A12345','VIN1')");
            Sql("insert into MemberReserve(MemberID,ReserveTime) values(1,getdate())");
            Reception bll = new Reception();
            Member.MemberModel.Reception model = new Member.MemberModel.Reception { CardNo = "C1000001", ServiceType = "保养", CurrentCourse = 12000m, SA = "小王", CarID = new Guid("6F9619FF-8B86-D011-B42D-00C04FC964FF") };

            // With the reserve flag true, the 10 reserve points are added to the card (100 + 10 =
            // 110), logged as a points detail and an integral adjust, and the reserve is marked
            // state 1.
            Assert.Equal("成功", bll.AddReception(model, true, 10, 1));
            Assert.Equal(110m, Dec("select BalanceIntegral from CardInfo where CardNo='C1000001'"));
            Assert.Equal(110m, Dec("select TotalScore from New_PointsDetail where ItemName='预约积分'"));
            Assert.Equal(10m, Dec("select Integral from CardIntegralAdjust where AdjustType='预约积分'"));
            Assert.Equal(1m, Dec("select ReserviceState from MemberReserve where ReserveID=1"));

            DataTable open = bll.GetReceptionByCardNo("C1000001");
            Assert.Single(open.Rows);
            // Reception bill numbers are "JC", today's date as yyyyMMdd and a four-digit daily
            // sequence starting at 0001.
            Assert.Equal("JC" + DateTime.Now.ToString("yyyyMMdd") + "0001", open.Rows[0]["BillNo"]);
            Assert.Equal("京A12345", open.Rows[0]["CarNo"]);
            DataRow row = bll.GetReception(DateTime.Today, DateTime.Today).Rows[0];
            Assert.Equal("等待结算", row["Status"]);
            // MemberName here equals the member's FirstName 张, and MachineName is the current
            // machine's name.
            Assert.Equal("张", row["MemberName"]);
            Assert.Equal(Environment.MachineName, row["MachineName"]);
            Assert.Empty(bll.GetReception(DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-1)).Rows);

            string id = row["ID"].ToString();
            // Cancelling sets the status to 撤单 and removes the reception from the card's open
            // list; a second cancel does not answer "成功".
            Assert.Equal("成功", bll.CancelReception(id));
            Assert.Equal("撤单", bll.GetReception().Rows[0]["Status"]);
            Assert.Empty(bll.GetReceptionByCardNo("C1000001").Rows);
            Assert.NotEqual("成功", bll.CancelReception(id));
        }

        [Fact]
        public void Reception_WithoutReserveIntegral_MarksReserveOnly()
        {
            MemberWithCard();
            Sql("insert into MemberReserve(MemberID,ReserveTime) values(1,getdate())");
            Reception bll = new Reception();
            // With the flag false no points are added even when 10 is passed, and the reserve is
            // marked state 2 instead.
            Assert.Equal("成功", bll.AddReception(new Member.MemberModel.Reception { CardNo = "C1000001", ServiceType = "维修" }, false, 10, 1));
            Assert.Equal("成功", bll.AddReception(new Member.MemberModel.Reception { CardNo = "C1000001", ServiceType = "维修" }, false, 0, 1));

            Assert.Equal(100m, Dec("select BalanceIntegral from CardInfo where CardNo='C1000001'"));
            Assert.Equal(2m, Dec("select ReserviceState from MemberReserve where ReserveID=1"));
            DataTable open = bll.GetReceptionByCardNo("C1000001");
            Assert.Equal(2, open.Rows.Count);
            // Open receptions are listed newest first, so the second bill, ending 0002, comes
            // first.
            Assert.EndsWith("0002", open.Rows[0]["BillNo"].ToString());
            // Filling ConsumeID marks reception 1 as 已结算 and takes it off the open list, leaving
            // one.
            Sql("update Reception set ConsumeID='XF1' where ID=1");
            Assert.Equal("已结算", bll.GetReception("A.ID=1").Rows[0]["Status"]);
            Assert.Single(bll.GetReceptionByCardNo("C1000001").Rows);
        }

        [Fact]
        public void SAForeground_DataSelByCardAndByMember()
        {
            MemberWithCard();
            Sql("insert into CarInfo(MemberID,CarNo) values(1,'京B1')");
            Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID) values('C1000002',1,1,1)");
            Sql("insert into MemberOpinion(MemberID,Opinion) values(1,'服务好')");
            Sql("insert into CustomerComplain(MemberID,Content) values(1,'等太久')");
            Sql("insert into MemberReserve(MemberID,ReserveTime) values(1,getdate())");
            Sql("insert into CardConsume(BillNo,CardNo,SumFee) values('XF1','C1000001',88)");
            Sql("insert into CardInMoney(CardNo,InMoney) values('C1000001',500)");
            Sql("insert into CardIntegralAdjust(ID,CardNo,Integral) values(1,'C1000001',5)");
            Sql("insert into MemberActivity(ActivityName) values('自驾游')");
            Sql("insert into ActivityList(ActivityID,MemberID,CardNo) values(1,1,'C1000001')");
            Sql("insert into GiftSendRecord(MemberID,CardNo,GiftName) values(1,'C1000001','雨伞')");
            Sql("insert into CallRecord(MemberID,CardNo,Content) values(1,'C1000001','回访')");
            Sql("insert into RemindedRecord(Model,MemberID) values('生日提醒',1)");
            Sql("insert into BreakTheRules(CarNo,IllegalDate,Fine) values('京B1',getdate(),200)");
            // A second violation three months back is seeded to show the lookup keeps only the
            // recent one in table 13.
            Sql("insert into BreakTheRules(CarNo,IllegalDate,Fine) values('京B1',dateadd(month,-3,getdate()),100)");
            Sql("insert into CardUpgrade(CardNo,OldLevel,NewLevel) values('C1000001','A','B')");
            SAForeground bll = new SAForeground();

            // DataSel by card number and DataSel2 by member id are expected to answer the same
            // 16-table layout for this member.
            foreach (DataSet ds in new[] { bll.DataSel("C1000001"), bll.DataSel2("1") })
            {
                Assert.Equal(16, ds.Tables.Count);
                Assert.Equal("139001", ds.Tables[0].Rows[0]["Mobile"]);
                Assert.Equal("金卡", ds.Tables[1].Rows[0]["CardTypeName"]);
                Assert.Equal("服务好", ds.Tables[2].Rows[0]["Opinion"]);
                Assert.Equal("等太久", ds.Tables[3].Rows[0]["Content"]);
                Assert.Equal(88m, ds.Tables[5].Rows[0]["SumFee"]);
                Assert.Equal(500m, ds.Tables[7].Rows[0]["InMoney"]);
                Assert.Equal("自驾游", ds.Tables[8].Rows[0]["ActivityName"]);
                Assert.Equal("雨伞", ds.Tables[9].Rows[0]["GiftName"]);
                Assert.Equal("生日提醒", ds.Tables[11].Rows[0]["Model"]);
                Assert.Equal(true, ds.Tables[12].Rows[0]["IsReserve"]);
                Assert.Equal(200m, ds.Tables[13].Rows[0]["Fine"]);
                Assert.Single(ds.Tables[13].Rows);
                Assert.Equal("京B1", ds.Tables[14].Rows[0]["CarNo"]);
                Assert.Equal("B", ds.Tables[15].Rows[0]["NewLevel"]);
                foreach (int i in new[] { 4, 6, 10 })
                    Assert.Single(ds.Tables[i].Rows);
            }
            // An unknown card number answers an empty card table rather than an error.
            Assert.Empty(bll.DataSel("C9").Tables[1].Rows);
            // Looking up by mobile 139001 answers "1000001" for the card and "1" for the member
            // id; an unknown code answers an empty string.
            Assert.Equal("1000001", bll.CardNoSelByCode("139001"));
            Assert.Equal("1", bll.MemberIDSelByCode("139001"));
            Assert.Equal("", bll.MemberIDSelByCode("000"));
            Assert.Single(bll.MemberSerchRecord("会员卡号='C1000001'").Rows);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void Maintenance_BillsItemsAndParts(string connectionType)
        {
            // The same bill, item and part checks must hold under both connection types.
            CommonFunction.DataBaseConnectionType = connectionType;
            Sql("insert into ServiceBill(BillNo,VinNO,ReceiveDate) values('B1','VIN9',getdate())");
            Sql("insert into ServiceBill(BillNo,VinNO,ReceiveDate) values('B0','VIN9',dateadd(day,-10,getdate()))");
            Sql("insert into ServiceList(BillNo,ServiceName,ServiceFee) values('B1','换机油',80)");
            Sql("insert into ServicePart(BillNo,PartName,Number,Price) values('B1','机油',4,45.5)");
            Maintenance bll = new Maintenance();

            // Bill B1 (today) is first for VIN9; the date range of today alone excludes B0 from
            // ten days ago.
            Assert.Equal("B1", bll.GetServiceBill("VIN9").Rows[0]["BillNo"]);
            Assert.Equal(2, bll.GetServiceBill().Rows.Count);
            Assert.Single(bll.GetServiceBill(DateTime.Today, DateTime.Today).Rows);
            DataTable list = bll.GetServiceList("B1");
            // Checking a service line by its id answers true and sets Checked; an id of 99 matches
            // nothing and answers false.
            Assert.True(bll.UpdateServiceList(Convert.ToInt32(list.Rows[0]["id"]), 1));
            Assert.Equal(true, bll.GetServiceList("B1").Rows[0]["Checked"]);
            Assert.False(bll.UpdateServiceList(99, 1));
            // Part SumFee is quantity times price: 4 × 45.5 = 182.
            Assert.Equal(182m, Convert.ToDecimal(bll.GetServicePart("B1").Rows[0]["SumFee"]));
        }

        [Fact]
        public void HandOver_CashierDetailAndHandOverWithLog()
        {
            // XF2 is undone and XF3 belongs to another cashier, so only XF1 counts for admin.
            Sql("insert into CardConsume(BillNo,CardNo,PayType,DiscountPrice,Creator) values('XF1','C1','现金',100,'admin')");
            Sql("insert into CardConsume(BillNo,CardNo,PayType,DiscountPrice,Creator,IsUndo) values('XF2','C1','现金',50,'admin',1)");
            Sql("insert into CardConsume(BillNo,CardNo,PayType,DiscountPrice,Creator) values('XF3','C1','现金',70,'other')");
            Sql("insert into CardInMoney(CardNo,InType,InMoney,Creator) values('C1','支票',500,'admin')");
            HandOver bll = new HandOver();
            string from = DateTime.Today.ToString(), to = DateTime.Today.AddDays(1).ToString();

            DataSet detail = bll.GetCashierDetail("admin", from, to);
            Assert.Equal("XF1", detail.Tables[0].Rows[0]["BillNo"]);
            Assert.Single(detail.Tables[0].Rows);
            Assert.Equal(500m, detail.Tables[1].Rows[0]["InMoney"]);
            // A range that ends before today finds none of today's bills.
            Assert.Empty(bll.GetCashierDetail("admin", DateTime.Today.AddDays(-2).ToString(), DateTime.Today.AddDays(-1).ToString()).Tables[0].Rows);

            // AddHandOver answers 1 for the saved row; the last amount, 500, is stored as
            // TotalInMoneyCheck, matching the cheque top-up, and a hand-over log line names the
            // cashier.
            Assert.Equal(1, bll.AddHandOver("admin", from, to, 100m, 0m, 0m, 0m, 0m, 0m, 500m));
            Assert.Equal(500m, Dec("select TotalInMoneyCheck from HandOver where Cashier='admin'"));
            Assert.Contains("交班人员:admin", Scalar("select Infomation from SysLog where OperateModule='交接班'").ToString());
        }

        [Fact]
        public void GoodsStorage_AddCheckListCancel()
        {
            MemberWithCard();
            GoodsStorage bll = new GoodsStorage();
            // AddGoodsStorage answers the record id used to cancel it below.
            string id = bll.AddGoodsStorage(new Member.MemberModel.GoodsStorage { CardNo = "C1000001", CertificateNo = "P01", GoodsName = "雨伞", Amount = 1 });
            // CertificateNoCheck is true only while an uncancelled storage holds that certificate
            // number.
            Assert.True(bll.CertificateNoCheck("P01"));
            Assert.False(bll.CertificateNoCheck("P02"));
            Assert.Equal("张三", bll.GetGoodsStorage("CardNo='C1000001'").Tables[0].Rows[0]["MemberName"]);

            Assert.Equal(1, bll.CancelGoodsStorage(id, DateTime.Now));
            // A second cancel answers 0, and the cancelled record keeps a filled EndTime.
            Assert.Equal(0, bll.CancelGoodsStorage(id, DateTime.Now));
            Assert.False(bll.CertificateNoCheck("P01"));
            Assert.NotEqual(DBNull.Value, bll.GetAllGoodsStorage().Tables[0].Rows[0]["EndTime"]);
        }

        [Fact]
        public void StoreWine_StoreTakeAndRecords()
        {
            MemberWithCard();
            StoreWine bll = new StoreWine();
            // A card with no stored wine still answers an info row: capacity 0 and the
            // organization name 总店.
            DataRow info = bll.GetStoreWine("C1000001").Rows[0];
            Assert.Equal(0m, info["StorageCapacity"]);
            Assert.Equal("总店", info["OrganizationName"]);

            // Storing 10 then taking 3 under store wine record "1" leaves 10 - 3 = 7, and the
            // taking keeps the end date set when storing.
            bll.AddStoreWineRecord(new Member.MemberModel.StoreWineRecord { StoreType = "存酒", Amount = 10m, EndDate = DateTime.Today.AddMonths(6) }, "1");
            DataRow wine = bll.AddStoreWineRecord(new Member.MemberModel.StoreWineRecord { StoreType = "取酒", Amount = 3m }, "1").Tables[0].Rows[0];
            Assert.Equal(7m, wine["StorageCapacity"]);
            Assert.Equal(DateTime.Today.AddMonths(6), wine["EndDate"]);
            Assert.Equal(7m, bll.GetStoreWine("C1000001").Rows[0]["StorageCapacity"]);

            string storeWineID = wine["ID"].ToString();
            DataTable records = bll.GetStoreWineRecordByStoreWineID(storeWineID);
            Assert.Equal(2, records.Rows.Count);
            // Records are listed newest first, so the take of 3 comes before the store of 10.
            Assert.Equal(3m, records.Rows[0]["Amount"]);
            Assert.Equal("张三", records.Rows[0]["MemberName"]);
            Assert.Equal(2, bll.GetAllStoreWineRecord().Rows.Count);
            Assert.Equal(2, bll.GetStoreWineRecord("C1000001", DateTime.Today.ToString(), DateTime.Today.AddDays(1).ToString()).Rows.Count);
            // An unknown card with empty dates answers an empty table.
            Assert.Empty(bll.GetStoreWineRecord("C9", "", "").Rows);
        }
    }
}
