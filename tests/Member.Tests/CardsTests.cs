/*
 * Checks the member-card business classes (CardInfo, CardInfoJoin, CardUpgrade,
 * CardRevisionHistory, NickInsurance) against a database. Each test seeds rows with raw SQL
 * through the base class's Sql and Scalar helpers, calls the business methods, and checks both
 * their return values and the table contents read back directly. The private Card helper creates a
 * member and one card for it, so most tests start from it and then adjust card columns through its
 * set argument. Some tests change static CommonFunction settings (DataBaseConnectionType,
 * IsICCard) partway through, and the calls after that point run under the new setting.
 */
using System;
using System.Data;
using Member.Common;
using Member.MemberBLL;
using Xunit;
using CardInfoModel = Member.MemberModel.CardInfo;
using CardInfoJoinModel = Member.MemberModel.CardInfoJoin;
using CardNoListModel = Member.MemberModel.CardNoList;
using CardUpgradeModel = Member.MemberModel.CardUpgrade;

namespace Member.Tests
{
    /// <summary>
    /// 会员卡：发卡、状态、卡号库、余额与积分、保级、附属卡、升降级、期限调整、工本费
    /// </summary>
    public class CardsTests : DbTestBase
    {
        /// <summary>建会员（手机号 139+卡号）与其卡，set 为卡的其他列值</summary>
        private static int Card(string cardNo, string name, string set = null)
        {
            // The member's mobile is "139" followed by the card number, e.g. card "K001" gives
            // "139K001", which BalanceAndPoints looks up by mobile; the appended select returns
            // the new identity as the member id.
            int id = Convert.ToInt32(Scalar("insert into Member(FirstName,Mobile,OID) values('" + name + "','139" + cardNo + "',1) select @@IDENTITY"));
            Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID) values('" + cardNo + "'," + id + ",1,1)");
            if (set != null)
                Sql("update CardInfo set " + set + " where CardNo='" + cardNo + "'");
            return id;
        }

        private static decimal Dec(string sql)
        {
            // Scalar results, counts included, are compared as decimals, which is why the tests
            // assert against values like 4m and 0m.
            return Convert.ToDecimal(Scalar(sql));
        }

        private static DataRowCollection Rows(DataSet ds)
        {
            return ds.Tables[0].Rows;
        }

        [Fact]
        public void CardInfo_AddWithPackageUpdateListDelete()
        {
            Sql("insert into CardType(CardTypeName,CardLevel) values('会员卡','1')");
            Sql("insert into Combo(ID,ComboName,Price) values('TC1','保养套餐',800)");
            // The card type's package price (600) differs from the combo's list price (800), and
            // SalesMoney is expected to be 600, so the sale is recorded at the card-type price.
            Sql("insert into CardTypeCombo(CardTypeCode,ComboID,Price,Usefulllife) values(1,'TC1',600,0)");
            Sql("insert into ServiceItem(ItemCode,ItemName,ItemType) values('S001','洗车','美容')");
            // The combo holds 6 car washes; adding the card is expected to copy them into
            // CardComboService as 6 times under the service's name 洗车.
            Sql("insert into ComboService(ComboID,ItemCode,Times) values('TC1','S001',6)");
            int memberId = Convert.ToInt32(Scalar("insert into Member(FirstName,LastName,OID) values('李','四',1) select @@IDENTITY"));
            CardInfo bll = new CardInfo();
            Assert.Equal(1, bll.Add(new CardInfoModel { CardNo = "A001", MemberID = memberId, CardTypeCode = 1, OID = 1, SaleMan = "王", EndDate = new DateTime(2030, 1, 1), Creator = "admin" }, "TC1"));
            Assert.True(bll.Exists("A001"));
            Assert.True(bll.Exists(memberId));
            // Looking up "a001" is expected to return the stored spelling "A001".
            Assert.Equal("A001", bll.ExistsCard("a001"));
            Assert.Equal(600m, Dec("select SalesMoney from RecordSalesPackage where CardNo='A001' and ComboID='TC1' and EndDate is null"));
            Assert.Equal(6m, Dec("select Times from CardComboService where CardNo='A001' and ItemName='洗车'"));

            CardInfoModel model = bll.GetModel("A001");
            // CustomerName is expected to be FirstName followed by LastName: 李 + 四.
            Assert.Equal("李四", model.CustomerName);
            model.SaleMan = "赵";
            model.BalanceMoney = 100;
            bll.Update(model);
            Assert.Equal("赵", bll.GetModel("A001").SaleMan);
            Assert.Equal(100m, bll.GetBalanceMoney("A001"));
            Assert.Single(Rows(bll.GetList("Member.FirstName='李'", "inner join Member on CardInfo.MemberID=Member.MemberID")));
            Assert.Single(Rows(bll.GetAllList()));
            Assert.Single(Rows(bll.GetTopList()));

            Assert.Equal("", bll.Delete("A001"));
            Assert.False(bll.Exists("A001"));
            Assert.Null(bll.GetModel("A001"));
            // Deleting the card is expected to remove its package sale and its package service
            // rows as well, so both counts add up to 0.
            Assert.Equal(0m, Dec("select count(1) from RecordSalesPackage") + Dec("select count(1) from CardComboService"));
        }

