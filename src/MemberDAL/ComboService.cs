using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class ComboService
    {
        public void AddComboService(List<Member.MemberModel.ComboService> serviceItemList)
        {
            throw new NotImplementedException();
        }

        public int DelServiceItems(string comboId)
        {
            throw new NotImplementedException();
        }

        public DataSet GetSelItemByComboID(string comboId)
        {
            throw new NotImplementedException();
        }

        public DataSet GetServiceItems(string comboId)
        {
            throw new NotImplementedException();
        }
    }
}
