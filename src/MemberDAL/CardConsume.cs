using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class CardConsume
    {
        public int Add(Member.MemberModel.CardConsume model)
        {
            throw new NotImplementedException();
        }

        public string Delete(int ID, string why)
        {
            throw new NotImplementedException();
        }

        public DataSet GetComboItem(string billNo)
        {
            throw new NotImplementedException();
        }

        public DataSet GetConsumeItem(string strSql)
        {
            throw new NotImplementedException();
        }

        public DataTable GetLastConsumeRecord(string cardNo)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 取下一个消费单号：XF + 当天日期 + 4 位当天流水号
        /// </summary>
        public string GetMaxBillNo()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @Prefix varchar(20)");
            strSql.AppendLine("set @Prefix='XF'+convert(varchar(8),getdate(),112)");
            strSql.AppendLine("select @Prefix+right('0000'+cast(isnull(max(cast(right(BillNo,4) as int)),0)+1 as varchar(10)),4)");
            strSql.AppendLine("from CardConsume where BillNo like @Prefix+'%'");
            return DbHelper.ExecuteScalar(strSql.ToString()).ToString();
        }

        public Member.MemberModel.CardConsume GetModel(int ID)
        {
            throw new NotImplementedException();
        }

        public DataTable GetPresentItem(string billNo)
        {
            throw new NotImplementedException();
        }

        public DataSet GetServicePromotion(string sqlWhere)
        {
            throw new NotImplementedException();
        }

        public bool IsHasConsume(string maintenanceBillNo, string sourceDB)
        {
            throw new NotImplementedException();
        }

        public void SaveServiceItem(string sqlstr)
        {
            throw new NotImplementedException();
        }
    }
}
