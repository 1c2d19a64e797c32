using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class TestDrive
    {
        public string Add(Member.MemberModel.TestDrive model)
        {
            throw new NotImplementedException();
        }

        public void Delete(int memberID)
        {
            throw new NotImplementedException();
        }

        public bool Exists(string testDriveCardNo)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.TestDrive GetModel(string testDriveCardNo)
        {
            throw new NotImplementedException();
        }

        public string Update(Member.MemberModel.TestDrive model)
        {
            throw new NotImplementedException();
        }
    }
}
