/*
 * Reads, adds, edits and deletes rows of the MemberGroup table with SQL text built in each method.
 * Statements go to DbHelper3 when the configured connection type is "2" and to DbHelper otherwise.
 * Text values have their single quotes doubled before being wrapped in quotes, and the group ID is
 * converted to int before use.
 */
using System;
using System.Data;
using Member.Common;

namespace Member.MemberBLL
{
    public class MemberGroup
    {
        /// <summary>
        /// Shared by every method and overwritten at the start of each one, so it only holds the
        /// statement of the latest call.
        /// </summary>
        string SqlString = string.Empty;

        /// <summary>
        /// 获取会员组数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetMemberGroup()
        {
            SqlString = "Select * from MemberGroup";
           
            DataTable membergroupData = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(SqlString, membergroupData);
            else
                membergroupData = DbHelper.Query(SqlString).Tables[0];
            return membergroupData;
        }

        /// <summary>
        /// 获取会员组数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetMemberGroup(string membergroupname)
        {
            // A null name is treated as empty, giving a query for GroupName=''.
            SqlString = "Select * from MemberGroup where GroupName='" + (membergroupname ?? string.Empty).Replace("'", "''") + "'";
            DataTable membergroupData = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(SqlString, membergroupData);
            else
                membergroupData = DbHelper.Query(SqlString).Tables[0];
            return membergroupData;
        }

        /// <summary>
        /// 会员组删除
        /// </summary>
        /// <param name="membergroupname"></param>
        /// <returns></returns>
        public int DelMemberGroup(string membergroupname)
        {
            SqlString = "Delete from MemberGroup where GroupName='" + (membergroupname ?? string.Empty).Replace("'", "''") + "'";
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(SqlString);
            else
                return DbHelper.ExecuteSql(SqlString);
        }

        /// <summary>
        /// 添加会员组
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="sqlstring"></param>
        /// <param name="txtString"></param>
        public int AddMemberGroup(string groupName, string sqlstring, string txtString, string remark)
        {
            SqlString = "Insert into MemberGroup(GroupName,SqlString,Txtstring,Remark)";
            // groupName and remark may be null and then become empty, but sqlstring and txtString
            // are used directly, so passing null for either throws NullReferenceException.
            SqlString += " values('" + (groupName ?? string.Empty).Replace("'", "''") + "','" + sqlstring.Replace("'", "''") + "','" + txtString.Replace("'", "''") + "','" + (remark ?? string.Empty).Replace("'", "''") + "');";
            // The second statement in the same batch returns the identity value just generated,
            // which becomes the method's result as the new group's ID.
            SqlString += "select @@identity";
           
            object obj = null; 
            if (CommonFunction.DataBaseConnectionType == "2")
                obj = DbHelper3.ExecuteScalar2(SqlString);
            else
                obj = DbHelper.ExecuteScalar(SqlString);
            // A null scalar result is reported as 0.
            if (obj != null)
            {
                return Convert.ToInt32(obj);
            }
            else
                return 0;
        }

        /// <summary>
        /// 编辑会员组
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="groupName"></param>
        /// <param name="sqlstring"></param>
        /// <param name="txtString"></param>
        public int EditMemberGroup(string groupID, string groupName, string sqlstring, string txtString, string remark)
        {
            SqlString = "update MemberGroup set GroupName='" + (groupName ?? string.Empty).Replace("'", "''") + "',";
            SqlString += "SqlString='" + sqlstring.Replace("'", "''") + "',";
            SqlString += "Txtstring='" + txtString.Replace("'", "''") + "',";
            // groupID must be numeric, or Convert.ToInt32 throws FormatException; the helper's
            // return value is passed back to the caller.
            SqlString += "Remark='" + (remark ?? string.Empty).Replace("'", "''") + "' where GroupID=" + Convert.ToInt32(groupID);
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(SqlString);
            else
                return DbHelper.ExecuteSql(SqlString);
        }

    }
}
