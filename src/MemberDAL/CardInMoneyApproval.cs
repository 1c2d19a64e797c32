using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class CardInMoneyApproval
    {
        public string Add(Member.MemberModel.CardInMoney model)
        {
            throw new NotImplementedException();
        }

        public string Approval(string id)
        {
            throw new NotImplementedException();
        }

        public string CancelApproval(string id)
        {
            throw new NotImplementedException();
        }

        public DataTable GetCardInMoneyTemporaryData(string whereString)
        {
            throw new NotImplementedException();
        }

        public string UnApproval(string id)
        {
            throw new NotImplementedException();
        }
    }
}
