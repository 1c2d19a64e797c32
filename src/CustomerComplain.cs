/*
 * Reads and deletes CustomerComplain rows, choosing the database helper from the configured
 * connection type on each call.
 */
using System.Data;
using Member.MemberDAL;
using Member.Common;

namespace Member.MemberBLL
{
    public class CustomerComplain
    {
        public DataTable GetList()
        {
            
            string strSql = @"Select * from CustomerComplain";

            DataTable dt = new DataTable();
            // Connection type "2" uses DbHelper3, which fills the table passed in; any other value
            // takes the first table of the DataSet that DbHelper returns.
            if(CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql, dt);
            else
                dt = DbHelper.Query(strSql).Tables[0];
            
            return dt;
        }

        public int DelRecord(int id)
        {
            // Returns whatever the chosen helper reports for the delete, using the same type "2"
            // switch as the reads.
            string strSql = @"Delete from CustomerComplain Where ID=" + id;
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(strSql);
            else
                return DbHelper.ExecuteSql(strSql);
        }

        public DataTable GetRecord(int id)
        {
            string strSql = @"Select * from CustomerComplain where ID=" + id;
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql, dt);
            else
                dt = DbHelper.Query(strSql).Tables[0];

            return dt;
        }
    }
}
