using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class CardUpgrade
    {
        public int Add(Member.MemberModel.CardUpgrade model)
        {
            throw new NotImplementedException();
        }

        public void Delete(int ID)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.CardUpgrade GetModel(int ID)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.CardUpgrade model)
        {
            throw new NotImplementedException();
        }
    }
}
