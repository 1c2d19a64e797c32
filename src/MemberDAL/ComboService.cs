/*
 * Reads and writes the service items a package includes in ComboService, with a count of uses for
 * each. AddComboService only inserts, so replacing a package's items takes DelServiceItems first.
 * One query returns every service item marked as chosen or not; the other returns only the
 * package's chosen items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:套餐的服务项目
    /// </summary>
    public class ComboService
    {
        /// <summary>
        /// 全部服务项目，标出该套餐已选的及其次数
        /// </summary>
        public DataSet GetSelItemByComboID(string comboId)
        {
            StringBuilder strSql = new StringBuilder();
            // Every service item is listed. Items not in the package get Selected 0 and Times 0,
            // while linked items show their stored count.
            strSql.AppendLine("select Selected=cast(case when S.ComboID is null then 0 else 1 end as bit),I.ItemCode,I.ItemName,I.ItemType,I.ItemPrice,Times=isnull(S.Times,0)");
            strSql.AppendLine("from ServiceItem I left join ComboService S on S.ItemCode=I.ItemCode and S.ComboID=@ComboID order by I.ItemType,I.ItemCode");
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@ComboID", comboId));
        }

        /// <summary>
        /// 删除套餐的服务项目，返回删除的行数
        /// </summary>
        public int DelServiceItems(string comboId)
        {
            return DbHelper.ExecuteSql("delete from ComboService where ComboID=@ComboID", new SqlParameter("@ComboID", comboId));
        }

        /// <summary>
        /// 添加套餐的服务项目
        /// </summary>
        public void AddComboService(List<Member.MemberModel.ComboService> serviceItemList)
        {
            // Each model is inserted by its own call, and an empty list writes nothing.
            foreach (Member.MemberModel.ComboService model in serviceItemList)
            {
                DbHelper.ExecuteSql("insert into ComboService(ComboID,ItemCode,Times) values(@ComboID,@ItemCode,@Times)",
                    new SqlParameter("@ComboID", model.ComboID), new SqlParameter("@ItemCode", model.ItemCode), new SqlParameter("@Times", model.Times));
            }
        }

        /// <summary>
        /// 套餐包含的服务项目及次数
        /// </summary>
        public DataSet GetServiceItems(string comboId)
        {
            StringBuilder strSql = new StringBuilder();
            // The inner join drops package rows whose ItemCode has no matching service item.
            strSql.AppendLine("select S.ComboID,S.ItemCode,I.ItemName,I.ItemType,S.Times from ComboService S inner join ServiceItem I on S.ItemCode=I.ItemCode");
            strSql.AppendLine("where S.ComboID=@ComboID order by I.ItemType,I.ItemCode");
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@ComboID", comboId));
        }
    }
}
