using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class PrestoreGiven
    {
        public int Add(Member.MemberModel.PrestoreGivenProposal model)
        {
            throw new NotImplementedException();
        }

        public int Delete(int ID)
        {
            throw new NotImplementedException();
        }

        public DataSet GetCardPrestoreGivenInfo(string cardNo)
        {
            throw new NotImplementedException();
        }

        public DataSet GetEligibleList(string whereString, string prestore, string given)
        {
            throw new NotImplementedException();
        }

        public string GetGivenPrincipal()
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.PrestoreGivenProposal GetModel(int ID)
        {
            throw new NotImplementedException();
        }

        public DataTable GetProposalByCardNo(string cardNo)
        {
            throw new NotImplementedException();
        }

        public bool IsUsed(int proposalID)
        {
            throw new NotImplementedException();
        }

        public void SetGivenPrincipal(string givenPrincipal)
        {
            throw new NotImplementedException();
        }

        public int Update(Member.MemberModel.PrestoreGivenProposal model)
        {
            throw new NotImplementedException();
        }

        public int UpdateCardInfo(string cardNo, decimal given)
        {
            throw new NotImplementedException();
        }
    }
}
