using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class Organization
    {
        public int Add(Member.MemberModel.Organization model)
        {
            throw new NotImplementedException();
        }

        public void Delete(int organizationID)
        {
            throw new NotImplementedException();
        }

        public bool Exists(int organizationID)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.Organization GetModel(int organizationID)
        {
            throw new NotImplementedException();
        }

        public DataSet GetStatisticalData(string OID)
        {
            throw new NotImplementedException();
        }

        public DataTable GetWorkState(string strWhere, string oid)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.Organization model)
        {
            throw new NotImplementedException();
        }
    }
}
