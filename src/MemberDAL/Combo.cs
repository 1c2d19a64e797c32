/*
 * Reads and writes service packages in Combo, together with the rows in ComboService and
 * CardTypeCombo that reference them. AddCombo assigns a new GUID string as the ID and returns it,
 * and DelCombo clears the referencing rows before deleting the package itself. The read methods
 * shape rows for grids, using a bit column Selected to mark what is chosen.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:服务套餐
    /// </summary>
    public class Combo
    {
        /// <summary>
        /// 查询所有的套餐
        /// </summary>
        public DataSet GetAllList()
        {
            return DbHelper.Query("select * from Combo order by ComboName");
        }

        /// <summary>
        /// 可出售的套餐（已设服务项目的）
        /// </summary>
        public DataSet GetComboToSale()
        {
            StringBuilder strSql = new StringBuilder();
            // Selected is always 0 here, so every package starts unticked; the exists clause
            // leaves out packages that have no service items.
            strSql.AppendLine("select Selected=cast(0 as bit),ComboID=ID,ComboName,Price,Remark from Combo");
            strSql.AppendLine("where exists(select 1 from ComboService where ComboService.ComboID=Combo.ID) order by ComboName");
            return DbHelper.Query(strSql.ToString());
        }

        /// <summary>
        /// 删除套餐及其服务项目与卡类型设置，返回删除的套餐数
        /// </summary>
        public int DelCombo(string comboId)
        {
            SqlParameter[] parameters = { new SqlParameter("@ID", comboId) };
            DbHelper.ExecuteSql("delete from ComboService where ComboID=@ID;delete from CardTypeCombo where ComboID=@ID", parameters);
            // The same parameter array serves both calls, and the returned value comes only from
            // deleting the Combo row.
            return DbHelper.ExecuteSql("delete from Combo where ID=@ID", parameters);
        }

        /// <summary>
        /// 增加一条数据，返回新套餐编号
        /// </summary>
        public string AddCombo(Member.MemberModel.Combo model)
        {
            // The caller's model receives the new ID before the parameters are built, so the model
            // also holds the stored ID afterwards.
            model.ID = Guid.NewGuid().ToString();
            DbHelper.ExecuteSql("insert into Combo(ID,ComboName,Price,Remark) values(@ID,@ComboName,@Price,@Remark)", Parameters(model));
            return model.ID;
        }

        /// <summary>
        /// 更新一条数据，返回套餐编号
        /// </summary>
        public string UpdateCombo(Member.MemberModel.Combo model)
        {
            DbHelper.ExecuteSql("update Combo set ComboName=@ComboName,Price=@Price,Remark=@Remark where ID=@ID", Parameters(model));
            return model.ID;
        }

        private static SqlParameter[] Parameters(Member.MemberModel.Combo model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@ID", model.ID),
                new SqlParameter("@ComboName", model.ComboName),
                new SqlParameter("@Price", model.Price),
                new SqlParameter("@Remark", model.Remark) };
            return parameters;
        }

        /// <summary>
        /// 所有套餐及其在该卡类型下的设置（是否选中、价格、积分、有效期），供卡类型界面的表格
        /// </summary>
        public DataSet GetAllCardTypeComboes(int cardtypecode)
        {
            StringBuilder strSql = new StringBuilder();
            // The left join keeps every package. With no CardTypeCombo row for this card type,
            // Selected is 0, Price falls back to the package price and Period to 0. With such a
            // row, its price, points and period are used instead.
            strSql.AppendLine("select Selected=cast(case when T.ComboID is null then 0 else 1 end as bit),ComboID=C.ID,C.ComboName,Price=isnull(T.Price,C.Price),");
            strSql.AppendLine("T.Integral,Period=isnull(T.Usefulllife,0),Unit=T.UsefullLifeUnit");
            strSql.AppendLine("from Combo C left join CardTypeCombo T on T.ComboID=C.ID and T.CardTypeCode=@CardTypeCode order by C.ComboName");
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@CardTypeCode", cardtypecode));
        }
    }
}
