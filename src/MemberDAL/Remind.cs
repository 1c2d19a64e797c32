using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Member.MemberDAL
{
    public class Remind
    {
        public DataTable AfterReturn()
        {
            throw new NotImplementedException();
        }

        public int AlterAnnualDate(string memberID, DateTime annualDate)
        {
            throw new NotImplementedException();
        }

        public int AlterCarInsureOverdue(string memberID, DateTime carInsureOverdue)
        {
            throw new NotImplementedException();
        }

        public int AlterNextMaintenanceDate(string memberID, DateTime nextMaintenanceDate, decimal nextMaintenance, object lastMaintenanceDate1, object lastMaintenance1, object lastMaintenanceDate2, object lastMaintenance2, object lastMaintenanceDate3, object lastMaintenance3)
        {
            throw new NotImplementedException();
        }

        public DataTable Attendance()
        {
            throw new NotImplementedException();
        }

        public DataTable BirthDayRemindSel()
        {
            throw new NotImplementedException();
        }

        public DataSet CarMaturity(string cardNo)
        {
            throw new NotImplementedException();
        }

        public DataTable DateOfPayment()
        {
            throw new NotImplementedException();
        }

        public int DelRemindedRecord(string model, string memberID)
        {
            throw new NotImplementedException();
        }

        public DataTable DrivingLicenseAnnualDate()
        {
            throw new NotImplementedException();
        }

        public DataTable DueGuaranteeSlip()
        {
            throw new NotImplementedException();
        }

        public DataTable DueWarranty()
        {
            throw new NotImplementedException();
        }

        public DataTable FirstMaintenance()
        {
            throw new NotImplementedException();
        }

        public DataTable GetCarInfo()
        {
            throw new NotImplementedException();
        }

        public DataSet GetMemberReserveAndOpinionByRemind(string model, string memberID, string actualDate)
        {
            throw new NotImplementedException();
        }

        public string GetSMSContent(string smsID)
        {
            throw new NotImplementedException();
        }

        public DataTable GivenRemindSel()
        {
            throw new NotImplementedException();
        }

        public DataTable IntegralLimitDate()
        {
            throw new NotImplementedException();
        }

        public DataTable ReserveRemindSel()
        {
            throw new NotImplementedException();
        }

        public DataTable SalesReturn()
        {
            throw new NotImplementedException();
        }

        public int SetRemindedRecord(string model, string memberID, string isAutomatic, string actualDate, bool isCall, bool isSms, string callDate, string smsDate, string callDate2, string callDate3, string carID)
        {
            throw new NotImplementedException();
        }

        public int SetRemindedRecord(string model, string memberID, string isAutomatic, string code, string actualDate)
        {
            throw new NotImplementedException();
        }

        public DataTable VehicleSpection()
        {
            throw new NotImplementedException();
        }

        public DataTable VisitbackDate()
        {
            throw new NotImplementedException();
        }
    }
}
