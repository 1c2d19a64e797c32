/*
 * Exercises the member-side business classes against the database supplied by DbTestBase. It
 * covers customers and their cars, card and member lookups, ethnic-group matching and maintenance
 * scheduling, interests, member groups and their conditions, gift conditions, test drives,
 * opinions and Excel import. Each test seeds rows either through the class under test or through
 * the base class's Sql helper, then reads them back through the business queries or the Scalar
 * helper. Xls builds a throwaway workbook for the import tests, and NewMember inserts a member
 * plus its card and returns the member ID. Some tests assign static CommonFunction fields, which
 * stay set after the test because they are static.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Member.Common;
using Member.MemberBLL;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;
using M = Member.MemberModel;

namespace Member.Tests
{
    /// <summary>
    /// 会员、车辆、分组、兴趣、试驾、意见、Excel 导入
    /// </summary>
    public class MembersTests : DbTestBase
    {
        /// <summary>
        /// 在临时文件夹写一个 .xls：每个工作表为 名称 与 各行（第一行为列名）
        /// </summary>
        private static string Xls(params (string Name, string[][] Rows)[] sheets)
        {
            // Every cell is written as a string, so values that look numeric, such as postcodes or
            // dates, reach the importers as text cells.
            HSSFWorkbook book = new HSSFWorkbook();
            foreach (var sheet in sheets)
            {
                ISheet s = book.CreateSheet(sheet.Name);
                for (int r = 0; r < sheet.Rows.Length; r++)
                {
                    IRow row = s.CreateRow(r);
                    for (int c = 0; c < sheet.Rows[r].Length; c++)
                        row.CreateCell(c).SetCellValue(sheet.Rows[r][c]);
                }
            }
            // A GUID file name keeps repeated runs from sharing a workbook. The file is not
            // deleted here, so it stays in the temp folder.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
            using (FileStream fs = File.Create(path))
                book.Write(fs);
            return path;
        }

        /// <summary>
        /// Creates a member in organization 1 whose mobile is "139" followed by the card number,
        /// then a card row pointing at it. For example, NewMember("王五","C2") gives the mobile
        /// 139C2, which getCustomerInfo looks up later. The ID is read back as max(MemberID), the
        /// highest ID right after the insert.
        /// </summary>
        private static int NewMember(string name, string cardNo)
        {
            Sql("insert into Member(FirstName,Mobile,OID,Creator) values('" + name + "','139" + cardNo + "',1,'admin')");
            int id = Convert.ToInt32(Scalar("select max(MemberID) from Member"));
            Sql("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID) values('" + cardNo + "'," + id + ",1,1)");
            return id;
        }

        [Fact]
        public void CustomerInfo_AddUpdateGetDelete()
        {
            CustomerInfo bll = new CustomerInfo();
            // These two asserts expect an empty Member table at the start: the next member info ID
            // is "1", and after one Add the maximum ID is 1.
            Assert.Equal("1", bll.MemberinfoID());
            string carID = Guid.NewGuid().ToString();
            // Add takes the customer model plus a car ID and also writes a CarInfo row, which is
            // checked right after through CarInfo.
            string id = bll.Add(new M.CustomerInfo { FirstName = "张三", Sex = "男", Mobile = "13900000001", Province = "广东", City = "广州", CarNo = "粤A001", CarVinNo = "VIN1", DrivingLicenseAnnualDate = DateTime.Today }, carID);
            Assert.Equal(1, bll.GetMaxMemberID());
            Assert.Equal("粤A001", new CarInfo().GetCarInfoByMemberID(int.Parse(id)).Rows[0]["CarNo"]);

            M.CustomerInfo model = bll.GetModel(int.Parse(id));
            Assert.Equal("张三", model.FirstName);
            Assert.Equal(DateTime.Today, model.DrivingLicenseAnnualDate);
            model.Mobile = "13900000002";
            // Clearing the annual date checks that Update writes a database null, which GetModel
            // reads back as null.
            model.DrivingLicenseAnnualDate = null;
            model.CarNo = "粤A002";
            Assert.Equal(id, bll.Update(model, carID));
            Assert.Equal("13900000002", bll.GetModel(model.MemberID).Mobile);
            Assert.Null(bll.GetModel(model.MemberID).DrivingLicenseAnnualDate);
            Assert.Equal("粤A002", Scalar("select CarNo from CarInfo where MemberID=" + id));
            // Update and Delete on a member ID that does not exist (99) return an empty string
            // instead of the ID.
            Assert.Equal(string.Empty, bll.Update(new M.CustomerInfo { MemberID = 99, FirstName = "无" }, string.Empty));

            // The second argument is a member ID to leave out of the check. With "0" the plate or
            // VIN counts as taken, but passing the owner's own ID makes it count as free.
            Assert.True(bll.IsExistCarNo("粤A002", "0"));
            Assert.False(bll.IsExistCarNo("粤A002", id));
            Assert.True(bll.IsExistCarVinNo("VIN1", "0"));
            Assert.False(bll.IsExistCarVinNo("VIN1", id));
            Assert.Single(bll.GetList("Mobile='13900000002'").Tables[0].Rows);
            Assert.Single(bll.GetAllList().Tables[0].Rows);
            Assert.Single(bll.GetAllList2().Tables[0].Rows);
            Assert.Equal("广东", bll.Province().Rows[0]["Province"]);
            Assert.Equal("广州", bll.City().Rows[0]["City"]);

            Assert.Equal(id, bll.Delete(int.Parse(id)));
            Assert.Empty(bll.GetAllMemberInfo("", false).Tables[0].Rows);
            Assert.Equal(string.Empty, bll.Delete(99));
        }

        [Fact]
        public void CustomerInfo_ScreenQueries()
        {
            int id = NewMember("李四", "C1");
            NewMember("王五", "C2");
            // The fixed creation date falls inside the January range used by the date query below.
            // The C2 member keeps its default creation date, and the same range filtered to C2
            // returns nothing.
            Sql("update Member set CreateDate='2026-01-05' where MemberID=" + id);
            Sql("insert into CarInfo(MemberID,CarNo) values(" + id + ",'京B1')");
            CustomerInfo bll = new CustomerInfo();

            // GetTopMemberInfo returns two tables: the member rows with their organization name
            // (总店 for OID 1), and a second table that holds one row for this data.
            DataSet top = bll.GetTopMemberInfo(true);
            Assert.Equal(2, top.Tables[0].Rows.Count);
            Assert.Equal("总店", top.Tables[0].Rows[0]["OrganizationName"]);
            Assert.Single(top.Tables[1].Rows);
            Assert.Single(bll.GetAllMemberInfo("FirstName='李四'", false).Tables[0].Rows);
            // The arguments are a date range, a flag, a name fragment and an extra condition on
            // the view column 会员卡号. Both returned tables hold only member C1.
            DataSet byDate = bll.GetAllMemberInfo("2026-01-01", "2026-01-31", true, "李", "会员卡号='C1'");
            Assert.Equal(id, Convert.ToInt32(byDate.Tables[0].Rows[0]["MemberID"]));
            Assert.Single(byDate.Tables[0].Rows);
            Assert.Single(byDate.Tables[1].Rows);
            Assert.Empty(bll.GetAllMemberInfo("2026-01-01", "2026-01-31", true, "", "会员卡号='C2'").Tables[0].Rows);
            Assert.Equal("李四", bll.GetCustomerInfo(1, "李四").Tables[0].Rows[0]["customerName"]);
            // getCustomerInfo resolves a customer from either a plate or a mobile number: 京B1 is
            // C1's car, and 139C2 is the mobile that NewMember gave C2.
            Assert.Equal("C1", bll.getCustomerInfo("京B1").Tables[0].Rows[0]["CardNo"]);
            Assert.Equal("C2", bll.getCustomerInfo("139C2").Tables[0].Rows[0]["CardNo"]);
            Assert.Equal(2, bll.GetCardInfo().Rows.Count);
            // With a user and a user group set, the second table of GetAllMemberInfo for the same
            // filter is expected to be empty.
            CommonFunction.UserID = "小王";
            CommonFunction.UserGroup = "前台";
            Assert.Empty(bll.GetAllMemberInfo("FirstName='李四'", true).Tables[1].Rows);

            // AddMemberInsurance returns the new row's ID as a string, which the check uses to
            // read back the stored amount.
            string insurance = bll.AddMemberInsurance(new M.MemberInsurance { MemberID = id, CarNo = "京B1", InsureType = "交强险", InsureMoney = 950m, EndDate = new DateTime(2027, 1, 1) });
            Assert.Equal(950m, Convert.ToDecimal(Scalar("select InsureMoney from MemberInsurance where ID=" + insurance)));
        }

        [Fact]
        public void EthnicGroup_MatchAndMaintenance()
        {
            int id = NewMember("赵六", "C3");
            // The car was taken 500 days ago, and GetMatchEthnicGroup puts this member in group
            // "2". An unknown member ID gives an empty string.
            Sql("insert into CarInfo(MemberID,CarNo,CarTakeDate) values(" + id + ",'京C1','" + DateTime.Today.AddDays(-500).ToString("yyyy-MM-dd") + "')");
            Assert.Equal("2", new CustomerInfo().GetMatchEthnicGroup(id.ToString()));
            Assert.Equal(string.Empty, new CustomerInfo().GetMatchEthnicGroup("99"));

            // IniData runs before the static lookups below, which map a car's take date to a group
            // ID: today gives "1" and 400 days back gives "2".
            EthnicGroup.IniData();
            Assert.Equal("1", EthnicGroup.GetEthnicGroupID(DateTime.Today));
            Assert.Equal("2", EthnicGroup.GetEthnicGroupID(DateTime.Today.AddDays(-400)));
            // IsFirstMaintenance is true for a date two months back and false for one seven months
            // back.
            Assert.True(EthnicGroup.IsFirstMaintenance(DateTime.Today.AddMonths(-2)));
            Assert.False(EthnicGroup.IsFirstMaintenance(DateTime.Today.AddMonths(-7)));
            DateTime next = DateTime.MinValue;
            decimal course = 1000m;
            // NextMaintenance updates both ref arguments. From the base date and a course of 1000,
            // the test expects a date 100 days later (31+28+31+10) and a course of 6000, that is
            // 5000 more.
            EthnicGroup.NextMaintenance(ref next, ref course, "1", true, new DateTime(2026, 1, 1));
            Assert.Equal(new DateTime(2026, 4, 11), next);
            Assert.Equal(6000m, course);
        }

        [Fact]
        public void CarInfo_AddUpdateDeleteAndChecks()
        {
            int id = NewMember("孙七", "C4");
            CarInfo bll = new CarInfo();
            string carID = bll.AddCarInfo(new M.CarInfo { MemberID = id, CarNo = "沪A1", CarVinNo = "V1", CarTakeDate = new DateTime(2020, 1, 1), LastCourse = 1000m });
            // The second car has the later take date and no VIN. getGetCarInfoByMemberID returns
            // it as the first row.
            string newer = bll.AddCarInfo(new M.CarInfo { MemberID = id, CarNo = "沪A2", CarTakeDate = new DateTime(2024, 1, 1) });
            Assert.Equal(2, bll.GetCarInfoByMemberID(id).Rows.Count);
            Assert.Equal("沪A2", bll.getGetCarInfoByMemberID(id).Rows[0]["CarNo"]);

            // UpdateCarInfo is keyed by CarID and returns that ID. The updated car is then
            // expected as the first row of GetCarInfoByMemberID.
            M.CarInfo car = new M.CarInfo { CarID = new Guid(carID), MemberID = id, CarNo = "沪A3", LastCourse = 2000m, NextMaintenanceDate = new DateTime(2026, 6, 1) };
            Assert.Equal(carID, bll.UpdateCarInfo(car));
            DataRow row = bll.GetCarInfoByMemberID(id).Rows[0];
            Assert.Equal(2000m, row["LastCourse"]);
            Assert.Equal(new DateTime(2026, 6, 1), row["NextMaintenanceDate"]);

            Assert.True(bll.IsExistCarNo("沪A3", "0"));
            Assert.False(bll.IsExistCarNo("沪A3", id.ToString()));
            // V9 exists only in the Member table's CarVinNo column, so the VIN check looks at that
            // column as well.
            Sql("update Member set CarVinNo='V9' where MemberID=" + id);
            Assert.True(bll.IsExistCarVinNo("V9", "0"));
            // Seven insurance types are expected from the seeded data.
            Assert.Equal(7, bll.GetInsureType().Rows.Count);

            // Deleting a car returns its ID the first time and an empty string once it is already
            // gone.
            Assert.Equal(newer, bll.DelCarInfo(newer));
            Assert.Equal(string.Empty, bll.DelCarInfo(newer));
            Assert.Single(bll.GetCarInfoByMemberID(id).Rows);
        }

        [Fact]
        public void MemberInfo_PasswordAndLookups()
        {
            int id = NewMember("周八", "C5");
            NewMember("吴九", "C6");
            MemberInfo bll = new MemberInfo();
            // UpdateMemberPwd returns the affected row count. The stored Password differs from the
            // plain text, yet IsPass accepts the right password and rejects another.
            Assert.Equal(1, bll.UpdateMemberPwd("123456", id.ToString()));
            Assert.True(bll.IsPass(id.ToString(), "123456"));
            Assert.False(bll.IsPass(id.ToString(), "654321"));
            Assert.NotEqual("123456", Scalar("select Password from Member where MemberID=" + id));

            // The integer argument picks the lookup: 4 by card number, 1 by name fragment, 0 for
            // all members, 6 by member ID. The result table is named Member and has Chinese column
            // names such as 会员姓名.
            DataTable byCard = bll.MemberInfoSel("MemberInfo_Sel", 4, "C6");
            Assert.Equal("Member", byCard.TableName);
            Assert.Equal("吴九", byCard.Rows[0]["会员姓名"]);
            Assert.Single(bll.MemberInfoSel("MemberInfo_Sel", 1, "周").Rows);
            Assert.Equal(2, bll.MemberInfoSel("MemberInfo_Sel", 0, "").Rows.Count);
            Assert.Equal("C5", bll.MemberInfoSel("MemberInfo_Sel", 6, id.ToString()).Rows[0]["CardNo"]);
            // The string overload takes a where clause on the view's Chinese columns and returns a
            // Selected column, which is true for the matched row.
            DataTable selected = bll.MemberInfoSel("where 会员卡号='C5'");
            Assert.True((bool)selected.Rows[0]["Selected"]);
            Sql("insert into ActivityList(ActivityID,MemberID,CardNo) values(7," + id + ",'C5')");
            // The int overload takes an activity ID and returns the members not listed in that
            // activity. C5 is already in activity 7, so only C6 is left.
            DataTable notInvited = bll.MemberInfoSel(7);
            Assert.Single(notInvited.Rows);
            Assert.Equal("C6", notInvited.Rows[0]["CardNo"]);
        }

        [Fact]
        public void Interest_TypesAndInterests()
        {
            Interest bll = new Interest();
            int type = bll.AddInterestType(new M.Interest { Name = "运动" });
            Assert.True(bll.UpdateInterestType(new M.Interest { ID = type, Name = "户外运动" }));
            Assert.Equal("户外运动", bll.GetInterestTypeList("ID=" + type).Tables[0].Rows[0]["Name"]);
            // Interests hang under a type through TypeID, so the type is created first and deleted
            // last.
            int golf = bll.AddInterest(new M.Interest { TypeID = type, Name = "高尔夫" });
            Assert.True(bll.UpdateInterest(new M.Interest { ID = golf, TypeID = type, Name = "网球" }));
            Assert.Equal("网球", bll.GetInterestList("TypeID=" + type).Tables[0].Rows[0]["Name"]);
            Assert.True(bll.DeleteInterest(golf));
            // Deleting the same interest again returns false, not an exception.
            Assert.False(bll.DeleteInterest(golf));
            Assert.True(bll.DeleteInterestType(type));
            Assert.Empty(bll.GetInterestTypeList("").Tables[0].Rows);
        }

        [Fact]
        public void MemberGroup_AddEditDeleteThroughBothHelpers()
        {
            MemberGroup bll = new MemberGroup();
            // The arguments are a name, a SQL condition, its readable form and a remark, which may
            // be null. EditMemberGroup returns the affected row count.
            int id = bll.AddMemberGroup("金卡", "卡类型='金卡'", "卡类型 等于 金卡", null);
            Assert.Equal(1, bll.EditMemberGroup(id.ToString(), "金卡会员", "卡类型='金卡'", "卡类型 等于 金卡", "备注"));
            Assert.Single(bll.GetMemberGroup("金卡会员").Rows);
            // The calls after this run with DataBaseConnectionType "2", and the same group is
            // expected to be visible and deletable there too.
            CommonFunction.DataBaseConnectionType = "2";
            Assert.Single(bll.GetMemberGroup().Rows);
            Assert.Equal(1, bll.DelMemberGroup("金卡会员"));
            Assert.Empty(bll.GetMemberGroup().Rows);
        }

        [Fact]
        public void GroupAddMember_MembersAndNotDisturb()
        {
            GroupAddMember bll = new GroupAddMember();
            int id = bll.Add(new M.GroupAddMember { GroupID = 1, MemberID = 10 });
            Assert.True(bll.Exists(1, 10));
            // Update moves the row to group 2. GetModel is called with the member ID 10, not the
            // row ID.
            bll.Update(new M.GroupAddMember { ID = id, GroupID = 2, MemberID = 10 });
            Assert.Equal(2, bll.GetModel(10).GroupID);

            DataSet ds = new DataSet();
            ds.Tables.Add(new DataTable());
            ds.Tables[0].Columns.Add("GroupID", typeof(int));
            ds.Tables[0].Columns.Add("MemberID", typeof(int));
            ds.Tables[0].Rows.Add(2, 11);
            ds.Tables[0].Rows.Add(2, 12);
            // AddDataSet inserts each row of the first table, so group 2 then holds members 10, 11
            // and 12.
            bll.AddDataSet(ds);
            Assert.Equal(3, bll.GetList("GroupID=2").Tables[0].Rows.Count);
            // The maximum ID equals the row count because the three rows received IDs 1 to 3.
            Assert.Equal(bll.GetMaxId(), bll.GetAllList().Tables[0].Rows.Count);
            // DeleteDataSet removes the rows for members 11 and 12, and Delete(2, 10) removes the
            // last one by group and member.
            bll.DeleteDataSet(ds);
            bll.Delete(2, 10);
            Assert.Empty(bll.GetAllList().Tables[0].Rows);

            DataSet nd = new DataSet();
            nd.Tables.Add(new DataTable());
            nd.Tables[0].Columns.Add("MemberID", typeof(int));
            nd.Tables[0].Columns.Add("BeginDate", typeof(DateTime));
            nd.Tables[0].Columns.Add("EndDate", typeof(DateTime));
            nd.Tables[0].Rows.Add(10, new DateTime(2026, 1, 1), new DateTime(2026, 3, 1));
            // Not-disturb rows carry a member and a date range. The stored EndDate is read back by
            // a member filter and then removed through the same dataset.
            bll.AddNotDisturbMember(nd);
            Assert.Equal(new DateTime(2026, 3, 1), bll.GetNotDisturbList("MemberID=10").Tables[0].Rows[0]["EndDate"]);
            bll.DeleteNotDisturb(nd);
            Assert.Empty(bll.GetNotDisturbList("").Tables[0].Rows);
        }

        [Fact]
        public void SetCondition_ColumnsGroupAndSqlCheck()
        {
            // The group condition is SQL text on the view's 性别 column. GetFrmConditionIniData with
            // that group ID returns two tables, the second holding this group's one row, while the
            // overload without arguments returns one table.
            int group = new MemberGroup().AddMemberGroup("男会员", "性别='男'", "性别 等于 男", "");
            SetCondition bll = new SetCondition();
            Assert.Contains(bll.GetConditionColumns().Rows.Cast<DataRow>(), r => (string)r["ColumnName"] == "会员卡号");
            Assert.Equal("男会员", bll.GetMemberGroup(group).Rows[0]["GroupName"]);
            DataSet ini = bll.GetFrmConditionIniData(group);
            Assert.Equal(2, ini.Tables.Count);
            Assert.Single(ini.Tables[1].Rows);
            Assert.Single(bll.GetFrmConditionIniData().Tables);
            // CheckSql returns false instead of throwing for a malformed statement.
            Assert.True(bll.CheckSql("select * from View_MemberCardInfo where 性别='男'"));
            Assert.False(bll.CheckSql("select * from View_MemberCardInfo where 性别=="));
        }

        [Fact]
        public void ConditionOfGiven_CrudCheckAndInvocation()
        {
            ConditionOfGiven bll = new ConditionOfGiven();
            int id = bll.Add(new M.ConditionOfGiven { ConditionType = "生日", ConditionalSentence = "month(BirthDate)=1", Integral = 100m });
            M.ConditionOfGiven model = bll.GetModel(id);
            model.Integral = 200m;
            bll.Update(model);
            Assert.Equal(200m, bll.GetModel(id).Integral);
            Assert.Single(bll.GetList("ConditionType='生日'").Tables[0].Rows);
            Assert.Single(bll.ConditionType().Rows);

            // Invocation(id, 1) returns "0" and sets IfInvocation on the stored condition.
            Assert.Equal("0", bll.Invocation(id, 1));
            Assert.True(bll.GetModel(id).IfInvocation);
            // CheckSqlString returns the value true for a valid condition and a string for an
            // invalid one, so callers must check the returned type.
            Assert.Equal(true, bll.CheckSqlString("SumInMoney>=1000"));
            Assert.IsType<string>(bll.CheckSqlString("SumInMoney>>"));

            Assert.Equal(1, bll.Delete(id));
            Assert.Empty(bll.GetAllList().Tables[0].Rows);
        }

        [Fact]
        public void TestDrive_AddUpdateListDelete()
        {
            TestDrive bll = new TestDrive();
            Assert.Equal("T1", bll.Add(new M.TestDrive { CardNo = "T1", MemberID = 5, CarModel = "轿车" }));
            bll.Add(new M.TestDrive { CardNo = "T2", MemberID = 5, CarModel = "SUV" });
            Assert.True(bll.Exists("T1"));
            Assert.Equal("T1", bll.Update(new M.TestDrive { CardNo = "T1", MemberID = 5, CarModel = "跑车" }));
            // The list Update returns the card numbers it updated. T2 is updated, an empty card
            // number adds an empty entry, and T9, which does not exist, adds nothing.
            ArrayList updated = bll.Update(new List<M.TestDrive> {
                new M.TestDrive { CardNo = "T2", MemberID = 5, CarModel = "MPV" },
                new M.TestDrive { CardNo = string.Empty, MemberID = 5 },
                new M.TestDrive { CardNo = "T9", MemberID = 5 } });
            Assert.Equal(new ArrayList { "T2", string.Empty }, updated);
            Assert.Equal("跑车", bll.GetModel("T1").CarModel);
            Assert.Equal("MPV", bll.GetModel("T2").CarModel);
            Assert.Equal(2, bll.GetList("MemberID=5").Tables[0].Rows.Count);
            // Delete takes a member ID and removes all of that member's test drives.
            bll.Delete(5);
            Assert.False(bll.Exists("T1"));
        }

        [Fact]
        public void MemberOpinion_CrudAndQueries()
        {
            int id = NewMember("郑十", "C7");
            MemberOpinion bll = new MemberOpinion();
            // Opinion types come back in this order: 建议, 表扬, 投诉.
            Assert.Equal(new[] { "建议", "表扬", "投诉" }, bll.OpinionTypeSel().Rows.Cast<DataRow>().Select(r => (string)r[0]));
            string opinion = bll.MemberOpinionInsert(new M.MemberOpinion { MemberID = id, OpinionType = "建议", Opinion = "延长营业时间", OpinionTime = new DateTime(2026, 3, 5, 10, 0, 0) });
            // Member 99 has no member row, yet its opinion is stored and counted in the
            // all-opinions listing.
            bll.MemberOpinionInsert(new M.MemberOpinion { MemberID = 99, OpinionType = "投诉", Opinion = "等待太久", OpinionTime = new DateTime(2026, 4, 1) });
            Assert.Equal(1, bll.MemberOpinionUpdate(new M.MemberOpinion { OpinionID = int.Parse(opinion), MemberID = id, OpinionType = "表扬", Opinion = "服务好", OpinionTime = new DateTime(2026, 3, 5) }));

            // MemberOpinionSel(1, memberID) lists one member's opinions with the card number, (2,
            // 0) lists all of them, and (4, opinionID) finds one opinion.
            DataTable mine = bll.MemberOpinionSel(1, id);
            Assert.Single(mine.Rows);
            Assert.Equal("C7", mine.Rows[0]["CardNo"]);
            Assert.Equal(2, bll.MemberOpinionSel(2, 0).Rows.Count);
            Assert.Equal("服务好", bll.MemberOpinionSel(4, int.Parse(opinion)).Rows[0]["Opinion"]);
            // Only the opinion dated in March falls in the range; the other one is in April.
            Assert.Single(bll.MemberOpinionSel(new DateTime(2026, 3, 1), new DateTime(2026, 3, 31)).Rows);

            Assert.Equal(1, bll.MemberOpinionDel(opinion));
            Assert.Single(bll.MemberOpinionSel(2, 0).Rows);
        }

        [Fact]
        public void Import_CardNoListFromExcel()
        {
            string file = Xls(("CardNoList", new[] { new[] { "CardNo", "DecryptionCardNo" }, new[] { "8001", "A8001" }, new[] { "8002", "A8002" } }));
            Import bll = new Import();
            // GetCardNoList reads the CardNoList sheet with its first row as the header, so two
            // data rows come back.
            DataTable cards = bll.GetCardNoList(file);
            Assert.Equal(2, cards.Rows.Count);
            bll.InsertCardNoList(cards);
            Assert.Equal("A8002", Scalar("select DecryptionCardNo from CardNoList where CardNo='8002'"));
        }

        [Fact]
        public void CustomerAndEmployeeImportFromExcel()
        {
            string file = Xls(
                ("客户档案", new[] { new[] { "khdm", "khmc", "lxr", "phone", "handphone", "embox", "address", "postcode" },
                    new[] { "K1", "陈一", "陈一", "010", "138", "a@b.c", "北京", "100000" }, new[] { "K2", "林二", "", "", "", "", "", "" } }),
                ("车辆档案", new[] { new[] { "khdm", "vin_no", "c_ser", "modelcode", "DtInsuranceDead" }, new[] { "K1", "VIN-K1", "A4", "A4L", "2027-01-01" } }),
                ("EmployeeInfo", new[] { new[] { "EmployeeID", "EmployeeName" }, new[] { "E1", "小王" } }));
            // CarExcel joins the car sheet to the customer sheet on khdm. Only K1 has a car, so
            // there is one row carrying both khmc and vin_no. GetImportList by sheet name returns
            // both customers, and the employee import reads the EmployeeInfo sheet.
            DataTable cars = new CustomerInfo().CarExcel(file);
            Assert.Single(cars.Rows);
            Assert.Equal("陈一", cars.Rows[0]["khmc"]);
            Assert.Equal("VIN-K1", cars.Rows[0]["vin_no"]);
            Assert.Equal(2, new CustomerInfo().GetImportList(file, "客户档案").Rows.Count);
            Assert.Equal("小王", new EmployeeInfo().GetImportList(file).Rows[0]["EmployeeName"]);
        }
    }
}
