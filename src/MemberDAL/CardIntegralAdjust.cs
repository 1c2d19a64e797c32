using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class CardIntegralAdjust
    {
        public int Add(Member.MemberModel.CardIntegralAdjust model)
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

        public Member.MemberModel.CardIntegralAdjust GetModel(int ID)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.CardIntegralAdjust model)
        {
            throw new NotImplementedException();
        }
    }
}
