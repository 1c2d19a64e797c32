/*
 * Business layer for test-drive records, forwarding each call to one MemberDAL.TestDrive instance.
 * Only the list form of Update adds logic: it saves several records in turn and collects the data
 * layer's results.
 */
using System.Data;
using System.Collections.Generic;
using Member.MemberModel;

namespace Member.MemberBLL
{
    /// <summary>
    /// 试驾业务逻辑
    /// </summary>
    public class TestDrive
    {
        private readonly MemberDAL.TestDrive dal = new Member.MemberDAL.TestDrive();

        public TestDrive()
        { ;}
        #region 对外业务接口

        /// <summary>
        /// 判断是否已存在该试驾卡
        /// </summary>
        public bool Exists(string TestDriveCardNo)
        {
            return dal.Exists(TestDriveCardNo);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public string Add(Member.MemberModel.TestDrive model)
        {
            return dal.Add(model);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public string Update(MemberModel.TestDrive model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// Models whose CardNo is an empty string are skipped; a null CardNo is not. Results are
        /// added in list order. For three models with a blank middle one, the returned list has two
        /// entries, for the first and third, so positions no longer match the input.
        /// </summary>
        public System.Collections.ArrayList Update(List<MemberModel.TestDrive> modelList)
        {
            System.Collections.ArrayList arrTestDriveCardNo = new System.Collections.ArrayList();
            for (int i = 0; i < modelList.Count; i++)
            {
                if (modelList[i].CardNo != string.Empty)
                    arrTestDriveCardNo.Add(dal.Update(modelList[i]));
            }
            return arrTestDriveCardNo;
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int memberID)
        {

            // Delete takes a member id, while Exists and GetModel take a test-drive card number.
            dal.Delete(memberID);
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public MemberModel.TestDrive GetModel(string TestDriveCardNo)
        {
            return dal.GetModel(TestDriveCardNo);
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }

        #endregion
    }
}
