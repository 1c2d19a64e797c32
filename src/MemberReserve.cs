/*
 * Business-layer front for member reservations: queries, insert, update, delete and the reminder
 * SMS are all passed through to one DAL instance. The one method with its own logic,
 * IsReserveIntegral, combines IsMemberReserve, GetMemberReserve and three SysSeting values. From
 * these it decides whether a card's consumption right now counts as reserved.
 */
using System;
using System.Data;
using Member.MemberModel;
using SysManage.BLL;

namespace Member.MemberBLL
{
    /// <summary>
	/// 会员预约
	/// </summary>
    public class MemberReserve
    {
        /// <summary>
        /// Shared by every method; IsReserveIntegral reaches it through IsMemberReserve and
        /// GetMemberReserve.
        /// </summary>
        private Member.MemberDAL.MemberReserve dal = new Member.MemberDAL.MemberReserve();

        #region MemberReserve
        /// <summary>
        /// 查询预约
        /// </summary>
        /// <returns>查询结果列表</returns>
        public System.Data.DataTable ReserveSel(int reserveID)
        {
            return dal.ReserveSel(reserveID);
        }

        /// <summary>
        /// 查询未预约
        /// </summary>
        /// <returns>查询结果列表</returns>
        public System.Data.DataTable ReserveUndoSel()
        {
            return dal.ReserveUndoSel();
        }

        /// <summary>
        /// 预约登记
        /// </summary>
        /// <returns>新增记录编号</returns>
        public int ReserveInsert(Member.MemberModel.MemberReserve memberReserve)
        {
            return dal.ReserveInsert(memberReserve);
        }

        /// <summary>
        /// 查询预约项目（动态生成）
        /// </summary>
        /// <returns>查询结果列表</returns>
        public DataTable ReserveItem()
        {
            return dal.ReserveItem();
        }

        /// <summary>
        /// 预约结果修改
        /// </summary>
        /// <returns>更新记录数</returns>
        public int ReserveUpdate(Member.MemberModel.MemberReserve memberReserve)
        {
            return dal.ReserveUpdate(memberReserve);
        }

        /// <summary>
        /// 预约删除
        /// </summary>
        /// <returns>删除记录数</returns>
        public int ReserveDelete(int reserveID)
        {
            return dal.ReserveDelete(reserveID);
        }
        #endregion

        public bool IsReserve(string cardNo)
        {
            return dal.IsReserve(cardNo);
        }

        /// <summary>
        /// 发送提醒短信
        /// </summary>
        /// <param name="modelName">短信模版</param>
        /// <param name="memberID">会员编号</param>
        /// <param name="actualDate">预约时间</param>
        /// <param name="reserveID">预约id</param>
        public void RemindReserve(string modelName, string memberID, string actualDate, string reserveID)
        {
            // All four values are passed as strings exactly as given.
            dal.RemindReserve(modelName, memberID, actualDate, reserveID);
        }

        /// <summary>
        /// 判断会员是否预约过
        /// </summary>
        /// <param name="cardNo">会员卡号</param>
        public bool IsMemberReserve(string cardNo)
        {
          // This DAL result is the first gate of IsReserveIntegral.
          return  dal.IsMemberReserve(cardNo);
        }

        /// <summary>
        /// 查询会员预约前面三条
        /// </summary>
        public DataSet GetMemberReserve(string cardno)
        {
            return dal.GetMemberReserve(cardno);
        }

        /// <summary>
        /// 是否预约积分
        /// </summary>
        public bool IsReserveIntegral(string cardno)
        {
            // A new settings object is made on every call, and each setting is read by its key.
            SysSeting sysSetingBLL = new SysSeting();
            string accordingToReserve = string.Empty;//是否预约消费1：是
            string printVoucherInMApplication = string.Empty;//预约后是否需要凭该表单在收银消费时打印预约券
            string reserveIntegral = string.Empty;//实际预约积分比率
            string timeDifference = string.Empty;//实际预约和消费时间的差距
            bool isReserve = false;
            // True only when the member has a reservation, AccordingToReserve and
            // PrintVoucherInMApplication are both "1", and the first reservation row is close
            // enough to now. Every other path returns false.
            if (IsMemberReserve(cardno))
            {
                accordingToReserve = sysSetingBLL.GetSetingValue("AccordingToReserve");
                if (accordingToReserve == "1")
                {
                    printVoucherInMApplication = sysSetingBLL.GetSetingValue("PrintVoucherInMApplication");
                    if (printVoucherInMApplication == "1")
                    {
                        reserveIntegral = sysSetingBLL.GetSetingValue("ReserveIntegral");
                        timeDifference = sysSetingBLL.GetSetingValue("TimeDifference");
                        // Only the first row of the first table is used, so which reservation is
                        // checked depends on the order the DAL returns.
                        DataTable dataReserveData = GetMemberReserve(cardno).Tables[0];
                        if (dataReserveData.Rows.Count > 0)
                        {
                            string reserveTime = dataReserveData.Rows[0]["ReserveTime"].ToString().Trim();
                            // Both differences must be below TimeDifference, so the reservation
                            // time lies strictly within that span before or after now. With
                            // "02:00:00", a reservation 90 minutes ago passes and one 150 minutes
                            // ago fails. A TimeDifference or ReserveTime that won't parse throws.
                            if ((Convert.ToDateTime(reserveTime) - DateTime.Now) < TimeSpan.Parse(timeDifference)
                                && (DateTime.Now - Convert.ToDateTime(reserveTime)) < TimeSpan.Parse(timeDifference))
                            {
                                return isReserve=true;
                            }
                            else
                            {
                                return isReserve=false;
                            }
                        }
                        else
                        {
                            return isReserve=false;
                        }
                    }
                }
            }
            return isReserve;
        }
    }	
}
