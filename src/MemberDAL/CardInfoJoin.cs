using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class CardInfoJoin
    {
        public void Add(Member.MemberModel.CardInfoJoin model)
        {
            throw new NotImplementedException();
        }

        public void Delete(string mainCard, string joinCard)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.CardInfoJoin GetModel(string mainCard, string joinCard)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.CardInfoJoin model)
        {
            throw new NotImplementedException();
        }
    }
}
