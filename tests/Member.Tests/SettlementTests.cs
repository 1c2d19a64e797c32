/*
 * Checks settle-screen calculations that work only from in-memory tables and text boxes: points
 * tables, points-to-money deductions, opening gift money, SMS text and car dates. Layout mimics
 * the screen by placing named TextEdit controls in a LayoutControl. The helpers find these
 * controls by names such as txtConsumeItemName followed by an item. Table builds small DataTables
 * from a column list and rows. The base class only sets the zh-CN culture, so nothing here touches
 * the database.
 */
using System;
using System.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using Member.MemberBLL;
using Xunit;

namespace Member.Tests
{
    /// <summary>
    /// 结算界面上不访问数据库的计算：积分表、积分抵现、初始赠送金、短信正文、车辆日期
    /// </summary>
    public class SettlementTests : TestBase
    {
        /// <summary>
        /// 像结算界面一样把文本框放进布局容器
        /// </summary>
        private static LayoutControl Layout(params string[] nameText)
        {
            LayoutControl layout = new LayoutControl();
            // The arguments come in name/text pairs, read two at a time.
            for (int i = 0; i < nameText.Length; i += 2)
            {
                layout.Controls.Add(new TextEdit { Name = nameText[i], Text = nameText[i + 1] });
            }
            return layout;
        }

        private static DataTable Table(string columns, params object[][] rows)
        {
            DataTable dt = new DataTable();
            foreach (string c in columns.Split(','))
                dt.Columns.Add(c);
            foreach (object[] r in rows)
                dt.Rows.Add(r);
            return dt;
        }

        [Fact]
        public void InitializeIntegralDT_HasTotalRowWithZeroPoints()
        {
            // A new points table starts with one 总积分 row at 0 points.
            DataTable dt = new UsBalanceIntegral().InitializeIntegralDT();
            Assert.Single(dt.Rows);
            Assert.Equal("总积分", dt.Rows[0]["ConsumeItem"]);
            Assert.Equal(0m, Convert.ToDecimal(dt.Rows[0]["Integral"]));
        }

        [Fact]
        public void StatisticsDeduction_TakesPointsUpToItemLimit()
        {
            UsBalancePointsDeduction deduction = new UsBalancePointsDeduction();
            DataTable dtIToM = deduction.IniIToMDeduction();
            DataTable rules = Table("ShowName,UpperLimit", new object[] { "维修结款", "0.5" });
            LayoutControl layout = Layout("txtConsumeItemName维修结款", "200", "txtConsumeIntegral维修积分", "200");
            decimal money = 0, integral = 0;

            // At a ratio of 1/100, 5000 points buy 50 yuan. Half of the 200 item amount caps the
            // deduction at 100, so all 5000 points are used.
            deduction.StatisticsDeduction(rules, "1/100", layout, "维修", 5000m, 0, 2, ref dtIToM, ref money, ref integral);

            // 5000 分可抵 50 元，未超过 200 元的一半
            Assert.Equal(50m, money);
            Assert.Equal(5000m, integral);
            Assert.Equal("维修结款", dtIToM.Rows[0]["ItemName"]);
            Assert.Equal("50", dtIToM.Rows[0]["Money"]);
            // The item's integral box drops from 200 by the 50 deducted.
            Assert.Equal("150", layout.Controls["txtConsumeIntegral维修积分"].Text);
        }

        [Fact]
        public void StatisticsDeduction_EmptyAmountRemovesItemAndBadRuleChangesNothing()
        {
            UsBalancePointsDeduction deduction = new UsBalancePointsDeduction();
            DataTable dtIToM = deduction.IniIToMDeduction();
            // An existing deduction row for the item.
            dtIToM.Rows.Add("维修结款", "100", "1");
            DataTable rules = Table("ShowName,UpperLimit", new object[] { "维修结款", "1" });
            LayoutControl layout = Layout("txtConsumeItemName维修结款", "", "txtConsumeIntegral维修积分", "80");
            decimal money = 0, integral = 0;

            // A ratio of 0/100 leaves the table as it was.
            deduction.StatisticsDeduction(rules, "0/100", layout, "维修", 5000m, 0, 2, ref dtIToM, ref money, ref integral);
            Assert.Single(dtIToM.Rows);

            // With a valid ratio but an empty item amount, the item's row is removed, money stays
            // 0 and the integral box keeps 80.
            deduction.StatisticsDeduction(rules, "1/100", layout, "维修", 5000m, 0, 2, ref dtIToM, ref money, ref integral);
            Assert.Empty(dtIToM.Rows);
            Assert.Equal(0m, money);
            Assert.Equal("80", layout.Controls["txtConsumeIntegral维修积分"].Text);
        }

        [Fact]
        public void UseIniGivenMoney_AddsPerItemAndTotalRulesWithinSumFee()
        {
            DataTable iniPresent = Table("ConsumeItem,UseType1,UseType2",
                new object[] { "维修结款", "10/100", DBNull.Value },
                new object[] { "结算总金额", "", "5" });
            LayoutControl layout = Layout("txtConsumeItemName维修结款", "250", "txtConsumeItemName配件结款", "");

            // 250 元含两个 100 元，得 20；总金额 300 的 5% 得 15
            Assert.Equal(35m, new UsBalanceMoney().UseIniGivenMoney(iniPresent, layout, 300m));
            // With a sum fee of 20, the item rule gives 20 and 5% of 20 gives 1, making 21. Yet 20
            // comes back, no more than the sum fee.
            Assert.Equal(20m, new UsBalanceMoney().UseIniGivenMoney(iniPresent, layout, 20m));
            Assert.Equal(0m, new UsBalanceMoney().UseIniGivenMoney(new DataTable(), layout, 300m));
            // A ratio with nothing after the slash drops the item rule, leaving only the 15 from
            // the total rule.
            iniPresent.Rows[0]["UseType1"] = "10/";
            Assert.Equal(15m, new UsBalanceMoney().UseIniGivenMoney(iniPresent, layout, 300m));
        }