        [Fact]
        public void CardInfo_ReadsCardMemberAndCar()
        {
            Sql("insert into CardType(CardTypeName,CardLevel) values('会员卡','1')");
            int id = Card("B001", "王五");
            Sql("insert into CarInfo(MemberID,CarNo,CarVinNo) values(" + id + ",'京A12345','VIN001')");
            CardInfo bll = new CardInfo();
            Assert.Equal("京A12345", bll.GetCarNo("B001"));
            // An unknown card gives an empty string rather than null, as do the VIN lookup below
            // and GetCarNo.
            Assert.Equal("", bll.GetCarNo("B002"));
            Assert.Equal("京A12345", bll.GetFirstCarNo("B001"));
            Assert.Equal("VIN001", bll.GetFirstCarVinNo("B001"));
            Assert.Equal("", bll.GetFirstCarVinNo("B002"));
            Assert.Equal("VIN001", bll.GetCardInfo("B001").Rows[0]["CarVinNo"]);

            DataSet both = bll.GetCardAndMemberInfo("B001");
            Assert.Equal("王五", Rows(both)[0]["MemberName"]);
            Assert.Equal("京A12345", both.Tables[1].Rows[0]["CarNo"]);
            // The where text uses the view's own column names, so the Chinese alias 会员卡号 is used
            // here and the table alias B in the next call.
            Assert.Single(bll.GetCardInfoList("", "View_MemberCardInfo", "会员卡号='B001'").Rows);
            DataSet list = bll.GetMemberCardInfo("", "View_MemberCardInfo", "B.CardNo='B001'");
            Assert.Single(Rows(list));
            Assert.Single(list.Tables[1].Rows);
            // With "GroupAddMember" as the first argument and empty table and filter, two tables
            // are still expected, each holding this test's single member.
            DataSet group = bll.GetMemberCardInfo("GroupAddMember", "", "");
            Assert.Single(Rows(group));
            Assert.Single(group.Tables[1].Rows);
        }

        [Fact]
        public void CardServiceTimes_AddedFromCardTypeItems()
        {
            Sql("insert into ServiceItem(ItemCode,ItemName,ItemType) values('S1','洗车','美容')");
            // Card type 3 grants 5 uses of service item 1, which the test expects to resolve to
            // the 洗车 row inserted above.
            Sql("insert into CardServiceItem(TypeCode,ServiceItem,Times) values(3,1,5)");
            CardInfo bll = new CardInfo();
            bll.AddCardServiceTimes("C001", 3);
            DataRow row = bll.CardServiceTimes().Select("CardNo='C001'")[0];
            Assert.Equal("洗车", row["ItemName"]);
            // The card's InitServiceTimes is expected to equal the card type's Times, 5.
            Assert.Equal(5, Convert.ToInt32(row["InitServiceTimes"]));
        }

