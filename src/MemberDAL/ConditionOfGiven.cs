using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class ConditionOfGiven
    {
        public int Add(Member.MemberModel.ConditionOfGiven model)
        {
            throw new NotImplementedException();
        }

        public object CheckSqlString(string strSql)
        {
            throw new NotImplementedException();
        }

        public DataTable ConditionType(string strSql)
        {
            throw new NotImplementedException();
        }

        public int Delete(int ID)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.ConditionOfGiven GetModel(int ID)
        {
            throw new NotImplementedException();
        }

        public string Invocation(string strSql)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.ConditionOfGiven model)
        {
            throw new NotImplementedException();
        }
    }
}
