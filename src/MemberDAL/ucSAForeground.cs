using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class ucSAForeground
    {
        public string CardNoSelByCode(string strSql)
        {
            throw new NotImplementedException();
        }

        public DataSet DataSel(string strSql)
        {
            throw new NotImplementedException();
        }

        public string MemberIDSelByCode(string strSql)
        {
            throw new NotImplementedException();
        }
    }
}
