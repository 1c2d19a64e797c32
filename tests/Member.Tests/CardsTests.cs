using System;
using System.Data;
using Member.Common;
using Member.MemberBLL;
using Xunit;
using CardInfoModel = Member.MemberModel.CardInfo;
using CardInfoJoinModel = Member.MemberModel.CardInfoJoin;
using CardNoListModel = Member.MemberModel.CardNoList;
using CardUpgradeModel = Member.MemberModel.CardUpgrade;
using RecordKeepLevelModel = Member.MemberModel.RecordKeepLevel;

namespace Member.Tests
{
    /// <summary>
    /// 会员卡：发卡、状态、卡号库、余额与积分、保级、附属卡、升降级、期限调整、工本费
    /// </summary>
    public class CardsTests : DbTestBase
    {
        /// <summary>
        /// 建一个会员（门店 1，手机号 139+卡号）和他的卡（卡类型 1），set 为卡的其他列值
        /// </summary>
        private static int Card(string cardNo, string name, string set = null)
        {
            int id = Convert.ToInt32(Scalar("insert into Member(FirstName,Mobile,OID) values('" + name + "','139" + cardNo + "',1) select @@IDENTITY"));
            Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID) values('" + cardNo + "'," + id + ",1,1)");
            if (set != null)
                Sql("update CardInfo set " + set + " where CardNo='" + cardNo + "'");
            return id;
        }

        [Fact]
        public void CardInfo_AddWithPackageUpdateListDelete()
        {
            Sql("insert into CardType(CardTypeName,CardLevel) values('会员卡','1')");
            Sql("insert into Combo(ID,ComboName,Price) values('TC1','保养套餐',800)");
            Sql("insert into CardTypeCombo(CardTypeCode,ComboID,Price) values(1,'TC1',600)");
            int memberId = Convert.ToInt32(Scalar("insert into Member(FirstName,LastName,OID) values('李','四',1) select @@IDENTITY"));
            CardInfo bll = new CardInfo();
            Assert.Equal(1, bll.Add(new CardInfoModel { CardNo = "A001", MemberID = memberId, CardTypeCode = 1, OID = 1, SaleMan = "王", EndDate = new DateTime(2030, 1, 1), Creator = "admin" }, "TC1"));
            Assert.True(bll.Exists("A001"));
            Assert.True(bll.Exists(memberId));
            Assert.False(bll.Exists(memberId + 1));
            Assert.Equal("A001", bll.ExistsCard("a001"));
            Assert.Equal("", bll.ExistsCard("A002"));
            Assert.Equal(600m, Convert.ToDecimal(Scalar("select SalesMoney from RecordSalesPackage where CardNo='A001' and ComboID='TC1'")));

            CardInfoModel model = bll.GetModel("A001");
            Assert.Equal("李四", model.CustomerName);
            Assert.Equal(new DateTime(2030, 1, 1), model.EndDate);
            model.SaleMan = "赵";
            model.BalanceMoney = 100;
            bll.Update(model);
            Assert.Equal("赵", bll.GetModel("A001").SaleMan);
            Assert.Equal(100m, bll.GetBalanceMoney("A001"));
            Assert.Single(bll.GetList("Member.FirstName='李'", "inner join Member on CardInfo.MemberID=Member.MemberID").Tables[0].Rows);
            Assert.Single(bll.GetAllList().Tables[0].Rows);
            Assert.Single(bll.GetTopList().Tables[0].Rows);

            Assert.Equal("", bll.Delete("A001"));
            Assert.False(bll.Exists("A001"));
            Assert.Null(bll.GetModel("A001"));
        }

