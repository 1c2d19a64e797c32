/*
 * Business layer for card top-up approvals. Each method hands its argument unchanged to one
 * MemberDAL.CardInMoneyApproval instance and returns its result, so any filtering, state change or
 * check happens in the data layer.
 */
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;
using Member.Common;
using System.Security.Cryptography;
using System.Net.Mail;

namespace Member.MemberBLL
{
    public class CardInMoneyApproval
    {
        private MemberDAL.CardInMoneyApproval CardInMoneyApprovalDAL = new MemberDAL.CardInMoneyApproval();

        /// <summary>
        /// whereString is passed on exactly as given; no quoting is applied here.
        /// </summary>
        public DataTable GetCardInMoneyTemporaryData(string whereString)
        {
            return CardInMoneyApprovalDAL.GetCardInMoneyTemporaryData(whereString);
        }
        public string CancelApproval(string id)
        {
            return CardInMoneyApprovalDAL.CancelApproval(id);
        }
        public string Approval(string id)
        {
            return CardInMoneyApprovalDAL.Approval(id);
        }
        public string UnApproval(string id)
        {
            return CardInMoneyApprovalDAL.UnApproval(id);
        }
        public string Add(MemberModel.CardInMoney model)
        {
            return CardInMoneyApprovalDAL.Add(model);
        }
    }
}
