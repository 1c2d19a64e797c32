using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class MemberReserve
    {
        public DataSet GetMemberReserve(string cardno)
        {
            throw new NotImplementedException();
        }

        public bool IsMemberReserve(string cardNo)
        {
            throw new NotImplementedException();
        }

        public bool IsReserve(string cardNo)
        {
            throw new NotImplementedException();
        }

        public void RemindReserve(string modelName, string memberID, string actualDate, string reserveID)
        {
            throw new NotImplementedException();
        }

        public int ReserveDelete(int reserveID)
        {
            throw new NotImplementedException();
        }

        public int ReserveInsert(Member.MemberModel.MemberReserve memberReserve)
        {
            throw new NotImplementedException();
        }

        public DataTable ReserveItem()
        {
            throw new NotImplementedException();
        }

        public DataTable ReserveSel(int reserveID)
        {
            throw new NotImplementedException();
        }

        public DataTable ReserveUndoSel()
        {
            throw new NotImplementedException();
        }

        public int ReserveUpdate(Member.MemberModel.MemberReserve memberReserve)
        {
            throw new NotImplementedException();
        }
    }
}
