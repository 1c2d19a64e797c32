using System.Data;
using System.Collections;


namespace Member.MemberBLL
{
    /// <summary>
    /// 会员批量赠送服务器端业务逻辑类
    /// </summary>
    public class BatchPresent
    {
        /// <summary>
        /// 会员批量赠送服务器端数据库访问对象固定属性
        /// </summary>
        Member.MemberDAL.BatchPresent dal = new Member.MemberDAL.BatchPresent();

        /// <summary>
        /// 构造函数
        /// </summary>
        public BatchPresent()
        { }


        /// <summary>
        /// 添加会员批量赠送
        /// </summary>
        /// <param name="model">会员批量赠送模型</param>
        /// <param name="CardNoList">会员卡列表</param>
        /// <returns>返回唯一标识字符串</returns>
        public string AddBatchPresent(Member.MemberModel.BatchPresent model,ArrayList CardNoList)
        {
            // Passes the model and card list straight to the data layer and returns its identifier
            // string unchanged.
            return dal.AddBatchPresent(model, CardNoList);
        }

        /// <summary>
        /// 根据查询条件查出会员批量赠送列表
        /// </summary>
        /// <param name="Sqlwhere">用于过滤记录的sql条件</param>
        /// <returns>包含批量赠送记录的DataSet</returns>
        public DataSet GetBatchPresentList(string Sqlwhere)
        {
            // Sqlwhere reaches the data layer as raw SQL text, so callers must supply a condition
            // that is already valid SQL.
            return dal.GetBatchPresentList(Sqlwhere);
        }

        /// <summary>
        /// 获取批量赠送明细信息
        /// </summary>
        /// <param name="id">批量赠送ID</param>
        /// <param name="giventype">赠送类型</param>
        /// <returns>包含批量赠送明细的DataSet</returns>
        public DataSet GetBatchPresentDetail(int id,string giventype)
        {
            // id and giventype are handed on together, unchanged, to select the detail rows.
            return dal.GetBatchPresentDetail(id, giventype);
        }

    }
}
