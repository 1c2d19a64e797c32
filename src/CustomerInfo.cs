/*
 * Business layer for member records. Simple operations such as add, update, delete, single-record
 * lookups, province and city lists and insurance are forwarded to one MemberDAL.CustomerInfo
 * instance. The member listing methods build their own SQL batches and pass them to its
 * GetAllMemberInfo. Those listings read the static CommonFunction settings: when CompanyNature is
 * '汽车4S店', the batch gains a second SELECT for the CarInfo rows of matching members. When
 * hideOtherRecord is set for a user outside the '超级管理员' group, that car query is limited to
 * members whose Creator is the current UserID. CarExcel reads an Excel workbook directly through
 * OLE DB.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Member.MemberModel;
using Member.MemberDAL;
using Member.Common;
using System.Security.Cryptography;
using System.Text;

namespace Member.MemberBLL
{
    /// <summary>
    /// 会员信息业务逻辑
    /// </summary>
    public class CustomerInfo
    {
        private readonly MemberDAL.CustomerInfo dal = new Member.MemberDAL.CustomerInfo();
        public CustomerInfo()
        { ;}

        /// <summary>
        /// Same quoting helper as in the other classes: null becomes an empty string and each
        /// apostrophe is doubled.
        /// </summary>
        private static string SqlValue(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        #region 对外业务接口


        /// <summary>
        /// 增加会员信息
        /// </summary>
        public string Add(MemberModel.CustomerInfo model, string primaryKey)
        {
            return dal.Add(model, primaryKey);
        }

        /// <summary>
        /// 更新会员信息
        /// </summary>
        public string Update(MemberModel.CustomerInfo model, string primaryKey)
        {
            return dal.Update(model, primaryKey);
        }

        public DataTable GetImportList(string filename, string tableName)
        {
            return dal.GetImportList(filename, tableName);
        }

        /// <summary>
        /// 通过条件获取用户信息
        /// </summary>
        public DataSet getCustomerInfo(string code)
        {
            return dal.getCustomerInfo(code);
        }
        public DataTable CarExcel(string filename)
        {
            // Jet 4.0 with Excel 8.0 opens the older .xls workbook format; the file name goes into
            // the connection string as given.
            string connectionString = "Provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + filename + ";Extended Properties=Excel 8.0;";
            OleDbConnection conn = new OleDbConnection(connectionString);
            // Inner-joins the sheet 客户档案 with the sheet 车辆档案 on their shared khdm column. A
            // customer with several vehicle rows yields one row per vehicle, and a customer with
            // no vehicle row is left out.
            string selectString = "SELECT [客户档案$].khdm,[客户档案$].khmc,[车辆档案$].vin_no,[车辆档案$].c_ser,";
            selectString += "[车辆档案$].modelcode,[客户档案$].lxr,[客户档案$].phone,[客户档案$].handphone,";
            selectString += "[客户档案$].embox,[客户档案$].address,[客户档案$].postcode,[车辆档案$].DtInsuranceDead ";
            selectString += "FROM [客户档案$] inner join [车辆档案$] on [客户档案$].khdm=[车辆档案$].khdm";
            // Open is outside the try block, so a failed open leaves nothing to close. Once it
            // succeeds, the finally block closes the connection even when Fill throws.
            conn.Open();
            OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(selectString, conn);
            DataTable dtExcel = new DataTable();
            try
            {
                oleDbDataAdapter.Fill(dtExcel);
            }
            finally
            {
                conn.Close();
            }
            
            return dtExcel;
        }

        /// <summary>
        /// 删除会员信息
        /// </summary>
        public string Delete(int memberid)
        {
            return dal.Delete(memberid);
        }

        /// <summary>
        /// 得到会员信息实体
        /// </summary>
        public MemberModel.CustomerInfo GetModel(int memberid)
        {
            return dal.GetModel(memberid);
        }

        /// <summary>
        /// 获得会员信息数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }

        /// <summary>
        /// 获得会员信息数据列表
        /// </summary>
        public DataSet GetList2(string strWhere)
        {
            // Calls the same data-layer method as GetList, so both return the same result for the
            // same filter.
            return dal.GetList(strWhere);
        }

        public DataSet GetCustomerInfo(int oid, string customerName)
        {
            StringBuilder sbSql = new StringBuilder();
            // Returns only the newest member by CreateDate in the given organization whose first
            // and last names, joined without a space, equal customerName. FirstName is also
            // returned under the alias customerName.
            sbSql.AppendLine("select  top 1 *,FirstName as customerName  from Member inner join Organization ON Member.OID=Organization.OrganizationID");
            sbSql.AppendLine(" where Member.OID='" + oid + "'and FirstName+LastName='" + SqlValue(customerName) + "'");
            sbSql.AppendLine("  order by CreateDate DESC");

            return dal.GetAllMemberInfo(sbSql.ToString());
        }

        /// <summary>
        /// 获取所有会员资料
        /// </summary>
        public DataSet GetTopMemberInfo(bool hideOtherRecord)
        {
            StringBuilder sbSql = new StringBuilder();
            // Member query: the 20 most recently created members with state 1. The left join keeps
            // members that have no matching organization.
            sbSql.AppendLine("SELECT top(20) Member.*,Organization.OrganizationName FROM Member LEFT JOIN Organization ON Member.OID=Organization.OrganizationID");

            sbSql.AppendLine(" where Member.state=1");

            sbSql.AppendLine("");
            sbSql.AppendLine(" order by CreateDate DESC");

            //根据工作区域过滤车辆资料
            if (CommonFunction.CompanyNature == "汽车4S店")
            {
                // This car query is not limited to those 20 members; only the creator filter below
                // can narrow it.
                sbSql.AppendLine("SELECT * FROM CarInfo");
                sbSql.AppendLine("WHERE MemberID IN (SELECT MemberID FROM Member");
                // hideOtherRecord affects only the car query, never the member list above.
                if (hideOtherRecord && CommonFunction.UserGroup != "超级管理员")
                {
                    sbSql.AppendLine("WHERE Creator='" + CommonFunction.UserID + "'");
                }
                sbSql.AppendLine(")");
            }
            return dal.GetAllMemberInfo(sbSql.ToString());
        }

        /// <summary>
        /// 获取所有会员资料
        /// </summary>
        public DataSet GetAllMemberInfo(string where, bool hideOtherRecord)
        {
            StringBuilder sbSql = new StringBuilder();

            // Member.state=1 is always added, either after the caller's condition or as the whole
            // condition. The caller's where must therefore be a bare condition without the WHERE
            // keyword.
            if (where != string.Empty)
            {
                where += (" and Member.state=1 ");
            }
            else
            {
                where = (" Member.state=1 ");
            }
            sbSql.AppendLine("SELECT Member.*,Organization.OrganizationName FROM Member LEFT JOIN Organization ON Member.OID=Organization.OrganizationID");
            if (where != string.Empty)
                sbSql.AppendLine("WHERE " + where);

            sbSql.AppendLine("");
            sbSql.AppendLine(" order by CreateDate DESC");

            //根据工作区域过滤车辆资料
            if (CommonFunction.CompanyNature == "汽车4S店")
            {
                sbSql.AppendLine("SELECT * FROM CarInfo");
                sbSql.AppendLine("WHERE MemberID IN (SELECT MemberID FROM Member");

                if (where != string.Empty)
                {
                    // The car subquery repeats the same member condition. For users outside
                    // '超级管理员' with hideOtherRecord set, Creator equal to the current UserID is put
                    // in front of it.
                    sbSql.AppendLine("WHERE " + (hideOtherRecord && CommonFunction.UserGroup != "超级管理员" ? "Creator='" + CommonFunction.UserID + "' and " : string.Empty) + where);
                }
                sbSql.AppendLine(")");
            }
            return dal.GetAllMemberInfo(sbSql.ToString());
        }
        /// <summary>
        /// 获取所有会员资料
        /// </summary>
        public DataSet GetAllMemberInfo(string beginDate
            , string endDate
            , bool hideOtherRecord
            , string otherInfo
            , string groupSql)
        {
            string where = string.Empty;


            where = (" Member.state=1 ");
            // The day filter applies only when both dates are given. CreateDate is cut to its
            // yyyy-mm-dd text (style 120) before BETWEEN, so records on the endDate day are
            // included when the bounds use that form.
            if (beginDate != null && endDate != null)
            {
                where += (" and " + "Convert(varchar(10),CreateDate,120) BETWEEN '" + SqlValue(beginDate) + "' AND '" + SqlValue(endDate) + "'");

            }
            // One search text is matched as a substring against name, mobile, work phone and sex,
            // and any one match is enough. A null otherInfo also passes this test and produces
            // '%%' patterns.
            if (otherInfo != "")
            {
                where = where + " and (FirstName LIKE '%" + SqlValue(otherInfo) + "%'";
                where = where + " or Mobile LIKE '%" + SqlValue(otherInfo) + "%'";
                where = where + " or WorkTel LIKE '%" + SqlValue(otherInfo) + "%'";
                where = where + " or Sex LIKE '%" + SqlValue(otherInfo) + "%')";
            }

            // groupSql is inserted as raw SQL into a subquery over View_MemberCardInfo, keeping
            // only members whose card data matches it.
            if (groupSql != string.Empty) where += (where != string.Empty ? " and " : string.Empty) + "MemberID IN (SELECT MemberID FROM View_MemberCardInfo WHERE "
                + groupSql
                + ")";

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("SELECT Member.*,Organization.OrganizationName FROM Member LEFT JOIN Organization ON Member.OID=Organization.OrganizationID");
            if (where != string.Empty)
                sbSql.AppendLine("WHERE " + where);

            sbSql.AppendLine("");
            sbSql.AppendLine(" order by CreateDate DESC");

            //根据工作区域过滤车辆资料
            if (CommonFunction.CompanyNature == "汽车4S店")
            {
                sbSql.AppendLine("SELECT * FROM CarInfo");
                sbSql.AppendLine("WHERE MemberID IN (SELECT MemberID FROM Member");

                // Same car-query rule as the other overload: restricted users get the Creator
                // filter in front of the member condition, and everyone else gets the member
                // condition alone.
                if (hideOtherRecord && CommonFunction.UserGroup != "超级管理员")
                {
                    if (where != string.Empty)
                        sbSql.AppendLine("WHERE Creator='"
                            + CommonFunction.UserID
                            + "' and "
                            + where);
                    else
                        sbSql.AppendLine("WHERE Creator='"
                            + CommonFunction.UserID
                            + "'");
                }
                else if (where != string.Empty)
                {
                    sbSql.AppendLine("WHERE " + where);
                }

                sbSql.AppendLine(")");
            }

            return dal.GetAllMemberInfo(sbSql.ToString());
        }

        /// <summary>
        /// 获得前几行数据
        /// </summary>
        public DataSet GetAllList()
        {
            // Passes an empty filter string; the data layer decides what an empty filter returns.
            return GetList("");
        }

        public DataSet GetAllList2()
        {
            return GetList2("");
        }

        /// <summary>
        /// 获取注册表中的当前的MemberID
        /// </summary>
        public int GetMaxMemberID()
        {
            return dal.GetMaxMemberID();
        }
        /// <summary>
        /// 获取常用省市信息
        /// </summary>
        public DataTable Province()
        {
            return dal.Province();
        }
        /// <summary>
        /// 市
        /// </summary>
        public DataTable City()
        {
            return dal.City();
        }

        /// <summary>
        /// 判断车牌号是否存在
        /// </summary>
        public bool IsExistCarNo(string carNo, string memberID)
        {
            // Unlike MemberBLL.CarInfo, this check leaves building the query text to the data
            // layer.
            return dal.IsExistCarNo(carNo, memberID);
        }

        /// <summary>
        /// 判断车辆识别号是否存在
        /// </summary>
        public bool IsExistCarVinNo(string carVinNo, string memberID)
        {
            return dal.IsExistCarVinNo(carVinNo, memberID);
        }

        /// <summary>
        /// 人工翻译民族
        /// </summary>
        public string GetMatchEthnicGroup(string memberID)
        {
            return dal.GetMatchEthnicGroup(memberID);
        }

        /// <summary>
        /// 获取会员卡相关信息
        /// </summary>
        public DataTable GetCardInfo()
        {
            return dal.GetCardInfo();
        }

        public string AddMemberInsurance(MemberInsurance model)
        {
            return dal.AddMemberInsurance(model);
        }

        public string MemberinfoID()
        {
            return dal.MemberinfoID();
        }

        #endregion
    }
}
