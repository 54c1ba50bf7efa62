using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Data for one gift. Only ExpireTime can be set from outside, so GiftList can overwrite it
	/// after decoding.
	/// </summary>
	public class Gift  
	{
	    /// <summary>
	    /// The numbers follow declaration order from 0. Inserting a member shifts every later value
	    /// in both enums.
	    /// </summary>
	    public enum ESENDER_TYPE 
	    {
	        ADMIN = 0,		// 관리자 지급 선물
	        BUY_SHOP,		// 상점에서 구입한 재화 자동 지급
	        ROULETTE,		// 룰렛을 통한 지급
	        OTHER_USER,		// 다른 유저가 보낸 선물(추후 확장 예정)
	    }
	    
	    public enum EMESSAGE_TYPE
	    {
	        INCLUDED = 0,		// 내용 포함(관리자 지급 선물에 해당)
	        RANK_UP,		// 계정 LV 업, 이건 서버에서 지급하는 것이 아님, client가 가지고 있는 것이 정리되면 추가
	        ATTENDANCE,		// 출석부 보상, 이건 서버에서 지급하는 것이 아님, client가 가지고 있는 것이 정리되면 추가
	        CUNSECUTIVE_ATTEDANCE,		// 연속 출석 보상, 이건 서버에서 지급하는 것이 아님, client가 가지고 있는 것이 정리되면 추가
	        PVP_GRADE,		// pvp 사용 구간 보상, 서버에서 지금하는 것이 아님, client가 가지고 있는 것이 정리되면 추가
	        PVP_RANK,		// pvp 단계별 보상, 서버에서 지금하는 것이 아님, client가 가지고 있는 것이 정리되면 추가
	        BUY_GUILD_MANAGER,	// 공적치 상점 구매, 서버에서 지금하는 것이 아님, client가 가지고 있는 것이 정리되면 추가
	        STRING_TABLE,	// 스트링 테이블과 테이블에 들어갈 값들이 들어올 테이블
	    }   
	    
	    public Gift ()
	    {
	    }
	    
	    public Gift( ESENDER_TYPE senderType, 
		    		  string senderNick, 
		    		 EMESSAGE_TYPE messageType, 
		    		 string message, 
		    		 int shopID, 
		    		 int bonusValue,
		    		 System.DateTime expireTime
					):this()
	    {
	        this.SenderType = senderType;
	        this.SenderNick = senderNick;
	        this.MessageType = messageType;
	        this.Message = message;
	        this.ShopID = shopID;
	        this.ExpireTime = expireTime;
	        this.BonusValue = bonusValue;
	    }
	    
	    #region Variable
	    public ESENDER_TYPE SenderType
	    {
	        get;
	        private set;
	    }

	    public string SenderNick
	    {
	        get;
	        private set;
	    }
	    
	    public EMESSAGE_TYPE MessageType
	    {
	        get;
	        private set;
	    }
	    
	    public string Message
	    {
	        get;
	        private set;
	    }
	    
	    public int ShopID
	    {
	        get;
	        private set;
	    }
	    
	    /// <summary>
	    /// Public setter, because GiftList replaces this value with the parsed, UTC-converted
	    /// "ExpireTime" field.
	    /// </summary>
	    public System.DateTime ExpireTime
	    {
	        get;
	        set;
	    }

	    public int BonusValue
	    {
	        get;
	        private set;
	    }

	    #endregion
	}
}