        [Fact]
        public void CardInfo_ReadsCardMemberAndCar()
        {
            Sql("insert into CardType(CardTypeName,CardLevel) values('会员卡','1')");
            int id = Card("B001", "王五");
            Sql("insert into CarInfo(MemberID,CarNo,CarVinNo) values(" + id + ",'京A12345','VIN001')");
            CardInfo bll = new CardInfo();
            Assert.Equal("京A12345", bll.GetCarNo("B001"));
            Assert.Equal("京A12345", bll.GetFirstCarNo("B001"));
            Assert.Equal("VIN001", bll.GetFirstCarVinNo("B001"));
            Assert.Equal("", bll.GetFirstCarVinNo("B002"));
            DataTable info = bll.GetCardInfo("B001");
            Assert.Equal("VIN001", info.Rows[0]["CarVinNo"]);
            Assert.Equal("总店", info.Rows[0]["OrganizationName"]);

            DataSet both = bll.GetCardAndMemberInfo("B001");
            Assert.Equal("王五", both.Tables[0].Rows[0]["MemberName"]);
            Assert.Equal("京A12345", both.Tables[1].Rows[0]["CarNo"]);
            Assert.Single(bll.GetCardInfoList("", "View_MemberCardInfo", "会员卡号='B001'").Rows);
            DataSet list = bll.GetMemberCardInfo("", "View_MemberCardInfo", "B.CardNo='B001'");
            Assert.Single(list.Tables[0].Rows);
            Assert.Single(list.Tables[1].Rows);
            Assert.Single(bll.GetMemberCardInfo("ucMemberGroup", "View_MemberCardInfo", "B.CardNo='B001'").Tables[0].Rows);
        }

        [Fact]
        public void CardServiceTimes_AddedFromCardTypeItems()
        {
            Sql("insert into ServiceItem(ItemCode,ItemName,ItemType) values('S1','洗车','美容')");
            Sql("insert into CardServiceItem(TypeCode,ServiceItem,Times) values(3,1,5)");
            CardInfo bll = new CardInfo();
            bll.AddCardServiceTimes("C001", 3);
            DataRow row = bll.CardServiceTimes().Select("CardNo='C001'")[0];
            Assert.Equal("洗车", row["ItemName"]);
            Assert.Equal(5, Convert.ToInt32(row["InitServiceTimes"]));
            Assert.Equal("套餐卡", row["ServiceType"]);
        }

        [Fact]
        public void Intro_AddsAndRemovesIntroducerPoints()
        {
            Sql("update SysSeting set Value='50' where KeyWord='IntroIntegral'");
            Card("D001", "介绍人", "BalanceIntegral=100,SumIntegral=100");
            Card("D002", "新会员");
            CardInfo bll = new CardInfo();
            string name, card;
            bll.AddIntro("介绍人", "D001", "D002", 1);
            bll.GetIntro("D002", out name, out card);
            Assert.Equal("D001", card);
            Assert.Equal("介绍人", name);
            Assert.Equal(150m, bll.GetModel("D001").BalanceIntegral);
            Assert.Equal(150m, Convert.ToDecimal(Scalar("select TotalScore from New_PointsDetail where CardNo='D001'")));

            bll.AddIntro("介绍人", "D001", "D002", 2);
            bll.GetIntro("D002", out name, out card);
            Assert.Equal("", card);
            Assert.Equal(100m, bll.GetModel("D001").BalanceIntegral);
        }

        [Fact]
        public void UpdateGroupMember_MovesMemberToNewGroup()
        {
            Sql("IF OBJECT_ID('GroupAddMember') IS NULL CREATE TABLE GroupAddMember(GroupID int NOT NULL, MemberID int NOT NULL)");
            Sql("insert into GroupAddMember(GroupID,MemberID) values(1,5)");
            Sql("insert into GroupAddMember(GroupID,MemberID) values(1,6)");
            new CardInfo().UpdateGroupMember("5", "1", "2");
            Assert.Equal(2, Convert.ToInt32(Scalar("select GroupID from GroupAddMember where MemberID=5")));
            Assert.Equal(1, Convert.ToInt32(Scalar("select GroupID from GroupAddMember where MemberID=6")));
        }

        [Fact]
        public void NickInsurance_OweListAndDelete()
        {
            Card("R001", "丑");
            Sql("insert into NickInsurance(CardNo,NickInsurance,PaidMoney) values('R001',20,5)");
            Sql("insert into NickInsurance(CardNo,NickInsurance,PaidMoney) values('R001',20,20)");
            CardInfo bll = new CardInfo();
            DataTable owe = bll.GetOweNickInsurance("C.CardNo='R001'").Tables[0];
            Assert.Single(owe.Rows);
            Assert.Equal(15m, Convert.ToDecimal(owe.Rows[0]["OweMoney"]));
            string id = owe.Rows[0]["ID"].ToString();
            Assert.Equal("", new NickInsurance().DelNickInsurance(id));
            Assert.Empty(bll.GetOweNickInsurance("").Tables[0].Rows);
            Assert.NotEqual("", new NickInsurance().DelNickInsurance(id));
        }

