using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class CardConsumeTemporary
    {
        public string CancelCardConsumteTemporary(int id)
        {
            throw new NotImplementedException();
        }

        public DataSet GetCardConsumeTemporaryDetailList(string strSql)
        {
            throw new NotImplementedException();
        }

        public DataTable GetCardConsumeTemporaryList(string strSql)
        {
            throw new NotImplementedException();
        }
    }
}
