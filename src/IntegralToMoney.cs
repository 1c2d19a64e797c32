/*
 * Converts member points into money, and lists or cancels those conversions, by querying the
 * database directly rather than through a data-layer class. The conversion and the cancellation
 * each run a stored procedure with the current UserID, OrgID and machine name appended. The
 * listing joins IntegralToMoney with card, member and two organization rows. Every query uses
 * DbHelper3 when CommonFunction.DataBaseConnectionType is "2" and DbHelper otherwise.
 */
using System;
using System.Data;
using Member.Common;
using System.Text;

namespace Member.MemberBLL
{
    public class IntegralToMoney
    {
        private static string SqlValue(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        public string AddIntegralToMoney(string cardNo, decimal money, decimal integral, string integralToMoney)
        {
            // Procedure arguments in order: card number, integralToMoney text, points, money, user
            // id, organization id, machine name. The two decimals and the organization id are
            // unquoted; the other values are quoted.
            string cmdText = "execute P_IntegralToMoney_zhongxy '" + SqlValue(cardNo) + "','" + SqlValue(integralToMoney) + "',"
            + integral.ToString() + "," + money.ToString() + ",'" + CommonFunction.UserID.ToString() + "'," + CommonFunction.OrgID.ToString() + ",'" + Environment.MachineName + "'";

            // Both branches return text; on the DbHelper branch the scalar is converted with
            // ToString and trimmed.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(cmdText);
            else
                return DbHelper.ExecuteScalar(cmdText).ToString().Trim();
        }

        public DataTable GetIntegralToMoney(string whereString)
        {
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine("select A.ID,A.CardNo,A.IntegralToMoney,A.Integral,A.Money,A.BalanceIntegral,A.BalanceMoney,A.CreateDate,A.Creator,");
            // D is the member's organization and E is the organization where the conversion was
            // made. A null IsCancel is reported as 0.
            sbSql.AppendLine("A.OID,C.FirstName as MemberName,D.OrganizationName,E.OrganizationName as Org,IsNull(IsCancel,0) as IsCancel");
            sbSql.AppendLine("from IntegralToMoney A inner join CardInfo B");
            sbSql.AppendLine("on A.CardNo=B.CardNo inner join Member C");
            sbSql.AppendLine("on B.MemberID=C.MemberID inner join Organization D");
            sbSql.AppendLine("on C.OID=D.OrganizationID inner join Organization E");
            sbSql.AppendLine("on A.OID=E.OrganizationID");
            // With an empty whereString no WHERE clause is added; the text is otherwise used as
            // raw SQL.
            if (whereString != string.Empty)
                sbSql.AppendLine("where " + whereString);
            sbSql.AppendLine("order by CreateDate DESC");

            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sbSql.ToString(), dt);
            else
                dt = DbHelper.Query(sbSql.ToString()).Tables[0];
            return dt;
        }

        public DataTable GetIntegralToMoney(DateTime FromDate, DateTime ToDate)
        {
            // Both bounds are reduced to yyyy-MM-dd and compared with the day part of CreateDate,
            // so the whole of FromDate's and ToDate's days are included.
            string whereString = "Convert(varchar(10),A.CreateDate,120) between '" + FromDate.ToString("yyyy-MM-dd") + "' and '" + ToDate.ToString("yyyy-MM-dd") + "'";
            return GetIntegralToMoney(whereString);
        }

        public string CancelIntegralToMoney(string id)
        {
            // Arguments: conversion id, user id, organization id, machine name; the result comes
            // back as text like AddIntegralToMoney.
            string cmdText = "execute USP_CancelIntegralToMoney_IntegralToMoney '" + SqlValue(id) + "','"
            + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString() + ",'" + Environment.MachineName + "'";

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(cmdText);
            else
                return DbHelper.ExecuteScalar(cmdText).ToString().Trim();
        }
    }
}
