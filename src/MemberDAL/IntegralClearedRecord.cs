using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class IntegralClearedRecord
    {
        public DataTable GetIntegralClearedBackupList(string integralClearedRecordID)
        {
            throw new NotImplementedException();
        }

        public DataTable GetIntegralClearedRecordList()
        {
            throw new NotImplementedException();
        }

        public string IntegralCleared(string id, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        public string IntegralClearedRollback(string id)
        {
            throw new NotImplementedException();
        }
    }
}
