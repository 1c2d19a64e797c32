using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class CardInMoney
    {
        public int Add(Member.MemberModel.CardInMoney model)
        {
            throw new NotImplementedException();
        }

        public int AddJS(Member.MemberModel.CardInMoney model)
        {
            throw new NotImplementedException();
        }

        public void CardTypeUpdate(string cardno, decimal cardInMoney, int cardInMoneyID, string upgradeType)
        {
            throw new NotImplementedException();
        }

        public void CardTypeUpdateReturn(string cardno, int cardUpgradeID)
        {
            throw new NotImplementedException();
        }

        public DataTable Delete(int ID)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.CardInMoney GetModel(int ID)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.CardInMoney model)
        {
            throw new NotImplementedException();
        }
    }
}
