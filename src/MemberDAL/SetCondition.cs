using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class SetCondition
    {
        public DataTable CheckSql(string sql)
        {
            throw new NotImplementedException();
        }

        public DataTable GetConditionColumns(string strSql)
        {
            throw new NotImplementedException();
        }

        public DataSet GetFrmConditionIniData(string strSql)
        {
            throw new NotImplementedException();
        }

        public DataTable GetMemberGroup(string strSql)
        {
            throw new NotImplementedException();
        }
    }
}
