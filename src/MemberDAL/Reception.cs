using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class Reception
    {
        public string AddReception(string strSql)
        {
            throw new NotImplementedException();
        }

        public string CancelReception(string id)
        {
            throw new NotImplementedException();
        }

        public DataTable GetReception(StringBuilder strSql)
        {
            throw new NotImplementedException();
        }

        public DataTable GetReceptionByCardNo(StringBuilder strSql)
        {
            throw new NotImplementedException();
        }
    }
}
