using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	///  배틀 참여자(나, 그 외)의 정보를 담는 클래스
	/// </summary>
	public class UserGameInfo 
	{
		/// <summary>
		/// 머지된 덱 정보
		/// </summary>
		public SelfInfo.CharDeck	_charDeck;
		
		/// <summary>
		/// 레이드에서 사용되는 정보
		/// </summary>
		public SelfInfo.MasterData  _masterData;
		
		/// <summary>
		/// 대표 유닛 아이디
		/// </summary>
		public int					_faceCharID;
		
		/// <summary>
		/// 유저 레벨
		/// </summary>
		public int					_lv;
		
		/// <summary>
		/// 유저 닉네임
		/// </summary>
		public string				_nick;
		
		public List<int> _teamEffectID;

		public UserGameInfo()
		{
			
		}
		
		
		
		/// <summary>
		/// teamEffectID is kept as the same list instance, so later changes by the caller show
		/// here. The friend handler passes null for masterData.
		/// </summary>
		public void SetUserInfo(SelfInfo.CharDeck deck, 
		                        SelfInfo.MasterData masterData,
		                        int faceCharID, 
		                        string nick, 
		                        int lv,
		                        List<int> teamEffectID )
		{		
			_charDeck		= deck;
			_masterData		= masterData;
			_faceCharID		= faceCharID;
			_nick	       	= nick;
			_lv				= lv;
			_teamEffectID 	= teamEffectID;
		}
	}
}
