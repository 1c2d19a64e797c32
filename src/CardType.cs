/*
 * Card-type business layer. Create, update, delete and model reads go through one shared
 * data-access object, while the consume-item, card-type and renewal lookups and the saving of
 * present items build their SQL here. Each direct query checks
 * CommonFunction.DataBaseConnectionType. For "2" it uses DbHelper3, which fills a supplied
 * DataTable or DataSet; any other value uses DbHelper and takes the returned result.
 * SaveCardPresentItem reads the ticked rows of a DevExpress grid and rewrites that card type's
 * combo rows in a single batch ending in select @@error.
 */
using System;
using System.Data;
using Member.MemberDAL;
using Member.MemberModel;
using Member.Common;
using System.Text;
using System.Globalization;

using DevExpress.XtraGrid.Views.Grid;

namespace Member.MemberBLL
{
    /// <summary>
    ///卡类型
    /// </summary>
    public class CardType
    {
        private readonly Member.MemberDAL.CardType dal = new Member.MemberDAL.CardType();
        /// <summary>
        /// 构造函数
        /// </summary>
        public CardType()
        { }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlLiteral(object value)
        {
            // Doubles single quotes for use inside a quoted SQL literal. A null value becomes an
            // empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 将数值转换为SQL数值字面量
        /// </summary>
        private static string SqlNumber(object value)
        {
            // Parses with the current culture and prints with the invariant one. For example,
            // "12,5" typed under a comma-decimal culture is written to SQL as 12.5. Empty or
            // non-numeric text makes decimal.Parse throw a FormatException.
            string text = Convert.ToString(value).Trim();
            return decimal.Parse(text, NumberStyles.Float, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///  增加一条数据
        /// </summary>
        public int Add(Member.MemberModel.CardType model)
        {
            return dal.Add(model);
        }
        /// <summary>
        ///  增加一条数据
        /// </summary>
        public void AddConsumeItem(DataTable consumeItem, string cardType)
        {
            dal.AddConsumeItem(consumeItem, cardType);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.CardType model)
        {
            dal.Update(model);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void UpdateConsumeItem(DataTable consumeItem, string cardType)
        {
            dal.UpdateConsumeItem(consumeItem, cardType);
        }
        public void UpdateDiscountYearFee(string cardType, int discountYearFee, decimal yearFee)
        {
            dal.UpdateDiscountYearFee(cardType, discountYearFee, yearFee);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int TypeCode)
        {
            dal.Delete(TypeCode);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.CardType GetModel(int TypeCode)
        {
            return dal.GetModel(TypeCode);
        }

        /// <summary>
        ///  获得数据列表
        /// </summary>
        public System.Data.DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }
        /// <summary>
        /// 获取全部记录
        /// </summary>
        public System.Data.DataSet GetAllList()
        {
            return GetList("");
        }

        /// <summary>
        /// 查找所有目录的会员卡类型
        /// </summary>
        public DataTable GetCardType(string itemCode)
        {
            // itemCode is escaped and passed as the procedure's only argument.
            string sql = "execute CardTypeServiceItem_zhongxy '" + SqlLiteral(itemCode) + "'";
            DataTable result = new DataTable();
            // On the "2" path the pre-made table is filled in place. On the other path it is
            // replaced by the first table of the returned DataSet.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, result);
            else
                result = DbHelper.Query(sql).Tables[0];
            return result;
        }
        public DataTable GetConsumeItem(string cardType)
        {
            string sql = "select * from ConsumeItem where CardType='" + SqlLiteral(cardType) + "'";
            DataTable result = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, result);
            else
                result = DbHelper.Query(sql).Tables[0];
            return result;
        }
        public DataTable GetConsumeItem()
        {
            StringBuilder strCmd = new StringBuilder();
            // When ConsumeItem has no rows, the names come from UIForeGround items whose last two
            // characters match the fixed suffix; otherwise the distinct existing items are used.
            // Both branches return the same three columns with the defaults Discount 10.00 and
            // Integral '1.00/1.00', so callers always see one shape.
            strCmd.AppendLine("If(select count(ConsumeItem) from ConsumeItem)=0");
            strCmd.AppendLine("    select distinct ConsumeItem=ItemName,Discount=10.00,Integral='1.00/1.00' from UIForeGround where right(ItemName,2)='结款'");
            strCmd.AppendLine("else");
            strCmd.AppendLine("    select distinct ConsumeItem,Discount=10.00,Integral='1.00/1.00' from ConsumeItem");
            DataTable result = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strCmd.ToString(), result);
            else
                result = DbHelper.Query(strCmd.ToString()).Tables[0];
            return result;
        }

        /// <summary>
        /// 获取续卡方式
        /// </summary>
        public DataSet GetCardupMethod()
        {
            DataSet result = new DataSet();
            // SysSeting_GetList runs with no parameters. The DbHelper path names its result table
            // "ds".
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("SysSeting_GetList", null, result);
            else
                result = DbHelper.RunProcedureDaSet("SysSeting_GetList", null, "ds");
            return result;
        }
        /// <summary>
        /// 保存赠送项目
        /// </summary>
        /// <returns>返回@@error的值，0为成功</returns>
        public string SaveCardPresentItem(GridView gridView1, Member.MemberModel.CardType CardTypeModel, string periodOfValidity, object povunit)
        {
            // The delete leads the same batch, so the card type's combos are replaced by exactly
            // the ticked grid rows. With nothing ticked, the type is left with no combos at all.
            string cmdText = "Delete from CardTypeCombo where CardTypeCode=" + CardTypeModel.TypeCode.ToString();
            for (int i = 0; i < gridView1.RowCount; i++)
            {
                // A null Selected cell converts to false, so that row is skipped.
                if (Convert.ToBoolean(gridView1.GetRowCellValue(i, gridView1.Columns["Selected"])))
                {
                    cmdText += ";Insert Into CardTypeCombo(CardTypeCode,ComboID,Price,Integral,Usefulllife,UsefullLifeUnit,Operator,OperateTime)";
                    cmdText += " Values(" + CardTypeModel.TypeCode.ToString() + ",'" + SqlLiteral(gridView1.GetRowCellValue(i, gridView1.Columns["ComboID"]).ToString().Trim()) + "',";
                    cmdText += SqlNumber(gridView1.GetRowCellValue(i, gridView1.Columns["Price"]).ToString().Trim()) + ",";
                    // An empty Integral is written as 0. Price and Period get no such default and
                    // go straight through SqlNumber, which throws on empty text.
                    cmdText += gridView1.GetRowCellValue(i, gridView1.Columns["Integral"]).ToString().Trim() == string.Empty ? "0" : SqlNumber(gridView1.GetRowCellValue(i, gridView1.Columns["Integral"]).ToString().Trim());
                    cmdText += "," + SqlNumber(gridView1.GetRowCellValue(i, gridView1.Columns["Period"]).ToString().Trim()) + ",'" + SqlLiteral(gridView1.GetRowCellValue(i, gridView1.Columns["Unit"]).ToString().Trim()) + "'";
                    // DateTime.Now goes in through its default ToString, so the text format
                    // depends on the current culture.
                    cmdText += ",'" + SqlLiteral(CommonFunction.UserName) + "','" + DateTime.Now + "')";
                }
            }
            // Statements are joined by semicolons. For example, two ticked rows give delete;
            // insert; insert; select @@error. @@error reports only the statement run just before
            // it, and that value is the string the method returns.
            cmdText += ";select @@error";
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(cmdText);
            else
                return DbHelper.ExecuteScalar(cmdText).ToString().Trim();

        }
    }
}
