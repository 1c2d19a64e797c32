using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class ServiceItem
    {
        public int Add(Member.MemberModel.ServiceItem model)
        {
            throw new NotImplementedException();
        }

        public void Delete(string itemCode)
        {
            throw new NotImplementedException();
        }

        public bool ExistItemCode(string sqlstr)
        {
            throw new NotImplementedException();
        }

        public DataSet GetConsumeItemDiscount(string cardTypeCode, string consumeItemCode)
        {
            throw new NotImplementedException();
        }

        public DataSet GetConsumeServiceItems()
        {
            throw new NotImplementedException();
        }

        public DataSet GetConsumeServiceItems(int flag, string sqlStrName)
        {
            throw new NotImplementedException();
        }

        public DataSet GetItemTypeOnly(int flagN)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList()
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public DataSet GetListCardServiceTimes(string cardno)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.ServiceItem GetModel(string itemCode)
        {
            throw new NotImplementedException();
        }

        public DataSet GetServiceItemType(string sqlwhere)
        {
            throw new NotImplementedException();
        }

        public bool ServiceItemTypeExsit(string items)
        {
            throw new NotImplementedException();
        }

        public int SetviceItemTypeAdd(Member.MemberModel.SysDictionary model)
        {
            throw new NotImplementedException();
        }

        public int SetviceItemTypeDelete(string items)
        {
            throw new NotImplementedException();
        }

        public int SetviceItemTypeUpdate(Member.MemberModel.SysDictionary model, string item)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.ServiceItem model)
        {
            throw new NotImplementedException();
        }
    }
}
