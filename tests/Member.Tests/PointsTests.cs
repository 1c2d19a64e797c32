/*
 * Tests the points business layer against the database set up by DbTestBase: earning-rate rules,
 * trading points for money and cancelling that, manual point adjustments and their types, clearing
 * points with rollback, and the lucky draw. Each test seeds rows with raw SQL through Sql, calls a
 * business object, and then reads results back through Scalar or the returned DataTables. Card,
 * Points and Rule set up and read cards and rates, and Awards and Pick build the grid-shaped
 * tables that the lucky-draw methods take. Separate tests expect the same new draw id, 1000001, so
 * each test relies on starting from the same database state.
 */
using System;
using System.Data;
using System.Linq;
using Member.MemberBLL;
using Xunit;
using AdjustModel = Member.MemberModel.CardIntegralAdjust;
using AdjustTypeModel = Member.MemberModel.IntegralAdjustType;

namespace Member.Tests
{
    /// <summary>
    /// 积分规则、积分抵现、积分调整与类型、积分清零、抽奖
    /// </summary>
    public class PointsTests : DbTestBase
    {
        /// <summary>
        /// 建一张会员卡（卡类型“金卡”，编号 1）
        /// </summary>
        private static void Card(string cardNo, decimal integral, decimal money)
        {
            // The not-exists guard means repeated calls add at most one card type. Every card is
            // then linked to type code 1 and to the member just inserted, found as the highest
            // MemberID.
            Sql("insert into CardType(CardTypeName) select '金卡' where not exists(select 1 from CardType)");
            Sql("insert into Member(FirstName,OID) values('甲',1)");
            // The same amount is written to BalanceIntegral and SumIntegral, so a new card's
            // lifetime total starts equal to its balance.
            Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID,BalanceIntegral,SumIntegral,BalanceMoney) values('" + cardNo
                + "',(select max(MemberID) from Member),1,1," + integral + "," + integral + "," + money + ")");
        }

        private static decimal Points(string cardNo)
        {
            // Reads the spendable balance, not the lifetime total in SumIntegral.
            return Convert.ToDecimal(Scalar("select BalanceIntegral from CardInfo where CardNo='" + cardNo + "'"));
        }

        private static decimal Rule(string useRuleType, string consumeItem, DateTime date, bool isReserve)
        {
            // InitializeIntegralRule runs after the mode is written and before the lookup, so
            // GetIntegralRule sees the UseRuleType just set. The card type is always 1.
            Sql("update SysSeting set Value='" + useRuleType + "' where KeyWord='UseRuleType'");
            IntegralRule.InitializeIntegralRule();
            return IntegralRule.GetIntegralRule(1, consumeItem, date, isReserve);
        }

        [Fact]
        public void IntegralRule_Types1To4()
        {
            // Rates are stored as points/money fractions: '2/1' earns 2, and the date rule's '5/2'
            // is expected as 2.5.
            Sql("insert into ConsumeItem(CardType,ConsumeItem,Integral) values(1,'保养','2/1')");
            // Week rules give a day range and a time window. This one covers days 1–5 from 08:00
            // to 18:00 at 3, and the next covers days 5–7 from 18:00 to 22:00 at 4.
            Sql("insert into IntegralRules(RuleType,BeginWeek,EndWeek,BeginTime,EndTime,IntegralPerMoney) values(2,1,5,'08:00','18:00','3/1')");
            Sql("insert into IntegralRules(RuleType,BeginWeek,EndWeek,BeginTime,EndTime,IntegralPerMoney) values(2,5,7,'18:00','22:00','4/1')");
            Sql("insert into IntegralRules(RuleType,BeginDate,EndDate,IntegralPerMoney) values(3,'2024-05-01','2024-05-31','5/2')");
            // IntegralRuleOrder ranks the rule kinds for mode 4: the date rule (type 3) is tried
            // first and the consume-item rule (type 1) second.
            Sql("update IntegralRuleOrder set RuleType=3 where [Order]=1");
            Sql("update IntegralRuleOrder set RuleType=1 where [Order]=2");
            // 15 May 2024 is a Wednesday and 16 June 2024 is a Sunday, both at 10:00.
            DateTime may15 = new DateTime(2024, 5, 15, 10, 0, 0), june16 = new DateTime(2024, 6, 16, 10, 0, 0);

            // Mode 1 looks only at the consume item: 保养 has rate 2, and an item with no row gives
            // 0.
            Assert.Equal(2m, Rule("1", "保养", may15, false));
            Assert.Equal(0m, Rule("1", "洗车", may15, false));
            // Mode 2 ignores the item. Wednesday is within days 1–5 and 10:00 is within
            // 08:00–18:00, so the rate is 3. For the Sunday the test expects the second row's 4.
            Assert.Equal(3m, Rule("2", "", may15, false));
            Assert.Equal(4m, Rule("2", "", june16, false));
            // Mode 3 applies only inside the date range: 2.5 in May, 0 in June.
            Assert.Equal(2.5m, Rule("3", "", may15, false));
            Assert.Equal(0m, Rule("3", "", june16, false));
            // Mode 4 walks the order. In May the date rule matches (2.5). In June it gives
            // nothing, so the lookup falls through to the item rate 2.
            Assert.Equal(2.5m, Rule("4", "保养", may15, false));
            Assert.Equal(2m, Rule("4", "保养", june16, false));

            // The replacement week rule wraps past the end of the week, from day 7 to day 3, and
            // now ranks ahead of the item rule. Sunday at 10:00 is expected to match it (3)
            // instead of falling through to 2.
            Sql("delete from IntegralRules where RuleType=2");
            Sql("insert into IntegralRules(RuleType,BeginWeek,EndWeek,BeginTime,EndTime,IntegralPerMoney) values(2,7,3,'08:00','18:00','3/1')");
            Sql("update IntegralRuleOrder set RuleType=2 where [Order]=2");
            Sql("update IntegralRuleOrder set RuleType=1 where [Order]=3");
            Assert.Equal(3m, Rule("4", "保养", june16, false));
        }

