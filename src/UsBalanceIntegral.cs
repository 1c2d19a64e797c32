/*
 * Builds a starter table with ConsumeItem and Integral columns holding one row: the 总积分 label with
 * zero.
 */
using System.Data;

namespace Member.MemberBLL
{
    public class UsBalanceIntegral
    {
        public DataTable InitializeIntegralDT()
        {
            DataTable integraldt = new DataTable();
            // Columns created without a type default to string, so the decimal 0.00m is stored as
            // the text "0.00".
            DataColumn dataCol = new DataColumn();
            dataCol.ColumnName = "ConsumeItem";
            integraldt.Columns.Add(dataCol);
            DataColumn datacol2 = new DataColumn();
            datacol2.ColumnName = "Integral";
            integraldt.Columns.Add(datacol2);
            DataRow drowInitialization = integraldt.NewRow();
            drowInitialization["ConsumeItem"] = "总积分";
            drowInitialization["Integral"] = 0.00m;
            integraldt.Rows.Add(drowInitialization);
            return integraldt;
        } 
    }
}
