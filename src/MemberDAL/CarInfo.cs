using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class CarInfo
    {
        public string AddCarInfo(Member.MemberModel.CarInfo carInfoModel)
        {
            throw new NotImplementedException();
        }

        public string DelCarInfo(string carID)
        {
            throw new NotImplementedException();
        }

        public DataTable GetCarInfoByMemberID(int memberID)
        {
            throw new NotImplementedException();
        }

        public DataTable GetInsureType(string strSql)
        {
            throw new NotImplementedException();
        }

        public bool IsExistCarNo(string whereString)
        {
            throw new NotImplementedException();
        }

        public bool IsExistCarVinNo(string whereString)
        {
            throw new NotImplementedException();
        }

        public string UpdateCarInfo(Member.MemberModel.CarInfo carInfoModel)
        {
            throw new NotImplementedException();
        }

        public DataTable getGetCarInfoByMemberID(int memberID)
        {
            throw new NotImplementedException();
        }
    }
}