        [Fact]
        public void CardItems_ComboPresentPackageAndConsumeItems()
        {
            Sql("insert into ServiceItem(ItemCode,ItemName,ItemType,ItemPrice) values('S1','洗车','美容',30)");
            Sql("insert into ServiceItem(ItemCode,ItemName,ItemType,ItemPrice) values('S2','换油','保养',200)");
            Sql("insert into CardPresentItem(CardTypeCode,ItemName,ItemType,Times) values(2,'洗车','美容',4)");
            Sql("insert into CardPresentItem(CardTypeCode,ItemName,ItemType,Times) values(3,'换油(保养)','',2)");
            CardInfo bll = new CardInfo();
            DataTable combo = bll.GetCardComboItem(2);
            Assert.True(Convert.ToBoolean(combo.Select("ItemName='洗车'")[0]["Selected"]));
            Assert.Equal(4, Convert.ToInt32(combo.Select("ItemName='洗车'")[0]["UseTimes"]));
            Assert.False(Convert.ToBoolean(combo.Select("ItemName='换油'")[0]["Selected"]));
            Assert.Equal(2, Convert.ToInt32(bll.GetCardPresentItem(3).Select("ServiceItem='换油(保养)'")[0]["UseTimes"]));

            Sql("insert into RecordSalesPackage(BillNo,CardNo,ComboID,OID) values('X1','E001','TC1',1)");
            Sql("insert into CardComboService(SalesPackageID,CardNo,ItemName,ItemType,Times) values(1,'E001','洗车','美容',3)");
            Assert.Equal("洗车(美容),3次", bll.GetCardPresentItem(1, "E001").Rows[0]["ItemName"]);

            Sql("insert into CardConsumeTemporary(BillNo,CardNo,ServiceType) values('T1','E001','保养')");
            Sql("insert into CardConsumeItemTemporary(BillNo,ItemCode,ServiceItem,Number) values('T1','S2','换油',1)");
            Assert.Empty(bll.GetConsumeItems("T1").Rows);
            CommonFunction.DataBaseConnectionType = "2";
            Assert.Equal(200m, Convert.ToDecimal(bll.GetConsumeItems("T1").Rows[0]["ItemPrice"]));
        }

        [Fact]
        public void CardStatus_LossPauseAndReuse()
        {
            Card("F001", "甲");
            CardInfo bll = new CardInfo();
            Assert.False(bll.CardState("F001"));
            Assert.Equal(1, bll.SetLoss("F001", "丢失"));
            Assert.True(bll.IsLoss("F001"));
            Assert.True(bll.CardState("F001"));
            Assert.Equal(1, bll.ReUesCard("F001", true, "找到"));
            Assert.False(bll.IsLoss("F001"));
            Assert.Equal(1, bll.SetPause("F001"));
            Assert.True(bll.CardState("F001"));
            Assert.Equal(1, bll.ReUesCard("F001", false, "恢复"));
            Assert.False(bll.CardState("F001"));
            Assert.Equal(0, bll.SetLoss("F009", "无此卡"));
            Assert.Equal(4, Convert.ToInt32(Scalar("select count(1) from CardStateRecord where CardNo='F001'")));
            Assert.Equal("丢失", Scalar("select Reason from CardStateRecord where OperateType='挂失'"));
        }

        [Fact]
        public void Untread_RefundsBalanceAndStopsCard()
        {
            Card("G001", "乙", "BalanceMoney=300,BalanceGiven=50");
            CardInfo bll = new CardInfo();
            Assert.False(bll.IsUntread("G001"));
            Assert.Equal("", bll.Untread("G001", "退卡", 300, 50));
            Assert.True(bll.IsUntread("G001"));
            Assert.Equal(0m, bll.GetBalanceMoney("G001"));
            Assert.Equal(0m, bll.GetModel("G001").BalanceGiven);
            Assert.Equal(300m, Convert.ToDecimal(Scalar("select BalanceMoney from CardStateRecord where CardNo='G001' and OperateType='止付'")));
        }

