/*
 * Member lookups and password handling for the business layer. Most queries go to a new data-layer
 * MemberInfo on each call. One overload queries View_MemberCardInfo directly through the helper
 * that CommonFunction.DataBaseConnectionType selects. Password checks and updates both run the
 * input through PassCards.EncryptString and Trim, so a value written by UpdateMemberPwd matches in
 * IsPass when the same password is entered.
 */
using System;
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;
using System.Data.SqlClient;
using Member.Common;

namespace Member.MemberBLL
{
    /// <summary>
    ///会员信息BLL组件
    /// </summary>
    public class MemberInfo
    {
        /// <summary>
        /// 查询会员信息
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="operate"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public DataTable MemberInfoSel(string procedureName, int operate, string parameter)
        {
            // The table argument is fixed to "Member"; procedureName, operate and parameter go
            // through unchanged.
            return new Member.MemberDAL.MemberInfo().MemberInfoSel(procedureName, "Member", operate, parameter);
        }

        /// <summary>
        /// 查询会员信息，addmember
        /// </summary>
        /// <returns></returns>
        public DataTable MemberInfoSel(string parameter)
        {
            // parameter is appended right after the view name, so it must be a whole clause such
            // as a WHERE, or empty. Every row starts with Selected true and IsParticipate false,
            // and the card number appears twice, as CardNo and LongCardNo.
            string sqlstr = "Select MemberID,[头像] as Photo,[会员姓名] as MemberName,[会员卡号] as CardNo,[手机号码] as Mobile,Selected=cast(1 as bit),[会员卡号] as LongCardNo,IsParticipate=cast(0 as bit) from View_MemberCardInfo "+parameter;
            DataTable dt = new DataTable();

            // DbHelper3 fills the existing table, while DbHelper returns a DataSet whose first
            // table replaces it.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstr, dt);
            else
                dt = DbHelper.Query(sqlstr).Tables[0];
            return dt ;
        }
        /// <summary>
        /// 查询未参与活动的会员信息，addmember
        /// </summary>
        /// <returns></returns>
        public DataTable MemberInfoSel(int activityID)
        {
           
            Member.MemberDAL.MemberInfo memberInfoDAL = new Member.MemberDAL.MemberInfo();
            return memberInfoDAL.MemberInfoSel(activityID);
        }

       public bool IsPass(string MemBerID,string password)
       {
         Member.MemberDAL.MemberInfo dal=new  Member.MemberDAL.MemberInfo();
             PassCards  p = new PassCards();
          string pass= dal.GetMenberPwd(MemBerID);
          // The encrypted, trimmed input is compared exactly with the stored value, so a stored
          // value with trailing spaces gives false.
          if (p.EncryptString(password).Trim() == pass)
          {
              return true;
          }
          else
          {
              return false;
          }
         
       }

        /// <summary>
       /// 会员修改密码
       /// </summary>
       /// <param name="password"></param>
       /// <param name="memberid"></param>
       /// <returns></returns>
       public int UpdateMemberPwd(string password, string memberid) 
        {
            PassCards pc = new PassCards();
            Member.MemberDAL.MemberInfo miDAL = new Member.MemberDAL.MemberInfo() ;

               // Encryption and trimming must match IsPass exactly, otherwise later password
               // checks would fail.
               password=pc.EncryptString(password).Trim();
            return miDAL.UpdateMemberPwd(password,memberid) ; 
        }
    }
}
