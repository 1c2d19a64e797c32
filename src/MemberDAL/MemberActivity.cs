using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class MemberActivity
    {
        public void ActivityListDel(int activityID)
        {
            throw new NotImplementedException();
        }

        public void ActivityListInsert(DataSet ds, string sqlString)
        {
            throw new NotImplementedException();
        }

        public DataTable GetTeachingMaterialFee(string sqlwhere)
        {
            throw new NotImplementedException();
        }

        public int MemberActivityDel(int activityID)
        {
            throw new NotImplementedException();
        }

        public int MemberActivityInsert(Member.MemberModel.MemberActivity memberActivity)
        {
            throw new NotImplementedException();
        }

        public DataTable MemberActivitySel(int activityID)
        {
            throw new NotImplementedException();
        }

        public int MemberActivityUpdate(Member.MemberModel.MemberActivity memberActivity)
        {
            throw new NotImplementedException();
        }

        public DataTable MemberGroup()
        {
            throw new NotImplementedException();
        }
    }
}
