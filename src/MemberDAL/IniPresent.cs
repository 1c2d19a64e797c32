using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class IniPresent
    {
        public DataSet Add(Member.MemberModel.IniPresent model)
        {
            throw new NotImplementedException();
        }

        public string AddAutograph(string id, string columnName, string autograph)
        {
            throw new NotImplementedException();
        }

        public void AddConsumeItem(DataTable consumeItem)
        {
            throw new NotImplementedException();
        }

        public string CancelAutograph(string id, string columnName)
        {
            throw new NotImplementedException();
        }

        public string DelIniPresent(string id)
        {
            throw new NotImplementedException();
        }

        public string ExamineAndApprove(string id, string status)
        {
            throw new NotImplementedException();
        }

        public DataTable GetExamineAndApproveRequire(string strSql)
        {
            throw new NotImplementedException();
        }

        public DataTable GetIniGinvenMonye(int memberID)
        {
            throw new NotImplementedException();
        }

        public DataSet GetIniPresentList(int memberID)
        {
            throw new NotImplementedException();
        }

        public DataSet GetIniPresentList(string whereString)
        {
            throw new NotImplementedException();
        }

        public string SelectIntroCardNo(string cOlID)
        {
            throw new NotImplementedException();
        }

        public bool Update(Member.MemberModel.IniPresent model)
        {
            throw new NotImplementedException();
        }
    }
}
