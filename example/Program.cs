/*
 * Builds a fresh member database, sets the login values that the data layer reads, and then runs
 * one full card workflow through the business layer: card type, member and car, card issue,
 * top-up, and a card-paid repair bill. Each step feeds the next: the new card type code and the
 * member ID are reused on later records, and the bill number is taken before the bill is saved. At
 * the end it reads the card back and prints its balances.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using Member.Common;
using Member.MemberBLL;

namespace Member.Example
{
    /// <summary>
    /// 示例：建一个新数据库，像登录一样设置 CommonFunction，然后经业务层新增会员与车辆、发卡、充值、刷卡结算，
    /// 最后从数据库读回卡的余额与积分
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // 新数据库：由 db/Member.sql 经连接串所指的数据提供程序建成
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            // The connection string named "Member" is the one DbHelper uses. Parsing it here lets
            // the program pick out its "Data Source" value.
            builder.ConnectionString = ConfigurationManager.ConnectionStrings["Member"].ConnectionString;
            // Deletes the database file named by Data Source so that the script below runs against
            // an empty database. File.Delete does not throw if the file is already gone.
            File.Delete(builder["Data Source"].ToString());
            // Runs the whole script as one command through DbHelper. The script is read from the
            // application's base directory.
            DbHelper.ExecuteSql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Member.sql")));

            // 登录
            CommonFunction.OrgID = 1;
            CommonFunction.UserID = "admin";
            CommonFunction.UserName = "管理员";
            CommonFunction.UserGroup = "超级管理员";

            // The returned type code becomes CardTypeCode on both the card and the bill.
            int cardType = new CardType().Add(new MemberModel.CardType { CardTypeName = "会员卡", CardLevel = "普卡", PeriodOfValidity = 1, POVUnit = "年" });

            MemberModel.CustomerInfo customer = new MemberModel.CustomerInfo { FirstName = "张", LastName = "三", Sex = "男", Mobile = "13800000000", BirthDate = new DateTime(1985, 6, 1), OID = 1 };
            // The business layer returns the new member ID as text, and int.Parse throws if that
            // text is not a number.
            customer.MemberID = int.Parse(new CustomerInfo().Add(customer, string.Empty));
            new CarInfo().AddCarInfo(new MemberModel.CarInfo { MemberID = customer.MemberID, CarNo = "京A12345", CarVinNo = "LSVAB4187E2000001" });

            const string cardNo = "VIP0001";
            new CardInfo().Add(new MemberModel.CardInfo { CardNo = cardNo, MemberID = customer.MemberID, CardTypeCode = cardType, OID = 1, SaleMan = "李四",
                EndDate = DateTime.Today.AddYears(1), Creator = CommonFunction.UserID }, string.Empty);

            // Tops up 1000 with 100 given on top, before the 300 bill is settled against the card.
            new CardInMoney().Add(new MemberModel.CardInMoney { CardNo = cardNo, InType = "现金", InMoney = 1000, Given = 100 });

            // 结算：一项 300 元的维修，折后 280 元，按 1 元 1 分积分，由卡付款
            DataTable items = new DataTable();
            // All six columns are untyped, so the row values below are passed as text.
            foreach (string column in "项目名称,数量,金额,VIP特价,积分比例,折扣价".Split(','))
                items.Columns.Add(column);
            // The list price is 300 and the discounted price is 280, which gives DiscountFee 300 −
            // 280 = 20 on the bill.
            items.Rows.Add("更换刹车片", "1", "300", "0.00", "1", "280");
            CardConsume consume = new CardConsume();
            // BillNo is only computed here, not stored. Integral 280 equals the 280 discounted
            // price at one point per yuan.
            MemberModel.CardConsume bill = new MemberModel.CardConsume { CardNo = cardNo, BillNo = consume.GetMaxBillNo(), IsIntegral = true, Integral = 280,
                SumFee = 300, DiscountFee = 20, DiscountPrice = 280, PayType = "会员卡", ServiceType = "维修", CardTypeCode = cardType,
                Creator = CommonFunction.UserID, OrgID = CommonFunction.OrgID, SaleMan = "李四", Remark = string.Empty };
            string result = consume.AddCardConsume(bill, string.Empty, false, cardType.ToString(), 0, DateTime.Today, null, customer,
                string.Empty, string.Empty, string.Empty, items, true, new MemberModel.CarInfo(), "1/100", false, false);

            // Reads the card again from the database, so the printed figures show what the
            // settlement actually wrote.
            MemberModel.CardInfo card = new CardInfo().GetModel(cardNo);
            Console.WriteLine("结算" + result + "，单号 " + bill.BillNo);
            Console.WriteLine("会员卡 " + cardNo + "（" + card.CustomerName + "）余额 " + card.BalanceMoney.ToString("0.00") + " 元，赠送金 "
                + card.BalanceGiven.ToString("0.00") + " 元，积分 " + card.BalanceIntegral.ToString("0") + "，累计消费 " + card.TotalConsume.ToString("0.00") + " 元");
        }
    }
}