        [Fact]
        public void Intro_AddsAndRemovesIntroducerPoints()
        {
            Sql("update SysSeting set Value='50' where KeyWord='IntroIntegral'");
            // The introducer starts at 100 points and the reward setting is 50, so after the intro
            // both the balance and the points detail TotalScore are expected at 150.
            Card("D001", "介绍人", "BalanceIntegral=100,SumIntegral=100");
            Card("D002", "新会员");
            CardInfo bll = new CardInfo();
            string name, card;
            bll.AddIntro("介绍人", "D001", "D002", 1);
            bll.GetIntro("D002", out name, out card);
            Assert.Equal("D001", card);
            Assert.Equal(150m, bll.GetModel("D001").BalanceIntegral);
            Assert.Equal(150m, Dec("select TotalScore from New_PointsDetail where CardNo='D001'"));

            // Mode 2 undoes the intro: the new member's introducer card is cleared to "" and the
            // 50 points come off again, 150 back to 100.
            bll.AddIntro("介绍人", "D001", "D002", 2);
            bll.GetIntro("D002", out name, out card);
            Assert.Equal("", card);
            Assert.Equal(100m, bll.GetModel("D001").BalanceIntegral);
        }

        [Fact]
        public void UpdateGroupMember_MovesMemberToNewGroup()
        {
            // The table is created only when missing, so the test still runs where it already
            // exists.
            Sql("IF OBJECT_ID('GroupAddMember') IS NULL CREATE TABLE GroupAddMember(GroupID int NOT NULL, MemberID int NOT NULL)");
            Sql("insert into GroupAddMember(GroupID,MemberID) values(1,5),(1,6)");
            // Arguments are member id, old group and new group; member 5 moves from group 1 to
            // group 2.
            new CardInfo().UpdateGroupMember("5", "1", "2");
            Assert.Equal(2m, Dec("select GroupID from GroupAddMember where MemberID=5"));
        }

        [Fact]
        public void NickInsurance_OweListAndDelete()
        {
            Card("R001", "丑");
            // The first row owes 20 - 5 = 15; the second is paid in full and is not expected in
            // the owing list, so exactly one row is returned.
            Sql("insert into NickInsurance(CardNo,NickInsurance,PaidMoney) values('R001',20,5),('R001',20,20)");
            CardInfo bll = new CardInfo();
            DataTable owe = bll.GetOweNickInsurance("C.CardNo='R001'").Tables[0];
            Assert.Single(owe.Rows);
            Assert.Equal(15m, Convert.ToDecimal(owe.Rows[0]["OweMoney"]));
            string id = owe.Rows[0]["ID"].ToString();
            Assert.Equal("", new NickInsurance().DelNickInsurance(id));
            Assert.Empty(Rows(bll.GetOweNickInsurance("")));
            // Deleting the same id twice is expected to return a non-empty message the second
            // time, since the row is already gone.
            Assert.NotEqual("", new NickInsurance().DelNickInsurance(id));
        }

