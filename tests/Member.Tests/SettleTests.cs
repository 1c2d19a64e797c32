/*
 * Exercises the member-card business layer against a freshly built database: settling bills, held
 * bills, card upgrades, recharges with and without approval, and prestore gift proposals. The
 * constructor seeds one member, three card levels and card C001 with 1000 balance, 100 gift money
 * and 50 points. Every expected figure below is derived from those starting values. Bill, Items
 * and Settle build the same bill each time (250 fee, 200 due, 200 points), so each test changes
 * only what it needs on top. Card and Count read the results straight from the tables after each
 * call.
 */
using System;
using System.Data;
using Member.Common;
using Member.MemberBLL;
using Xunit;
using CardConsumeModel = Member.MemberModel.CardConsume;
using CardInMoneyModel = Member.MemberModel.CardInMoney;
using ProposalModel = Member.MemberModel.PrestoreGivenProposal;

namespace Member.Tests
{
    /// <summary>
    /// 消费结算、挂单、充值、充值审批、预存赠送
    /// </summary>
    public class SettleTests : DbTestBase
    {
        public SettleTests()
        {
            // The fresh database gives this member ID 1, which the card row and the CustomerInfo
            // built in Settle refer to.
            Sql("insert into Member(FirstName,LastName,OID,BirthDate) values('张','三',1,'1980-01-15')");
            // The levels get card type codes 1 to 3 in this order. The upgrade tests expect code 3
            // for 金卡 once 500 accumulated points are reached, and code 2 after a 1000 recharge
            // meets 银卡's single-amount threshold.
            Sql("insert into CardType(CardTypeName,CardLevel,UpSumIntegral,UpOnceConsume) values('会员卡','普卡',0,0),('会员卡','银卡',100,1000),('会员卡','金卡',500,5000)");
            // Card type 1 is 普卡. From this baseline a card-paid bill with no opening gift ends at
            // 800 balance, 80 gift money and 250 points.
            Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID,BalanceMoney,BalanceGiven,SumIntegral,BalanceIntegral) values('C001',1,1,1,1000,100,50,50)");
        }

        /// <summary>
        /// The column name is spliced into the SQL, so it must be a real CardInfo column. The
        /// result is converted to decimal, which also covers integer columns such as CardTypeCode.
        /// </summary>
        private static decimal Card(string column)
        {
            return Convert.ToDecimal(Scalar("select " + column + " from CardInfo where CardNo='C001'"));
        }

        /// <summary>
        /// The argument follows "from", so callers pass a table name plus an optional where clause.
        /// </summary>
        private static int Count(string sql)
        {
            return Convert.ToInt32(Scalar("select count(*) from " + sql));
        }

        /// <summary>
        /// DiscountPrice 200 is what a card-paid bill takes and what TotalConsume grows by, and
        /// Integral 200 is the points earned. GivenPart 20 comes off BalanceGiven whatever the pay
        /// type. MaintenanceBillNo and SourceDB are the pair that IsHasConsume looks up.
        /// </summary>
        private static CardConsumeModel Bill(string billNo, string payType)
        {
            return new CardConsumeModel { CardNo = "C001", BillNo = billNo, IsIntegral = true, Integral = 200, SumFee = 250, DiscountFee = 50, DiscountPrice = 200,
                GivenPart = 20, PayType = payType, ServiceType = "维修", Creator = "admin", OrgID = 1, SaleMan = "李四", Remark = "", MaintenanceBillNo = "WX001", SourceDB = "A" };
        }

        /// <summary>
        /// One line item under the settle screen's Chinese column headers. Its 项目代码 S001 comes back
        /// as ItemCode in the held-bill detail, and 机油 comes back as ServiceItem from
        /// GetConsumeItem.
        /// </summary>
        private static DataTable Items()
        {
            DataTable dt = new DataTable();
            foreach (string c in "项目名称,数量,金额,VIP特价,积分比例,折扣价,折扣,项目代码,赠送金额使用比例".Split(','))
                dt.Columns.Add(c);
            dt.Rows.Add("机油", "1", "250", "0.00", "1", "200", "8", "S001", "0.1");
            return dt;
        }

