/*
 * Stores links between a main card and an attached card in the CardInfoJoin table, where the pair
 * MainCard and JoinCard identifies a row. Add and Update share one parameter builder, so both
 * statements bind the same four named values. Delete and GetModel find a row by the card pair
 * alone, and GetList returns raw rows filtered by SQL text from the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:主卡与附属卡
    /// </summary>
    public class CardInfoJoin
    {
        /// <summary>
        /// 增加一条主卡与附属卡关系
        /// </summary>
        public void Add(Member.MemberModel.CardInfoJoin model)
        {
            DbHelper.ExecuteSql("insert into CardInfoJoin(MainCard,JoinCard,IsLoss,Creator) values(@MainCard,@JoinCard,@IsLoss,@Creator)", Parameters(model));
        }

        /// <summary>
        /// 更新一条关系（挂失状态、操作人）
        /// </summary>
        public void Update(Member.MemberModel.CardInfoJoin model)
        {
            // Only IsLoss and Creator change, because the card pair selects the row and cannot be
            // altered here; linking a card to a different main card therefore takes Delete
            // followed by Add.
            DbHelper.ExecuteSql("update CardInfoJoin set IsLoss=@IsLoss,Creator=@Creator where MainCard=@MainCard and JoinCard=@JoinCard", Parameters(model));
        }

        private static SqlParameter[] Parameters(Member.MemberModel.CardInfoJoin model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@MainCard", model.MainCard),
                new SqlParameter("@JoinCard", model.JoinCard),
                new SqlParameter("@IsLoss", model.IsLoss),
                new SqlParameter("@Creator", model.Creator) };
            return parameters;
        }

        /// <summary>
        /// 删除一条关系
        /// </summary>
        public void Delete(string mainCard, string joinCard)
        {
            DbHelper.ExecuteSql("delete from CardInfoJoin where MainCard=@MainCard and JoinCard=@JoinCard", new SqlParameter("@MainCard", mainCard), new SqlParameter("@JoinCard", joinCard));
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.CardInfoJoin GetModel(string mainCard, string joinCard)
        {
            return DbHelper.GetModel<Member.MemberModel.CardInfoJoin>("select * from CardInfoJoin where MainCard=@MainCard and JoinCard=@JoinCard",
                new SqlParameter("@MainCard", mainCard), new SqlParameter("@JoinCard", joinCard));
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // strWhere is appended as SQL text after 'where'. It must not be null because Trim is
            // called on it, and a blank or whitespace-only string returns every row.
            return DbHelper.Query("select * from CardInfoJoin" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }
    }
}