        [Fact]
        public void CardItems_ComboPresentPackageAndConsumeItems()
        {
            Sql("insert into ServiceItem(ItemCode,ItemName,ItemType,ItemPrice) values('S1','洗车','美容',30),('S2','换油','保养',200)");
            // Card type 2 presents 洗车, so only that service item is expected to be marked Selected
            // for type 2; type 3's item keeps its combined name with an empty ItemType.
            Sql("insert into CardPresentItem(CardTypeCode,ItemName,ItemType,Times) values(2,'洗车','美容',4),(3,'换油(保养)','',2)");
            CardInfo bll = new CardInfo();
            DataTable combo = bll.GetCardComboItem(2);
            Assert.True(Convert.ToBoolean(combo.Select("ItemName='洗车'")[0]["Selected"]));
            Assert.False(Convert.ToBoolean(combo.Select("ItemName='换油'")[0]["Selected"]));
            Assert.Equal(2, Convert.ToInt32(bll.GetCardPresentItem(3).Select("ServiceItem='换油(保养)'")[0]["UseTimes"]));

            Sql("insert into RecordSalesPackage(BillNo,CardNo,ComboID,OID) values('X1','E001','TC1',1)");
            Sql("insert into CardComboService(SalesPackageID,CardNo,ItemName,ItemType,Times) values(1,'E001','洗车','美容',3)");
            // The package service line is expected as name, type in brackets and a count:
            // "洗车(美容),3次".
            Assert.Equal("洗车(美容),3次", bll.GetCardPresentItem(1, "E001").Rows[0]["ItemName"]);

            Sql("insert into CardConsumeTemporary(BillNo,CardNo,ServiceType) values('T1','E001','保养')");
            Sql("insert into CardConsumeItemTemporary(BillNo,ItemCode,ServiceItem,Number) values('T1','S2','换油',1)");
            // The price 200 comes from service item S2's ItemPrice, since the temporary consume
            // row itself carries no price.
            Assert.Equal(200m, Convert.ToDecimal(bll.GetConsumeItems("T1").Rows[0]["ItemPrice"]));
            CommonFunction.DataBaseConnectionType = "2";
            // After DataBaseConnectionType is switched to "2" the same query is run again and must
            // give the same price.
            Assert.Equal(200m, Convert.ToDecimal(bll.GetConsumeItems("T1").Rows[0]["ItemPrice"]));
        }

        [Fact]
        public void CardStatus_LossPauseReuseAndUntread()
        {
            Card("F001", "甲");
            CardInfo bll = new CardInfo();
            // CardState is false for a normal card and becomes true when the card is lost or
            // paused.
            Assert.False(bll.CardState("F001"));
            Assert.Equal(1, bll.SetLoss("F001", "丢失"));
            Assert.True(bll.IsLoss("F001"));
            Assert.True(bll.CardState("F001"));
            // true reuses a lost card, false resumes a paused one, as the following checks show.
            Assert.Equal(1, bll.ReUesCard("F001", true, "找到"));
            Assert.False(bll.IsLoss("F001"));
            Assert.Equal(1, bll.SetPause("F001"));
            Assert.True(bll.CardState("F001"));
            Assert.Equal(1, bll.ReUesCard("F001", false, "恢复"));
            Assert.False(bll.CardState("F001"));
            // A card number that does not exist is expected to give 0 rows affected.
            Assert.Equal(0, bll.SetLoss("F009", "无此卡"));
            // Four log entries mention F001: loss, reuse, pause and reuse again; the failed F009
            // call does not match this pattern.
            Assert.Equal(4m, Dec("select count(1) from SysLog where Infomation like '%卡号:F001,%'"));
            Card("G001", "乙", "BalanceMoney=300,BalanceGiven=50");
            Assert.False(bll.IsUntread("G001"));
            // Refunding 300 in balance and 50 in given money is expected to return "" and leave
            // the balance at 0.
            Assert.Equal("", bll.Untread("G001", "退卡", 300, 50));
            Assert.True(bll.IsUntread("G001"));
            Assert.Equal(0m, bll.GetBalanceMoney("G001"));
        }

        [Fact]
        public void ReplenishAndReplace_MoveCardToNewNumber()
        {
            Card("H001", "丙", "IsLoss=1,BalanceMoney=80");
            Sql("insert into CardServiceTimes(CardNo,ServiceItemId,ServiceTimes) values('H001',1,2)");
            Sql("insert into CardInfoJoin(MainCard,JoinCard) values('H001','H001-1')");
            CardInfo bll = new CardInfo();
            // Replenishing the lost card H001 as H002 is expected to remove H001, clear the loss
            // flag, carry the balance of 80 and re-key its service-times row.
            Assert.Equal(1, bll.SetToReplenishCard("H001", "H002"));
            Assert.False(bll.Exists("H001"));
            Assert.False(bll.IsLoss("H002"));
            Assert.Equal(80m, bll.GetBalanceMoney("H002"));
            Assert.Equal("H002", Scalar("select CardNo from CardServiceTimes"));

            Assert.Equal(1, bll.SetToReplaceCard("H002", "H003"));
            // Replacing the card also moves the join card's MainCard to the new number.
            Assert.Equal("H003", Scalar("select MainCard from CardInfoJoin"));
            // H001 no longer exists after the replenish above, so replacing it affects 0 rows.
            Assert.Equal(0, bll.SetToReplaceCard("H001", "H009"));
        }

