using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class NickInsurance
    {
        public string Delete(string id)
        {
            throw new NotImplementedException();
        }
    }
}
