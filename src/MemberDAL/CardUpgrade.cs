using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class CardUpgrade
    {
        /// <summary>
        /// 增加一条升降级记录，返回编号
        /// </summary>
        public int Add(Member.MemberModel.CardUpgrade model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into CardUpgrade(CardNo,CustomerName,OldLevel,NewLevel,UpgradeType,IsUpgrade,Reason,Remark,Creator,CreateDate)");
            strSql.AppendLine("values(@CardNo,@CustomerName,@OldLevel,@NewLevel,@UpgradeType,@IsUpgrade,@Reason,@Remark,@Creator,@CreateDate)");
            strSql.AppendLine("select @@IDENTITY");
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", model.CardNo),
                new SqlParameter("@CustomerName", model.CustomerName),
                new SqlParameter("@OldLevel", model.OldLevel),
                new SqlParameter("@NewLevel", model.NewLevel),
                new SqlParameter("@UpgradeType", model.UpgradeType),
                new SqlParameter("@IsUpgrade", model.IsUpgrade),
                new SqlParameter("@Reason", model.Reason),
                new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@Creator", model.Creator),
                new SqlParameter("@CreateDate", model.CreateDate) };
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

        public Member.MemberModel.CardUpgrade GetModel(int ID)
        {
            throw new NotImplementedException();
        }

        public void Update(Member.MemberModel.CardUpgrade model)
        {
            throw new NotImplementedException();
        }
    }
}
