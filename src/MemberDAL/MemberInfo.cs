using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class MemberInfo
    {
        public string GetMenberPwd(string memBerID)
        {
            throw new NotImplementedException();
        }

        public DataTable MemberInfoSel(int activityID)
        {
            throw new NotImplementedException();
        }

        public DataTable MemberInfoSel(string procedureName, string strSql, int operate, string parameter)
        {
            throw new NotImplementedException();
        }

        public int UpdateMemberPwd(string password, string memberid)
        {
            throw new NotImplementedException();
        }
    }
}
