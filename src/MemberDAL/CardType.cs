using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class CardType
    {
        public int Add(Member.MemberModel.CardType model)
        {
            throw new NotImplementedException();
        }

        public void AddConsumeItem(DataTable consumeItem, string cardType)
        {
            throw new NotImplementedException();
        }

        public void Delete(int typeCode)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.CardType GetModel(int typeCode)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.CardType model)
        {
            throw new NotImplementedException();
        }

        public void UpdateConsumeItem(DataTable consumeItem, string cardType)
        {
            throw new NotImplementedException();
        }

        public void UpdateDiscountYearFee(string cardType, int discountYearFee, decimal yearFee)
        {
            throw new NotImplementedException();
        }
    }
}
