using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class MemberOpinion
    {
        public int MemberOpinionDel(string opinionID)
        {
            throw new NotImplementedException();
        }

        public string MemberOpinionInsert(Member.MemberModel.MemberOpinion memberOpinion)
        {
            throw new NotImplementedException();
        }

        public DataTable MemberOpinionSel(int operate, int opinionID)
        {
            throw new NotImplementedException();
        }

        public DataTable MemberOpinionSel(string strWhere)
        {
            throw new NotImplementedException();
        }

        public int MemberOpinionUpdate(Member.MemberModel.MemberOpinion memberOpinion)
        {
            throw new NotImplementedException();
        }

        public DataTable OpinionTypeSel()
        {
            throw new NotImplementedException();
        }
    }
}