        [Fact]
        public void IntegralRule_ReserveOnlyAndReserveRate()
        {
            Sql("insert into ConsumeItem(CardType,ConsumeItem,Integral) values(1,'保养','2/1')");
            // With AccordingToReserve on, consumption without a reservation earns nothing and
            // reserved consumption earns the normal item rate.
            Sql("update SysSeting set Value='1' where KeyWord='AccordingToReserve'");
            Sql("update SysSeting set Value='0.5' where KeyWord='ReserveIntegral'");
            Assert.Equal(0m, Rule("1", "保养", DateTime.Now, false));
            Assert.Equal(2m, Rule("1", "保养", DateTime.Now, true));
            // GetIntegral runs after Rule has reinitialised with ReserveIntegral = 0.5. It returns
            // that rate for reserved consumption and 0 otherwise.
            Assert.Equal(0.5m, IntegralRule.GetIntegral(true));
            Assert.Equal(0m, IntegralRule.GetIntegral(false));
        }

        [Fact]
        public void IntegralToMoney_AddGetCancel()
        {
            Card("P1", 500, 100);
            IntegralToMoney bll = new IntegralToMoney();
            // 300 points at "100/10" buy 30 money: points 500 − 300 = 200, money 100 + 30 = 130.
            Assert.Equal("成功", bll.AddIntegralToMoney("P1", 30, 300, "100/10"));
            Assert.Equal(200m, Points("P1"));
            Assert.Equal(130m, Convert.ToDecimal(Scalar("select BalanceMoney from CardInfo where CardNo='P1'")));

            // The list is filtered by a date range and also carries the member name and the card's
            // current balance.
            DataTable list = bll.GetIntegralToMoney(DateTime.Today, DateTime.Today);
            Assert.Single(list.Rows);
            Assert.Equal("甲", list.Rows[0]["MemberName"]);
            Assert.Equal(200m, Convert.ToDecimal(list.Rows[0]["BalanceIntegral"]));
            string id = list.Rows[0]["ID"].ToString();

            // Cancelling restores both balances but keeps the row flagged IsCancel, as the later
            // lookup through the "A.ID=" filter shows.
            Assert.Equal("成功", bll.CancelIntegralToMoney(id));
            Assert.Equal(500m, Points("P1"));
            Assert.Equal(100m, Convert.ToDecimal(Scalar("select BalanceMoney from CardInfo where CardNo='P1'")));
            Assert.True(Convert.ToBoolean(bll.GetIntegralToMoney("A.ID=" + id).Rows[0]["IsCancel"]));
            // A range that starts tomorrow finds nothing, because the exchange is dated today.
            Assert.Empty(bll.GetIntegralToMoney(DateTime.Today.AddDays(1), DateTime.Today.AddDays(2)).Rows);
        }