        /// <summary>
        /// Fixes every AddCardConsume argument the tests don't vary: held bill SA001, a
        /// points-to-money ratio of 1/100, and a customer with MemberID 1 whose birth date defaults
        /// to today. combo and present carry the package and present usage strings, and reception
        /// carries a reception bill number. toMoney turns this bill's points into balance, and
        /// merged chooses whether opening gift money counts as balance. Passing bll reuses one
        /// CardConsume instance.
        /// </summary>
        private static string Settle(CardConsumeModel model, string combo, string present, string reception, bool toMoney = false, bool merged = true, CardConsume bll = null, DateTime? birthDate = null)
        {
            return (bll ?? new CardConsume()).AddCardConsume(model, combo, false, "1", 0, DateTime.Today, null, new Member.MemberModel.CustomerInfo { MemberID = 1, BirthDate = birthDate ?? DateTime.Today },
                present, reception, "SA001", Items(), merged, new Member.MemberModel.CarInfo(), "1/100", toMoney, false);
        }

        [Fact]
        public void AddCardConsume_CardPayTakesBalanceAndDeleteGivesItBack()
        {
            // This held bill has the number SA001 that Settle passes, so settling marks it
            // IsAccount=1.
            Sql("insert into CardConsumeTemporary(BillNo,CardNo,OID) values('SA001','C001',1)");
            // Settling writes the new bill number into this reception row as ConsumeID.
            Sql("insert into Reception(BillNo,CardNo) values('JC001','C001')");
            // Opening gift money of 100. With merged false it pays IniGivenPart separately from
            // the balance.
            Sql("insert into IniPresent(MemberID,CardNo,GivenMoney,BalanceGivenMoney) values(1,'C001',100,100)");
            CardConsume bll = new CardConsume();
            // Taking the number from GetMaxBillNo lets the test check later that a settled number
            // is not handed out again.
            string billNo = bll.GetMaxBillNo();
            CardConsumeModel model = Bill(billNo, "会员卡");
            model.IniGivenPart = 30;
            Func<decimal> iniGiven = () => Convert.ToDecimal(new IniPresent().GetIniGinvenMonye(1).Rows[0]["BalanceGivenMoney"]);

            // 开卡赠送金不并入余额：赠送金付 30，余额付 170
            Assert.Equal("成功", Settle(model, "", "", "JC001", merged: false));
            // 200 due minus 30 of opening gift leaves 170 from the balance, so 1000 - 170 = 830.
            // The other 30 comes off IniPresent, 100 to 70.
            Assert.Equal(830m, Card("BalanceMoney"));
            Assert.Equal(70m, iniGiven());
            // The bill's 200 points become a points record that expires one year from today.
            DataRow points = new CardInfo().GetCardConsume("C001").Rows[0];
            Assert.Equal(200m, Convert.ToDecimal(points["IntegralRemain"]));
            Assert.Equal(DateTime.Today.AddYears(1), Convert.ToDateTime(points["integralPeriod"]).Date);
            // 100 - 20 GivenPart = 80 gift money, and 50 + 200 = 250 points.
            Assert.Equal(80m, Card("BalanceGiven"));
            Assert.Equal(250m, Card("BalanceIntegral"));
            Assert.Equal(200m, Card("TotalConsume"));
            Assert.Equal(1, Count("CardConsumeTemporary where IsAccount=1"));
            Assert.Equal(billNo, Scalar("select ConsumeID from Reception"));
            // The lookup needs both the maintenance bill number and its source database.
            Assert.True(bll.IsHasConsume("WX001", "A"));
            Assert.False(bll.IsHasConsume("WX001", "B"));
            Assert.Equal("机油", bll.GetConsumeItem(billNo).Tables[0].Rows[0]["ServiceItem"]);

            int id = Convert.ToInt32(bll.GetList("BillNo='" + billNo + "'").Tables[0].Rows[0]["ID"]);
            Assert.Equal(200m, bll.GetModel(id).DiscountPrice);
            Assert.Single(bll.GetAllList().Tables[0].Rows);
            Assert.Equal(billNo, bll.GetLastConsumeRecord("C001").Rows[0]["BillNo"]);
            // Once a bill exists, the next generated number differs from it.
            Assert.NotEqual(billNo, bll.GetMaxBillNo());

            // Delete flags the bill IsUndo instead of removing it and reverses every change
            // checked above.
            Assert.Equal("成功", bll.Delete(id, "录错"));
            Assert.True(bll.GetModel(id).IsUndo);
            Assert.Equal(1000m, Card("BalanceMoney"));
            Assert.Equal(100m, iniGiven());
            Assert.Equal(100m, Card("BalanceGiven"));
            Assert.Equal(50m, Card("BalanceIntegral"));
            Assert.Empty(new CardInfo().GetCardConsume("C001").Rows);
            Assert.Empty(bll.GetLastConsumeRecord("C001").Rows);
            Assert.False(bll.IsHasConsume("WX001", "A"));
            // A bill that is already undone cannot be deleted again.
            Assert.NotEqual("成功", bll.Delete(id, "再次"));
        }

