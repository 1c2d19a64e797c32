/*
 * Records a cashier's shift handover. The shift totals are saved through the data layer and then
 * written to the application log. The shift's detail can also be read back for a cashier and a
 * time range.
 */
using System.Data;

namespace Member.MemberBLL
{
    public class HandOver
    {
        private MemberDAL.HandOver HandOverDAL = new Member.MemberDAL.HandOver();

        public DataSet GetCashierDetail(string cashier, string workTimeFrom, string workTimeTo)
        {
            return HandOverDAL.GetCashierDetail(cashier, workTimeFrom, workTimeTo);
        }
        public int AddHandOver(string cashier, string workTimeFrom, string workTimeTo
            , decimal TotalConsumeCash, decimal TotalConsumeCredit, decimal TotalConsumeCheck, decimal TotalConsumeCard
            , decimal TotalInMoneyCash, decimal TotalInMoneyCredit, decimal TotalInMoneyCheck)
        {
            // The save happens first. If it throws, nothing is logged; any returned result is
            // logged without being checked.
            int intResult = HandOverDAL.AddHandOver(cashier, workTimeFrom, workTimeTo, TotalConsumeCash, TotalConsumeCredit, TotalConsumeCheck, TotalConsumeCard, TotalInMoneyCash, TotalInMoneyCredit, TotalInMoneyCheck);
            // The log text lists the cashier, the shift range, four consumption totals (cash,
            // credit card, cheque, stored-value card) and three top-up totals, filed under the
            // category '交接班'.
            Common.CommonFunction.WriteLog("交班人员:" + cashier + ",收银时段:" + workTimeFrom + "至" + workTimeTo
                + ",消费(现金):" + TotalConsumeCash.ToString() + ",消费(信用卡):" + TotalConsumeCredit.ToString() + ",消费(支票):" + TotalConsumeCheck.ToString() + ",消费(储值卡):" + TotalConsumeCard.ToString()
                + ",充值(现金):" + TotalInMoneyCash.ToString() + ",充值(信用卡):" + TotalInMoneyCredit + ",充值(支票):" + TotalInMoneyCheck, "交接班");
            return intResult;
        }
    }    
}
