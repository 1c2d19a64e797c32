using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class CardInfo
    {
        public int Add(Member.MemberModel.CardInfo model, string comboID)
        {
            throw new NotImplementedException();
        }

        public int AddCardNoList(Member.MemberModel.CardNoList model)
        {
            throw new NotImplementedException();
        }

        public string CardEndDate(string cardno)
        {
            throw new NotImplementedException();
        }

        public bool CardState(string cardNo)
        {
            throw new NotImplementedException();
        }

        public string Delete(string cardNo)
        {
            throw new NotImplementedException();
        }

        public int DeleteCardNoList(string cardno)
        {
            throw new NotImplementedException();
        }

        public bool Exists(int memberid)
        {
            throw new NotImplementedException();
        }

        public bool Exists(string cardNo)
        {
            throw new NotImplementedException();
        }

        public string ExistsCard(string cardNo)
        {
            throw new NotImplementedException();
        }

        public decimal GetBalanceMoney(string cardno)
        {
            throw new NotImplementedException();
        }

        public DataSet GetCardAndMemberInfo(string strSql)
        {
            throw new NotImplementedException();
        }

        public bool GetCardNoList(string cardno, int isPublish)
        {
            throw new NotImplementedException();
        }

        public string GetDecryptionCardNo2(string cardno)
        {
            throw new NotImplementedException();
        }

        public DataSet GetIntegral(string strWhere)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere, string joinString)
        {
            throw new NotImplementedException();
        }

        public DataSet GetMemberCardInfo(string strSql)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 得到一个会员卡实体（含持卡人姓名）
        /// </summary>
        public Member.MemberModel.CardInfo GetModel(string cardNo)
        {
            return DbHelper.GetModel<Member.MemberModel.CardInfo>("select C.*,CustomerName=M.FirstName+M.LastName from CardInfo C left join Member M on C.MemberID=M.MemberID where C.CardNo=@CardNo",
                new SqlParameter("@CardNo", cardNo));
        }

        public DataSet GetOweNickInsurance(string whereStr)
        {
            throw new NotImplementedException();
        }

        public int GetSumInMoney(string cardno)
        {
            throw new NotImplementedException();
        }

        public DataSet GetTopList()
        {
            throw new NotImplementedException();
        }

        public int InsertPointsDetail(string cardNo, int points, int pointsType)
        {
            throw new NotImplementedException();
        }

        public int InsertPointsDetail(string cardNo, string itemName, int points, int pointsType)
        {
            throw new NotImplementedException();
        }

        public int InsertPointsDetail(string cardNo, string itemName, int points, int pointsType, DataRow[] buyPakage)
        {
            throw new NotImplementedException();
        }

        public bool IsLoss(string cardNo)
        {
            throw new NotImplementedException();
        }

        public bool IsUntread(string cardNo)
        {
            throw new NotImplementedException();
        }

        public int KeepLevel_Method_quanovel(string cardNo, int newLevel)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 执行查询设置值的语句，返回值文本（无该设置时为空串）
        /// </summary>
        public string MustApplicationForm(string strSql)
        {
            object obj = DbHelper.ExecuteScalar(strSql);
            return obj == null ? string.Empty : obj.ToString().Trim();
        }

        public int ReUesCard(string cardno, bool isLoss, string why)
        {
            throw new NotImplementedException();
        }

        public int ReUseCard2(string joinCardNo, string why)
        {
            throw new NotImplementedException();
        }

        public int RecordKeepLevel_quanovel(Member.MemberModel.RecordKeepLevel keepLevelModel)
        {
            throw new NotImplementedException();
        }

        public int SetLoss(string cardno, string why)
        {
            throw new NotImplementedException();
        }

        public int SetLoss2(string joinCardNo, string why)
        {
            throw new NotImplementedException();
        }

        public int SetPause(string cardno)
        {
            throw new NotImplementedException();
        }

        public int SetToReplaceCard(string oldCardNo, string newCardNo)
        {
            throw new NotImplementedException();
        }

        public int SetToReplenishCard(string oldCardNo, string newCardNo)
        {
            throw new NotImplementedException();
        }

        public string Untread(string cardNo, string why, decimal balanceMoney, decimal balanceGiven)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.CardInfo model)
        {
            throw new NotImplementedException();
        }

        public void UpdateGroupMember(string memberID, string oldGroupID, string newGroupID)
        {
            throw new NotImplementedException();
        }

        public void UpdateIntegral(string cardNo, decimal integral)
        {
            throw new NotImplementedException();
        }

        public int UpdateKeepLevel_Setting(int flag)
        {
            throw new NotImplementedException();
        }

        public int UpdateKeepLevel_Setting(string keyWord, string value)
        {
            throw new NotImplementedException();
        }

        public int UpdateKeepLevel_flag_quanovel(string keepLevel_flag, int flag)
        {
            throw new NotImplementedException();
        }

        public void UpdateMoney(string cardNo, int money)
        {
            throw new NotImplementedException();
        }

        public DataSet getCardIfnbyMobile(string strMoblie)
        {
            throw new NotImplementedException();
        }

        public DataSet getCardInfo_quanovel()
        {
            throw new NotImplementedException();
        }

        public DataSet getExtSameCardLevel_quanovel(string cardTypeName, string cardTypeCode)
        {
            throw new NotImplementedException();
        }

        public DataSet getKeepLevel_Detail_quanovel()
        {
            throw new NotImplementedException();
        }

        public DataSet getKeepLevel_flagInfo()
        {
            throw new NotImplementedException();
        }

        public DataSet getKeepLevel_flagInfo_Insert(string cardNo, int flag)
        {
            throw new NotImplementedException();
        }

        public DataSet getKeepLevel_flagInfo_Update(string cardNo, int flag)
        {
            throw new NotImplementedException();
        }

        public DataSet getKeepLevel_parameter_quanovel()
        {
            throw new NotImplementedException();
        }

        public DataSet getKeepPoints_quanovel()
        {
            throw new NotImplementedException();
        }

        public DataSet getKeepPoints_quanovel(int cardTypeCode)
        {
            throw new NotImplementedException();
        }

        public DataSet getKeepPoints_quanovel(string cardTypeName)
        {
            throw new NotImplementedException();
        }

        public DataSet getMaxMinLevelByCardType_quanovel(string cardTypeName)
        {
            throw new NotImplementedException();
        }

        public object getMinDateFromCardInfo()
        {
            throw new NotImplementedException();
        }

        public DataSet getNew_PointsDetail_quanovel(string cardNo, DateTime statDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 取卡的当前剩余积分（积分明细的累计积分以此为基数）
        /// </summary>
        public int getPoints(string cardNo)
        {
            return Convert.ToInt32(DbHelper.ExecuteScalar("select isnull(sum(BalanceIntegral),0) from CardInfo where CardNo=@CardNo",
                new System.Data.SqlClient.SqlParameter("@CardNo", cardNo)));
        }

        public DataSet getPointsDetail(int OID)
        {
            throw new NotImplementedException();
        }

        public DataSet getPointsDetail(int OID, string startDate, string endDate)
        {
            throw new NotImplementedException();
        }
    }
}
