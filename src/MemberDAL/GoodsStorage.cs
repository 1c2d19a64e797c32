using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class GoodsStorage
    {
        public string AddGoodsStorage(Member.MemberModel.GoodsStorage model)
        {
            throw new NotImplementedException();
        }

        public int CancelGoodsStorage(string id, DateTime endTime)
        {
            throw new NotImplementedException();
        }

        public bool CertificateNoCheck(string no)
        {
            throw new NotImplementedException();
        }

        public DataSet GetAllStorage(string strWhere)
        {
            throw new NotImplementedException();
        }
    }
}
