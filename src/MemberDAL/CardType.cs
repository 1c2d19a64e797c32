/*
 * Maintains card types and their per-item consume rules, which are stored in ConsumeItem. Add
 * inserts a type and returns the identity generated for it; Update rewrites every column by
 * TypeCode, and both use one parameter builder. Consume rules are written row by row from a
 * DataTable, and UpdateConsumeItem replaces them by deleting the type's rules before calling
 * AddConsumeItem. Delete removes a type's rules and the type itself in one batch. GetList returns
 * columns renamed to Chinese display captions and sorted by the upgrade thresholds.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员卡类型
    /// </summary>
    public class CardType
    {
        /// <summary>
        /// 增加一条数据，返回卡类型编号
        /// </summary>
        public int Add(Member.MemberModel.CardType model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into CardType(CardTypeName,CardLevel,PeriodOfValidity,POVUnit,YearFee,DiscountYearFee,UpBalanceIntegral,UpTotalConsume,UpSumIntegral,UpOnceConsume,UpDeductIntegral,Remark)");
            strSql.AppendLine("values(@CardTypeName,@CardLevel,@PeriodOfValidity,@POVUnit,@YearFee,@DiscountYearFee,@UpBalanceIntegral,@UpTotalConsume,@UpSumIntegral,@UpOnceConsume,@UpDeductIntegral,@Remark)");
            // @@IDENTITY is read in the same batch right after the insert, so ExecuteScalar
            // returns the new TypeCode. The model's TypeCode is bound as a parameter, but the
            // insert does not use it.
            strSql.AppendLine("select @@IDENTITY");
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), Parameters(model)));
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.CardType model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("update CardType set CardTypeName=@CardTypeName,CardLevel=@CardLevel,PeriodOfValidity=@PeriodOfValidity,POVUnit=@POVUnit,YearFee=@YearFee,");
            strSql.AppendLine("DiscountYearFee=@DiscountYearFee,UpBalanceIntegral=@UpBalanceIntegral,UpTotalConsume=@UpTotalConsume,UpSumIntegral=@UpSumIntegral,");
            strSql.AppendLine("UpOnceConsume=@UpOnceConsume,UpDeductIntegral=@UpDeductIntegral,Remark=@Remark where TypeCode=@TypeCode");
            DbHelper.ExecuteSql(strSql.ToString(), Parameters(model));
        }

        private static SqlParameter[] Parameters(Member.MemberModel.CardType model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@TypeCode", model.TypeCode),
                new SqlParameter("@CardTypeName", model.CardTypeName),
                new SqlParameter("@CardLevel", model.CardLevel),
                new SqlParameter("@PeriodOfValidity", model.PeriodOfValidity),
                new SqlParameter("@POVUnit", model.POVUnit),
                new SqlParameter("@YearFee", model.YearFee),
                new SqlParameter("@DiscountYearFee", model.DiscountYearFee),
                new SqlParameter("@UpBalanceIntegral", model.UpBalanceIntegral),
                new SqlParameter("@UpTotalConsume", model.UpTotalConsume),
                new SqlParameter("@UpSumIntegral", model.UpSumIntegral),
                new SqlParameter("@UpOnceConsume", model.UpOnceConsume),
                new SqlParameter("@UpDeductIntegral", model.UpDeductIntegral),
                new SqlParameter("@Remark", model.Remark) };
            return parameters;
        }

        /// <summary>
        /// 增加卡类型的消费项目（折扣、积分规则）
        /// </summary>
        public void AddConsumeItem(DataTable consumeItem, string cardType)
        {
            // Each row needs ConsumeItem, Discount and Integral columns, or the DataRow indexer
            // throws. An empty table inserts nothing, and each row is written by its own
            // ExecuteSql call.
            foreach (DataRow row in consumeItem.Rows)
            {
                DbHelper.ExecuteSql("insert into ConsumeItem(CardType,ConsumeItem,Discount,Integral) values(@CardType,@ConsumeItem,@Discount,@Integral)",
                    new SqlParameter("@CardType", cardType), new SqlParameter("@ConsumeItem", row["ConsumeItem"]),
                    new SqlParameter("@Discount", row["Discount"]), new SqlParameter("@Integral", row["Integral"]));
            }
        }

        /// <summary>
        /// 更新卡类型的消费项目：先删去原有的，再按表重新增加
        /// </summary>
        public void UpdateConsumeItem(DataTable consumeItem, string cardType)
        {
            // Deleting first makes the table passed in the complete set of rules for the type;
            // without this step the old rows would remain alongside the new ones.
            DbHelper.ExecuteSql("delete from ConsumeItem where CardType=@CardType", new SqlParameter("@CardType", cardType));
            AddConsumeItem(consumeItem, cardType);
        }

        /// <summary>
        /// 更新卡类型的年费与年费折扣
        /// </summary>
        public void UpdateDiscountYearFee(string cardType, int discountYearFee, decimal yearFee)
        {
            // The type code arrives as a string and is bound to @TypeCode unchanged; only the two
            // fee columns are updated.
            DbHelper.ExecuteSql("update CardType set DiscountYearFee=@DiscountYearFee,YearFee=@YearFee where TypeCode=@TypeCode",
                new SqlParameter("@DiscountYearFee", discountYearFee), new SqlParameter("@YearFee", yearFee), new SqlParameter("@TypeCode", cardType));
        }

        /// <summary>
        /// 删除一条数据（连同其消费项目）
        /// </summary>
        public void Delete(int typeCode)
        {
            // Both statements use the same @TypeCode value, and the type's consume rules are
            // removed before the type row within the same batch.
            DbHelper.ExecuteSql("delete from ConsumeItem where CardType=@TypeCode;delete from CardType where TypeCode=@TypeCode", new SqlParameter("@TypeCode", typeCode));
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.CardType GetModel(int typeCode)
        {
            return DbHelper.GetModel<Member.MemberModel.CardType>("select * from CardType where TypeCode=@TypeCode", new SqlParameter("@TypeCode", typeCode));
        }

        /// <summary>
        /// 获得卡类型列表（列名为界面显示的中文名）
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            // Columns are aliased to Chinese captions, so code that reads this DataSet must use
            // those names (for example 卡类型编号 for TypeCode) rather than the table's column names.
            strSql.AppendLine("select TypeCode as 卡类型编号,CardTypeName as 卡类型名称,CardLevel as 卡级别,PeriodOfValidity as 有效期,POVUnit as 有效期单位,");
            strSql.AppendLine("YearFee as 年费,DiscountYearFee as 年费折扣,UpBalanceIntegral as 卡升级需剩余积分,UpTotalConsume as 卡升级需累计消费,");
            strSql.AppendLine("UpSumIntegral as 卡升级需累计积分,UpOnceConsume as 卡升级需一次性消费积分,UpDeductIntegral as 升级扣除积分,Remark as 备注");
            strSql.AppendLine("from CardType" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
            // Sorting by remaining points, then total spend, then total points, then one-off spend
            // puts the types with lower upgrade thresholds first.
            strSql.AppendLine("order by UpBalanceIntegral,UpTotalConsume,UpSumIntegral,UpOnceConsume");
            return DbHelper.Query(strSql.ToString());
        }
    }
}
