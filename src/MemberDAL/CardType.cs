using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class CardType
    {
        public int Add(Member.MemberModel.CardType model)
        {
            throw new NotImplementedException();
        }

        public void AddConsumeItem(DataTable consumeItem, string cardType)
        {
            throw new NotImplementedException();
        }

        public void Delete(int typeCode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获得卡类型列表（列名为界面显示的中文名）
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select TypeCode as 卡类型编号,CardTypeName as 卡类型名称,CardLevel as 卡级别,PeriodOfValidity as 有效期,POVUnit as 有效期单位,");
            strSql.AppendLine("YearFee as 年费,DiscountYearFee as 年费折扣,UpBalanceIntegral as 卡升级需剩余积分,UpTotalConsume as 卡升级需累计消费,");
            strSql.AppendLine("UpSumIntegral as 卡升级需累计积分,UpOnceConsume as 卡升级需一次性消费积分,UpDeductIntegral as 升级扣除积分,Remark as 备注");
            strSql.AppendLine("from CardType" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
            strSql.AppendLine("order by UpBalanceIntegral,UpTotalConsume,UpSumIntegral,UpOnceConsume");
            return DbHelper.Query(strSql.ToString());
        }

        public Member.MemberModel.CardType GetModel(int typeCode)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.CardType model)
        {
            throw new NotImplementedException();
        }

        public void UpdateConsumeItem(DataTable consumeItem, string cardType)
        {
            throw new NotImplementedException();
        }

        public void UpdateDiscountYearFee(string cardType, int discountYearFee, decimal yearFee)
        {
            throw new NotImplementedException();
        }
    }
}
