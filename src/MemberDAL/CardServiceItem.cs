using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class CardServiceItem
    {
        public int Add(Member.MemberModel.CardServiceItem model)
        {
            throw new NotImplementedException();
        }

        public void AddCardServiceTimes(string strSql, string typeCode, string serviceItem)
        {
            throw new NotImplementedException();
        }

        public void AlterServiceTime(string strSql, string typeCode, string serviceItem)
        {
            throw new NotImplementedException();
        }

        public void Delete(int typeCode, int serviceItem)
        {
            throw new NotImplementedException();
        }

        public DataSet GetCardServiceTimes(string serviceItemID, int typeCode)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.CardServiceItem GetModel(int typeCode)
        {
            throw new NotImplementedException();
        }

        public bool IfCanDelete(string strSql)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.CardServiceItem model)
        {
            throw new NotImplementedException();
        }
    }
}
