/*
 * Exercises the catalog business classes against a database prepared by DbTestBase. The areas
 * covered are card types and their consume items, service items and item types, per-card-type
 * service times, combos with their service items, and combo sales paid from a card. AddItem and
 * AddComboWithItems seed the shared rows, and BuyYearCare builds a full purchase on top of them.
 * Raw SQL through Sql and Scalar seeds rows the business classes do not create and reads results
 * back. The fixed ids in that SQL, such as member 1 and card type 1, assume each test starts from
 * emptied tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraGrid.Views.Grid;
using Member.Common;
using Member.MemberBLL;
using Xunit;
using CardTypeModel = Member.MemberModel.CardType;
using ServiceItemModel = Member.MemberModel.ServiceItem;
using CardServiceItemModel = Member.MemberModel.CardServiceItem;
using ComboModel = Member.MemberModel.Combo;
using ComboServiceModel = Member.MemberModel.ComboService;

namespace Member.Tests
{
    /// <summary>
    /// 卡类型、服务项目、套餐卡服务次数、套餐及套餐销售
    /// </summary>
    public class CatalogTests : DbTestBase
    {
        /// <summary>
        /// Returns whatever ServiceItem.Add returns, which later tests use as the item's row id
        /// (compared with ServiceItemModel.ID and used as the ServiceItem key of card service
        /// times); every seeded item costs 100 with a VIP price of 80.
        /// </summary>
        private static int AddItem(string code, string name, string type)
        {
            return new ServiceItem().Add(new ServiceItemModel { ItemCode = code, ItemName = name, ItemType = type, ItemPrice = 100, VIPPrice = 80 });
        }

        /// <summary>
        /// 新建一个含两项服务的套餐，返回其编号
        /// </summary>
        private static string AddComboWithItems()
        {
            AddItem("X01", "洗车", "美容");
            AddItem("B01", "小保养", "保养");
            // AddCombo answers the new combo's id as a string, which is the key ComboService rows
            // and CardTypeCombo rows refer to.
            string id = new Combo().AddCombo(new ComboModel { ComboName = "年度养护", Price = 500 });
            // Ten washes plus two services give a combo total of 12 times, the BalanceTimes later
            // expected after a purchase.
            new ComboService().AddComboSerbice(new List<ComboServiceModel> {
                new ComboServiceModel { ComboID = id, ItemCode = "X01", Times = 10 },
                new ComboServiceModel { ComboID = id, ItemCode = "B01", Times = 2 } });
            return id;
        }

        [Fact]
        public void CardType_AddUpdateGetDelete()
        {
            CardType bll = new CardType();
            // Add answers the new card type code; the same code is then used for GetModel, the
            // TypeCode filter and Delete.
            int code = bll.Add(new CardTypeModel { CardTypeName = "金卡", CardLevel = "二级", PeriodOfValidity = 1, POVUnit = "年", YearFee = 100, UpSumIntegral = 5000 });
            CardTypeModel model = bll.GetModel(code);
            Assert.Equal("金卡", model.CardTypeName);
            Assert.Equal(5000m, model.UpSumIntegral);

            model.CardTypeName = "白金卡";
            bll.Update(model);
            // Discount and year fee are written by their own call after Update; the row read back
            // shows fee 200 and discount 8.
            bll.UpdateDiscountYearFee(code.ToString(), 8, 200m);
            // GetList answers Chinese column aliases (卡类型名称, 年费, 年费折扣), while the filter still
            // uses the underlying column TypeCode.
            DataRow row = bll.GetList("TypeCode=" + code).Tables[0].Rows[0];
            Assert.Equal("白金卡", row["卡类型名称"]);
            Assert.Equal(200m, Convert.ToDecimal(row["年费"]));
            Assert.Equal(8, Convert.ToInt32(row["年费折扣"]));
            Assert.Single(bll.GetAllList().Tables[0].Select("卡类型编号=" + code));

            bll.Delete(code);
            Assert.Null(bll.GetModel(code));
            // After deleting, the next Add returns code + 1, so a deleted code is not handed out
            // again.
            Assert.Equal(code + 1, bll.Add(new CardTypeModel { CardTypeName = "银卡" }));
        }

        [Fact]
        public void CardType_ConsumeItems()
        {
            CardType bll = new CardType();
            // With no card type argument, two default consume items come back, their Integral
            // shown as a ratio string "1.00/1.00".
            DataTable items = bll.GetConsumeItem();
            Assert.Equal(2, items.Rows.Count);
            Assert.Equal("1.00/1.00", items.Rows[0]["Integral"]);

            items.Rows[0]["Discount"] = 9.5m;
            // Writing the edited rows under card type "3" stores the changed Discount 9.5, read
            // back by matching the first row's ConsumeItem name.
            bll.AddConsumeItem(items, "3");
            Assert.Equal(9.5m, Convert.ToDecimal(bll.GetConsumeItem("3").Select("ConsumeItem='" + items.Rows[0]["ConsumeItem"] + "'")[0]["Discount"]));

            items.Rows.RemoveAt(1);
            // With the second row removed, UpdateConsumeItem leaves card type 3 with a single
            // item, so the update replaces the set rather than merging; the parameterless list is
            // also expected to show one row afterwards.
            bll.UpdateConsumeItem(items, "3");
            Assert.Single(bll.GetConsumeItem("3").Rows);
            Assert.Single(bll.GetConsumeItem().Rows);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardTypeDiscountsOfServiceItem(string connectionType)
        {
            // The theory reruns every check below with connection type "1" and "2", so both
            // settings must answer the same discounts.
            CommonFunction.DataBaseConnectionType = connectionType;
            int gold = new CardType().Add(new CardTypeModel { CardTypeName = "金卡" });
            int silver = new CardType().Add(new CardTypeModel { CardTypeName = "银卡" });
            // Only the gold card gets a discount row; silver has none, which lets the test see the
            // fallback value.
            Sql("insert into ServiceItemDiscount(ItemCode,CardTypeCode,Discount) values('X01'," + gold + ",8.5)");

            DataTable types = new CardType().GetCardType("X01");
            Assert.Equal(8.5m, Convert.ToDecimal(types.Select("TypeCode=" + gold)[0]["Discount"]));
            // A card type without a ServiceItemDiscount row reports 10, used as the no-discount
            // default by both GetCardType and GetDiscount.
            Assert.Equal(10m, Convert.ToDecimal(types.Select("TypeCode=" + silver)[0]["Discount"]));

            ServiceItem items = new ServiceItem();
            Assert.Equal(8.5m, items.GetDiscount(gold, "X01"));
            Assert.Equal(10m, items.GetDiscount(silver, "X01"));
            Assert.Single(items.GetServiceItemDiscout("X01").Rows);
            // GetCardTypeItemDiscount answers stored rows only, so silver with no row gives an
            // empty table instead of the default 10.
            Assert.Empty(items.GetCardTypeItemDiscount(silver.ToString(), "X01").Tables[0].Rows);
            // ExeSQL answers the affected row count, here 1, and the new discount 9 is seen
            // straight away by GetDiscount.
            Assert.Equal(1, items.ExeSQL("update ServiceItemDiscount set Discount=9 where ItemCode='X01'"));
            Assert.Equal(9m, items.GetDiscount(gold, "X01"));
        }

        [Fact]
        public void CardType_SaveCardPresentItemFromGrid()
        {
            string comboId = AddComboWithItems();
            string other = new Combo().AddCombo(new ComboModel { ComboName = "轮胎套餐", Price = 300 });
            int code = new CardType().Add(new CardTypeModel { CardTypeName = "金卡" });
            // Pre-assigning the tyre combo directly lets the test check that the grid shows it as
            // selected and that saving drops it.
            Sql("insert into CardTypeCombo(CardTypeCode,ComboID,Price) values(" + code + ",'" + other + "',1)");

            // The grid's data source is the table of all combos for this card type, each row
            // flagged Selected when it is assigned.
            GridView grid = new GridView { DataSource = new Combo().GetAllCardTypeComboes(code).Tables[0] };
            Assert.True((bool)grid.DataSource.Select("ComboID='" + other + "'")[0]["Selected"]);
            DataRow row = grid.DataSource.Select("ComboID='" + comboId + "'")[0];
            Assert.False((bool)row["Selected"]);
            // Unticks the pre-assigned combo and ticks the other one with its own price, period
            // and unit; these grid rows are what SaveCardPresentItem reads.
            grid.DataSource.Select("ComboID='" + other + "'")[0]["Selected"] = false;
            row["Selected"] = true;
            row["Price"] = 450m;
            row["Period"] = 6;
            row["Unit"] = "月";

            CardTypeModel model = new CardType().GetModel(code);
            // SaveCardPresentItem answers "0" here; afterwards only the ticked combo is stored,
            // with the row's unit 月 rather than the 年 argument and Integral 0.
            Assert.Equal("0", new CardType().SaveCardPresentItem(grid, model, "1", "年"));
            DataRow saved = new Combo().GetAllCardTypeComboes(code).Tables[0].Select("Selected=true")[0];
            Assert.Equal(comboId, saved["ComboID"]);
            Assert.Equal(450m, Convert.ToDecimal(saved["Price"]));
            Assert.Equal(0m, Convert.ToDecimal(saved["Integral"]));
            Assert.Equal("月", saved["Unit"]);
            // Exactly one CardTypeCombo row remains, proving the save replaces the card type's
            // whole set with the ticked rows.
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(1) from CardTypeCombo where CardTypeCode=" + code)));
        }

        [Fact]
        public void ServiceItem_AddUpdateGetDelete()
        {
            ServiceItem bll = new ServiceItem();
            int id = AddItem("X01", "洗车", "美容");
            AddItem("B01", "小保养", "保养");
            Assert.True(bll.ExistItemCode("X01"));
            Assert.False(bll.ExistItemCode("Z99"));

            ServiceItemModel model = bll.GetModel("X01");
            Assert.Equal(id, model.ID);
            model.ItemName = "精洗";
            model.VIPPrice = 60;
            bll.Update(model);
            Assert.Equal(60m, bll.GetModel("X01").VIPPrice);
            Assert.Equal("精洗", bll.GetList("ItemType='美容'").Tables[0].Rows[0]["ItemName"]);
            Assert.Equal("保养", bll.GetServiceItem().Tables[0].Rows[0]["ItemType"]);
            Assert.Equal(2, bll.GetList().Tables[0].Rows.Count);
            Assert.Equal(2, bll.GetAllList().Tables[0].Rows.Count);

            // Mode 0 finds the item by a fragment of its name, 洗 matching 精洗; mode 1 with 保养
            // returns B01; no arguments lists both items.
            Assert.Equal("精洗", bll.GetConsumeServiceItems(0, "洗").Tables[0].Rows[0]["ItemName"]);
            Assert.Equal("B01", bll.GetConsumeServiceItems(1, "保养").Tables[0].Rows[0]["ItemCode"]);
            Assert.Equal(2, bll.GetConsumeServiceItems().Tables[0].Rows.Count);

            bll.Delete("X01");
            Assert.Null(bll.GetModel("X01"));
        }

        [Fact]
        public void ServiceItemTypes_AddUpdateListDelete()
        {
            ServiceItem bll = new ServiceItem();
            // Item types live in SysDictionary rows; add, update (keyed by the old name) and
            // delete each answer an affected row count.
            Assert.Equal(1, bll.SetviceItemTypeAdd(new Member.MemberModel.SysDictionary { Items = "美容" }));
            Assert.True(bll.ServiceItemTypeExsit("美容"));
            Assert.False(bll.ServiceItemTypeExsit("交强险"));

            Assert.Equal(1, bll.SetviceItemTypeUpdate(new Member.MemberModel.SysDictionary { Items = "洗美" }, "美容"));
            DataTable types = bll.GetServiceItemType("").Tables[0];
            Assert.Single(types.Rows);
            Assert.Equal("洗美", types.Rows[0]["Items"]);
            Assert.Single(bll.GetServiceItemType("Items='洗美'").Tables[0].Rows);

            AddItem("X01", "洗车", "洗美");
            AddItem("B01", "小保养", "保养");
            // GetItemTypeOnly takes the type's dictionary ID and answers only the items of that
            // type: X01 under 洗美, not B01 under 保养.
            DataTable ofType = bll.GetItemTypeOnly(Convert.ToInt32(types.Rows[0]["ID"])).Tables[0];
            Assert.Equal("X01", ofType.Rows[0]["ItemCode"]);
            Assert.Single(ofType.Rows);

            Assert.Equal(1, bll.SetviceItemTypeDelete("洗美"));
            // Deleting the same type twice answers 1 then 0, so a missing name is reported by
            // count rather than by an exception.
            Assert.Equal(0, bll.SetviceItemTypeDelete("洗美"));
            Assert.Empty(bll.GetServiceItemType("").Tables[0].Rows);
        }

        [Fact]
        public void CardServiceItem_ItemsOfCardTypeAndCardTimes()
        {
            CardServiceItem bll = new CardServiceItem();
            int wash = AddItem("X01", "洗车", "美容");
            // Card service items are keyed by card type; Update replaces Times and Overdue of the
            // existing TypeCode 5 row, and GetModel(5) reads it back.
            Assert.Equal(1, bll.Add(new CardServiceItemModel { TypeCode = 5, ServiceItem = wash, Times = 10, Overdue = new DateTime(2030, 1, 1) }));
            bll.Update(new CardServiceItemModel { TypeCode = 5, ServiceItem = wash, Times = 12, Overdue = new DateTime(2031, 1, 1) });
            CardServiceItemModel model = bll.GetModel(5);
            Assert.Equal(12, model.Times);
            Assert.Equal(new DateTime(2031, 1, 1), model.Overdue);
            Assert.Equal("洗车", bll.GetList("TypeCode=5").Tables[0].Rows[0]["ItemName"]);
            Assert.Single(bll.GetAllList().Tables[0].Rows);

            DataTable cards = new DataTable();
            cards.Columns.Add("LongCardNo");
            cards.Rows.Add("K1");
            cards.Rows.Add("K2");
            // Each card number in the LongCardNo column gets a CardServiceTimes row for type 5 and
            // the wash item, starting from the type's current Times of 12.
            bll.AddCardServiceTimes(cards, "5", wash.ToString());
            DataTable using5 = bll.GetCardServiceTimes(wash.ToString(), 5).Tables[0];
            Assert.Equal(2, using5.Rows.Count);
            Assert.Equal(12, Convert.ToInt32(using5.Rows[0]["InitServiceTimes"]));

            // K1 is raised to 20 initial times and 3 are marked used, so UsableTimes is 20 - 3 =
            // 17; K2 keeps its 12.
            bll.AlterServiceTime("K1", "5", wash.ToString(), 20);
            Sql("update CardServiceTimes set ServiceTimes=3 where CardNo='K1'");
            DataRow times = new ServiceItem().GetListCardServiceTimes("K1").Tables[0].Rows[0];
            Assert.Equal("洗车", times["ItemName"]);
            Assert.Equal(17, Convert.ToInt32(times["UsableTimes"]));
            Assert.Equal(12, Convert.ToInt32(bll.GetCardServiceTimes(wash.ToString(), 5).Tables[0].Select("CardNo='K2'")[0]["InitServiceTimes"]));

            // IfCanDelete answers false while any card still holds times for this item and type,
            // and true once CardServiceTimes is emptied.
            Assert.False(bll.IfCanDelete(wash.ToString(), "5"));
            Sql("delete from CardServiceTimes");
            Assert.True(bll.IfCanDelete(wash.ToString(), "5"));
            bll.Delete(5, wash);
            Assert.Null(bll.GetModel(5));
        }

        [Fact]
        public void Combo_AndItsServiceItems()
        {
            Combo combos = new Combo();
            ComboService items = new ComboService();
            // A combo with no service items is created so the sale list and the selection list can
            // be checked against an empty combo.
            string empty = combos.AddCombo(new ComboModel { ComboName = "空套餐", Price = 1 });
            string id = AddComboWithItems();
            Assert.Equal(2, combos.GetAllComboes().Tables[0].Rows.Count);
            DataTable sale = combos.GetComboToSale().Tables[0];
            // Only the combo that has service items is offered for sale; the empty one is left out
            // although GetAllComboes lists both.
            Assert.Single(sale.Rows);
            Assert.Equal(id, sale.Rows[0]["ComboID"]);

            // UpdateCombo answers the id it updated, and the new price 480 is read back through
            // GetAllComboes.
            Assert.Equal(id, combos.UpdateCombo(new ComboModel { ID = id, ComboName = "年度养护A", Price = 480 }));
            Assert.Equal(480m, Convert.ToDecimal(combos.GetAllComboes().Tables[0].Select("ID='" + id + "'")[0]["Price"]));

            DataTable serviceItems = items.GetServiceItems(id).Tables[0];
            Assert.Equal(2, Convert.ToInt32(serviceItems.Select("ItemCode='B01'")[0]["Times"]));
            Assert.Equal("洗车", serviceItems.Select("ItemCode='X01'")[0]["ItemName"]);
            // GetSelItemByComboID lists every service item with a Selected flag: for the empty
            // combo both rows are unselected, for the seeded combo both are selected.
            DataTable sel = items.GetSelItemByComboID(empty).Tables[0];
            Assert.Equal(2, sel.Rows.Count);
            Assert.Empty(sel.Select("Selected=true"));
            Assert.Equal(2, items.GetSelItemByComboID(id).Tables[0].Select("Selected=true").Length);

            // DelServiceItems answers 2, one per removed item, before the combo itself is deleted
            // with DelCombo answering 1.
            Assert.Equal(2, items.DelServiceItems(id));
            Assert.Empty(items.GetServiceItems(id).Tables[0].Rows);
            Assert.Equal(1, combos.DelCombo(id));
            Assert.Single(combos.GetAllComboes().Tables[0].Rows);
        }

        /// <summary>
        /// Sets up one purchase of the year-care combo: card P1 holds balance 1000 and 50 points,
        /// card type 1 sells the combo for 450 valid for 1 year. It then buys every saleable combo
        /// with the given pay type and answers BuyPackage's result text.
        /// </summary>
        private static string BuyYearCare(string payType, out string comboId)
        {
            comboId = AddComboWithItems();
            Sql("insert into Member(FirstName,OID) values('张三',1)");
            Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID,BalanceMoney,BalanceIntegral) values('P1',1,1,1,1000,50)");
            Sql("insert into CardTypeCombo(CardTypeCode,ComboID,Price,Usefulllife,UsefullLifeUnit) values(1,'" + comboId + "',450,1,'年')");
            DataTable buy = new Combo().GetComboToSale().Tables[0];
            // The bill comes from GetMaxBillNo; SumFee 500 less DiscountFee 50 gives the 450
            // charged, and Integral 45 is the points credited.
            Member.MemberModel.CardConsume model = new Member.MemberModel.CardConsume { CardNo = "P1", BillNo = new CardConsume().GetMaxBillNo(), IsIntegral = true,
                Integral = 45, SumFee = 500, DiscountFee = 50, DiscountPrice = 450, PayType = payType, Creator = "admin", OrgID = 1, ServiceType = "购买套餐", CardTypeCode = 1 };
            return new CardComboService().BuyPackage("P1", buy.Select(), "月", 1, model);
        }

        [Fact]
        public void CardComboService_BuyPackageAddsTimesAndPaysFromBalance()
        {
            string comboId;
            // Paying by card deducts the price: 1000 - 450 = 550, points rise 50 + 45 = 95, and
            // the consume record keeps the prior balance of 1000.
            Assert.Equal("成功", BuyYearCare("会员卡", out comboId));
            Assert.Equal(550m, Convert.ToDecimal(Scalar("select BalanceMoney from CardInfo where CardNo='P1'")));
            Assert.Equal(95m, Convert.ToDecimal(Scalar("select BalanceIntegral from CardInfo where CardNo='P1'")));
            Assert.Equal(1000m, Convert.ToDecimal(Scalar("select BeforeBalanceMoney from CardConsume where CardNo='P1'")));

            DataSet ds = new CardComboService().GetCardComboService("RecordSalesPackage.CardNo='P1'");
            DataRow sale = ds.Tables[0].Rows[0];
            Assert.Equal("张三", sale["MemberName"]);
            // BalanceTimes 12 is the combo's 10 washes plus 2 services, and EndDate is today plus
            // the one-year useful life.
            Assert.Equal(12, Convert.ToInt32(sale["BalanceTimes"]));
            Assert.Equal(450m, Convert.ToDecimal(sale["SalesMoney"]));
            Assert.Equal(500m, Convert.ToDecimal(sale["TotalMoney"]));
            Assert.Equal(DateTime.Today.AddYears(1), Convert.ToDateTime(sale["EndDate"]).Date);
            DataRow wash = ds.Tables[1].Select("ItemName='洗车'")[0];
            Assert.Equal(10, Convert.ToInt32(wash["SumTimes"]));
            // ChooseDate carries the "月" argument passed to BuyPackage, not the year unit stored
            // on the card type combo.
            Assert.Equal("月", wash["ChooseDate"]);
            // The present-item list shows each service as name(type),times, here "洗车(美容),10次".
            Assert.Single(new CardInfo().GetCardPresentItem(1, "P1").Select("ItemName='洗车(美容),10次'"));
            Assert.Empty(new CardComboService().GetAllCardComboService("RecordSalesPackage.CardNo='P2'").Tables[0].Rows);
        }

        [Fact]
        public void CardComboService_BuyPackageInCashLeavesBalance()
        {
            string comboId;
            Assert.Equal("成功", BuyYearCare("现金", out comboId));
            // A cash purchase leaves the card balance at 1000 but still writes one
            // CardComboService row for each of the two items.
            Assert.Equal(1000m, Convert.ToDecimal(Scalar("select BalanceMoney from CardInfo where CardNo='P1'")));
            Assert.Equal(2L, Convert.ToInt64(Scalar("select count(1) from CardComboService where CardNo='P1'")));
        }

        [Fact]
        public void CardComboService_FailingPurchaseAnswersItsError()
        {
            // 语句出错（积分有效月数设置有误）：整单回滚，返回错误信息
            Sql("update SysSeting set Value='十二' where KeyWord='IntegralPeriod_Months'");
            string comboId;
            // With a non-numeric IntegralPeriod_Months, BuyPackage answers the database's
            // conversion error text, and the unchanged balance of 1000 shows nothing of the
            // purchase was kept.
            Assert.StartsWith("Conversion failed", BuyYearCare("会员卡", out comboId));
            Assert.Equal(1000m, Convert.ToDecimal(Scalar("select BalanceMoney from CardInfo where CardNo='P1'")));
        }

        [Fact]
        public void CardComboService_UpdateSumTimesLogsOrAnswersTheError()
        {
            string comboId;
            BuyYearCare("会员卡", out comboId);
            // Using 3 washes leaves Times at 10 - 3 = 7 before the total is changed.
            Sql("update CardComboService set Times=Times-3 where ItemName='洗车'");
            string id = Scalar("select ID from RecordSalesPackage").ToString();
            CardComboService bll = new CardComboService();

            // Raising the total from 10 to 12 adds the difference to the remaining times, 7 + 2 =
            // 9, and logs the old and new counts.
            Assert.Equal("成功", bll.UpdateSumTimes(id, "洗车", 10, 12));
            DataRow wash = bll.GetAllCardComboService("").Tables[1].Select("ItemName='洗车'")[0];
            Assert.Equal(12, Convert.ToInt32(wash["SumTimes"]));
            Assert.Equal(9, Convert.ToInt32(wash["Times"]));
            Assert.Contains("原次数:10,新次数:12", Scalar("select Infomation from SysLog where Infomation like '修改套餐服务次数%'").ToString());

            // Setting the total to int.MaxValue overflows the int arithmetic; the error text is
            // answered, Times stays 9, and no second log row is written.
            Assert.Equal("Arithmetic overflow error converting expression to data type int.", bll.UpdateSumTimes(id, "洗车", 0, int.MaxValue));
            Assert.Equal(9, Convert.ToInt32(Scalar("select Times from CardComboService where ItemName='洗车'")));
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(1) from SysLog where Infomation like '修改套餐服务次数%'")));
        }
    }
}
