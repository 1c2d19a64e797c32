using System.Collections.Generic;
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;

namespace Member.MemberBLL
{
    /// <summary>
    ///     套餐项目 BLL组件
    /// </summary>
    public class ComboService
    {
        /// <summary>
        /// Forwards each call to the DAL. Nothing is cached or validated here.
        /// </summary>
        private Member.MemberDAL.ComboService dal = new Member.MemberDAL.ComboService();

        /// <summary>
        ///     根据套餐ID查询服务项目
        /// </summary>
        /// <param name="comboId"></param>
        /// <returns></returns>
        public DataSet GetSelItemByComboID(string comboId)
        {
            return dal.GetSelItemByComboID(comboId);
        }

        /// <summary>
        ///     根据套餐ID删除相关服务项目
        /// </summary>
        /// <param name="comboId"></param>
        /// <returns></returns>
        public int DelServiceItems(string comboId)
        {
            // Removes every service item of the combo in one call, not a single item.
            return dal.DelServiceItems(comboId);
        }

        /// <summary>
        ///    添加服务项目
        /// </summary>
        /// <param name="serviceItemList"></param>
        public void AddComboSerbice(List<Member.MemberModel.ComboService> serviceItemList)
        {
            // The whole list goes to the DAL in one call. An empty list is passed through as is.
            dal.AddComboService(serviceItemList);
        }

        /// <summary>
        /// 根据套餐ID查询项目
        /// </summary>
        /// <param name="comboId"></param>
        /// <returns></returns>
        public DataSet GetServiceItems(string comboId)
        {
            // Kept separate from GetSelItemByComboID: both take a combo ID but run different DAL
            // queries.
            return dal.GetServiceItems(comboId);
        }
    }
}
