/*
 * Handles the InterestType and Interest tables with list, add, update and delete methods for each.
 * Add and update share one parameter builder that turns an Interest model into named parameters,
 * and each statement uses only the names it needs from that set.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:兴趣类型与兴趣
    /// </summary>
    public class Interest
    {
        private static SqlParameter[] Parameters(Member.MemberModel.Interest model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@ID", model.ID),
                new SqlParameter("@TypeID", model.TypeID),
                new SqlParameter("@Name", model.Name),
                new SqlParameter("@Remark", model.Remark) };
            return parameters;
        }

        /// <summary>
        /// 兴趣类型列表
        /// </summary>
        public DataSet GetInterestTypeList(string strWhere)
        {
            // A blank or whitespace-only strWhere returns every row; otherwise it is appended
            // after where as given, so it must be a valid SQL condition, and a null strWhere
            // throws on Trim.
            return DbHelper.Query("select * from InterestType" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 增加兴趣类型，返回编号
        /// </summary>
        public int AddInterestType(Member.MemberModel.Interest model)
        {
            // @@IDENTITY is selected in the same batch as the insert and converted to int as the
            // new ID.
            return Convert.ToInt32(DbHelper.ExecuteScalar("insert into InterestType(Name,Remark) values(@Name,@Remark) select @@IDENTITY", Parameters(model)));
        }

        /// <summary>
        /// 修改兴趣类型
        /// </summary>
        public bool UpdateInterestType(Member.MemberModel.Interest model)
        {
            return DbHelper.ExecuteSql("update InterestType set Name=@Name,Remark=@Remark where ID=@ID", Parameters(model)) > 0;
        }

        /// <summary>
        /// 删除兴趣类型
        /// </summary>
        public bool DeleteInterestType(int id)
        {
            return DbHelper.ExecuteSql("delete from InterestType where ID=@ID", new SqlParameter("@ID", id)) > 0;
        }

        /// <summary>
        /// 兴趣列表
        /// </summary>
        public DataSet GetInterestList(string strWhere)
        {
            // Follows the same strWhere rule as GetInterestTypeList.
            return DbHelper.Query("select * from Interest" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 增加兴趣，返回编号
        /// </summary>
        public int AddInterest(Member.MemberModel.Interest model)
        {
            return Convert.ToInt32(DbHelper.ExecuteScalar("insert into Interest(TypeID,Name,Remark) values(@TypeID,@Name,@Remark) select @@IDENTITY", Parameters(model)));
        }

        /// <summary>
        /// 修改兴趣
        /// </summary>
        public bool UpdateInterest(Member.MemberModel.Interest model)
        {
            // Returns true when at least one row had the model's ID; the type, name and remark are
            // all overwritten.
            return DbHelper.ExecuteSql("update Interest set TypeID=@TypeID,Name=@Name,Remark=@Remark where ID=@ID", Parameters(model)) > 0;
        }

        /// <summary>
        /// 删除兴趣
        /// </summary>
        public bool DeleteInterest(int id)
        {
            return DbHelper.ExecuteSql("delete from Interest where ID=@ID", new SqlParameter("@ID", id)) > 0;
        }
    }
}
