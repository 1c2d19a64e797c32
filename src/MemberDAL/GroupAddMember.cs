/*
 * Maintains the member-to-group link table and the do-not-disturb member table. Single-row methods
 * take ids or a model. The DataSet methods run one parameterised statement per row of the first
 * table through EachRow, reading parameter values from columns of the same names.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员组成员与拒访会员
    /// </summary>
    public class GroupAddMember
    {
        /// <summary>
        /// 最大的记录编号
        /// </summary>
        public int GetMaxId()
        {
            // isnull gives 0 when the table is empty.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select isnull(max(ID),0) from GroupAddMember"));
        }

        /// <summary>
        /// 该会员是否已在组中
        /// </summary>
        public bool Exists(int groupID, int memberID)
        {
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1) from GroupAddMember where GroupID=@GroupID and MemberID=@MemberID",
                new SqlParameter("@GroupID", groupID), new SqlParameter("@MemberID", memberID))) > 0;
        }

        /// <summary>
        /// 增加一条数据，返回编号
        /// </summary>
        public int Add(Member.MemberModel.GroupAddMember model)
        {
            // The insert and the identity select run in one batch, and the identity is returned as
            // an int. No Exists check is made here.
            return Convert.ToInt32(DbHelper.ExecuteScalar("insert into GroupAddMember(GroupID,MemberID) values(@GroupID,@MemberID) select @@IDENTITY",
                new SqlParameter("@GroupID", model.GroupID), new SqlParameter("@MemberID", model.MemberID)));
        }

        /// <summary>
        /// 对数据集第一个表的每一行执行 sql，参数取该行的同名列
        /// </summary>
        private static void EachRow(DataSet ds, string sql, params string[] columns)
        {
            // Only Tables[0] is used, and an empty table runs nothing.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                SqlParameter[] parameters = new SqlParameter[columns.Length];
                for (int i = 0; i < columns.Length; i++)
                    parameters[i] = new SqlParameter("@" + columns[i], row[columns[i]]);
                // Each row is executed as a separate ExecuteSql call.
                DbHelper.ExecuteSql(sql, parameters);
            }
        }

        /// <summary>
        /// 把数据集中的会员（GroupID、MemberID）加入组
        /// </summary>
        public void AddDataSet(DataSet ds)
        {
            // Each row needs GroupID and MemberID columns, and no Exists check is made per row.
            EachRow(ds, "insert into GroupAddMember(GroupID,MemberID) values(@GroupID,@MemberID)", "GroupID", "MemberID");
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.GroupAddMember model)
        {
            // The row is found by ID, so this call can move the link to another group or member.
            DbHelper.ExecuteSql("update GroupAddMember set GroupID=@GroupID,MemberID=@MemberID where ID=@ID",
                new SqlParameter("@ID", model.ID), new SqlParameter("@GroupID", model.GroupID), new SqlParameter("@MemberID", model.MemberID));
        }

        /// <summary>
        /// 把会员移出组
        /// </summary>
        public void Delete(int groupID, int memberID)
        {
            DbHelper.ExecuteSql("delete from GroupAddMember where GroupID=@GroupID and MemberID=@MemberID",
                new SqlParameter("@GroupID", groupID), new SqlParameter("@MemberID", memberID));
        }

        /// <summary>
        /// 把数据集中的会员（GroupID、MemberID）移出组
        /// </summary>
        public void DeleteDataSet(DataSet ds)
        {
            EachRow(ds, "delete from GroupAddMember where GroupID=@GroupID and MemberID=@MemberID", "GroupID", "MemberID");
        }

        /// <summary>
        /// 该会员的一条组成员记录
        /// </summary>
        public Member.MemberModel.GroupAddMember GetModel(int memberID)
        {
            // A member may belong to several groups, and top 1 without an order returns one of
            // them.
            return DbHelper.GetModel<Member.MemberModel.GroupAddMember>("select top 1 * from GroupAddMember where MemberID=@MemberID", new SqlParameter("@MemberID", memberID));
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return DbHelper.Query("select * from GroupAddMember" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 增加拒访会员（MemberID、BeginDate、EndDate）
        /// </summary>
        public void AddNotDisturbMember(DataSet ds)
        {
            // Each row needs MemberID, BeginDate and EndDate columns.
            EachRow(ds, "insert into NotDisturbMember(MemberID,BeginDate,EndDate) values(@MemberID,@BeginDate,@EndDate)", "MemberID", "BeginDate", "EndDate");
        }

        /// <summary>
        /// 拒访会员列表
        /// </summary>
        public DataSet GetNotDisturbList(string strWhere)
        {
            return DbHelper.Query("select * from NotDisturbMember" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 取消数据集中会员（MemberID）的拒访
        /// </summary>
        public void DeleteNotDisturb(DataSet ds)
        {
            // Removes every do-not-disturb row of each listed member, whatever its dates.
            EachRow(ds, "delete from NotDisturbMember where MemberID=@MemberID", "MemberID");
        }
    }
}