        [Fact]
        public void IsOverdue_CardPastEndDate()
        {
            Card("J001", "丁", "EndDate=dateadd(day,-1,getdate())");
            Card("J002", "戊", "EndDate=dateadd(year,1,getdate())");
            Card("J003", "己");
            CardInfo bll = new CardInfo();
            Assert.True(bll.IsOverdue("J001"));
            Assert.False(bll.IsOverdue("J002"));
            // A card without an end date is not treated as overdue.
            Assert.False(bll.IsOverdue("J003"));
        }

        [Fact]
        public void CardNoPool_HandsOutLocksAndPublishes()
        {
            CardInfo bll = new CardInfo();
            Assert.Equal(1, bll.AddCardNoList(new CardNoListModel { CardNo = "0000001", DecryptionCardNo = "123456780000001" }));
            bll.AddCardNoList(new CardNoListModel { CardNo = "0000002", DecryptionCardNo = "123456780000002" });
            // The second argument is the publish flag: 0 before DeleteCardNo publishes the number,
            // 1 after it, as the later checks show.
            Assert.True(bll.GetCardNoList("0000001", 0));
            Assert.Equal("123456780000002", bll.GetDecryptionCardNo2("0000002"));
            // With nothing handed out yet, the first pool number 0000001 is expected.
            Assert.Equal("0000001", bll.GetEncodeCardNo());

            // 发出的号被锁住不再发出；换号时先释放原号
            Assert.Equal("123456780000001", bll.GetDecryptionCardNo(""));
            // 0000001 is now locked, so the next call hands out 0000002.
            Assert.Equal("123456780000002", bll.GetDecryptionCardNo(""));
            Assert.Equal("123456780000001", bll.GetDecryptionCardNo("123456780000001"));

            bll.LockCardNo("0000001", false);
            Assert.Equal(0m, Dec("select IsLock from CardNoList where CardNo='0000001'"));
            CommonFunction.IsICCard = true;
            // With IsICCard set, LockCardNo is expected to find the pool row by its decrypted
            // number, here locking 0000001 again.
            bll.LockCardNo("123456780000001", true);
            Assert.Equal(1m, Dec("select IsLock from CardNoList where CardNo='0000001'"));

            // The first DeleteCardNo returns the number and marks it published; a second call on
            // the same number returns "".
            Assert.Equal("0000001", bll.DeleteCardNo("0000001"));
            Assert.True(bll.GetCardNoList("0000001", 1));
            Assert.Equal("", bll.DeleteCardNo("0000001"));
            bll.DeleteCardNo("0000002", "IC99");
            // The overload with an IC card id stores that id on the published row.
            Assert.Equal("IC99", Scalar("select ICCardID from CardNoList where CardNo='0000002' and IsPublish=1"));
            // DeleteCardNoList removes the pool row itself, so it is not found even as published.
            Assert.Equal(1, bll.DeleteCardNoList("0000002"));
            Assert.False(bll.GetCardNoList("0000002", 1));
        }

