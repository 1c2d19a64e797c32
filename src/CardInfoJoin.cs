/*
 * Pass-through business class for card merge links. Every method forwards to one data-layer
 * instance, and a link is identified by its pair of main card and joined card.
 */
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;
namespace Member.MemberBLL
{
	/// <summary>
	/// CardInfoJoin(会员卡的合并关系表)
	/// </summary>
	public class CardInfoJoin
	{	

		private readonly Member.MemberDAL.CardInfoJoin dal=new Member.MemberDAL.CardInfoJoin();
		public CardInfoJoin()
		{}
		
		#region  BasicMethod
		public void  Add(Member.MemberModel.CardInfoJoin model)
		{
			dal.Add( model);
		}

		public void  Update(Member.MemberModel.CardInfoJoin model)
		{
			dal.Update(model);
		}

		public void  Delete(string MainCard,string JoinCard)
		{
			
			dal.Delete(MainCard,JoinCard);
		}
		public Member.MemberModel.CardInfoJoin GetModel(string MainCard,string JoinCard)
		{	
			return dal.GetModel(MainCard,JoinCard);
		}
		public DataSet GetList(string strWhere)
		{
			return dal.GetList(strWhere);
		}
		public DataSet GetAllList()
		{
			// GetAllList is GetList with an empty filter string; how that string is applied is
			// left to the data layer.
			return GetList("");
		}
	
		#endregion  BasicMethod
	}
}