        [Fact]
        public void ReplenishAndReplace_MoveCardToNewNumber()
        {
            Card("H001", "丙", "IsLoss=1,BalanceMoney=80");
            Sql("insert into CardServiceTimes(CardNo,ServiceItemId,ServiceTimes) values('H001',1,2)");
            Sql("insert into CardInfoJoin(MainCard,JoinCard) values('H001','H001-1')");
            CardInfo bll = new CardInfo();
            Assert.Equal(1, bll.SetToReplenishCard("H001", "H002"));
            Assert.False(bll.Exists("H001"));
            Assert.False(bll.IsLoss("H002"));
            Assert.Equal(80m, bll.GetBalanceMoney("H002"));
            Assert.Equal("H002", Scalar("select CardNo from CardServiceTimes"));

            Assert.Equal(1, bll.SetToReplaceCard("H002", "H003"));
            Assert.Equal("H003", Scalar("select MainCard from CardInfoJoin"));
            Assert.Equal("原卡号:H002", Scalar("select Reason from CardStateRecord where OperateType='换卡'"));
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
            Assert.False(bll.IsOverdue("J003"));
        }

        [Fact]
        public void CardNoPool_HandsOutLocksAndPublishes()
        {
            CardInfo bll = new CardInfo();
            Assert.Equal(1, bll.AddCardNoList(new CardNoListModel { CardNo = "0000001", DecryptionCardNo = "123456780000001" }));
            bll.AddCardNoList(new CardNoListModel { CardNo = "0000002", DecryptionCardNo = "123456780000002" });
            Assert.True(bll.GetCardNoList("0000001", 0));
            Assert.False(bll.GetCardNoList("0000001", 1));
            Assert.Equal("123456780000002", bll.GetDecryptionCardNo2("0000002"));
            Assert.Equal("0000001", bll.GetEncodeCardNo());

            // 发出的空闲卡号被锁住，不再发出；换号时先释放原号
            Assert.Equal("123456780000001", bll.GetDecryptionCardNo(""));
            Assert.Equal("123456780000002", bll.GetDecryptionCardNo(""));
            Assert.Equal("123456780000001", bll.GetDecryptionCardNo("123456780000001"));

            bll.LockCardNo("0000001", false);
            Assert.False(Convert.ToBoolean(Scalar("select IsLock from CardNoList where CardNo='0000001'")));
            CommonFunction.IsICCard = true;
            bll.LockCardNo("123456780000001", true);
            Assert.True(Convert.ToBoolean(Scalar("select IsLock from CardNoList where CardNo='0000001'")));

            Assert.Equal("0000001", bll.DeleteCardNo("0000001"));
            Assert.True(bll.GetCardNoList("0000001", 1));
            Assert.Equal("", bll.DeleteCardNo("0000001"));
            bll.DeleteCardNo("0000002", "IC99");
            Assert.Equal("IC99", Scalar("select ICCardID from CardNoList where CardNo='0000002' and IsPublish=1"));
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
            Assert.Equal(70m, bll.GetBalanceMoney("K001"));
            Assert.Equal(500, bll.GetSumInMoney("K001"));
            bll.UpdateIntegral("K001", 50m);
            Assert.Equal(250m, Convert.ToDecimal(bll.GetIntegral("CardNo='K001'").Tables[0].Rows[0]["BalanceIntegral"]));

            Assert.Equal(1, bll.InsertPointsDetail("K001", "洗车", 10, 1));
            DataTable packages = new DataTable();
            packages.Columns.Add("ComboID");
            packages.Rows.Add("TC1");
            Assert.Equal(1, bll.InsertPointsDetail("K001", "购买套餐", 20, 2, packages.Select()));
            Assert.Equal(1, bll.InsertPointsDetail("K001", -40, 3));
            DataTable today = bll.getPointsDetail(1).Tables[0];
            Assert.Equal(3, today.Rows.Count);
            Assert.Equal(260m, Convert.ToDecimal(today.Rows[0]["TotalScore"]));
            Assert.Equal("购买套餐(保养套餐)", today.Rows[1]["ItemName"]);
            Assert.Equal("管理员", today.Rows[2]["Operator"]);
            string day = DateTime.Today.ToShortDateString();
            Assert.Equal(3, bll.getPointsDetail(1, day, day).Tables[0].Rows.Count);
            Assert.Empty(bll.getPointsDetail(1, "2000/1/1", "2000/1/2").Tables[0].Rows);
            Assert.Empty(bll.getPointsDetail(2).Tables[0].Rows);
            Assert.Equal("K001", bll.getCardIfnbyMobile("139K001").Tables[0].Rows[0]["会员卡号"]);
        }