        [Fact]
        public void AddCardConsume_OtherPayTypeKeepsBalance()
        {
            // Cash leaves the money balance alone but still takes GivenPart 20 and adds 200
            // points: 50 + 200 = 250 SumIntegral.
            Settle(Bill("XF1", "现金"), "", "", "");
            Assert.Equal(1000m, Card("BalanceMoney"));
            Assert.Equal(80m, Card("BalanceGiven"));
            Assert.Equal(250m, Card("SumIntegral"));

            // 默认积分抵现：本单 200 分按每 100 分抵 1 元
            Settle(Bill("XF2", "现金"), "", "", "", true);
            // 200 points at 1/100 give 2 yuan, so 1000 + 2 = 1002. BalanceIntegral stays at 250
            // because this bill's points are converted, not added.
            Assert.Equal(1002m, Card("BalanceMoney"));
            Assert.Equal(250m, Card("BalanceIntegral"));
            Assert.Equal(2m, Convert.ToDecimal(Scalar("select Money from IntegralToMoney where CardNo='C001'")));
        }

        [Fact]
        public void AddCardConsume_PackageItemTakesOneTimeAndPresentIsUsed()
        {
            // The package row has 3 of 3 uses left for 洗车 and is valid from yesterday to next
            // month.
            Sql("insert into CardComboService(SalesPackageID,CardNo,ItemName,ItemType,Times,SumTimes,BeginDate,EndDate,ChooseDate,CycleTime) "
                + "values(1,'C001','洗车','美容',3,3,dateadd(dd,-1,getdate()),dateadd(mm,1,getdate()),'每周',1)");
            Sql("insert into PresntService(CardNo,PresentType,PresentProject,PresentAmount,BalanceAmount) values('C001','服务','打蜡',5,5)");

            // The combo string names item 洗车(美容), one use and period 每周. The present string ";1"
            // leads to the 打蜡 present being used once. Both are recorded against bill XF1.
            Settle(Bill("XF1", "会员卡"), ";洗车(美容),1}每周]", ";1", "");
            // 3 - 1 = 2 uses left.
            Assert.Equal(2, Convert.ToInt32(Scalar("select Times from CardComboService")));
            Assert.Equal("洗车(美容)", new CardConsume().GetComboItem("XF1").Tables[0].Rows[0]["ItemName"]);
            DataTable present = new CardConsume().GetPresentItem("XF1");
            Assert.Equal("1000001", present.Rows[0]["ID"]);
            // The bill's present record and the PresntService row both show 5 - 1 = 4 left.
            Assert.Equal(4, Convert.ToInt32(present.Rows[0]["BalanceAmount"]));
            Assert.Equal(4, Convert.ToInt32(Scalar("select BalanceAmount from PresntService")));
        }

