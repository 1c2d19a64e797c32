using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class EmployeeInfo
    {
        public bool Add(Member.MemberModel.EmployeeInfo model)
        {
            throw new NotImplementedException();
        }

        public void Delete(string employeeID, int OID)
        {
            throw new NotImplementedException();
        }

        public bool Exists(string employeeID)
        {
            throw new NotImplementedException();
        }

        public DataTable GetImportList(string filename)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.EmployeeInfo GetModel(string employeeID, int OID)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.EmployeeInfo model)
        {
            throw new NotImplementedException();
        }
    }
}
