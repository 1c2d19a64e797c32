/*
 * Business layer for service items and their per-card-type discounts. Item, list and service-type
 * maintenance calls are handed to one MemberDAL.ServiceItem instance. Discount lookups, the full
 * item list, the item-code query and free SQL execution are built or run here. Direct queries go
 * to DbHelper3 when CommonFunction.DataBaseConnectionType is "2" and to DbHelper otherwise, and
 * quoted text values pass through SqlValue.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.MemberDAL;
using Member.MemberModel;
using Member.Common;

namespace Member.MemberBLL
{
    /// <summary>
    /// 服务项目业务逻辑
    /// </summary>
    public class ServiceItem
    {
        private readonly MemberDAL.ServiceItem dal = new MemberDAL.ServiceItem();
        public ServiceItem()
        { }

        /// <summary>
        /// Same quoting helper as elsewhere: null becomes an empty string and each apostrophe is
        /// doubled.
        /// </summary>
        private static string SqlValue(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        #region 对外业务接口

        /// <summary>
        /// 通过项目代码取得折扣信息
        /// </summary>
        public DataTable GetServiceItemDiscout(string itemcode)
        {
            // Returns every ServiceItemDiscount row with this item code, across all card types.
            string strSql = "Select * from ServiceItemDiscount where ItemCode='" + SqlValue(itemcode) + "'";

            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                // DbHelper3 fills the table supplied; DbHelper returns a DataSet, and its first
                // table is taken.
                DbHelper3.Query(strSql, dt);
            }
            else
            {
                dt = DbHelper.Query(strSql).Tables[0];
            }

            return dt;
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(MemberModel.ServiceItem model)
        {
            return dal.Add(model);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(MemberModel.ServiceItem model)
        {
            dal.Update(model);
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(string ItemCode)
        {

            dal.Delete(ItemCode);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public MemberModel.ServiceItem GetModel(string ItemCode)
        {
            return dal.GetModel(ItemCode);
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }
        /// <summary>
        /// 获取某项服务的已使用和可使用的次数
        /// </summary>
        public DataSet GetListCardServiceTimes(string cardno)
        {
            return dal.GetListCardServiceTimes(cardno);
        }

        /// <summary>
        /// 获得前几行数据
        /// </summary>
        public DataSet GetList()
        {
            return dal.GetList();
        }
        //消费扣除项目获取
        public DataSet GetAllList()
        {
            // Passes an empty filter to GetList; what that returns is decided by the data layer.
            return GetList("");

        }
        /// <summary>
        /// 取得所有服务项目信息
        /// </summary>
        public DataSet GetServiceItem()
        {
            DataSet ds = new DataSet();
            // Same branch for a DataSet: DbHelper3 fills ds, while DbHelper replaces it with the
            // set it returns. Rows are ordered by ItemType.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query("Select * from ServiceItem order by ItemType", ds);
            else
                ds = DbHelper.Query("Select * from ServiceItem order by ItemType");

            return ds;
        }

        /// <summary>
        /// 通过卡的类别和项目代码取得折扣
        /// </summary>
        public decimal GetDiscount(int cardtypecode, string itemcode)
        {
            object discount;
            // The card type is an int and goes in unquoted; the item code is quoted.
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                discount = DbHelper3.ExecuteScalar2("Select Discount from ServiceItemDiscount where CardTypeCode=" + cardtypecode + " and ItemCode='" + SqlValue(itemcode) + "'");
            }
            else
            {
                discount = DbHelper.ExecuteScalar("Select Discount from ServiceItemDiscount where CardTypeCode=" + cardtypecode + " and ItemCode='" + SqlValue(itemcode) + "'");
            }

            // When no row matches, the scalar is null and the method returns 10. Otherwise the
            // stored value is parsed as text, so a Discount of 8.5 returns 8.5.
            if (discount == null)
            {
                return 10;
            }
            else
            {
                return decimal.Parse(discount.ToString());
            }
        }
        /// <summary>
        /// Runs the given statement unchanged and returns the count from the helper.
        /// </summary>
        public int ExeSQL(string sqlstring)
        {
            int r = 0;
            if (CommonFunction.DataBaseConnectionType == "2")
                r = DbHelper3.ExecuteNonQuery(sqlstring);
            else
                r = DbHelper.ExecuteSql(sqlstring);

            return r;
        }
        public bool ExistItemCode(string itemCode)
        {
            // Builds a count of rows with this code; the data layer's ExistItemCode turns that
            // count into the boolean.
            string sqlstr = "Select count(ItemCode) from ServiceItem where ItemCode='" + SqlValue(itemCode) + "'";
            return dal.ExistItemCode(sqlstr);

        }

        #region 其他备用，暂不用
        //消费扣除项目获取 flag=0,flag=1
        public DataSet GetConsumeServiceItems(int flag, string sqlStrName)
        {
            return dal.GetConsumeServiceItems(flag, sqlStrName);
        }
        //获取某类别的项目
        public DataSet GetItemTypeOnly(int flagN)
        {
            return dal.GetItemTypeOnly(flagN);
        }
        #endregion
        //消费扣除项目获取
        public DataSet GetConsumeServiceItems()
        {
            return dal.GetConsumeServiceItems();
        }
        //消费扣除折扣计算
        public DataSet GetCardTypeItemDiscount(string CardTypeCode, string ConsumeItemCode)
        {
            // The data-layer method is named GetConsumeItemDiscount; the card type is passed
            // first, then the consume item code.
            return dal.GetConsumeItemDiscount(CardTypeCode, ConsumeItemCode);
        }

        #endregion

        #region 服务项目增加字段维护
        /// <summary>
        /// 判断服务项目的代码是否已存在
        /// </summary>
        /// <param name="items">代码</param>
        /// <returns>布尔值</returns>
        public bool ServiceItemTypeExsit(string items)
        {
            // The existence test for a service-type code is done entirely in the data layer.
            return dal.ServiceItemTypeExsit(items);
        }

        /// <summary>
        /// 查询服务种类
        /// </summary>
        /// <param name="sqlwhere">条件</param>
        /// <returns>服务类型表</returns>
        public DataSet GetServiceItemType(string sqlwhere)
        {
            return dal.GetServiceItemType(sqlwhere);
        }

        /// <summary>
        /// 添加服务类型
        /// </summary>
        /// <param name="model">项目代码，项目名称</param>
        /// <returns>返回0失败，1成功</returns>
        public int SetviceItemTypeAdd(MemberModel.SysDictionary model)
        {
            // Per the existing notes, the int result is 0 on failure and 1 on success, as returned
            // by the data layer.
            return dal.SetviceItemTypeAdd(model);
        }
        /// <summary>
        /// 修改服务类型
        /// </summary>
        /// <param name="model">项目代码，项目名称等参数</param>
        /// <param name="item">参数条件，也就是项目代码</param>
        /// <returns>返回0失败，1成功</returns>
        public int SetviceItemTypeUpdate(MemberModel.SysDictionary model, string item)
        {
            return dal.SetviceItemTypeUpdate(model, item);
        }
        /// <summary>
        /// 删除服务类型
        /// </summary>
        /// <param name="items">参数条件，也就是项目代码</param>
        /// <returns>返回0失败，1成功</returns>
        public int SetviceItemTypeDelete(string items)
        {
            return dal.SetviceItemTypeDelete(items);
        }
        #endregion
    }
}