        [Fact]
        public void BalanceAndPoints_UpdateReadAndDetail()
        {
            Card("K001", "庚", "BalanceMoney=100,SumInMoney=500,BalanceIntegral=200,SumIntegral=200");
            Sql("insert into Combo(ID,ComboName,Price) values('TC1','保养套餐',800)");
            CardInfo bll = new CardInfo();
            bll.UpdateMoney("K001", -30);
            // 100 - 30 = 70, while SumInMoney stays 500, so spending does not reduce the total
            // paid in.
            Assert.Equal(70m, bll.GetBalanceMoney("K001"));
            Assert.Equal(500, bll.GetSumInMoney("K001"));
            bll.UpdateIntegral("K001", 50m);
            // 200 + 50 = 250 points.
            Assert.Equal(250m, Convert.ToDecimal(Rows(bll.GetIntegral("CardNo='K001'"))[0]["BalanceIntegral"]));

            Assert.Equal(1, bll.InsertPointsDetail("K001", "洗车", 10, 1));
            DataTable packages = new DataTable();
            packages.Columns.Add("ComboID");
            packages.Rows.Add("TC1");
            Assert.Equal(1, bll.InsertPointsDetail("K001", "购买套餐", 20, 2, packages.Select()));
            Assert.Equal(1, bll.InsertPointsDetail("K001", -40, 3));
            DataTable today = bll.getPointsDetail(1).Tables[0];
            Assert.Equal(3, today.Rows.Count);
            // The first detail row's TotalScore is 260 = 250 + 10, the balance after the first
            // 10-point entry.
            Assert.Equal(260m, Convert.ToDecimal(today.Rows[0]["TotalScore"]));
            // The package entry's item name is expected to have the combo name TC1 = 保养套餐 appended
            // in brackets.
            Assert.Equal("购买套餐(保养套餐)", today.Rows[1]["ItemName"]);
            // The date range is passed as today's date in the current culture's short format,
            // which is expected to include all three entries.
            string day = DateTime.Today.ToShortDateString();
            Assert.Equal(3, Rows(bll.getPointsDetail(1, day, day)).Count);
            Assert.Empty(Rows(bll.getPointsDetail(1, "2000/1/1", "2000/1/2")));
            Assert.Equal("K001", Rows(bll.getCardIfnbyMobile("139K001"))[0]["会员卡号"]);
        }

        [Fact]
        public void UpdateCardConsume_TakesPointsFromValidRecordsInTurn()
        {
            Card("L001", "辛");
            string future = DateTime.Now.AddMonths(6).ToString("yyyy-MM-dd");
            // B1 and B2 are valid; B3 expired in 2000 and -B4 has a bill number starting with "-".
            Sql("insert into CardConsume(BillNo,CardNo,OID,IntegralRemain,integralPeriod) values('B1','L001',1,30,'" + future + "'),('B2','L001',1,50,'" + future
                + "'),('B3','L001',1,40,'2000-01-01'),('-B4','L001',1,10,'" + future + "')");
            CardInfo bll = new CardInfo();
            Func<string, decimal> remain = bill => Dec("select IntegralRemain from CardConsume where BillNo='" + bill + "'");
            // Only B1 and B2 are expected, so expired records and the "-" bill are left out.
            Assert.Equal(2, bll.GetCardConsume("L001").Rows.Count);

            // 60 points are expected to come out of the valid records in turn: B1 30 → 0, then B2
            // 50 → 20, while the expired B3 keeps its 40.
            bll.UpdateCardConsume("L001", 200m, 60m);
            Assert.Equal(0m, remain("B1"));
            Assert.Equal(20m, remain("B2"));
            Assert.Equal(40m, remain("B3"));

            // 30 分中 10 分不在有效记录里，只从记录中扣 10 分
            bll.UpdateCardConsume("L001", 30m, 20m);
            Assert.Equal(10m, remain("B2"));
        }