        [Fact]
        public void SetSmsContent_FillsTemplateFromScreen()
        {
            LayoutControl layout = Layout("txtConsumeItemName维修结款", "120.00", "txtConsumeIntegral维修积分", "12");
            DataTable items = Table("ShowName,ColumnIndex,ItemName",
                new object[] { "维修", "1", "维修结款" }, new object[] { "维修积分", "2", "维修积分" }, new object[] { "洗车", "3", "洗车" });
            DataTable presents = Table("ItemName", new object[] { "打蜡" }, new object[] { "洗车" });

            // Template fields are filled from the screen's text boxes through the items table. So
            // [维修] prints 120.00 from the box, not the 120 argument.
            string sms = new UsBalanceMessage().SetSmsContent("[姓名]:[维修]元[维修积分]分[洗车];[套餐];[套餐项];[卡号],[余额],[剩余积分],[折让价]",
                ref layout, "张三", items, "120", "12", ";机油", presents, "C001", "880", "300", "5");

            Assert.Equal("张三:120.00元12分;打蜡;洗车;机油;C001,880,300,5", sms);
        }

        [Fact]
        public void SmsTemplatesWithoutScreen_ReplaceTheirFields()
        {
            // Without a screen every value comes from the arguments. [优惠金额] takes the last
            // argument, 3, and [本次积分] takes 10.
            string sms = new UsBalanceMessage().SetSmsContent("[姓名][结算总金额][优惠金额][本次积分][卡号][余额][剩余积分]",
                new DataTable(), "李四", "100", "10", null, "C002", "50", "60", "3");
            Assert.Equal("李四1003" + "10C0025060", sms);

            // The template is read from the first row's Smscontent, and the spaces around it are
            // trimmed.
            DataTable text = Table("Smscontent", new object[] { " [姓名]：[备注] " });
            Assert.Equal("王五：明天取车", new UsBalanceMessage().SetRemarkSmsContent(text, "王五", "京A1", "明天取车"));

            Assert.Equal("赵六获赠8积分，剩余108", new CardInfo().SetMessage("[姓名]获赠[本次赠送积分]积分，剩余[剩余积分]", "赵六", 8m, 108m));
        }

        [Fact]
        public void GetCarInsureOverdue_RollsYearsUntilAfterToday()
        {
            // The due date is two years and a day ago. Adding one year at a time, the first date
            // after today is three years on.
            DateTime due = DateTime.Today.AddYears(-2).AddDays(-1);
            object result = new UsBalanceCarInfo().GetCarInsureOverdue(due);
            Assert.Equal(due.AddYears(1).AddYears(1).AddYears(1), result);
            // An empty string comes back as an empty string.
            Assert.Equal("", new UsBalanceCarInfo().GetCarInsureOverdue(""));
        }

        [Fact]
        public void GetNextMaintenanceDate_UsesEarlierOfMileageAndPeriod()
        {
            // 上次保养后 30 天行驶 900 公里，每天 30 公里，3000 公里需 100 天，早于 6 个月；无上上次保养日期（含库中空值）
            foreach (object lastDate2 in new object[] { null, DBNull.Value })
            {
                object next = DateTime.Today.AddDays(-10);
                decimal mileage = 10000m;
                new UsBalanceCarInfo().GetNextMaintenanceDate("1", ref next, ref mileage, DateTime.Today.AddDays(-30), 5000m,
                    lastDate2, 0m, 5900m, 3000, "6月", null);

                // The date and mileage passed in by ref act as the base: 10 days ago + 100 days =
                // today + 90, and 10000 + 3000 = 13000.
                Assert.Equal(DateTime.Today.AddDays(90), next);
                Assert.Equal(13000m, mileage);
            }
        }

        [Fact]
        public void GetAnnualDate_AddsInspectionPeriodFromDateOrTakeDate()
        {
            UsBalanceCarInfo car = new UsBalanceCarInfo();
            DateTime lastMonth = DateTime.Today.AddMonths(-1);
            // A date with period 12个月 gets 12 months added.
            Assert.Equal(lastMonth.AddMonths(12), car.GetAnnualDate(lastMonth, null, "", "12个月"));
            // With only the second date and no period, 24 months are added. With neither date, the
            // result is null.
            Assert.Equal(lastMonth.AddMonths(24), car.GetAnnualDate(null, lastMonth, "", ""));
            Assert.Null(car.GetAnnualDate(null, null, "", ""));
        }

        [Fact]
        public void SetAnnualDate_PeriodFollowsCarAge()
        {
            AlterAnnualDate alter = new AlterAnnualDate();
            DateTime d = new DateTime(2020, 3, 1);
            // A car aged 3 years gets 24 months, 10 years 12 months and 16 years 6 months. An
            // explicit period of 3个月 applies when the age is empty.
            Assert.Equal(d.AddMonths(24), alter.SetAnnualDate(d, "", DateTime.Today.AddYears(-3).ToString()));
            Assert.Equal(d.AddMonths(12), alter.SetAnnualDate(d, "", DateTime.Today.AddYears(-10).ToString()));
            Assert.Equal(d.AddMonths(6), alter.SetAnnualDate(d, "", DateTime.Today.AddYears(-16).ToString()));
            Assert.Equal(d.AddMonths(3), alter.SetAnnualDate(d, "3个月", ""));
        }
    }
}