        [Fact]
        public void CardIntegralAdjust_AllJobs()
        {
            Card("P2", 100, 0);
            CardIntegralAdjust bll = new CardIntegralAdjust();
            // ID 7 is set explicitly here and is used later for GetModel, Update and Delete.
            AdjustModel model = new AdjustModel { ID = 7, CardNo = "P2", Integral = 50, AdjustType = "手工", Reason = "补录", CreateDate = DateTime.Now, CreatorId = "admin", Remark = "", OID = 1 };
            // Add1 changes the card as well as recording the adjustment. +50 raises both balance
            // and total (100 → 150), while the −30 below lowers only the balance (120) and leaves
            // SumIntegral at 150.
            Assert.True(bll.Add1(model) > 0);
            Assert.Equal(150m, Points("P2"));
            Assert.Equal(150m, Convert.ToDecimal(Scalar("select SumIntegral from CardInfo where CardNo='P2'")));
            bll.Add1(new AdjustModel { CardNo = "P2", Integral = -30, AdjustType = "手工", Reason = "扣减", CreateDate = DateTime.Now, CreatorId = "admin", Remark = "", OID = 1 });
            Assert.Equal(120m, Points("P2"));
            Assert.Equal(150m, Convert.ToDecimal(Scalar("select SumIntegral from CardInfo where CardNo='P2'")));

            // Add only inserts the record. The expected id 9 continues after the two earlier rows,
            // the first of which was ID 7.
            int id = bll.Add(new AdjustModel { CardNo = "P2", Integral = 5, AdjustType = "自动", Reason = "结算", CreateDate = DateTime.Now, CreatorId = "admin" });
            Assert.Equal(9, id);
            AdjustModel got = bll.GetModel(7);
            Assert.Equal("补录", got.Reason);
            got.Reason = "补录积分";
            bll.Update(got);
            Assert.Equal("补录积分", bll.GetModel(7).Reason);
            // All three adjustments are listed. GetList takes a raw where clause, and only the −30
            // row matches Integral<0.
            Assert.Equal(3, bll.GetAllList().Tables[0].Rows.Count);
            Assert.Single(bll.GetList("Integral<0").Tables[0].Rows);
            bll.Delete(7);
            // GetModel returns null for an id that no longer exists.
            Assert.Null(bll.GetModel(7));
        }

        [Fact]
        public void IntegralAdjustType_AddGetUpdateDelete()
        {
            IntegralAdjustType bll = new IntegralAdjustType();
            AdjustTypeModel model = new AdjustTypeModel { AdjustTypeName = "活动赠送" };
            // The model is passed by ref so that AddAdjustType can write the new ID back into it.
            bll.AddAdjustType(ref model);
            Assert.True(model.ID > 0);
            model.AdjustTypeName = "活动奖励";
            Assert.Equal("成功", bll.UpdateAdjustType(model));
            // Rows[0] is the edited type because the table starts empty, as the empty list after
            // the delete confirms.
            Assert.Equal("活动奖励", bll.GetAdjustType().Rows[0]["AdjustTypeName"]);
            Assert.Equal("成功", bll.DeleteAdjustType(model.ID));
            Assert.Empty(bll.GetAdjustType().Rows);
            // Deleting an id that is already gone reports 失败 instead of throwing.
            Assert.Equal("失败", bll.DeleteAdjustType(model.ID));
        }