        [Fact]
        public void KeepLevel_LevelsPointsAndChange()
        {
            // The test expects these card types to get codes 1 to 4 in insert order, which the
            // KeepLevelPoints rows and the code checks below depend on.
            Sql("insert into CardType(CardTypeName,CardLevel) values('会员卡','1'),('会员卡','2'),('会员卡','3'),('贵宾卡','1')");
            Sql("insert into KeepLevelPoints(CardTypeCode,KeepPoints,UpPoints) values(1,0,100),(2,100,300),(4,0,0)");
            Card("M001", "壬", "IssueDate='2020-01-01'");
            Card("M002", "癸", "IsLoss=1");
            CardInfo bll = new CardInfo();
            Assert.Equal(new DateTime(2020, 1, 1), Convert.ToDateTime(bll.getMinDateFromCardInfo()));
            DataTable cards = bll.getCardInfo_quanovel().Tables[0];
            // The lost card M002 is expected to be left out, so only M001 at level 1 is listed.
            Assert.Single(cards.Rows);
            Assert.Equal("1", cards.Rows[0]["CardLevel"]);
            Assert.Equal(3, Rows(bll.getKeepPoints_quanovel()).Count);
            // Only codes 1 and 2 have keep-points rows among the 会员卡 types, so filtering by name
            // gives two of the three rows.
            Assert.Equal(2, Rows(bll.getKeepPoints_quanovel("会员卡")).Count);
            Assert.Equal(300m, Convert.ToDecimal(Rows(bll.getKeepPoints_quanovel(2))[0]["UpPoints"]));
            DataRow levels = Rows(bll.getMaxMinLevelByCardType_quanovel("会员卡"))[0];
            Assert.Equal(3, Convert.ToInt32(levels["MaxLevel"]));
            Assert.Equal(1, Convert.ToInt32(levels["MinLevel"]));
            Assert.Single(Rows(bll.getExtSameCardLevel_quanovel("会员卡", "2")));
            // No 贵宾卡 type has level 2, so that lookup is empty.
            Assert.Empty(Rows(bll.getExtSameCardLevel_quanovel("贵宾卡", "2")));

            Sql("insert into New_PointsDetail(CardNo,Points,CreateTime) values('M001',80,'2024-03-01'),('M001',70,'2025-03-01')");
            // Only the 2025 points row falls inside the 2025 range.
            Assert.Single(Rows(bll.getNew_PointsDetail_quanovel("M001", new DateTime(2025, 1, 1), new DateTime(2025, 12, 31))));

            // Moving M001 to card type 2 is expected to affect one row, change CardTypeCode and
            // stamp KeepLevelDate with today.
            Assert.Equal(1, bll.KeepLevel_Method_quanovel("M001", 2));
            Assert.Equal(2, bll.GetModel("M001").CardTypeCode);
            Assert.Equal(DateTime.Today, Convert.ToDateTime(Rows(bll.getCardInfo_quanovel())[0]["KeepLevelDate"]).Date);
            // A card type code that does not exist is expected to change nothing and return 0.
            Assert.Equal(0, bll.KeepLevel_Method_quanovel("M001", 9));

            // 不重设生效时间时，降级不改它
            Assert.Equal(1, bll.UpdateKeepLevel_Setting(0));
            Sql("update CardInfo set KeepLevelDate='2024-06-01' where CardNo='M001'");
            Assert.Equal(1, bll.KeepLevel_Method_quanovel("M001", 1));
            Assert.Equal(new DateTime(2024, 6, 1), Convert.ToDateTime(Rows(bll.getCardInfo_quanovel())[0]["KeepLevelDate"]));
            Assert.Equal(1, bll.UpdateKeepLevel_Setting("KeepLevel_Months", "6"));
            DataTable parameters = bll.getKeepLevel_parameter_quanovel().Tables[0];
            Assert.Equal("0", parameters.Select("KeyWord='KeepLevel_ResetDate'")[0]["Value"]);
            Assert.Equal("6", parameters.Select("KeyWord='KeepLevel_Months'")[0]["Value"]);
        }

        [Fact]
        public void KeepLevel_RecordsAndFlags()
        {
            Card("M001", "壬");
            CardInfo bll = new CardInfo();
            // The returned value is expected to be positive once the record is written.
            Assert.True(bll.RecordKeepLevel_quanovel(new Member.MemberModel.RecordKeepLevel { CardNo = "M001", OldLevel = "1", NewLevel = "2", Points = 150, KeepPoints = 100, KeepLevel_flag = "202501" }) > 0);
            // Setting flag 1 on the "202501" batch is expected to touch exactly the one record
            // written above.
            Assert.Equal(1, bll.UpdateKeepLevel_flag_quanovel("202501", 1));
            DataRow detail = Rows(bll.getKeepLevel_Detail_quanovel())[0];
            Assert.Equal(1, Convert.ToInt32(detail["Flag"]));
            Assert.Equal("壬", detail["CustomerName"]);

            // Before any Insert call, the Update query for M001 finds no row.
            Assert.Empty(Rows(bll.getKeepLevel_flagInfo_Update("M001", 1)));
            Assert.Equal(0, Convert.ToInt32(Rows(bll.getKeepLevel_flagInfo_Insert("M001", 0))[0]["Flag"]));
            // Insert is expected to give a row with Flag 0 whether 0 or 5 is passed, and the next
            // Update call returns it with Flag 1.
            Assert.Equal(0, Convert.ToInt32(Rows(bll.getKeepLevel_flagInfo_Insert("M001", 5))[0]["Flag"]));
            Assert.Equal(1, Convert.ToInt32(Rows(bll.getKeepLevel_flagInfo_Update("M001", 1))[0]["Flag"]));
            // After both Insert calls only one flag row is expected, so the second call does not
            // add another.
            Assert.Single(Rows(bll.getKeepLevel_flagInfo()));
        }

