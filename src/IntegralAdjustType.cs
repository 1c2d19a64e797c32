/*
 * Forwards reads and edits of integral adjustment types to one data-layer instance without logic
 * of its own; every result comes back unchanged.
 */
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;

namespace Member.MemberBLL
{
    //IntegralAdjustType
    public class IntegralAdjustType
    {
        private Member.MemberDAL.IntegralAdjustType IntegralAdjustTypeDAL = new Member.MemberDAL.IntegralAdjustType();

        /// <summary>
        /// 查询积分调整类型
        /// </summary>
        /// <returns></returns>
        public DataTable GetAdjustType()
        {
            return IntegralAdjustTypeDAL.GetAdjustType();
        }

        /// <summary>
        /// 添加积分调整类型
        /// </summary>
        public void AddAdjustType(ref Member.MemberModel.IntegralAdjustType integralAdjustType)
        {
            // The model is passed by ref, so if the data layer assigns a different object to the
            // parameter, the caller's variable refers to that object afterwards; callers must pass
            // an assignable variable.
            IntegralAdjustTypeDAL.AddAdjustType(ref integralAdjustType);
        }

        /// <summary>
        /// 修改积分调整类型
        /// </summary>
        /// <param name="integralAdjustType"></param>
        public string UpdateAdjustType(Member.MemberModel.IntegralAdjustType integralAdjustType)
        {
            // Update and delete return the data layer's string unchanged, and the caller reads the
            // outcome from that text.
            return IntegralAdjustTypeDAL.UpdateAdjustType(integralAdjustType);
        }

        /// <summary>
        /// 删除积分调整类型
        /// </summary>
        /// <param name="integralAdjustTypeID"></param>
        public string DeleteAdjustType(int integralAdjustTypeID)
        {
            // Deletion takes only the int key of the type, unlike update, which takes the whole
            // model.
            return IntegralAdjustTypeDAL.DeleteAdjustType(integralAdjustTypeID);
        }
    }
}
