using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class IntegralAdjustType
    {
        public void AddAdjustType(ref Member.MemberModel.IntegralAdjustType integralAdjustType)
        {
            throw new NotImplementedException();
        }

        public string DeleteAdjustType(int integralAdjustTypeID)
        {
            throw new NotImplementedException();
        }

        public DataTable GetAdjustType()
        {
            throw new NotImplementedException();
        }

        public string UpdateAdjustType(Member.MemberModel.IntegralAdjustType integralAdjustType)
        {
            throw new NotImplementedException();
        }
    }
}