        [Fact]
        public void CardInfoJoin_JoinCardsLossAndRemark()
        {
            Card("N001", "子");
            CardInfoJoin join = new CardInfoJoin();
            join.Add(new CardInfoJoinModel { MainCard = "N001", JoinCard = "N001-1", Creator = "admin" });
            Assert.Single(Rows(join.GetList("MainCard='N001'")));
            CardInfo bll = new CardInfo();
            bll.UpdateCardInfoJoin("N001", "N001-1");
            bll.UpdateCardInfoJoin("N001", "N001-2");
            // Each call is expected to append "附属卡号:" plus the join card number to the main card's
            // Remark, separated by commas.
            Assert.Equal("附属卡号:N001-1,附属卡号:N001-2", bll.GetModel("N001").Remark);

            // SetLoss2 takes the join card number and is expected to set IsLoss on that
            // CardInfoJoin row.
            Assert.Equal(1, bll.SetLoss2("N001-1", "丢失"));
            Assert.True(join.GetModel("N001", "N001-1").IsLoss);
            Assert.Equal(1, bll.ReUseCard2("N001-1", "找到"));
            CardInfoJoinModel model = join.GetModel("N001", "N001-1");
            Assert.False(model.IsLoss);
            model.Creator = "张";
            join.Update(model);
            Assert.Equal("张", join.GetModel("N001", "N001-1").Creator);
            join.Delete("N001", "N001-1");
            Assert.Null(join.GetModel("N001", "N001-1"));
        }

        [Fact]
        public void CardUpgrade_AddUpdateGetDelete()
        {
            CardUpgrade bll = new CardUpgrade();
            // Add returns the new record id, which the calls below use as the key.
            int id = bll.Add(new CardUpgradeModel { CardNo = "P001", CustomerName = "甲", OldLevel = "1", NewLevel = "2", UpgradeType = "手动", IsUpgrade = true, Creator = "admin", CreateDate = DateTime.Now });
            CardUpgradeModel model = bll.GetModel(id);
            Assert.Equal("2", model.NewLevel);
            model.Reason = "积分达标";
            bll.Update(model);
            Assert.Equal("积分达标", bll.GetModel(id).Reason);
            Assert.Single(Rows(bll.GetList("CardNo='P001'")));
            Assert.Single(Rows(bll.GetAllList()));
            bll.Delete(id);
            Assert.Null(bll.GetModel(id));
        }

        [Fact]
        public void CardRevisionHistory_AllAndByDate()
        {
            Card("Q001", "丑");
            // One row is dated May 2024 and one today, so only the first falls inside the May 2024
            // range.
            Sql("insert into ExtandDays(CardNo,Days,CreateDate) values('Q001',30,'2024-05-10'),('Q001',60,getdate())");
            CardRevisionHistory bll = new CardRevisionHistory();
            Assert.Equal(2, bll.GetAllCardRevisionHistoryList().Rows.Count);
            DataTable may = bll.GetCardRevisionHistoryList(new DateTime(2024, 5, 1), new DateTime(2024, 5, 31));
            Assert.Single(may.Rows);
            Assert.Equal(30, Convert.ToInt32(may.Rows[0]["Days"]));
            // The history row is expected to carry the card owner's name from the member record.
            Assert.Equal("丑", may.Rows[0]["CustomerName"]);
        }
    }
}
