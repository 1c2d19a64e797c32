/*
 * Handles data access for service items and their types. It covers insert, update, delete and
 * lookup of ServiceItem rows, lists for consumption screens, and a card's remaining service
 * counts. It also maintains the type list, which is stored in SysDictionary under a fixed category
 * name. Add and Update share one parameter builder, and the type methods share another that pins
 * the category.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:服务项目
    /// </summary>
    public class ServiceItem
    {
        /// <summary>
        /// 服务类型在数据字典中的类别名
        /// </summary>
        private const string ItemTypeDictionary = "服务类型";

        /// <summary>
        /// 增加一条数据，返回编号
        /// </summary>
        public int Add(Member.MemberModel.ServiceItem model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into ServiceItem(ItemCode,ItemName,ItemType,ItemPrice,VIPPrice,Unit,Remark)");
            strSql.AppendLine("values(@ItemCode,@ItemName,@ItemType,@ItemPrice,@VIPPrice,@Unit,@Remark)");
            // Selecting @@IDENTITY in the same batch returns the last identity value generated in
            // the session, which ExecuteScalar hands back for conversion to int.
            strSql.AppendLine("select @@IDENTITY");
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), Parameters(model)));
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.ServiceItem model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("update ServiceItem set ItemCode=@ItemCode,ItemName=@ItemName,ItemType=@ItemType,ItemPrice=@ItemPrice,VIPPrice=@VIPPrice,Unit=@Unit,Remark=@Remark");
            // The update finds the row by numeric ID while Delete and GetModel use ItemCode, so an
            // update can also change the item code.
            strSql.AppendLine("where ID=@ID");
            DbHelper.ExecuteSql(strSql.ToString(), Parameters(model));
        }

        /// <summary>
        /// Add and Update both use this one set of names, so both statements must refer to the same
        /// parameter names.
        /// </summary>
        private static SqlParameter[] Parameters(Member.MemberModel.ServiceItem model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@ID", model.ID),
                new SqlParameter("@ItemCode", model.ItemCode),
                new SqlParameter("@ItemName", model.ItemName),
                new SqlParameter("@ItemType", model.ItemType),
                new SqlParameter("@ItemPrice", model.ItemPrice),
                new SqlParameter("@VIPPrice", model.VIPPrice),
                new SqlParameter("@Unit", model.Unit),
                new SqlParameter("@Remark", model.Remark) };
            return parameters;
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(string itemCode)
        {
            // Removes every row whose ItemCode matches.
            DbHelper.ExecuteSql("delete from ServiceItem where ItemCode=@ItemCode", new SqlParameter("@ItemCode", itemCode));
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.ServiceItem GetModel(string itemCode)
        {
            return DbHelper.GetModel<Member.MemberModel.ServiceItem>("select * from ServiceItem where ItemCode=@ItemCode", new SqlParameter("@ItemCode", itemCode));
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // strWhere is appended as raw SQL after where. A blank or whitespace string lists
            // every item, and a null one fails on Trim.
            return DbHelper.Query("select * from ServiceItem" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty) + " order by ItemCode");
        }

        /// <summary>
        /// 获得全部服务项目，按类型排列
        /// </summary>
        public DataSet GetList()
        {
            return DbHelper.Query("select * from ServiceItem order by ItemType,ItemCode");
        }

        /// <summary>
        /// 会员卡各服务项目的总次数、已使用次数与可使用次数
        /// </summary>
        public DataSet GetListCardServiceTimes(string cardno)
        {
            // UsableTimes is InitServiceTimes minus ServiceTimes; for example, 10 in total with 3
            // used gives 7.
            return DbHelper.Query("select *,InitServiceTimes-ServiceTimes as UsableTimes from View_CardServiceTimes where CardNo=@CardNo", new SqlParameter("@CardNo", cardno));
        }

        /// <summary>
        /// 执行统计语句，判断项目代码是否已存在
        /// </summary>
        public bool ExistItemCode(string sqlstr)
        {
            // sqlstr runs as given and its first cell is read as a count; any value above zero
            // counts as existing.
            return Convert.ToInt32(DbHelper.ExecuteScalar(sqlstr)) > 0;
        }

        /// <summary>
        /// 消费扣除项目：flag=0 按项目名称、flag=1 按项目类型查找
        /// </summary>
        public DataSet GetConsumeServiceItems(int flag, string sqlStrName)
        {
            // flag 0 searches ItemName and any other value searches ItemType. The term is a
            // parameter wrapped in %, so it matches anywhere, and an empty term matches every
            // non-null value.
            return DbHelper.Query("select * from ServiceItem where " + (flag == 0 ? "ItemName" : "ItemType") + " like '%'+@Name+'%' order by ItemType,ItemCode",
                new SqlParameter("@Name", sqlStrName));
        }

        /// <summary>
        /// 消费扣除项目：全部服务项目的代码、名称、类型与价格
        /// </summary>
        public DataSet GetConsumeServiceItems()
        {
            return DbHelper.Query("select ItemCode,ItemName,ItemType,ItemPrice,VIPPrice,Unit from ServiceItem order by ItemType,ItemCode");
        }

        /// <summary>
        /// 获取某类别（数据字典中服务类型的编号）的服务项目
        /// </summary>
        public DataSet GetItemTypeOnly(int flagN)
        {
            // flagN is the ID of a SysDictionary row, whose Items text is the type name stored in
            // ServiceItem.ItemType. An unknown ID makes the subquery NULL, so nothing matches.
            return DbHelper.Query("select * from ServiceItem where ItemType=(select Items from SysDictionary where ID=@ID) order by ItemCode", new SqlParameter("@ID", flagN));
        }

        /// <summary>
        /// 消费扣除折扣：卡类型对某服务项目的折扣
        /// </summary>
        public DataSet GetConsumeItemDiscount(string cardTypeCode, string consumeItemCode)
        {
            return DbHelper.Query("select * from ServiceItemDiscount where CardTypeCode=@CardTypeCode and ItemCode=@ItemCode",
                new SqlParameter("@CardTypeCode", cardTypeCode), new SqlParameter("@ItemCode", consumeItemCode));
        }

        /// <summary>
        /// 服务类型是否已存在
        /// </summary>
        public bool ServiceItemTypeExsit(string items)
        {
            // Counts rows in the service-type category with exactly this name.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1) from SysDictionary where ItemName=@ItemName and Items=@Items", TypeParameters(items))) > 0;
        }

        /// <summary>
        /// 查询服务类型
        /// </summary>
        public DataSet GetServiceItemType(string sqlwhere)
        {
            // sqlwhere is appended after and, so it narrows the fixed category. A blank value
            // lists every type, and it must not be null because of Trim.
            return DbHelper.Query("select * from SysDictionary where ItemName=@ItemName" + (sqlwhere.Trim() != string.Empty ? " and " + sqlwhere : string.Empty) + " order by ID",
                new SqlParameter("@ItemName", ItemTypeDictionary));
        }

        /// <summary>
        /// 添加服务类型，返回影响的行数
        /// </summary>
        public int SetviceItemTypeAdd(Member.MemberModel.SysDictionary model)
        {
            return DbHelper.ExecuteSql("insert into SysDictionary(ItemName,Items) values(@ItemName,@Items)", TypeParameters(model.Items));
        }

        /// <summary>
        /// 修改服务类型，返回影响的行数
        /// </summary>
        public int SetviceItemTypeUpdate(Member.MemberModel.SysDictionary model, string item)
        {
            // item is the current name and model.Items the new one. Only SysDictionary changes,
            // and ServiceItem rows keep their existing ItemType text.
            return DbHelper.ExecuteSql("update SysDictionary set Items=@Items where ItemName=@ItemName and Items=@Item",
                new SqlParameter("@Items", model.Items), new SqlParameter("@ItemName", ItemTypeDictionary), new SqlParameter("@Item", item));
        }

        /// <summary>
        /// 删除服务类型，返回影响的行数
        /// </summary>
        public int SetviceItemTypeDelete(string items)
        {
            return DbHelper.ExecuteSql("delete from SysDictionary where ItemName=@ItemName and Items=@Items", TypeParameters(items));
        }

        private static SqlParameter[] TypeParameters(string items)
        {
            SqlParameter[] parameters = { new SqlParameter("@ItemName", ItemTypeDictionary), new SqlParameter("@Items", items) };
            return parameters;
        }
    }
}
