using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class GroupAddMember
    {
        public int Add(Member.MemberModel.GroupAddMember model)
        {
            throw new NotImplementedException();
        }

        public void AddDataSet(DataSet ds)
        {
            throw new NotImplementedException();
        }

        public void AddNotDisturbMember(DataSet ds)
        {
            throw new NotImplementedException();
        }

        public void Delete(int groupID, int memberID)
        {
            throw new NotImplementedException();
        }

        public void DeleteDataSet(DataSet ds)
        {
            throw new NotImplementedException();
        }

        public void DeleteNotDisturb(DataSet ds)
        {
            throw new NotImplementedException();
        }

        public bool Exists(int groupID, int memberID)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public int GetMaxId()
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.GroupAddMember GetModel(int memberID)
        {
            throw new NotImplementedException();
        }

        public DataSet GetNotDisturbList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.GroupAddMember model)
        {
            throw new NotImplementedException();
        }
    }
}