        [Fact]
        public void AddCardConsume_MaintenanceWithoutNextServiceAndFailingBatch()
        {
            // 保养单未给下次保养日期与里程：存为空
            Sql("insert into CarInfo(MemberID,CarNo,NextMaintenanceDate,NextMaintenance) values(1,'京A1','2027-01-01',5000)");
            // A 保养 bill with an empty CarInfo clears the car's stored next maintenance date and
            // mileage.
            CardConsumeModel model = Bill("XF1", "会员卡");
            model.ServiceType = "保养";
            Assert.Equal("成功", Settle(model, "", "", ""));
            Assert.Equal(1, Count("CarInfo where NextMaintenanceDate is null and NextMaintenance is null"));

            // 语句出错（积分有效月数设置有误）：整单回滚，返回错误信息
            Sql("update SysSeting set Value='十二' where KeyWord='IntegralPeriod_Months'");
            // A non-numeric IntegralPeriod_Months makes the database raise a conversion error, and
            // AddCardConsume returns that message instead of 成功.
            Assert.StartsWith("Conversion failed", Settle(Bill("XF2", "会员卡"), "", "", ""));
            // Only XF1 remains: 1000 - 200 = 800 and a single CardConsume row, so nothing of XF2
            // was kept.
            Assert.Equal(800m, Card("BalanceMoney"));
            Assert.Equal(1, Count("CardConsume"));
        }