        [Fact]
        public void UpdateCardConsume_TakesPointsFromValidRecordsInTurn()
        {
            Card("L001", "辛");
            string future = DateTime.Now.AddMonths(6).ToString("yyyy-MM-dd");
            Sql("insert into CardConsume(BillNo,CardNo,OID,IntegralRemain,integralPeriod) values('B1','L001',1,30,'" + future + "')");
            Sql("insert into CardConsume(BillNo,CardNo,OID,IntegralRemain,integralPeriod) values('B2','L001',1,50,'" + future + "')");
            Sql("insert into CardConsume(BillNo,CardNo,OID,IntegralRemain,integralPeriod) values('B3','L001',1,40,'2000-01-01')");
            Sql("insert into CardConsume(BillNo,CardNo,OID,IntegralRemain,integralPeriod) values('-B4','L001',1,10,'" + future + "')");
            CardInfo bll = new CardInfo();
            Assert.Equal(2, bll.GetCardConsume("L001").Rows.Count);

            bll.UpdateCardConsume("L001", 200m, 60m);
            Assert.Equal(0m, Convert.ToDecimal(Scalar("select IntegralRemain from CardConsume where BillNo='B1'")));
            Assert.Equal(20m, Convert.ToDecimal(Scalar("select IntegralRemain from CardConsume where BillNo='B2'")));
            Assert.Equal(40m, Convert.ToDecimal(Scalar("select IntegralRemain from CardConsume where BillNo='B3'")));

            // 剩余积分中不在有效消费记录里的部分先扣：30 分中 10 分来自其他积分，只从记录中扣 10 分
            bll.UpdateCardConsume("L001", 30m, 20m);
            Assert.Equal(10m, Convert.ToDecimal(Scalar("select IntegralRemain from CardConsume where BillNo='B2'")));
        }

        [Fact]
        public void KeepLevel_LevelsPointsAndChange()
        {
            Sql("insert into CardType(CardTypeName,CardLevel) values('会员卡','1')");
            Sql("insert into CardType(CardTypeName,CardLevel) values('会员卡','2')");
            Sql("insert into CardType(CardTypeName,CardLevel) values('会员卡','3')");
            Sql("insert into CardType(CardTypeName,CardLevel) values('贵宾卡','1')");
            Sql("insert into KeepLevelPoints(CardTypeCode,KeepPoints,UpPoints) values(1,0,100)");
            Sql("insert into KeepLevelPoints(CardTypeCode,KeepPoints,UpPoints) values(2,100,300)");
            Sql("insert into KeepLevelPoints(CardTypeCode,KeepPoints,UpPoints) values(4,0,0)");
            Card("M001", "壬", "IssueDate='2020-01-01'");
            Card("M002", "癸", "IsLoss=1");
            CardInfo bll = new CardInfo();
            Assert.Equal(new DateTime(2020, 1, 1), Convert.ToDateTime(bll.getMinDateFromCardInfo()));
            DataTable cards = bll.getCardInfo_quanovel().Tables[0];
            Assert.Single(cards.Rows);
            Assert.Equal("1", cards.Rows[0]["CardLevel"]);
            Assert.Equal(3, bll.getKeepPoints_quanovel().Tables[0].Rows.Count);
            Assert.Equal(2, bll.getKeepPoints_quanovel("会员卡").Tables[0].Rows.Count);
            Assert.Equal(300m, Convert.ToDecimal(bll.getKeepPoints_quanovel(2).Tables[0].Rows[0]["UpPoints"]));
            DataRow levels = bll.getMaxMinLevelByCardType_quanovel("会员卡").Tables[0].Rows[0];
            Assert.Equal(3, Convert.ToInt32(levels["MaxLevel"]));
            Assert.Equal(1, Convert.ToInt32(levels["MinLevel"]));
            Assert.Single(bll.getExtSameCardLevel_quanovel("会员卡", "2").Tables[0].Rows);
            Assert.Empty(bll.getExtSameCardLevel_quanovel("贵宾卡", "2").Tables[0].Rows);

            Sql("insert into New_PointsDetail(CardNo,Points,CreateTime) values('M001',80,'2024-03-01')");
            Sql("insert into New_PointsDetail(CardNo,Points,CreateTime) values('M001',70,'2025-03-01')");
            Assert.Single(bll.getNew_PointsDetail_quanovel("M001", new DateTime(2025, 1, 1), new DateTime(2025, 12, 31)).Tables[0].Rows);

            Assert.Equal(1, bll.KeepLevel_Method_quanovel("M001", 2));
            Assert.Equal(2, bll.GetModel("M001").CardTypeCode);
            Assert.Equal(DateTime.Today, Convert.ToDateTime(bll.getCardInfo_quanovel().Tables[0].Rows[0]["KeepLevelDate"]).Date);
            Assert.Equal(0, bll.KeepLevel_Method_quanovel("M001", 9));

            // 设为不重设生效时间后，降级不改等级生效时间
            Assert.Equal(1, bll.UpdateKeepLevel_Setting(0));
            Sql("update CardInfo set KeepLevelDate='2024-06-01' where CardNo='M001'");
            Assert.Equal(1, bll.KeepLevel_Method_quanovel("M001", 1));
            Assert.Equal(new DateTime(2024, 6, 1), Convert.ToDateTime(bll.getCardInfo_quanovel().Tables[0].Rows[0]["KeepLevelDate"]));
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
            Assert.True(bll.RecordKeepLevel_quanovel(new RecordKeepLevelModel { CardNo = "M001", OldLevel = "1", NewLevel = "2", Points = 150, KeepPoints = 100, KeepLevel_flag = "202501" }) > 0);
            Assert.Equal(1, bll.UpdateKeepLevel_flag_quanovel("202501", 1));
            DataRow detail = bll.getKeepLevel_Detail_quanovel().Tables[0].Rows[0];
            Assert.Equal(1, Convert.ToInt32(detail["Flag"]));
            Assert.Equal("壬", detail["CustomerName"]);

            Assert.Empty(bll.getKeepLevel_flagInfo_Update("M001", 1).Tables[0].Rows);
            Assert.Equal(0, Convert.ToInt32(bll.getKeepLevel_flagInfo_Insert("M001", 0).Tables[0].Rows[0]["Flag"]));
            Assert.Equal(0, Convert.ToInt32(bll.getKeepLevel_flagInfo_Insert("M001", 5).Tables[0].Rows[0]["Flag"]));
            Assert.Equal(1, Convert.ToInt32(bll.getKeepLevel_flagInfo_Update("M001", 1).Tables[0].Rows[0]["Flag"]));
            Assert.Single(bll.getKeepLevel_flagInfo().Tables[0].Rows);
        }

