/*
 * Records point adjustments on member cards in the CardIntegralAdjust table. Add and Update bind
 * values through one builder that supplies the organisation ID when the model leaves it at zero,
 * so both writes follow the same OID rule. Add has the database compute the new ID and returns it.
 * Delete and GetModel work by ID, and GetList returns rows ordered by ID.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class CardIntegralAdjust
    {
        /// <summary>
        /// 增加一条积分调整记录，编号取 fn_GetMaxNum6，返回编号
        /// </summary>
        public int Add(Member.MemberModel.CardIntegralAdjust model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @NewID int");
            // The new ID comes from the database function, given the table name and the
            // organisation ID, and is computed in the same batch as the insert. The model's own ID
            // is bound as @ID, but this statement does not use it.
            strSql.AppendLine("set @NewID=dbo.fn_GetMaxNum6('CardIntegralAdjust',@OID)");
            strSql.AppendLine("insert into CardIntegralAdjust(ID,CardNo,Integral,AdjustType,Reason,CreateDate,CreatorId,Remark,OID)");
            strSql.AppendLine("values(@NewID,@CardNo,@Integral,@AdjustType,@Reason,@CreateDate,@CreatorId,@Remark,@OID)");
            // Selecting @NewID as the batch's last result is what ExecuteScalar hands back, and
            // Convert.ToInt32 turns that into the returned ID.
            strSql.AppendLine("select @NewID");
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), Parameters(model)));
        }

        /// <summary>
        /// 更新一条积分调整记录
        /// </summary>
        public void Update(Member.MemberModel.CardIntegralAdjust model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("update CardIntegralAdjust set CardNo=@CardNo,Integral=@Integral,AdjustType=@AdjustType,Reason=@Reason,");
            strSql.AppendLine("CreateDate=@CreateDate,CreatorId=@CreatorId,Remark=@Remark,OID=@OID where ID=@ID");
            DbHelper.ExecuteSql(strSql.ToString(), Parameters(model));
        }

        private static SqlParameter[] Parameters(Member.MemberModel.CardIntegralAdjust model)
        {
            // An OID of 0 means it is not set: a model with OID 0 is stored under
            // CommonFunction.OrgID, while a model with OID 5 is stored as 5.
            SqlParameter[] parameters = {
                new SqlParameter("@ID", model.ID),
                new SqlParameter("@CardNo", model.CardNo),
                new SqlParameter("@Integral", model.Integral),
                new SqlParameter("@AdjustType", model.AdjustType),
                new SqlParameter("@Reason", model.Reason),
                new SqlParameter("@CreateDate", model.CreateDate),
                new SqlParameter("@CreatorId", model.CreatorId),
                new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@OID", model.OID == 0 ? CommonFunction.OrgID : model.OID) };
            return parameters;
        }

        /// <summary>
        /// 删除一条积分调整记录
        /// </summary>
        public void Delete(int ID)
        {
            DbHelper.ExecuteSql("delete from CardIntegralAdjust where ID=@ID", new SqlParameter("@ID", ID));
        }

        /// <summary>
        /// 获得积分调整记录列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return DbHelper.Query("select * from CardIntegralAdjust" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty) + " order by ID");
        }

        /// <summary>
        /// 得到一条积分调整记录
        /// </summary>
        public Member.MemberModel.CardIntegralAdjust GetModel(int ID)
        {
            return DbHelper.GetModel<Member.MemberModel.CardIntegralAdjust>("select * from CardIntegralAdjust where ID=@ID", new SqlParameter("@ID", ID));
        }
    }
}
