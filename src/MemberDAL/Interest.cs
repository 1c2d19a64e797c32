using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class Interest
    {
        public int AddInterest(Member.MemberModel.Interest model)
        {
            throw new NotImplementedException();
        }

        public int AddInterestType(Member.MemberModel.Interest model)
        {
            throw new NotImplementedException();
        }

        public bool DeleteInterest(int id)
        {
            throw new NotImplementedException();
        }

        public bool DeleteInterestType(int id)
        {
            throw new NotImplementedException();
        }

        public DataSet GetInterestList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public DataSet GetInterestTypeList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public bool UpdateInterest(Member.MemberModel.Interest model)
        {
            throw new NotImplementedException();
        }

        public bool UpdateInterestType(Member.MemberModel.Interest model)
        {
            throw new NotImplementedException();
        }
    }
}
