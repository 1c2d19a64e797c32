using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class HandOver
    {
        public int AddHandOver(string cashier, string workTimeFrom, string workTimeTo, decimal totalConsumeCash, decimal totalConsumeCredit, decimal totalConsumeCheck, decimal totalConsumeCard, decimal totalInMoneyCash, decimal totalInMoneyCredit, decimal totalInMoneyCheck)
        {
            throw new NotImplementedException();
        }

        public DataSet GetCashierDetail(string cashier, string workTimeFrom, string workTimeTo)
        {
            throw new NotImplementedException();
        }
    }
}