        [Fact]
        public void IntegralCleared_ClearKeepsLaterPointsAndRollbackRestores()
        {
            // P3 starts with 300 points. P4's 80 points were all earned on 10 May, before the 31
            // May cut-off, so they are all cleared.
            Card("P3", 300, 0);
            Card("P4", 80, 0);
            Sql("insert into New_PointsDetail(CardNo,ItemName,CreateTime,Points) values('P3','消费积分','2024-06-10',100)");
            Sql("insert into New_PointsDetail(CardNo,ItemName,CreateTime,Points) values('P4','消费积分','2024-05-10',80)");
            Sql("insert into New_PointsDetail(CardNo,ItemName,CreateTime,Points) values('P3','预约积分','2024-06-12',10)");
            // CardIntegralAdjust, CardConsume and New_PointsDetail rows after the cut-off,
            // including the undone bill B2, give the clearing post-cut-off history to weigh
            // against the balance.
            Sql("insert into CardIntegralAdjust(ID,CardNo,Integral,AdjustType,CreateDate) values(1,'P3',10,'预约积分','2024-06-12')");
            Sql("insert into CardIntegralAdjust(ID,CardNo,Integral,AdjustType,CreateDate) values(2,'P3',30,'手工','2024-06-12')");
            Sql("insert into CardConsume(BillNo,CardNo,Integral,CreateDate) values('B1','P3',50,'2024-06-11')");
            Sql("insert into CardConsume(BillNo,CardNo,Integral,IsUndo,CreateDate) values('B2','P3',20,1,'2024-06-11')");
            // The batch gift adds 40 points to P3, raising its balance to the 340 that the backup
            // later records.
            new BatchPresent().AddBatchPresent(new Member.MemberModel.BatchPresent { GivenType = "积分", GivenValue = 40 }, new System.Collections.ArrayList { "P3" });
            IntegralClearedRecord bll = new IntegralClearedRecord();
            // P3 keeps 230 of its 340, so 110 is cleared. P4 drops to 0.
            Assert.Equal("成功", bll.IntegralCleared("QL001", new DateTime(2024, 5, 31)));
            Assert.Equal(230m, Points("P3"));
            Assert.Equal(0m, Points("P4"));
            DataRow record = bll.GetIntegralClearedRecordList().Rows[0];
            // The record totals both cards: 2 cards and 110 + 80 = 190 points.
            Assert.Equal(2, Convert.ToInt32(record["CardCount"]));
            Assert.Equal(190m, Convert.ToDecimal(record["Integral"]));
            DataTable backup = bll.GetIntegralClearedBackupList("QL001");
            // The backup keeps each card's cleared amount and its balance before clearing, which
            // is what rollback puts back.
            Assert.Equal(110m, Convert.ToDecimal(backup.Rows[0]["ClearedIntegral"]));
            Assert.Equal(340m, Convert.ToDecimal(backup.Rows[0]["BalanceIntegral"]));

            Assert.Equal("成功", bll.IntegralClearedRollback("QL001"));
            Assert.Equal(340m, Points("P3"));
            Assert.Equal(80m, Points("P4"));
        }

        /// <summary>
        /// 奖项设置表（名次、奖品、中奖号码），如抽奖设置界面
        /// </summary>
        private static DataTable Awards(params string[] rankingNumbers)
        {
            // Builds a table shaped like the award settings grid from pairs of ranking and winning
            // numbers. A number can be a comma list such as "8,9", and an odd argument count fails
            // when reading i + 1.
            DataTable dt = new DataTable();
            foreach (string c in "Ranking,Awards,Probability,Numbers,Amount".Split(','))
                dt.Columns.Add(c);
            for (int i = 0; i < rankingNumbers.Length; i += 2)
                dt.Rows.Add(rankingNumbers[i], "奖品" + i, 1, rankingNumbers[i + 1], 1);
            return dt;
        }

        /// <summary>
        /// 卡类型选择表，勾选给出的类型
        /// </summary>
        private static DataTable Pick(DataTable cardTypes, params int[] typeCodes)
        {
            // Sets Selected for every row: true when its TypeCode is listed, false otherwise. It
            // changes and returns the same table.
            foreach (DataRow row in cardTypes.Rows)
                row["Selected"] = Array.IndexOf(typeCodes, Convert.ToInt32(row["TypeCode"])) >= 0;
            return cardTypes;
        }

        [Fact]
        public void LuckyDraw_ItemsCardTypesAddUpdateDelete()
        {
            // The three card types are expected to get codes 1 to 3, with 金卡 as code 1.
            Sql("insert into CardType(CardTypeName) values('金卡') insert into CardType(CardTypeName) values('银卡') insert into CardType(CardTypeName) values('普卡')");
            LuckyDraw bll = new LuckyDraw();
            // The five lucky items exist before this test adds anything, so they come from the
            // prepared database.
            Assert.Equal(5, bll.GetLuckyItems().Rows.Count);
            Assert.Equal(3, bll.GetCardType().Rows.Count);

            // A successful add returns "成功:" followed by the new draw id.
            string result = bll.AddLuckyDraw("春季抽奖", true, 30, Awards("一等奖", "7", "二等奖", "8,9"), Pick(bll.GetCardType(), 1));
            Assert.Equal("成功:1000001", result);
            string id = "1000001";
            DataRow draw = bll.GetAllLuckyDraw().Rows[0];
            Assert.Equal("金卡", draw["CardTypes"]);
            Assert.Equal("总店", draw["OrgName"]);
            Assert.Equal(2, bll.GetLuckyAwards(id).Rows.Count);
            // Once 金卡 belongs to this draw, the unassigned list shrinks to two. GetCardType(id)
            // lists all three types with the draw's own marked Selected.
            Assert.Equal(2, bll.GetCardType().Rows.Count);
            DataTable own = bll.GetCardType(id);
            Assert.Equal(3, own.Rows.Count);
            Assert.True((bool)own.Select("TypeCode=1")[0]["Selected"]);
            // CanLuckyDraw takes a card type code: type 1 is covered by the enabled draw and type
            // 3 is not.
            Assert.True(bll.CanLuckyDraw("1"));
            Assert.False(bll.CanLuckyDraw("3"));

            // The update disables the draw, sets validity −1, replaces the awards with one, and
            // selects types 1 and 2. CardTypes then joins their names with commas.
            Assert.Equal("成功", bll.UpdateLuckyDraw(id, "夏季抽奖", false, -1, Awards("特等奖", "1"), Pick(own, 1, 2)));
            draw = bll.GetLuckyDraw("ID='" + id + "'").Rows[0];
            Assert.Equal("夏季抽奖", draw["LuckyDrawName"]);
            Assert.Equal("金卡,银卡", draw["CardTypes"]);
            Assert.Single(bll.GetLuckyAwards(id).Rows);
            Assert.False(bll.CanLuckyDraw("1"));

            // Deleting removes the draw and its awards and frees all three card types. Add, update
            // and delete are expected to leave three log rows under 客户关系.
            Assert.Equal("成功", bll.DelLuckyDraw(id, "夏季抽奖", "", false, "1"));
            Assert.Empty(bll.GetAllLuckyDraw().Rows);
            Assert.Empty(bll.GetLuckyAwards(id).Rows);
            Assert.Equal(3, bll.GetCardType().Rows.Count);
            Assert.Equal(3, Convert.ToInt32(Scalar("select count(1) from SysLog where OperateModule='客户关系'")));
        }

