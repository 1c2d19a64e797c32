/*
 * Passes integral clearing requests to one data-layer instance. These cover listing clear records,
 * reading the backup rows of one record, running a clear up to an end date, and rolling a clear
 * back. Each method returns the data layer's result unchanged.
 */
using System.Data;
using System;
using Member.MemberDAL;

namespace Member.MemberBLL
{
    /// <summary>
    /// 积分清零记录BLL组件
    /// </summary>
    public class IntegralClearedRecord
    {
        private Member.MemberDAL.IntegralClearedRecord IntegralClearedRecordDAL = new Member.MemberDAL.IntegralClearedRecord();

        /// <summary>
        /// 查询规定积分过期周期内的积分清零记录
        /// </summary>
        /// <returns></returns>
        public DataTable GetIntegralClearedRecordList()
        {
            return IntegralClearedRecordDAL.GetIntegralClearedRecordList();
        }

        /// <summary> 
        /// 查询积分清零记录的积分清零备份记录
        /// </summary>
        /// <returns></returns>
        public DataTable GetIntegralClearedBackupList(string integralClearedRecordID)
        {
            // The record ID is taken as a string and passed through to select that record's backup
            // rows.
            return IntegralClearedRecordDAL.GetIntegralClearedBackupList(integralClearedRecordID);
        }

        /// <summary>
        /// 积分清零
        /// </summary>
        /// <returns></returns>
        public string IntegralCleared(string id, DateTime endDate)
        {
            // id and endDate are passed as given. The string result of clearing, like that of
            // rollback, is returned unchanged for the caller to interpret.
            return IntegralClearedRecordDAL.IntegralCleared(id, endDate);
        }

        /// <summary>
        /// 积分清零回滚
        /// </summary>
        /// <returns></returns>
        public string IntegralClearedRollback(string id)
        {
            return IntegralClearedRecordDAL.IntegralClearedRollback(id);
        }
    }
}
