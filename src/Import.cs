/*
 * Moves card numbers from an Excel workbook into the CardNoList table. GetCardNoList reads the
 * CardNo and DecryptionCardNo columns of the CardNoList sheet into a DataTable. InsertCardNoList
 * writes any table with those columns back as one batch of INSERT statements.
 */
using System;
using System.Data;
using System.Text;
using System.Data.OleDb;

namespace Member.MemberBLL
{
    /// <summary>
    /// 导入业务逻辑类
    /// </summary>
    public class Import
    {
        /// <summary>
        /// 获取卡号列表
        /// </summary>
        public DataTable GetCardNoList(string filename)
        {
            string oleDbConnectString = "Provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + filename + ";Extended Properties=Excel 8.0;";
            OleDbConnection OleDbConnection1 = new OleDbConnection(oleDbConnectString);
            string queryString = "SELECT CardNo,DecryptionCardNo ";
            queryString += "FROM [CardNoList$]";
            // The connection opens before the try block; the finally closes it whether or not Fill
            // succeeds.
            OleDbConnection1.Open();
            OleDbDataAdapter OleDbAdapter1 = new OleDbDataAdapter(queryString, OleDbConnection1);
            DataTable dtCardNo = new DataTable();
            try
            {
                OleDbAdapter1.Fill(dtCardNo);
            }
            finally
            {
                OleDbConnection1.Close();
            }
            return dtCardNo;
        }

        /// <summary>
        /// 新增卡号
        /// </summary>
        public void InsertCardNoList(DataTable cardNoList)
        {
            StringBuilder cmdText = new StringBuilder();
            foreach (DataRow row in cardNoList.Rows)
            {
                // Builds one INSERT per row, with values trimmed and single quotes doubled. An
                // empty table still sends an empty batch to the helper.
                cmdText.AppendLine("Insert into CardNoList(CardNo,DecryptionCardNo) values('" + row["CardNo"].ToString().Trim().Replace("'", "''") + "','" + row["DecryptionCardNo"].ToString().Trim().Replace("'", "''") + "')");
            }
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.ExecuteNonQuery(cmdText.ToString());
            else
                Common.DbHelper.ExecuteSql(cmdText.ToString());
        }
    }
}
