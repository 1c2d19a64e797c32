using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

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

        public string GetMaxBillNo()
        {
            throw new NotImplementedException();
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
