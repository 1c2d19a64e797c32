using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class CardIntegralAdjust
    {
        /// <summary>
        /// 增加一条积分调整记录，编号取 fn_GetMaxNum6，返回编号
        /// </summary>
        public int Add(Member.MemberModel.CardIntegralAdjust model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @ID int");
            strSql.AppendLine("set @ID=dbo.fn_GetMaxNum6('CardIntegralAdjust',@OID)");
            strSql.AppendLine("insert into CardIntegralAdjust(ID,CardNo,Integral,AdjustType,Reason,CreateDate,CreatorId,Remark,OID)");
            strSql.AppendLine("values(@ID,@CardNo,@Integral,@AdjustType,@Reason,@CreateDate,@CreatorId,@Remark,@OID)");
            strSql.AppendLine("select @ID");
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", model.CardNo),
                new SqlParameter("@Integral", model.Integral),
                new SqlParameter("@AdjustType", model.AdjustType),
                new SqlParameter("@Reason", model.Reason),
                new SqlParameter("@CreateDate", model.CreateDate),
                new SqlParameter("@CreatorId", model.CreatorId),
                new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@OID", model.OID == 0 ? CommonFunction.OrgID : model.OID) };
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), parameters));
        }

        public void Delete(int ID)
        {
            throw new NotImplementedException();
        }

        public DataSet GetList(string strWhere)
        {
            throw new NotImplementedException();
        }

        public Member.MemberModel.CardIntegralAdjust GetModel(int ID)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.CardIntegralAdjust model)
        {
            throw new NotImplementedException();
        }
    }
}
