/*
 * Reads and writes member opinions. Inserts and updates go to MemberOpinion through a shared
 * parameter builder that fills defaults, queries read View_MemberOpinion newest first, and opinion
 * categories come from SysDictionary.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员意见
    /// </summary>
    public class MemberOpinion
    {
        /// <summary>
        /// 删除会员意见，返回影响的行数
        /// </summary>
        public int MemberOpinionDel(string opinionID)
        {
            return DbHelper.ExecuteSql("delete from MemberOpinion where OpinionID=@OpinionID", new SqlParameter("@OpinionID", opinionID));
        }

        private static SqlParameter[] Parameters(Member.MemberModel.MemberOpinion model)
        {
            // A null OpinionTime becomes the current local time, a null Creator the logged-in user
            // and an OID of 0 the current organization, so callers may leave them unset.
            SqlParameter[] parameters = {
                new SqlParameter("@OpinionID", model.OpinionID),
                new SqlParameter("@MemberID", model.MemberID),
                new SqlParameter("@OpinionType", model.OpinionType),
                new SqlParameter("@Opinion", model.Opinion),
                new SqlParameter("@OpinionDate", model.OpinionTime ?? DateTime.Now),
                new SqlParameter("@Creator", model.Creator ?? CommonFunction.UserID),
                new SqlParameter("@OID", model.OID == 0 ? CommonFunction.OrgID : model.OID) };
            return parameters;
        }

        /// <summary>
        /// 增加会员意见，返回意见编号
        /// </summary>
        public string MemberOpinionInsert(Member.MemberModel.MemberOpinion memberOpinion)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into MemberOpinion(MemberID,OpinionType,Opinion,OpinionDate,Creator,OID)");
            strSql.AppendLine("values(@MemberID,@OpinionType,@Opinion,@OpinionDate,@Creator,@OID)");
            strSql.AppendLine("select @@IDENTITY");
            // The identity selected in the same batch is returned as text rather than int.
            return DbHelper.ExecuteScalar(strSql.ToString(), Parameters(memberOpinion)).ToString();
        }

        /// <summary>
        /// 修改会员意见，返回影响的行数
        /// </summary>
        public int MemberOpinionUpdate(Member.MemberModel.MemberOpinion memberOpinion)
        {
            // Creator and OID are not updated; OpinionDate is rewritten and becomes the current
            // time when OpinionTime is null.
            return DbHelper.ExecuteSql("update MemberOpinion set MemberID=@MemberID,OpinionType=@OpinionType,Opinion=@Opinion,OpinionDate=@OpinionDate where OpinionID=@OpinionID",
                Parameters(memberOpinion));
        }

        /// <summary>
        /// 查询会员意见：operate 1 该会员（opinionID 为会员ID）的意见，2 全部意见，4 该条意见（控件绑定）
        /// </summary>
        public DataTable MemberOpinionSel(int operate, int opinionID)
        {
            StringBuilder strSql = new StringBuilder();
            // Each operate value enables one branch; any other value, such as 3, matches no rows,
            // and for operate 2 the @ID value is ignored.
            strSql.AppendLine("select * from View_MemberOpinion where (@Operate=1 and MemberID=@ID) or @Operate=2 or (@Operate=4 and OpinionID=@ID)");
            strSql.AppendLine("order by OpinionTime desc");
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@Operate", operate), new SqlParameter("@ID", opinionID)).Tables[0];
        }

        /// <summary>
        /// 按条件查询会员意见
        /// </summary>
        public DataTable MemberOpinionSel(string strWhere)
        {
            // strWhere must be a non-empty condition, because where is always emitted before it.
            return DbHelper.Query("select * from View_MemberOpinion where " + strWhere + " order by OpinionTime desc").Tables[0];
        }

        /// <summary>
        /// 意见类别
        /// </summary>
        public DataTable OpinionTypeSel()
        {
            // Each category is one row of the Items column, in dictionary ID order.
            return DbHelper.Query("select Items from SysDictionary where ItemName=N'意见类别' order by ID").Tables[0];
        }
    }
}
