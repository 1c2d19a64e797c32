/*
 * Manages activities and their invite lists, using ActivityListTemporary as a staging table.
 * ActivityListInsert copies a DataSet's rows into the staging table one at a time.
 * MemberActivityInsert or MemberActivityUpdate then moves the staged rows into ActivityList under
 * the activity's ID and empties the staging table in the same batch. Other methods delete
 * activities or lists, list activities, sum registration fees and read member groups.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员活动
    /// </summary>
    public class MemberActivity
    {
        /// <summary>
        /// 把临时表中的邀请名单转入活动 {0} 的名单，并清空临时表
        /// </summary>
        private const string MoveList = "insert into ActivityList(ActivityID,MemberID,CardNo,MemberName,Selected,IsParticipate)"
            + " select {0},MemberID,CardNo,MemberName,isnull(Selected,0),isnull(IsParticipate,0) from ActivityListTemporary\r\ndelete from ActivityListTemporary\r\n";

        /// <summary>
        /// 删除活动的邀请名单
        /// </summary>
        public void ActivityListDel(int activityID)
        {
            // Removes only the list rows; the MemberActivity row itself stays.
            DbHelper.ExecuteSql("delete from ActivityList where ActivityID=@ActivityID", new SqlParameter("@ActivityID", activityID));
        }

        /// <summary>
        /// 把名单写入临时表（sqlString 为临时表的结构查询）
        /// </summary>
        public void ActivityListInsert(DataSet ds, string sqlString)
        {
            // The staged ActivityID is stored, but MoveList reads the target activity's ID instead
            // of this column.
            string sql = "insert into ActivityListTemporary(ActivityID,CardNo,MemberName,Selected,IsParticipate,MemberID) values(@ActivityID,@CardNo,@MemberName,@Selected,@IsParticipate,@MemberID)";
            // Only the first table is read and each row is a separate insert, so rows written
            // before a failing one stay staged.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                DbHelper.ExecuteSql(sql, new SqlParameter("@ActivityID", row["ActivityID"]), new SqlParameter("@CardNo", row["CardNo"]), new SqlParameter("@MemberName", row["MemberName"]),
                    new SqlParameter("@Selected", row["Selected"]), new SqlParameter("@IsParticipate", row["IsParticipate"]), new SqlParameter("@MemberID", row["MemberID"]));
            }
        }

        /// <summary>
        /// 报名费统计（sqlwhere 为活动 A 的条件）
        /// </summary>
        public DataTable GetTeachingMaterialFee(string sqlwhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select A.ActivityID as 活动编号,A.ActivityName as 活动名称,A.ActivityDate as 活动日期,A.TeachingMaterialFee as 报名费,");
            // count(L.MemberID) counts only joined participants, so an activity with none gives
            // 参加人数 0 and a total of 0; a fee of 50 with 3 participants gives 150.
            strSql.AppendLine("count(L.MemberID) as 参加人数,A.TeachingMaterialFee*count(L.MemberID) as 报名费合计");
            // The IsParticipate filter sits in the join, not in where, so activities without
            // participants still appear.
            strSql.AppendLine("from MemberActivity A left join ActivityList L on A.ActivityID=L.ActivityID and L.IsParticipate=1");
            // sqlwhere is placed before group by and must refer to columns through alias A or L; a
            // blank value adds no filter.
            strSql.AppendLine((sqlwhere.Trim() != string.Empty ? "where " + sqlwhere : string.Empty));
            strSql.AppendLine("group by A.ActivityID,A.ActivityName,A.ActivityDate,A.TeachingMaterialFee order by A.ActivityDate");
            return DbHelper.Query(strSql.ToString()).Tables[0];
        }

        /// <summary>
        /// 删除活动及其名单
        /// </summary>
        public int MemberActivityDel(int activityID)
        {
            // The list rows are removed before the activity row in the same batch.
            return DbHelper.ExecuteSql("delete from ActivityList where ActivityID=@ActivityID\r\ndelete from MemberActivity where ActivityID=@ActivityID", new SqlParameter("@ActivityID", activityID));
        }

        /// <summary>
        /// 增加活动，临时表中的名单转为该活动的名单，返回活动编号
        /// </summary>
        public int MemberActivityInsert(Member.MemberModel.MemberActivity memberActivity)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @ID int");
            strSql.AppendLine("insert into MemberActivity(ActivityName,ActivityDate,Place,Content,TeachingMaterialFee,OID,Creator)");
            strSql.AppendLine("values(@ActivityName,@ActivityDate,@Place,@Content,@TeachingMaterialFee,@OID,@Creator)");
            // @ID is captured right after the insert, before MoveList's insert into ActivityList
            // runs and could change @@IDENTITY.
            strSql.AppendLine("set @ID=@@IDENTITY");
            // MoveList receives the variable name, not a number, so the staged rows take the new
            // activity's ID.
            strSql.Append(string.Format(MoveList, "@ID"));
            strSql.AppendLine("select @ID");
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), Parameters(memberActivity)));
        }

        /// <summary>
        /// 查询活动（activityID 为 0 时为全部）
        /// </summary>
        public DataTable MemberActivitySel(int activityID)
        {
            // Passing 0 makes the first condition true for every row, returning all activities.
            return DbHelper.Query("select * from MemberActivity where @ActivityID=0 or ActivityID=@ActivityID order by ActivityDate", new SqlParameter("@ActivityID", activityID)).Tables[0];
        }

        /// <summary>
        /// 修改活动，临时表中的名单加入该活动的名单，返回更新记录数
        /// </summary>
        public int MemberActivityUpdate(Member.MemberModel.MemberActivity memberActivity)
        {
            StringBuilder strSql = new StringBuilder();
            // Staged rows are added to the existing list rather than replacing it, and the move
            // runs even when no activity has that ID.
            strSql.Append(string.Format(MoveList, "@ActivityID"));
            strSql.AppendLine("update MemberActivity set ActivityName=@ActivityName,ActivityDate=@ActivityDate,Place=@Place,Content=@Content,TeachingMaterialFee=@TeachingMaterialFee");
            strSql.AppendLine("where ActivityID=@ActivityID");
            // @@ROWCOUNT reflects the update just before it, not the move, so the result is 1 or 0
            // per matched activity.
            strSql.AppendLine("select @@ROWCOUNT");
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), Parameters(memberActivity)));
        }

        /// <summary>
        /// Shared by insert and update; OID and Creator come from CommonFunction, and the update
        /// statement does not use them.
        /// </summary>
        private static SqlParameter[] Parameters(Member.MemberModel.MemberActivity model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@ActivityName", model.ActivityName), new SqlParameter("@ActivityDate", model.ActivityDate), new SqlParameter("@Place", model.Place),
                new SqlParameter("@Content", model.Content), new SqlParameter("@TeachingMaterialFee", model.TeachingMaterialFee),
                new SqlParameter("@OID", CommonFunction.OrgID), new SqlParameter("@Creator", CommonFunction.UserID),
                new SqlParameter("@ActivityID", model.ActivityID) };
            return parameters;
        }

        /// <summary>
        /// 会员分组
        /// </summary>
        public DataTable MemberGroup()
        {
            return DbHelper.Query("select GroupID,GroupName,SqlString,Remark from MemberGroup order by GroupID").Tables[0];
        }
    }
}
