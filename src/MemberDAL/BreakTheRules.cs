using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class BreakTheRules
    {
        public DataTable GetBreakTheRulesList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public string GetMessageContent()
        {
            throw new NotImplementedException();
        }

        public void SetSendMessageRemark(DataRow[] drs)
        {
            throw new NotImplementedException();
        }
    }
}
