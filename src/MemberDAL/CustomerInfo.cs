using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class CustomerInfo
    {
        public string Add(Member.MemberModel.CustomerInfo model, string primaryKey)
        {
            throw new NotImplementedException();
        }

        public string AddMemberInsurance(Member.MemberModel.MemberInsurance model)
        {
            throw new NotImplementedException();
        }

        public DataTable City()
        {
            throw new NotImplementedException();
        }

        public string Delete(int memberid)
        {
            throw new NotImplementedException();
        }

        public DataSet GetAllMemberInfo(string strSql)
        {
            throw new NotImplementedException();
        }

        public DataTable GetCardInfo()
        {
            throw new NotImplementedException();
        }

        public DataTable GetImportList(string filename, string tableName)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public string GetMatchEthnicGroup(string memberID)
        {
            throw new NotImplementedException();
        }

        public int GetMaxMemberID()
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.CustomerInfo GetModel(int memberid)
        {
            throw new NotImplementedException();
        }

        public bool IsExistCarNo(string carNo, string memberID)
        {
            throw new NotImplementedException();
        }

        public bool IsExistCarVinNo(string carVinNo, string memberID)
        {
            throw new NotImplementedException();
        }

        public string MemberinfoID()
        {
            throw new NotImplementedException();
        }

        public DataTable Province()
        {
            throw new NotImplementedException();
        }

        public string Update(Member.MemberModel.CustomerInfo model, string primaryKey)
        {
            throw new NotImplementedException();
        }

        public DataSet getCustomerInfo(string code)
        {
            throw new NotImplementedException();
        }
    }
}
