/*
 * Forwards combo package queries and edits to one data-layer Combo instance and adds no logic of
 * its own. Listing all combos, listing combos for sale, listing by card type, and adding, updating
 * and deleting each map to one data-layer call, and the result comes back unchanged.
 */
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;

namespace Member.MemberBLL
{
    /// <summary>
    ///套餐基本信息BLL组件
    /// </summary>
    public class Combo
    {
        private Member.MemberDAL.Combo dal = new Member.MemberDAL.Combo();

        /// <summary>
        /// 查询所有的套餐
        /// </summary>
        /// <returns></returns>
        public DataSet GetAllComboes()
        {
            return dal.GetAllList();
        }

        public DataSet GetComboToSale()
        {
            return dal.GetComboToSale();
        }

        /// <summary>
        /// 删除套餐
        /// </summary>
        /// <param name="comboId"></param>
        /// <returns></returns>
        public int DelCombo(string comboId)
        {
            // The int from the data layer is returned as is; what it counts is decided there.
            return dal.DelCombo(comboId);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public string AddCombo(Member.MemberModel.Combo model)
        {
            // Add and update both return the data layer's string unchanged, and the caller reads
            // the outcome from it.
            return dal.AddCombo(model);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public string UpdateCombo(Member.MemberModel.Combo model)
        {
            return dal.UpdateCombo(model);
        }

        /// <summary>
        /// 查询出相应会员卡类型的所有套餐
        /// </summary>
        /// <param name="cardtypecode"></param>
        /// <returns></returns>
        public DataSet GetAllCardTypeComboes(int cardtypecode)
        {
            return dal.GetAllCardTypeComboes(cardtypecode);
        }
    }
}