        [Fact]
        public void CardInfoJoin_JoinCardsLossAndRemark()
        {
            Card("N001", "子");
            CardInfoJoin join = new CardInfoJoin();
            join.Add(new CardInfoJoinModel { MainCard = "N001", JoinCard = "N001-1", Creator = "admin" });
            Assert.Single(join.GetList("MainCard='N001'").Tables[0].Rows);
            Assert.Single(join.GetAllList().Tables[0].Rows);
            CardInfo bll = new CardInfo();
            bll.UpdateCardInfoJoin("N001", "N001-1");
            bll.UpdateCardInfoJoin("N001", "N001-2");
            Assert.Equal("附属卡号:N001-1,附属卡号:N001-2", bll.GetModel("N001").Remark);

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
            int id = bll.Add(new CardUpgradeModel { CardNo = "P001", CustomerName = "甲", OldLevel = "1", NewLevel = "2", UpgradeType = "手动", IsUpgrade = true, Creator = "admin", CreateDate = DateTime.Now });
            CardUpgradeModel model = bll.GetModel(id);
            Assert.Equal("2", model.NewLevel);
            Assert.True(model.IsUpgrade);
            model.Reason = "积分达标";
            bll.Update(model);
            Assert.Equal("积分达标", bll.GetModel(id).Reason);
            Assert.Single(bll.GetList("CardNo='P001'").Tables[0].Rows);
            Assert.Single(bll.GetAllList().Tables[0].Rows);
            bll.Delete(id);
            Assert.Null(bll.GetModel(id));
        }

        [Fact]
        public void CardRevisionHistory_AllAndByDate()
        {
            Card("Q001", "丑");
            Sql("insert into ExtandDays(CardNo,Days,CreateDate) values('Q001',30,'2024-05-10')");
            Sql("insert into ExtandDays(CardNo,Days,CreateDate) values('Q001',60,getdate())");
            CardRevisionHistory bll = new CardRevisionHistory();
            Assert.Equal(2, bll.GetAllCardRevisionHistoryList().Rows.Count);
            DataTable may = bll.GetCardRevisionHistoryList(new DateTime(2024, 5, 1), new DateTime(2024, 5, 31));
            Assert.Single(may.Rows);
            Assert.Equal(30, Convert.ToInt32(may.Rows[0]["Days"]));
            Assert.Equal("丑", may.Rows[0]["CustomerName"]);
        }
    }
}
