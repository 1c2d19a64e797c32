/*
 * Deletes one card cost-fee record by ID, returning an empty string on success or a message when
 * nothing was deleted.
 */
using System;
using System.Data.SqlClient;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员卡工本费
    /// </summary>
    public class NickInsurance
    {
        /// <summary>
        /// 删除一条工本费记录；成功返回空串，无该记录时返回提示
        /// </summary>
        public string Delete(string id)
        {
            return DbHelper.ExecuteSql("delete from NickInsurance where ID=@ID", new SqlParameter("@ID", id)) > 0 ? string.Empty : "该工本费记录不存在";
        }
    }
}
