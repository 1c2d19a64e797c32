/*
 * Business layer for member activities. Most calls pass straight to the data-access object held in
 * a field, while list saving and invite tracking are built here. Saving copies the member rows
 * into a fresh six-column table and hands it, inside a new DataSet, to the data layer along with a
 * query that yields only the ActivityListTemporary columns. Updating either appends only the newly
 * added rows, or clears the stored list and rewrites it in full. Invite lists and invite flags use
 * SQL text assembled here, sent through one of two database helpers picked by the configured
 * connection type.
 */
using System;
using System.Data;
using System.Text;
using Member.MemberDAL;
using Member.MemberModel;
using Member.Common;

namespace Member.MemberBLL
{
    public class MemberActivity
    {
        /// <summary>
        /// Created with each instance and shared by every method that delegates to the data layer.
        /// </summary>
        MemberDAL.MemberActivity MemberActivityDAL = new MemberDAL.MemberActivity();

        /// <summary>
        /// 查询会员活动的信息
        /// </summary>
        public DataTable MemberActivitySel(int activityID)
        {
            return MemberActivityDAL.MemberActivitySel(activityID);
        }

        public DataTable MemberGroup()
        {
            return MemberActivityDAL.MemberGroup();
        }
        /// <summary>
        /// 会员活动_插入操作
        /// </summary>
        /// <param name="memberActivity"></param>
        /// <param name="memberInfoData"></param>
        public int MemberActivityInsert(MemberModel.MemberActivity memberActivity,DataTable memberInfoData)
        {
            // "where 1=0" matches no rows, so this query returns only the column layout of
            // ActivityListTemporary.
            string sqlString = "select * from ActivityListTemporary where 1=0";
            ActivityListInsert(memberInfoData, 1, sqlString);

            // Any non-positive result from the data layer is reported as 0, so callers can test
            // for a value greater than 0.
            int activityID = MemberActivityDAL.MemberActivityInsert(memberActivity);
            if (activityID > 0)
            {
                return activityID;
            }
            else
            {
                return 0;
            }

        }

        /// <summary>
        /// 活动列表插入
        /// </summary>
        /// <param name="memberInfoData"></param>
        /// <param name="sqlString"></param>
        private void ActivityListInsert(DataTable memberInfoData, int activityID, string sqlString)
        {
            // A new table is built instead of sending memberInfoData, so only these six columns
            // reach the data layer, with the given ActivityID set on every row.
            DataTable Group = new DataTable();

            System.Data.DataColumn ActivityID = new System.Data.DataColumn("ActivityID", typeof(int));
            System.Data.DataColumn CardNo = new System.Data.DataColumn("CardNo", typeof(string));
            System.Data.DataColumn MemberName = new System.Data.DataColumn("MemberName", typeof(string));
            System.Data.DataColumn Selected = new System.Data.DataColumn("Selected", typeof(bool));
            System.Data.DataColumn IsParticipate = new System.Data.DataColumn("IsParticipate", typeof(bool));
            System.Data.DataColumn MemberID = new System.Data.DataColumn("MemberID", typeof(int));

            Group.Columns.Add(ActivityID);
            Group.Columns.Add(CardNo);
            Group.Columns.Add(MemberName);
            Group.Columns.Add(Selected);
            Group.Columns.Add(IsParticipate);
            Group.Columns.Add(MemberID);

            foreach (DataRow row in memberInfoData.Rows)
            {
                // Deleted rows are skipped, because reading a field of a deleted row throws
                // DeletedRowInaccessibleException.
                if (row.RowState == DataRowState.Deleted) continue;
                DataRow newrow = Group.NewRow();
                newrow[0] = activityID;
                // Source fields are read by name, so memberInfoData must have CardNo, MemberName,
                // Selected, IsParticipate and MemberID columns or the indexer throws; the target
                // row is filled by position, in the order the columns were added.
                newrow[1] = row["CardNo"];
                newrow[2] = row["MemberName"];
                newrow[3] = row["Selected"];
                newrow[4] = row["IsParticipate"];
                newrow[5] = row["MemberID"];
                Group.Rows.Add(newrow);
            }

            DataSet DS = new DataSet();
            // Adding the table to DS sets Group.DataSet, which is what gets passed on; without
            // this step that property would be null.
            DS.Tables.Add(Group);
            MemberActivityDAL.ActivityListInsert(Group.DataSet, sqlString);
        }

        /// <summary>
        /// 会员活动_更新操作
        /// </summary>
        /// <param name="memberActivity"></param>
        /// <param name="memberInfoData"></param>
        /// <param name="Operate"></param>
        public int MemberActivityUpdate(MemberModel.MemberActivity memberActivity, DataTable memberInfoData,int Operate)
        {
            //组别（Operate =1, 在原有的基础上新增信息；Operate =2 ，操作结果与现这个页面所显示的一致）              
            if (Operate == 1)
            {
                // Mode 1 appends only the added rows. This needs memberInfoData to belong to a
                // DataSet, or the call throws.
                if (memberInfoData.DataSet.HasChanges(DataRowState.Added))
                {
                    string sqlString = "select * from ActivityListTemporary where 1=0";
                    // GetChanges returns a new table holding copies of only the Added rows, so
                    // rows already saved are not written again.
                    ActivityListInsert(memberInfoData.GetChanges(DataRowState.Added), memberActivity.ActivityID, sqlString);
                }
            }
            else
            {
                // Any Operate other than 1 clears the stored list first, so the full reinsert
                // below leaves exactly the non-deleted rows now in memberInfoData.
                MemberActivityDAL.ActivityListDel(memberActivity.ActivityID);

                string sqlString = "select * from ActivityListTemporary where 1=0";
                ActivityListInsert(memberInfoData, memberActivity.ActivityID, sqlString);
            }

            // The activity row itself is updated in every mode, after the list, and the data
            // layer's result is returned unchanged.
            return MemberActivityDAL.MemberActivityUpdate(memberActivity);

        }