        [Theory]
        [InlineData("1", "按时间规则获得积分")]
        [InlineData("2", "按会员生日规则获得积分")]
        [InlineData("3", "按会员日规则获得积分")]
        [InlineData("4", "按会员生日规则获得积分")]
        public void GetIntegral_RuleDoublesPoints(string useRuleType, string itemName)
        {
            // UseRuleType selects which rule family applies. Each InlineData gives the detail item
            // name expected for it.
            Sql("update SysSeting set Value='" + useRuleType + "' where KeyWord='UseRuleType'");
            // RuleType 3 is a time window from yesterday to tomorrow with double points per money.
            Sql("insert into IntegralRules(RuleType,BeginDate,EndDate,IntegralPerMoney) values(3,dateadd(dd,-1,getdate()),dateadd(dd,1,getdate()),'2')");
            // RuleType 4 is a birthday-month rule. Settle's default birth date is today.
            Sql("insert into IntegralRules(RuleType,BirthdayTime,IntegralPerMoney) values(4,'当月','2')");
            // RuleType 5 is a member day every 30 days, set to today's day of month.
            Sql("insert into IntegralRules(RuleType,MemberCycleTime,MemberTime,IntegralPerMoney) values(5,30,'" + DateTime.Now.Day + "','2')");
            // Moves RuleType 2 to the first position of the rule order.
            Sql("update IntegralRuleOrder set RuleType=2 where [Order]=1");

            CardConsume bll = new CardConsume();
            Settle(Bill("XF1", "现金"), "", "", "", bll: bll);
            Assert.Equal(itemName, Scalar("select ItemName from New_PointsDetail"));
            Assert.Equal(200m, Convert.ToDecimal(Scalar("select Points from New_PointsDetail")));
            // The earned points are doubled: 50 + 400 = 450, while the detail row records 200.
            Assert.Equal(450m, Card("BalanceIntegral"));

            // 规则不再适用时，同一对象的下一次结算按 1 倍积分
            Sql("delete from IntegralRules");
            Settle(Bill("XF2", "现金"), "", "", "", bll: bll);
            // With the rules gone, the same instance adds only 200: 450 + 200 = 650. Rules are not
            // carried over from the previous call.
            Assert.Equal(650m, Card("BalanceIntegral"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        [InlineData("3")]
        [InlineData("4")]
        public void GetIntegral_RuleHoldsOnlyOnItsDay(string useRuleType)
        {
            // 时间规则未给起止日期、“当天”生日规则遇上月同日生日：不加倍；每周会员日里周日记为 7
            Sql("update SysSeting set Value='" + useRuleType + "' where KeyWord='UseRuleType'");
            // A time rule with no BeginDate and no EndDate.
            Sql("insert into IntegralRules(RuleType,IntegralPerMoney) values(3,'2')");
            // A birthday rule limited to the day itself. The birth date passed below falls on the
            // same day one month earlier.
            Sql("insert into IntegralRules(RuleType,BirthdayTime,IntegralPerMoney) values(4,'当天','2')");
            // DayOfWeek counts Sunday as 0, while the member-day rule uses 7 for Sunday.
            int week = (int)DateTime.Today.DayOfWeek;
            Sql("insert into IntegralRules(RuleType,MemberCycleTime,MemberTime,IntegralPerMoney) values(5,7,'" + (week == 0 ? 7 : week) + "','2')");
            Sql("update IntegralRuleOrder set RuleType=3 where [Order]=1");

            Settle(Bill("XF1", "现金"), "", "", "", birthDate: DateTime.Today.AddYears(-30).AddMonths(-1));
            // UseRuleType 3 and 4 double the points to 50 + 400 = 450. Types 1 and 2 stay at 50 +
            // 200 = 250.
            Assert.Equal(useRuleType == "3" || useRuleType == "4" ? 450m : 250m, Card("BalanceIntegral"));
        }

        [Fact]
        public void Add_CardPayTakesPrincipalAndGiven()
        {
            CardConsumeModel model = Bill("XF1", "卡付");
            // Add takes the principal and gift amounts as arguments, 150 and 30, rather than
            // DiscountPrice and GivenPart.
            Assert.True(new CardConsume().Add(model, 150, 30) > 0);
            // 1000 - 150 = 850 and 100 - 30 = 70. Integral 200 still raises SumIntegral to 250.
            Assert.Equal(850m, Card("BalanceMoney"));
            Assert.Equal(70m, Card("BalanceGiven"));
            Assert.Equal(250m, Card("SumIntegral"));

            model.BillNo = "XF2";
            model.PayType = "现金";
            // Negative points with cash leave the balance alone. The -20 goes to
            // CardIntegralAdjust with a reason ending in the bill number.
            model.Integral = -20;
            new CardConsume().Add(model, 150, 30);
            Assert.Equal(850m, Card("BalanceMoney"));
            Assert.Equal(-20m, Convert.ToDecimal(Scalar("select Integral from CardIntegralAdjust where Reason like '%XF2'")));
        }

        [Fact]
        public void CardUp_ChecksSettingStateAndUpgradesBySumIntegral()
        {
            CardConsume bll = new CardConsume();
            // The seed settings allow upgrades, and CanCardUp returns 0 for a card in normal
            // state.
            Assert.True(bll.IsCardUp());
            Assert.Equal(0, bll.CanCardUp("C001"));

            // 600 reaches 金卡's 500-point threshold, skipping 银卡.
            Sql("update CardInfo set SumIntegral=600");
            bll.CardTypeUpdate("C001", 100);
            Assert.Equal("金卡", Scalar("select NewLevel from CardUpgrade where CardNo='C001'"));
            Assert.Equal(3m, Card("CardTypeCode"));

            // For a lost card with upgrades turned off, IsCardUp is false, CanCardUp returns 1,
            // and CardTypeUpdate adds no upgrade row.
            Sql("update CardInfo set IsLoss=1; update SysSeting set Value='0' where KeyWord='CardUp'");
            Assert.False(bll.IsCardUp());
            Assert.Equal(1, bll.CanCardUp("C001"));
            bll.CardTypeUpdate("C001", 100);
            Assert.Equal(1, Count("CardUpgrade"));

            // 累计消费规则只看高于当前级别的卡
            Sql("update CardInfo set IsLoss=0,TotalConsume=2000; update CardType set UpTotalConsume=UpOnceConsume; update SysSeting set Value='启用累计消费金额规则' where KeyWord='CardUpMethod2'");
            // TotalConsume 2000 would meet 银卡's 1000, but the card is already 金卡, so nothing
            // changes.
            bll.CardTypeUpdate("C001", 100);
            Assert.Equal(1, Count("CardUpgrade"));
            Assert.Equal(3m, Card("CardTypeCode"));
        }

        [Fact]
        public void HeldBill_AddListDetailAndCancel()
        {
            Sql("insert into Reception(BillNo,CardNo) values('JC001','C001')");
            Sql("insert into PresntService(CardNo,PresentType,PresentProject,PresentAmount,BalanceAmount) values('C001','服务','打蜡',5,5)");
            CardConsume bll = new CardConsume();
            // Holding the bill marks reception JC001 as handed over.
            Assert.Equal("成功", bll.AddCardConsumeTemporary(Bill("SA001", "会员卡"), ";洗车(美容),1}每周]", Items(), ";1", "JC001", "WX001", "A", 30, 10, 70, Items(), "王五", new Member.MemberModel.CarInfo()));
            Assert.Equal(1, Count("Reception where IsHandOver=1"));

            // The held bill comes back as six tables. Table 0 carries the salesman 王五 as SA, and
            // tables 1 to 4 have one row each.
            DataSet held = bll.GetConsumeTemporary("C001", 1);
            Assert.Equal(6, held.Tables.Count);
            Assert.Equal("王五", held.Tables[0].Rows[0]["SA"]);
            for (int i = 1; i < 5; i++)
                Assert.Single(held.Tables[i].Rows);

            CardConsumeTemporary temp = new CardConsumeTemporary();
            DataTable list = temp.GetCardConsumeTemporaryList();
            // CustomerName joins FirstName and LastName.
            Assert.Equal("张三", list.Rows[0]["CustomerName"]);
            Assert.Equal("JC001", list.Rows[0]["ReceptionBillNo"]);
            // Filters use alias A for the held-bill table.
            Assert.Empty(temp.GetCardConsumeTemporaryList("A.CardNo='C002'").Rows);
            // A range whose two ends are both today includes today's held bill.
            Assert.Single(temp.GetCardConsumeTemporaryList(DateTime.Today, DateTime.Today).Rows);
            Assert.Empty(temp.GetCardConsumeTemporaryList(DateTime.Today.AddDays(1), DateTime.Today.AddDays(2)).Rows);
            DataSet detail = temp.GetCardConsumeTemporaryDetailList("SA001");
            Assert.Equal(3, detail.Tables.Count);
            Assert.Equal("S001", detail.Tables[1].Rows[0]["ItemCode"]);

            // Cancelling an unsettled held bill succeeds and removes it from GetConsumeTemporary.
            Assert.Equal("成功", temp.CancelCardConsumteTemporary(Convert.ToInt32(list.Rows[0]["ID"])));
            Assert.Empty(bll.GetConsumeTemporary("C001", 1).Tables[0].Rows);
            // Once a held bill is settled, cancelling it is refused.
            Sql("update CardConsumeTemporary set IsAccount=1");
            Assert.NotEqual("成功", temp.CancelCardConsumteTemporary(Convert.ToInt32(list.Rows[0]["ID"])));
        }

        [Fact]
        public void BuyPackage_RecordsSaleAtCardTypePriceWithItsTimes()
        {
            // The list price is 1000, but card type 1 buys the package at 800 with a one-year
            // life.
            Sql("insert into Combo(ID,ComboName,Price) values('SP1','保养套餐',1000)");
            Sql("insert into CardTypeCombo(CardTypeCode,ComboID,Price,Usefulllife,UsefullLifeUnit) values(1,'SP1',800,1,'年')");
            Sql("insert into ServiceItem(ItemCode,ItemName,ItemType) values('S001','机油','保养')");
            Sql("insert into ComboService(ComboID,ItemCode,Times) values('SP1','S001',4)");
            DataTable combos = new DataTable();
            combos.Columns.Add("ComboID");
            combos.Rows.Add("SP1");

            // BuyPackage returns the new RecordSalesPackage ID, which also keys the
            // CardComboService rows.
            string id = new CardConsume().BuyPackage(Bill("XF1", "会员卡"), combos.Select(), "每周", 1);
            Assert.Equal(800m, Convert.ToDecimal(Scalar("select SalesMoney from RecordSalesPackage where ID=" + id)));
            // 1 年 sets EndDate one year from today.
            Assert.Equal(DateTime.Today.AddYears(1), Convert.ToDateTime(Scalar("select EndDate from RecordSalesPackage")).Date);
            // The 4 uses come from ComboService for item S001, which ServiceItem names 机油.
            Assert.Equal(4, Convert.ToInt32(Scalar("select Times from CardComboService where CardNo='C001' and ItemName='机油' and SalesPackageID=" + id)));
        }

        [Fact]
        public void ServicePromotion_AndSaveServiceItem()
        {
            CardConsume bll = new CardConsume();
            // SaveServiceItem runs the given statement as it is.
            bll.SaveServiceItem("insert into ServiceItem(ItemCode,ItemName,ItemType,ItemPrice,VIPPrice) values('S001','洗车','美容',50,30)");
            Sql("insert into ServiceItemDiscount(ItemCode,CardTypeCode,Discount) values('S001',1,9)");
            DataTable dt = bll.GetServicePromotion("I.VIPPrice>0").Tables[0];
            Assert.Equal(9m, Convert.ToDecimal(dt.Rows[0]["Discount"]));
            // VIPPrice 30 is not above 30, so no rows come back.
            Assert.Empty(bll.GetServicePromotion("I.VIPPrice>30").Tables[0].Rows);
        }

        [Fact]
        public void CardInMoney_AddUpdateDeleteAndUpgrade()
        {
            CardInMoney bll = new CardInMoney();
            // A recharge adds InMoney and Given at once: 1000 + 1000 = 2000 and 100 + 200 = 300.
            int id = bll.Add(new CardInMoneyModel { CardNo = "C001", InType = "现金", InMoney = 1000, Given = 200 });
            Assert.Equal(2000m, Card("BalanceMoney"));
            Assert.Equal(300m, Card("BalanceGiven"));
            // GetModel fills CustomerName and CardLevel from the member and the card type.
            CardInMoneyModel model = bll.GetModel(id);
            Assert.Equal("张三", model.CustomerName);
            Assert.Equal("普卡", model.CardLevel);
            model.InType = "刷卡";
            bll.Update(model);
            Assert.Equal("刷卡", bll.GetList("CardNo='C001'").Tables[0].Rows[0]["InType"]);
            // The table passed holds a balance of 2000. [剩余金额] prints 3200.0000, which is that
            // balance plus the 1200.00 passed in. [共赠送] prints the 1200.00 itself.
            Assert.Equal("张三 普卡 1200.00 3200.0000", bll.SetMessage("[姓名] [卡级别] [共赠送] [剩余金额]", DbHelper.Query("select BalanceMoney from CardInfo").Tables[0], model, "", "1200.00"));

            // The 1000 recharge meets 银卡's single-amount threshold of 1000, so the card goes from
            // code 1 to code 2.
            bll.CardTypeUpdate("C001", 1000, id, "3");
            Assert.Equal(2m, Card("CardTypeCode"));
            // Delete undoes the recharge, back to 1000 and 100, and returns the upgrades it
            // caused. The recharge row stays, flagged IsUndo.
            DataTable upgrades = bll.Delete(id);
            Assert.Equal(1000m, Card("BalanceMoney"));
            Assert.Equal(100m, Card("BalanceGiven"));
            Assert.True(bll.GetModel(id) != null && Convert.ToBoolean(Scalar("select IsUndo from CardInMoney")));
            // Reverting with the upgrade's ID restores code 1 and writes an upgrade row of type 4.
            bll.CardTypeUpdateReturn("C001", Convert.ToInt32(upgrades.Rows[0]["ID"]));
            Assert.Equal(1m, Card("CardTypeCode"));
            Assert.Equal("4", Scalar("select UpgradeType from CardUpgrade"));

            // AddJS adds InMoney to the balance but leaves BalanceGiven at 100, despite Given 10.
            bll.AddJS(new CardInMoneyModel { CardNo = "C001", InType = "现金", InMoney = 50, Given = 10 });
            Assert.Equal(1050m, Card("BalanceMoney"));
            Assert.Equal(100m, Card("BalanceGiven"));
        }

        [Fact]
        public void CardInMoneyApproval_ApproveUnapproveCancel()
        {
            CardInMoneyApproval bll = new CardInMoneyApproval();
            // A pending recharge leaves the balance untouched until it is approved.
            string id = bll.Add(new CardInMoneyModel { CardNo = "C001", InType = "现金", InMoney = 500, Given = 50 });
            DataTable dt = bll.GetCardInMoneyTemporaryData("CardNo='C001'");
            Assert.Equal("张三", dt.Rows[0]["CustomerName"]);
            Assert.Equal(1000m, Card("BalanceMoney"));

            // Approval adds 500 and 50, giving 1500 and 150. A second approval of the same ID
            // fails.
            Assert.Equal("审批成功", bll.Approval(id));
            Assert.Equal(1500m, Card("BalanceMoney"));
            Assert.Equal(150m, Card("BalanceGiven"));
            Assert.NotEqual("审批成功", bll.Approval(id));

            // UnApproval reverses the amounts. CancelApproval then sets State 2, after which
            // approval is refused.
            Assert.Equal("反审批成功", bll.UnApproval(id));
            Assert.Equal(1000m, Card("BalanceMoney"));
            Assert.Equal("取消成功", bll.CancelApproval(id));
            Assert.Equal(2, Convert.ToInt32(bll.GetCardInMoneyTemporaryData("").Rows[0]["State"]));
            Assert.NotEqual("审批成功", bll.Approval(id));
        }

        [Fact]
        public void PrestoreGiven_ProposalsUseAndGivenPrincipal()
        {
            PrestoreGiven bll = new PrestoreGiven();
            int id = bll.Add(new ProposalModel { CardNo = "C001", Prestore = 1000, Given = 100 });
            ProposalModel model = bll.GetModel(id);
            model.Given = 150;
            Assert.Equal(1, bll.Update(model));
            Assert.Equal(150m, bll.GetModel(id).Given);
            Assert.Single(bll.GetList("CardNo='C001'").Tables[0].Rows);
            Assert.Single(bll.GetProposalByCardNo("C001").Rows);
            // A 1000 prestore proposal is eligible for an amount of 1000 but not 999.
            Assert.Single(bll.GetEligibleList("", "1000", "200").Tables[0].Rows);
            Assert.Empty(bll.GetEligibleList("", "999", "200").Tables[0].Rows);

            Assert.False(bll.IsUsed(id));
            // A recharge that carries ProposalID marks the proposal used and drops it from the
            // eligible list.
            new CardInMoney().Add(new CardInMoneyModel { CardNo = "C001", InType = "现金", InMoney = 1000, Given = 150, ProposalID = id });
            Assert.True(bll.IsUsed(id));
            Assert.Empty(bll.GetEligibleList("CardNo='C001'", "1000", "200").Tables[0].Rows);

            // 100 + 150 from the recharge + 50 = 300 BalanceGiven.
            Assert.Equal(1, bll.UpdateCardInfo("C001", 50));
            Assert.Equal(300m, Convert.ToDecimal(bll.GetCardPrestoreGivenInfo("C001").Tables[0].Rows[0]["BalanceGiven"]));
            // The principal is stored and read back as a string.
            bll.SetGivenPrincipal("0.5");
            Assert.Equal("0.5", bll.GetGivenPrincipal());

            int other = bll.Add(new ProposalModel { CardNo = "C001", Prestore = 500, Given = 50 });
            // Delete returns the rows affected, leaving only the first proposal.
            Assert.Equal(1, bll.Delete(other));
            Assert.Single(bll.GetAllList().Tables[0].Rows);
        }
    }
}
