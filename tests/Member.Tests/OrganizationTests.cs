/*
 * Exercises the organization, employee, system setting, bill number and customer complaint
 * business classes against the database supplied by DbTestBase. Each test seeds rows through the
 * class under test or the base Sql helper, then checks them through the business queries. The
 * complaint test runs once for each DataBaseConnectionType value and sets that static field before
 * any call.
 */
using System;
using System.Data;
using Member.Common;
using Member.MemberBLL;
using Xunit;
using OrganizationModel = Member.MemberModel.Organization;
using EmployeeModel = Member.MemberModel.EmployeeInfo;

namespace Member.Tests
{
    /// <summary>
    /// 门店、员工、系统设置、客户投诉
    /// </summary>
    public class OrganizationTests : DbTestBase
    {
        [Fact]
        public void Organization_AddUpdateGetDelete()
        {
            Organization bll = new Organization();
            int id = bll.Add(new OrganizationModel { OrganizationName = "东城店", Address = "东城路1号", Telephone = "010-1" });
            Assert.True(bll.Exists(id));

            OrganizationModel model = bll.GetModel(id);
            model.OrganizationName = "东城旗舰店";
            bll.Update(model);
            Assert.Equal("东城旗舰店", bll.GetModel(id).OrganizationName);
            Assert.Single(bll.GetList("OrganizationID=" + id).Tables[0].Rows);
            Assert.Equal(bll.GetList("").Tables[0].Rows.Count, bll.GetAllList().Tables[0].Rows.Count);

            bll.Delete(id);
            Assert.False(bll.Exists(id));
            Assert.Null(bll.GetModel(id));
        }

        [Fact]
        public void Organization_StatisticalDataAndWorkState()
        {
            // Only the member with state 1 is counted. The undone top-up of 50 is left out, so the
            // top-up total is 200. Organization "2" has no cards, so its card count is 0.
            Sql("insert into Member(FirstName,OID,state) values('甲',1,1),('乙',1,0)");
            Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID,BalanceMoney,BalanceIntegral) values('S1',1,1,1,120.5,30)");
            Sql("insert into CardInMoney(CardNo,InMoney,OID,IsUndo) values('S1',200,1,0),('S1',50,1,1)");
            DataRow row = new Organization().GetStatisticalData("1").Tables[0].Rows[0];
            Assert.Equal(1, Convert.ToInt32(row["MemberCount"]));
            Assert.Equal(120.5m, Convert.ToDecimal(row["BalanceMoney"]));
            Assert.Equal(200m, Convert.ToDecimal(row["TodayInMoney"]));
            Assert.Equal(0, Convert.ToInt32(new Organization().GetStatisticalData("2").Tables[0].Rows[0]["CardCount"]));

            EmployeeInfo employees = new EmployeeInfo();
            employees.Add(new EmployeeModel { EmployeeID = "E01", EmployeeName = "小王", Post = "服务顾问", WorkState = "空闲", OID = 1 });
            employees.Add(new EmployeeModel { EmployeeID = "E02", EmployeeName = "小李", Post = "技师", WorkState = "工作中", OID = 2 });
            // GetAllWorkState filters by organization: only E01 belongs to OID 1.
            DataTable state = new Organization().GetAllWorkState("1");
            Assert.Single(state.Rows);
            Assert.Equal("空闲", state.Rows[0]["WorkState"]);
        }

        [Fact]
        public void Employee_AddUpdateGetDelete()
        {
            EmployeeInfo bll = new EmployeeInfo();
            Assert.True(bll.Add(new EmployeeModel { EmployeeID = "E10", EmployeeName = "张工", Sex = "男", Mobile = "13800000000", Post = "技师", OID = 1 }));
            Assert.True(bll.Exists("E10"));

            // GetModel is keyed by employee ID and organization, so the same ID with OID 2 gives
            // null.
            EmployeeModel model = bll.GetModel("E10", 1);
            model.Post = "服务顾问";
            bll.Update(model);
            Assert.Equal("服务顾问", bll.GetModel("E10", 1).Post);
            Assert.Single(bll.GetList("EmployeeID='E10'").Tables[0].Rows);
            Assert.Null(bll.GetModel("E10", 2));

            bll.Delete("E10", 1);
            Assert.False(bll.Exists("E10"));
            Assert.Empty(bll.GetAllList().Tables[0].Select("EmployeeID='E10'"));
        }

        [Fact]
        public void SysSeting_ReadsSettingsRulesAndOrder()
        {
            SysManage.BLL.SysSeting bll = new SysManage.BLL.SysSeting();
            Sql("update SysSeting set Value='1' where KeyWord='MustApplicationForm'");
            Sql("insert into IntegralRules(RuleType,BirthdayTime,IntegralPerMoney) values(4,'当月',2)");

            // An unknown key gives an empty string, not null. GetIntegralRules returns four
            // tables, and the inserted rule of type 4 lands in the third one.
            Assert.Equal("1", bll.GetSetingValue("MustApplicationForm"));
            Assert.Equal("", bll.GetSetingValue("NoSuchKey"));
            Assert.Equal(bll.GetAllList().Tables[0].Rows.Count, new CardInfo().GetSetting().Rows.Count);
            DataSet rules = bll.GetIntegralRules();
            Assert.Equal(4, rules.Tables.Count);
            Assert.Equal("当月", rules.Tables[2].Rows[0]["BirthdayTime"]);
            Assert.Equal(3, bll.GetIntegralRuleOrder().Rows.Count);
            Assert.True(new CardInfo().MustApplicationForm());
            Assert.NotEmpty(new CardType().GetCardupMethod().Tables[0].Select("KeyWord='MustApplicationForm'"));
        }

        [Fact]
        public void GetMaxBillNo_NextNumberOfTheDay()
        {
            // A bill number is XF, the current date as yyyyMMdd and a four-digit counter. With no
            // bill today the counter is 0001; after 0007 is inserted, it is 0008.
            string prefix = "XF" + DateTime.Now.ToString("yyyyMMdd");
            Assert.Equal(prefix + "0001", new CardConsume().GetMaxBillNo());
            Sql("insert into CardConsume(BillNo,CardNo) values('" + prefix + "0007','C1')");
            Assert.Equal(prefix + "0008", new CardConsume().GetMaxBillNo());
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CustomerComplain_ListGetDelete(string connectionType)
        {
            // This static field stays set after the test for any later code.
            CommonFunction.DataBaseConnectionType = connectionType;
            Sql("insert into CustomerComplain(MemberID,Content) values(1,'等待太久')");
            Sql("insert into CustomerComplain(MemberID,Content) values(2,'价格太高')");
            CustomerComplain bll = new CustomerComplain();
            DataTable list = bll.GetList();
            Assert.Equal(2, list.Rows.Count);
            int id = Convert.ToInt32(list.Select("MemberID=1")[0]["ID"]);

            Assert.Equal("等待太久", bll.GetRecord(id).Rows[0]["Content"]);
            // DelRecord returns the affected row count: 1 the first time, 0 once the record is
            // gone.
            Assert.Equal(1, bll.DelRecord(id));
            Assert.Equal(0, bll.DelRecord(id));
            Assert.Empty(bll.GetRecord(id).Rows);
            Assert.Single(bll.GetList().Rows);
        }
    }
}
