using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class Combo
    {
        public string AddCombo(Member.MemberModel.Combo model)
        {
            throw new NotImplementedException();
        }

        public int DelCombo(string comboId)
        {
            throw new NotImplementedException();
        }

        public DataSet GetAllCardTypeComboes(int cardtypecode)
        {
            throw new NotImplementedException();
        }

        public DataSet GetAllList()
        {
            throw new NotImplementedException();
        }

        public DataSet GetComboToSale()
        {
            throw new NotImplementedException();
        }

        public string UpdateCombo(Member.MemberModel.Combo model)
        {
            throw new NotImplementedException();
        }
    }
}
