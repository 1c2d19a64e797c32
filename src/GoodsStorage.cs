/*
 * Thin business layer over MemberDAL.GoodsStorage. Listing, adding, cancelling and
 * certificate-number checks all go straight to one data-layer instance.
 */
using System;
using System.Data;
using Member.MemberModel;

namespace Member.MemberBLL
{
    public class GoodsStorage
    {
        private MemberDAL.GoodsStorage dal = new Member.MemberDAL.GoodsStorage();

        public DataSet GetAllGoodsStorage()
        {
            // Same as GetGoodsStorage called with an empty filter string.
            return dal.GetAllStorage("");
        }
        public DataSet GetGoodsStorage(string strWhere)
        {
            return dal.GetAllStorage(strWhere);
        }
        public string AddGoodsStorage(MemberModel.GoodsStorage model)
        {
            return dal.AddGoodsStorage(model);
        }
        public int CancelGoodsStorage(string id, DateTime endTime)
        {
            return dal.CancelGoodsStorage(id, endTime);
        }
        public bool CertificateNoCheck(string No)
        {
            return dal.CertificateNoCheck(No);
        }
    }
}
