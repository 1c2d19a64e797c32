using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class CardRevisionHistory
    {
        public DataTable GetCardRevisionHistoryList(string whereSql)
        {
            throw new NotImplementedException();
        }
    }
}
