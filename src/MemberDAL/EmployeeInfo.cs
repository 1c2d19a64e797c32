/*
 * Maps employee rows to and from the EmployeeInfo table. Update, delete and lookup match rows on
 * EmployeeID together with the organisation OID, while Exists matches on EmployeeID alone. Add and
 * Update share one parameter builder, and the Excel import reuses the sheet reader in
 * CustomerInfo.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:员工
    /// </summary>
    public class EmployeeInfo
    {
        /// <summary>
        /// 是否存在该员工
        /// </summary>
        public bool Exists(string employeeID)
        {
            // There is no OID filter here, so an ID used in any organisation counts as existing.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1) from EmployeeInfo where EmployeeID=@EmployeeID",
                new SqlParameter("@EmployeeID", employeeID))) > 0;
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(Member.MemberModel.EmployeeInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into EmployeeInfo(EmployeeID,EmployeeName,Sex,Mobile,Post,WorkState,OID)");
            strSql.AppendLine("values(@EmployeeID,@EmployeeName,@Sex,@Mobile,@Post,@WorkState,@OID)");
            // Returns true when the insert reports at least one row.
            return DbHelper.ExecuteSql(strSql.ToString(), Parameters(model)) > 0;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.EmployeeInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("update EmployeeInfo set EmployeeName=@EmployeeName,Sex=@Sex,Mobile=@Mobile,Post=@Post,WorkState=@WorkState");
            // OID is part of the match, so Update cannot move an employee to another organisation.
            // A mismatch updates nothing, and no result is reported to the caller.
            strSql.AppendLine("where EmployeeID=@EmployeeID and OID=@OID");
            DbHelper.ExecuteSql(strSql.ToString(), Parameters(model));
        }

        private static SqlParameter[] Parameters(Member.MemberModel.EmployeeInfo model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@EmployeeID", model.EmployeeID),
                new SqlParameter("@EmployeeName", model.EmployeeName),
                new SqlParameter("@Sex", model.Sex),
                new SqlParameter("@Mobile", model.Mobile),
                new SqlParameter("@Post", model.Post),
                new SqlParameter("@WorkState", model.WorkState),
                new SqlParameter("@OID", model.OID) };
            return parameters;
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(string employeeID, int OID)
        {
            DbHelper.ExecuteSql("delete from EmployeeInfo where EmployeeID=@EmployeeID and OID=@OID",
                new SqlParameter("@EmployeeID", employeeID), new SqlParameter("@OID", OID));
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.EmployeeInfo GetModel(string employeeID, int OID)
        {
            return DbHelper.GetModel<Member.MemberModel.EmployeeInfo>("select * from EmployeeInfo where EmployeeID=@EmployeeID and OID=@OID",
                new SqlParameter("@EmployeeID", employeeID), new SqlParameter("@OID", OID));
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // strWhere is appended raw after where. A blank value gives all rows, and null is not
            // allowed since Trim is called on it.
            return DbHelper.Query("select * from EmployeeInfo" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 读取 Excel 文件中的员工（工作表 EmployeeInfo）
        /// </summary>
        public DataTable GetImportList(string filename)
        {
            // Reads the sheet named EmployeeInfo from the workbook.
            return new CustomerInfo().GetImportList(filename, "EmployeeInfo");
        }
    }
}
