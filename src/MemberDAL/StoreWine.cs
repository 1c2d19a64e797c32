using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class StoreWine
    {
        public DataSet AddStoreWineRecord(Member.MemberModel.StoreWineRecord storeWineRecordModel, string memberID)
        {
            throw new NotImplementedException();
        }

        public DataTable GetStoreWine(string strSql)
        {
            throw new NotImplementedException();
        }

        public DataTable GetStoreWineRecord(string strSql)
        {
            throw new NotImplementedException();
        }
    }
}