        [Fact]
        public void LuckyDraw_DrawoffRedBlackListsWinningRecords()
        {
            Card("W1", 0, 0);
            LuckyDraw bll = new LuckyDraw();
            bll.AddLuckyDraw("春季抽奖", true, 30, Awards("一等奖", "7", "二等奖", "8,9"), Pick(bll.GetCardType(), 1));
            string id = "1000001";
            // UpdateBlackList stores a condition text in the list named by the third argument. The
            // red-list condition 甲 matches W1's member.
            bll.UpdateBlackList(id, "会员姓名='乙'", "黑名单");
            bll.UpdateBlackList(id, "会员姓名='甲'", "红名单");
            Assert.Equal("会员姓名='甲'", bll.GetLuckyDraw("").Rows[0]["Redlist"]);

            // Drawoff returns "number,ranking" for one of the configured winning numbers and
            // writes a winning record.
            string won = bll.Drawoff("W1");
            Assert.Contains(won, new[] { "7,一等奖", "8,二等奖", "9,二等奖" });
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            DataTable records = bll.GetWinningRecord(today, today);
            Assert.Single(records.Rows);
            Assert.Equal(won.Split(',')[1], records.Rows[0]["Ranking"]);
            Assert.Equal("春季抽奖", records.Rows[0]["LuckyDrawName"]);
            // The record expires the draw's 30 days after today.
            Assert.Equal(DateTime.Today.AddDays(30), Convert.ToDateTime(records.Rows[0]["PeriodOfValidity"]).Date);
            // UpdateIsTale marks the prize taken and reports one row changed.
            Assert.Equal(1, bll.UpdateIsTale(records.Rows[0]["ID"].ToString(), true));
            Assert.True((bool)bll.GetWinningRecord("CardNo='W1'").Rows[0]["IsTake"]);

            // With 甲 on both lists, the blacklist wins: Drawoff returns an empty string and writes
            // no record.
            bll.UpdateBlackList(id, "会员姓名='甲'", "黑名单");
            Assert.Equal(string.Empty, bll.Drawoff("W1"));
            Assert.Single(bll.GetWinningRecord("").Rows);

            // 黑红名单条件为空：谁都不在名单上；有效期 -1：奖品不限期
            bll.UpdateBlackList(id, "", "黑名单");
            bll.UpdateBlackList(id, "", "红名单");
            // One award covers numbers 1 to 100, so the test expects every draw to win 纪念奖.
            bll.UpdateLuckyDraw(id, "春季抽奖", true, -1, Awards("纪念奖", string.Join(",", Enumerable.Range(1, 100))), Pick(bll.GetCardType(id), 1));
            Assert.EndsWith(",纪念奖", bll.Drawoff("W1"));
            Assert.Equal(2, bll.GetWinningRecord("").Rows.Count);
            // A validity of −1 leaves PeriodOfValidity null.
            Assert.Equal(DBNull.Value, bll.GetWinningRecord("Ranking='纪念奖'").Rows[0]["PeriodOfValidity"]);
        }
    }
}
