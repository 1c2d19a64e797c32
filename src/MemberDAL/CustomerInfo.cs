/*
 * Reads and writes member records in the Member, CarInfo, card-view and MemberInsurance tables
 * through DbHelper, and reads Excel sheets for import. Add and Update each build one
 * multi-statement batch and share the Parameters array, so the optional car statement reuses the
 * same values as the member statement. Read methods return DataSet or DataTable straight from
 * DbHelper, and GetList and GetAllMemberInfo take SQL text from the caller. The lookup helpers
 * count rows to test whether a plate or VIN is held by another member, and CommonFunction.UserID
 * and OrgID fill the creator and organisation columns.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员（客户）资料
    /// </summary>
    public class CustomerInfo
    {
        /// <summary>
        /// 增加会员；primaryKey 为随会员登记的车辆编号（CarID），不为空时同时增加该车辆。返回会员编号
        /// </summary>
        public string Add(Member.MemberModel.CustomerInfo model, string primaryKey)
        {
            StringBuilder strSql = new StringBuilder();
            // @ID holds the new member's identity within this batch. It must be set right after
            // the Member insert, because the car insert below uses it as MemberID and the final
            // select returns it.
            strSql.AppendLine("declare @ID int");
            strSql.AppendLine("insert into Member(FirstName,LastName,Sex,BirthDate,IDCard,Mobile,WorkTel,DrivingLicenseAnnualDate,Province,City,Address,CarVinNo,Remark,OID,Creator)");
            strSql.AppendLine("values(@FirstName,@LastName,@Sex,@BirthDate,@IDCard,@Mobile,@WorkTel,@DrivingLicenseAnnualDate,@Province,@City,@Address,@CarVinNo,@Remark,@OID,@Creator)");
            strSql.AppendLine("set @ID=@@IDENTITY");
            // A car row is written only when a car ID was passed. Its CarVinNo comes from the same
            // @CarVinNo as the member row.
            if (primaryKey != string.Empty)
                strSql.AppendLine("insert into CarInfo(CarID,MemberID,CarNo,CarVinNo) values(@CarID,@ID,@CarNo,@CarVinNo)");
            strSql.AppendLine("select @ID");
            // ExecuteScalar yields the value of the closing select @ID, which becomes the returned
            // member number string.
            return DbHelper.ExecuteScalar(strSql.ToString(), Parameters(model, primaryKey)).ToString();
        }

        /// <summary>
        /// 更新会员；primaryKey 不为空时同时更新该车辆的车牌与车架号。返回会员编号，会员不存在时为空
        /// </summary>
        public string Update(Member.MemberModel.CustomerInfo model, string primaryKey)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("update Member set FirstName=@FirstName,LastName=@LastName,Sex=@Sex,BirthDate=@BirthDate,IDCard=@IDCard,Mobile=@Mobile,");
            strSql.AppendLine("WorkTel=@WorkTel,DrivingLicenseAnnualDate=@DrivingLicenseAnnualDate,Province=@Province,City=@City,Address=@Address,CarVinNo=@CarVinNo,Remark=@Remark,OID=@OID where MemberID=@MemberID");
            if (primaryKey != string.Empty)
                strSql.AppendLine("update CarInfo set CarNo=@CarNo,CarVinNo=@CarVinNo where CarID=@CarID and MemberID=@MemberID");
            // Success is judged from the count ExecuteSql returns: MemberID is echoed back, and an
            // empty string signals that nothing was updated. The car update also requires the car
            // to belong to this member.
            return DbHelper.ExecuteSql(strSql.ToString(), Parameters(model, primaryKey)) > 0 ? model.MemberID.ToString() : string.Empty;
        }

        private static SqlParameter[] Parameters(Member.MemberModel.CustomerInfo model, string primaryKey)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@MemberID", model.MemberID),
                new SqlParameter("@FirstName", model.FirstName),
                new SqlParameter("@LastName", model.LastName ?? string.Empty),
                new SqlParameter("@Sex", model.Sex),
                new SqlParameter("@BirthDate", model.BirthDate),
                new SqlParameter("@IDCard", model.IDCard),
                new SqlParameter("@Mobile", model.Mobile),
                new SqlParameter("@WorkTel", model.WorkTel),
                new SqlParameter("@DrivingLicenseAnnualDate", model.DrivingLicenseAnnualDate),
                new SqlParameter("@Province", model.Province),
                new SqlParameter("@City", model.City),
                new SqlParameter("@Address", model.Address),
                new SqlParameter("@CarNo", model.CarNo),
                new SqlParameter("@CarVinNo", model.CarVinNo),
                new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@OID", model.OID == 0 ? CommonFunction.OrgID : model.OID),
                new SqlParameter("@Creator", CommonFunction.UserID),
                new SqlParameter("@CarID", primaryKey) };
            return parameters;
        }

        /// <summary>
        /// 删除会员（置为无效，state=0）。返回会员编号，会员不存在时为空
        /// </summary>
        public string Delete(int memberid)
        {
            // This is a soft delete: the row stays and only state becomes 0. GetModel and GetList
            // below do not filter on state, so they still return such members.
            return DbHelper.ExecuteSql("update Member set state=0 where MemberID=@MemberID", new SqlParameter("@MemberID", memberid)) > 0 ? memberid.ToString() : string.Empty;
        }

        /// <summary>
        /// 得到一个会员实体
        /// </summary>
        public Member.MemberModel.CustomerInfo GetModel(int memberid)
        {
            return DbHelper.GetModel<Member.MemberModel.CustomerInfo>("select * from Member where MemberID=@MemberID", new SqlParameter("@MemberID", memberid));
        }

        /// <summary>
        /// 获得会员列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // strWhere is raw SQL appended after where. A blank or whitespace-only value gives
            // every member, and it must not be null since Trim is called on it.
            return DbHelper.Query("select * from Member" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 按会员卡号、手机号码或车牌号码获取会员卡信息
        /// </summary>
        public DataSet getCustomerInfo(string code)
        {
            // One parameter is compared with the card number, mobile and plate columns, so a value
            // matching any of them returns that card row.
            return DbHelper.Query("select * from View_MemberCardInfo where CardNo=@Code or 手机号码=@Code or 车牌号码=@Code", new SqlParameter("@Code", code));
        }

        /// <summary>
        /// 执行调用方给出的会员查询
        /// </summary>
        public DataSet GetAllMemberInfo(string strSql)
        {
            // The whole statement comes from the caller and runs as given.
            return DbHelper.Query(strSql);
        }

        /// <summary>
        /// 获取会员卡相关信息
        /// </summary>
        public DataTable GetCardInfo()
        {
            // Only the first table of the result is returned.
            return DbHelper.Query("select * from View_MemberCardInfo").Tables[0];
        }

        /// <summary>
        /// 读取 Excel 文件中的工作表 tableName
        /// </summary>
        public DataTable GetImportList(string filename, string tableName)
        {
            // The Jet 4.0 provider with Excel 8.0 properties reads .xls workbooks, and filename
            // goes into the connection string as the data source path.
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filename + ";Extended Properties=Excel 8.0;");
            conn.Open();
            DataTable dt = new DataTable();
            // A worksheet is addressed as [name$], so tableName EmployeeInfo reads from
            // [EmployeeInfo$]. The connection is opened before Fill and closed after it.
            new OleDbDataAdapter("select * from [" + tableName + "$]", conn).Fill(dt);
            conn.Close();
            return dt;
        }

        /// <summary>
        /// 按会员首辆车的车龄（天）匹配民族组，返回民族组ID，无匹配时为空
        /// </summary>
        public string GetMatchEthnicGroup(string memberID)
        {
            StringBuilder strSql = new StringBuilder();
            // Any car of the member that has a take date is considered. Its age in days is
            // compared with each group's MinMonth and MaxMonth values as stored.
            strSql.AppendLine("select top 1 E.ID from CarInfo C, EthnicGroup E where C.MemberID=@MemberID and C.CarTakeDate is not null");
            // The lower bound is exclusive, the upper bound is inclusive, and a MaxMonth of -1
            // means no upper bound. For example, a car taken 400 days ago matches MinMonth 365
            // with MaxMonth -1, but not MinMonth 400. With no order by, top 1 returns one of the
            // matching groups when several match.
            strSql.AppendLine("and datediff(day,C.CarTakeDate,getdate())>E.MinMonth and (E.MaxMonth=-1 or datediff(day,C.CarTakeDate,getdate())<=E.MaxMonth)");
            // Convert.ToString turns a missing or null result into an empty string, which is the
            // no-match value.
            return Convert.ToString(DbHelper.ExecuteScalar(strSql.ToString(), new SqlParameter("@MemberID", memberID)));
        }

        /// <summary>
        /// 当前最大的会员编号
        /// </summary>
        public int GetMaxMemberID()
        {
            // isnull makes an empty Member table yield 0 instead of null.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select isnull(max(MemberID),0) from Member"));
        }

        /// <summary>
        /// 下一个会员编号
        /// </summary>
        public string MemberinfoID()
        {
            // The next number is max plus one: a max of 57 gives "58", and an empty table gives
            // "1". Add itself takes the number from the table identity, not from here.
            return (GetMaxMemberID() + 1).ToString();
        }

        /// <summary>
        /// 常用省份（按使用次数排序）
        /// </summary>
        public DataTable Province()
        {
            // Blank and null provinces are dropped, and the most used province comes first.
            return DbHelper.Query("select Province from Member where isnull(Province,'')<>'' group by Province order by count(1) desc").Tables[0];
        }

        /// <summary>
        /// 常用市/县（按使用次数排序）
        /// </summary>
        public DataTable City()
        {
            // Grouping by Province as well keeps a city name that occurs under two provinces as
            // two rows.
            return DbHelper.Query("select Province,City from Member where isnull(City,'')<>'' group by Province,City order by count(1) desc").Tables[0];
        }

        /// <summary>
        /// 车牌号是否已属于其他会员
        /// </summary>
        public bool IsExistCarNo(string carNo, string memberID)
        {
            // The member's own cars are excluded, so re-saving a member with an unchanged plate
            // does not count as a clash. Plates are looked up in CarInfo.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1) from CarInfo where CarNo=@CarNo and MemberID<>@MemberID",
                new SqlParameter("@CarNo", carNo), new SqlParameter("@MemberID", memberID))) > 0;
        }

        /// <summary>
        /// 车辆识别号是否已属于其他会员
        /// </summary>
        public bool IsExistCarVinNo(string carVinNo, string memberID)
        {
            // Unlike the plate check, the VIN is looked up on the Member table, again leaving out
            // the given member.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1) from Member where CarVinNo=@CarVinNo and MemberID<>@MemberID",
                new SqlParameter("@CarVinNo", carVinNo), new SqlParameter("@MemberID", memberID))) > 0;
        }

        /// <summary>
        /// 增加会员车辆保险，返回编号
        /// </summary>
        public string AddMemberInsurance(Member.MemberModel.MemberInsurance model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into MemberInsurance(MemberID,CarNo,InsureType,InsureCompany,InsureMoney,BeginDate,EndDate,Creator)");
            strSql.AppendLine("values(@MemberID,@CarNo,@InsureType,@InsureCompany,@InsureMoney,@BeginDate,@EndDate,@Creator)");
            // The inserted row's identity is returned through ExecuteScalar and converted to a
            // string. Creator is taken from CommonFunction.UserID, not from the model.
            strSql.AppendLine("select @@IDENTITY");
            SqlParameter[] parameters = {
                new SqlParameter("@MemberID", model.MemberID),
                new SqlParameter("@CarNo", model.CarNo),
                new SqlParameter("@InsureType", model.InsureType),
                new SqlParameter("@InsureCompany", model.InsureCompany),
                new SqlParameter("@InsureMoney", model.InsureMoney),
                new SqlParameter("@BeginDate", model.BeginDate),
                new SqlParameter("@EndDate", model.EndDate),
                new SqlParameter("@Creator", CommonFunction.UserID) };
            return DbHelper.ExecuteScalar(strSql.ToString(), parameters).ToString();
        }
    }
}