        /// <summary>
        /// 删除会员活动
        /// </summary>
        /// <param name="activityID"></param>
        /// <returns></returns>
        public int MemberActivityDel(int activityID)
        {
            return MemberActivityDAL.MemberActivityDel(activityID);
        }

        /// <summary>
        /// 会员活动_邀请名单
        /// </summary>
        /// <param name="activityID"></param>
        public DataTable GetInviteList(string activityID)
        {
            StringBuilder Str = new StringBuilder();

            // IsNull turns missing call and SMS flags into false bits, so those columns never hold
            // NULL; the bracketed names become the column captions of the result.
            Str.AppendLine("Select [电话邀请]=IsNull(A.IsCall,cast(0 as bit)),[通话时间]=A.CallDate,");
            Str.AppendLine("[短信邀请]=IsNull(A.IsSms,cast(0 as bit)),[发短信时间]=A.SmsDate,B.选择, B.头像, B.会员姓名, B.会员卡号,");
            Str.AppendLine(" B.是否挂失, B.手机号码, B.手机号码2,");
            Str.AppendLine("  B.卡类型, B.卡类别, B.剩余积分, B.有效期, B.销售人员,");
            Str.AppendLine("  B.MemberID, B.所属分店, B.昵称, B.身份证, B.性别, B.生日,");
            Str.AppendLine("  B.客户类型, B.地址, B.[市/县], B.省份, B.邮编, B.联系电话,");
            Str.AppendLine("  B.电子邮件, B.传真机号, B.QQ, B.OID, B.CardNo, B.累计积分, B.累计充值,");
            Str.AppendLine("  B.余额, B.累计充值赠送, B.剩余充值赠送, B.累计消费, ");
            Str.AppendLine("  B.消费次数, B.姓,");            
            Str.AppendLine(" [电话邀请人]=A.CallMan,[短信邀请人]=A.SmsMan ");
            Str.AppendLine("from ActivityList A inner join View_MemberCardInfo B");
            Str.AppendLine("on A.MemberID=B.MemberID");
            // Convert.ToInt32 turns the ID into a number before it is concatenated, and a
            // non-numeric string throws FormatException.
            Str.AppendLine("where A.ActivityID=" + Convert.ToInt32(activityID));

            DataTable DT = new System.Data.DataTable();

            // Connection type "2" makes DbHelper3 fill DT in place; any other value replaces DT
            // with the first table of the DataSet that DbHelper returns.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(Str.ToString(), DT);
            else
                DT = DbHelper.Query(Str.ToString()).Tables[0];//Query结果数创建DataTable

            return DT;
        }
        /// <summary>
        /// 设置会员活动是否已短信邀请，电话邀请
        /// </summary>
        /// <param name="activityID"></param>
        /// <param name="isSms"></param>
        /// <param name="smsDate"></param>
        /// <param name="smsMan"></param>
        /// <param name="isCall"></param>
        /// <param name="callDate"></param>
        /// <param name="callMan"></param>
        /// <param name="memberID"></param>
        public void SetInviteState(string activityID, bool isSms, string smsDate, string smsMan, bool isCall, string callDate, string callMan, string memberID)
        {
            StringBuilder Str = new StringBuilder();
            Str.AppendLine("Update ActivityList");
            // An empty date is written as NULL, but a null date passes the empty-string check and
            // is written as ''. For example, callDate "" gives CallDate=Null, while callDate null
            // gives CallDate=''. Single quotes inside values are doubled.
            Str.AppendLine("set IsCall=" + (isCall ? "1" : "0") + ",CallDate=" +(callDate == string.Empty?"Null":"'"+ (callDate ?? string.Empty).Replace("'", "''") +"'") + ",CallMan='" + (callMan ?? string.Empty).Replace("'", "''") + "',");
            Str.AppendLine("IsSms=" + (isSms ? "1" : "0") + ",SmsDate=" + (smsDate == string.Empty ? "Null" : "'" + (smsDate ?? string.Empty).Replace("'", "''") + "'") + ",SmsMan='" + (smsMan ?? string.Empty).Replace("'", "''") + "'");
            // Only the row matching both the activity and the member is updated; both IDs are
            // converted to int first.
            Str.AppendLine("where ActivityID=" + Convert.ToInt32(activityID) + " and MemberID=" + Convert.ToInt32(memberID));

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(Str.ToString());
            else
                DbHelper.ExecuteSql(Str.ToString());
        }

        /// <summary>
        /// 会员活动-报名费统计报表
        /// </summary>
        /// <param name="sqlwhere"></param>
        /// <returns></returns>
        public DataTable GetTeachingMaterialFee(string sqlwhere)
        {
            return MemberActivityDAL.GetTeachingMaterialFee(sqlwhere);
        }

    }
}
