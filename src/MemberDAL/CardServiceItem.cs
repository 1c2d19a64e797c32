/*
 * Manages which service items a package card type includes, keyed by TypeCode and ServiceItem,
 * along with the service counts on issued cards. Add and Update share one parameter builder.
 * GetList joins in each service item's code, name and type, and GetCardServiceTimes reads per-card
 * counts from a view. IfCanDelete, AddCardServiceTimes and AlterServiceTime run SQL text built by
 * the caller rather than SQL of their own.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:套餐卡类型的服务项目与会员卡的服务次数
    /// </summary>
    public class CardServiceItem
    {
        /// <summary>
        /// 增加一条数据，返回影响的行数
        /// </summary>
        public int Add(Member.MemberModel.CardServiceItem model)
        {
            return DbHelper.ExecuteSql("insert into CardServiceItem(TypeCode,ServiceItem,Times,Overdue) values(@TypeCode,@ServiceItem,@Times,@Overdue)", Parameters(model));
        }

        /// <summary>
        /// 更新一条数据（次数与过期日）
        /// </summary>
        public void Update(Member.MemberModel.CardServiceItem model)
        {
            // Only Times and Overdue change; TypeCode and ServiceItem together select the row.
            DbHelper.ExecuteSql("update CardServiceItem set Times=@Times,Overdue=@Overdue where TypeCode=@TypeCode and ServiceItem=@ServiceItem", Parameters(model));
        }

        private static SqlParameter[] Parameters(Member.MemberModel.CardServiceItem model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@TypeCode", model.TypeCode),
                new SqlParameter("@ServiceItem", model.ServiceItem),
                new SqlParameter("@Times", model.Times),
                new SqlParameter("@Overdue", model.Overdue) };
            return parameters;
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int typeCode, int serviceItem)
        {
            DbHelper.ExecuteSql("delete from CardServiceItem where TypeCode=@TypeCode and ServiceItem=@ServiceItem",
                new SqlParameter("@TypeCode", typeCode), new SqlParameter("@ServiceItem", serviceItem));
        }

        /// <summary>
        /// 得到一个对象实体（该卡类型的第一个服务项目）
        /// </summary>
        public Member.MemberModel.CardServiceItem GetModel(int typeCode)
        {
            // A card type can have several service items and this query has no order by, so the
            // SQL does not fix which row's values come back.
            return DbHelper.GetModel<Member.MemberModel.CardServiceItem>("select * from CardServiceItem where TypeCode=@TypeCode", new SqlParameter("@TypeCode", typeCode));
        }

        /// <summary>
        /// 获得数据列表（带服务项目的代码、名称与类型）
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select C.*,I.ItemCode,I.ItemName,I.ItemType from CardServiceItem C left join ServiceItem I on C.ServiceItem=I.ID");
            // The filter goes on its own line after the join, so strWhere can refer to the aliases
            // C and I. A blank strWhere adds only an empty line.
            strSql.AppendLine(strWhere.Trim() != string.Empty ? "where " + strWhere : string.Empty);
            return DbHelper.Query(strSql.ToString());
        }

        /// <summary>
        /// 使用某卡类型某服务项目的会员卡及其次数
        /// </summary>
        public DataSet GetCardServiceTimes(string serviceItemID, int typeCode)
        {
            // serviceItemID is bound as a string and typeCode as an int, and both filter the view
            // together.
            return DbHelper.Query("select * from View_CardServiceTimes where ServiceItemId=@ServiceItemId and TypeCode=@TypeCode",
                new SqlParameter("@ServiceItemId", serviceItemID), new SqlParameter("@TypeCode", typeCode));
        }

        /// <summary>
        /// 执行统计语句，没有会员卡在用时可以删除
        /// </summary>
        public bool IfCanDelete(string strSql)
        {
            // The statement is expected to return a count. A count of 0 gives true; any other
            // value, such as 3 cards still using the item, gives false.
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql)) == 0;
        }

        /// <summary>
        /// 为会员卡增加该卡类型服务项目的次数
        /// </summary>
        public void AddCardServiceTimes(string strSql, string typeCode, string serviceItem)
        {
            DbHelper.ExecuteSql(strSql);
        }

        /// <summary>
        /// 修改会员卡某服务项目的次数
        /// </summary>
        public void AlterServiceTime(string strSql, string typeCode, string serviceItem)
        {
            DbHelper.ExecuteSql(strSql);
        }
    }
}
