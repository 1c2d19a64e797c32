/*
 * Logs card upgrades and downgrades in CardUpgrade and, when a record is added, moves the card to
 * the matching card type. Add runs the insert, the type lookup and the card update in one batch
 * and returns the new record's identity. Update, Delete and GetModel work on the log row by ID
 * only and leave the card's type unchanged. Add and Update share one parameter builder.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员卡升降级记录
    /// </summary>
    public class CardUpgrade
    {
        /// <summary>
        /// 增加一条升降级记录，会员卡改为同名卡类型中 NewLevel 级别的卡类型，返回编号
        /// </summary>
        public int Add(Member.MemberModel.CardUpgrade model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into CardUpgrade(CardNo,CustomerName,OldLevel,NewLevel,UpgradeType,IsUpgrade,Reason,Remark,Creator,CreateDate)");
            strSql.AppendLine("values(@CardNo,@CustomerName,@OldLevel,@NewLevel,@UpgradeType,@IsUpgrade,@Reason,@Remark,@Creator,@CreateDate)");
            strSql.AppendLine("declare @New int");
            // The new type is the one with the same CardTypeName as the card's current type and a
            // CardLevel equal to NewLevel. For example, a card on a level 1 type named Gold with
            // NewLevel 2 moves to the Gold type at level 2.
            strSql.AppendLine("select @New=N.TypeCode from CardInfo C inner join CardType T on C.CardTypeCode=T.TypeCode");
            strSql.AppendLine("    inner join CardType N on N.CardTypeName=T.CardTypeName and N.CardLevel=@NewLevel where C.CardNo=@CardNo");
            // If no such type exists, @New stays null and the card keeps its current type, but the
            // log row is still inserted.
            strSql.AppendLine("update CardInfo set CardTypeCode=@New where CardNo=@CardNo and @New is not null");
            // The update inserts no row, so @@IDENTITY still holds the identity from the
            // CardUpgrade insert at the top of the batch.
            strSql.AppendLine("select @@IDENTITY");
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), Parameters(model)));
        }

        /// <summary>
        /// 更新一条升降级记录
        /// </summary>
        public void Update(Member.MemberModel.CardUpgrade model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("update CardUpgrade set CardNo=@CardNo,CustomerName=@CustomerName,OldLevel=@OldLevel,NewLevel=@NewLevel,UpgradeType=@UpgradeType,");
            strSql.AppendLine("IsUpgrade=@IsUpgrade,Reason=@Reason,Remark=@Remark,Creator=@Creator,CreateDate=@CreateDate where ID=@ID");
            DbHelper.ExecuteSql(strSql.ToString(), Parameters(model));
        }

        private static SqlParameter[] Parameters(Member.MemberModel.CardUpgrade model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@ID", model.ID),
                new SqlParameter("@CardNo", model.CardNo),
                new SqlParameter("@CustomerName", model.CustomerName),
                new SqlParameter("@OldLevel", model.OldLevel),
                new SqlParameter("@NewLevel", model.NewLevel),
                new SqlParameter("@UpgradeType", model.UpgradeType),
                new SqlParameter("@IsUpgrade", model.IsUpgrade),
                new SqlParameter("@Reason", model.Reason),
                new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@Creator", model.Creator),
                new SqlParameter("@CreateDate", model.CreateDate) };
            return parameters;
        }

        /// <summary>
        /// 删除一条升降级记录
        /// </summary>
        public void Delete(int ID)
        {
            DbHelper.ExecuteSql("delete from CardUpgrade where ID=@ID", new SqlParameter("@ID", ID));
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.CardUpgrade GetModel(int ID)
        {
            return DbHelper.GetModel<Member.MemberModel.CardUpgrade>("select * from CardUpgrade where ID=@ID", new SqlParameter("@ID", ID));
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // strWhere is inserted after 'where' as SQL text and must not be null; results come
            // back in ID order.
            return DbHelper.Query("select * from CardUpgrade" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty) + " order by ID");
        }
    }
}
