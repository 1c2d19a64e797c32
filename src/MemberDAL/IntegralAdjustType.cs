/*
 * Reads and writes the IntegralAdjustType table of adjustment-type names through DbHelper, one
 * parameterised SQL statement per method.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.Common;

namespace Member.MemberDAL
{
    public class IntegralAdjustType
    {
        /// <summary>
        /// 增加积分调整类型，编号写回实体
        /// </summary>
        public void AddAdjustType(ref Member.MemberModel.IntegralAdjustType integralAdjustType)
        {
            // The insert and the select of @@IDENTITY run as one batch, so the scalar is the new
            // row's identity; it is converted to int and written into the entity passed by ref.
            integralAdjustType.ID = Convert.ToInt32(DbHelper.ExecuteScalar("insert into IntegralAdjustType(AdjustTypeName) values(@AdjustTypeName) select @@IDENTITY",
                new SqlParameter("@AdjustTypeName", integralAdjustType.AdjustTypeName)));
        }

        /// <summary>
        /// 删除积分调整类型，返回“成功”或“失败”
        /// </summary>
        public string DeleteAdjustType(int integralAdjustTypeID)
        {
            // Any positive count from ExecuteSql gives 成功; a count of zero, as for an ID with no
            // row, gives 失败.
            return DbHelper.ExecuteSql("delete from IntegralAdjustType where ID=@ID", new SqlParameter("@ID", integralAdjustTypeID)) > 0 ? "成功" : "失败";
        }

        /// <summary>
        /// 查询积分调整类型
        /// </summary>
        public DataTable GetAdjustType()
        {
            return DbHelper.Query("select ID,AdjustTypeName from IntegralAdjustType order by ID").Tables[0];
        }

        /// <summary>
        /// 修改积分调整类型，返回“成功”或“失败”
        /// </summary>
        public string UpdateAdjustType(Member.MemberModel.IntegralAdjustType integralAdjustType)
        {
            // Matches on ID only and changes just the name; an ID with no row updates nothing and
            // gives 失败.
            return DbHelper.ExecuteSql("update IntegralAdjustType set AdjustTypeName=@AdjustTypeName where ID=@ID",
                new SqlParameter("@ID", integralAdjustType.ID), new SqlParameter("@AdjustTypeName", integralAdjustType.AdjustTypeName)) > 0 ? "成功" : "失败";
        }
    }
}
