/*
 * Provides store records in Organization: existence check, add, update, delete, single-model and
 * list reads, plus two per-store summaries. One summary gives member, card, balance and today's
 * money figures, the other employees' work states. Add and Update share one parameter builder, and
 * the summary queries filter every subquery by the same store ID.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:门店
    /// </summary>
    public class Organization
    {
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int OrganizationID)
        {
            SqlParameter[] parameters = { new SqlParameter("@OrganizationID", OrganizationID) };
            // count(1) always returns a number, so the result is true when at least one row
            // matches.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1) from Organization where OrganizationID=@OrganizationID", parameters)) > 0;
        }

        /// <summary>
        /// 增加一条数据，返回门店编号
        /// </summary>
        public int Add(Member.MemberModel.Organization model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into Organization(OrganizationName,Address,Telephone)");
            strSql.AppendLine("values(@OrganizationName,@Address,@Telephone)");
            strSql.AppendLine("select @@IDENTITY");
            // The identity selected in the same batch is returned as the new store ID.
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), Parameters(model)));
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.Organization model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("update Organization set OrganizationName=@OrganizationName,Address=@Address,Telephone=@Telephone");
            strSql.AppendLine("where OrganizationID=@OrganizationID");
            // The affected count is not passed on, so callers cannot tell whether any store
            // matched.
            DbHelper.ExecuteSql(strSql.ToString(), Parameters(model));
        }

        private static SqlParameter[] Parameters(Member.MemberModel.Organization model)
        {
            // Add ignores @OrganizationID; only the update's where clause reads it.
            SqlParameter[] parameters = {
                new SqlParameter("@OrganizationID", model.OrganizationID),
                new SqlParameter("@OrganizationName", model.OrganizationName),
                new SqlParameter("@Address", model.Address),
                new SqlParameter("@Telephone", model.Telephone) };
            return parameters;
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int OrganizationID)
        {
            // Only the Organization row is deleted; other tables' rows carrying this ID as OID are
            // not touched by this statement.
            DbHelper.ExecuteSql("delete from Organization where OrganizationID=@OrganizationID", new SqlParameter("@OrganizationID", OrganizationID));
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.Organization GetModel(int OrganizationID)
        {
            return DbHelper.GetModel<Member.MemberModel.Organization>("select * from Organization where OrganizationID=@OrganizationID",
                new SqlParameter("@OrganizationID", OrganizationID));
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // A blank strWhere returns all stores; otherwise it is appended after where as a raw
            // condition.
            return DbHelper.Query("select * from Organization" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 获取门店的统计数据：会员数、卡数、卡余额与剩余积分合计、今日消费与充值
        /// </summary>
        public DataSet GetStatisticalData(string OID)
        {
            StringBuilder strSql = new StringBuilder();
            // Each figure is a scalar subquery, giving one row of six columns; only members with
            // state 1 are counted, and isnull turns sums over no rows into 0 instead of NULL.
            strSql.AppendLine("select MemberCount=(select count(1) from Member where OID=@OID and state=1),");
            strSql.AppendLine("    CardCount=(select count(1) from CardInfo where OID=@OID),");
            strSql.AppendLine("    BalanceMoney=(select isnull(sum(BalanceMoney),0) from CardInfo where OID=@OID),");
            strSql.AppendLine("    BalanceIntegral=(select isnull(sum(BalanceIntegral),0) from CardInfo where OID=@OID),");
            // datediff(day, CreateDate, getdate())=0 selects rows dated today by server time;
            // undone records are excluded, and consumption is summed from DiscountPrice.
            strSql.AppendLine("    TodayConsume=(select isnull(sum(DiscountPrice),0) from CardConsume where OID=@OID and IsUndo=0 and datediff(day,CreateDate,getdate())=0),");
            strSql.AppendLine("    TodayInMoney=(select isnull(sum(InMoney),0) from CardInMoney where OID=@OID and IsUndo=0 and datediff(day,CreateDate,getdate())=0)");
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@OID", OID));
        }

        /// <summary>
        /// 获取门店员工的工作状态（employeeID 为空时取全部员工）
        /// </summary>
        public DataTable GetWorkState(string employeeID, string oid)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select EmployeeID,EmployeeName,Post,WorkState from EmployeeInfo");
            // Results stay limited to the given store even when one employee is requested.
            strSql.AppendLine("where OID=@OID and (@EmployeeID='' or EmployeeID=@EmployeeID) order by EmployeeID");
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@OID", oid), new SqlParameter("@EmployeeID", employeeID)).Tables[0];
        }
    }
}
