using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class BatchPresent
    {
        public string AddBatchPresent(Member.MemberModel.BatchPresent model, ArrayList cardNoList)
        {
            throw new NotImplementedException();
        }

        public DataSet GetBatchPresentDetail(int id, string giventype)
        {
            throw new NotImplementedException();
        }

        public DataSet GetBatchPresentList(string sqlwhere)
        {
            throw new NotImplementedException();
        }
    }
}
