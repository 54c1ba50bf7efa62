/*
 * Declares types only, with no state or logic: a message listener interface, callback delegate
 * signatures, and enums whose numbers identify scenes, popup scenes, hero sorting modes, popups
 * and attachable UIs. The request key enum has a scene range from 0 to 4 and a popup-scene range
 * from 1000, each marked by START and END members that share values with real keys.
 */
using UnityEngine;
using MELNERIO;

namespace MELNERIO
{
/// <summary>
/// TR : DGWNetworkManager에서 보내온 메시지를 바로 받을 인터페이스.
/// </summary>
public interface DGWMsgListener
{
    void OnMessage(DGWMessage temp);
}
#region RequestKeyConst
public enum REQUEST_KEY
{
	INVALID = -1 ,	// INVLAID (Code상 미사용 ID).

	/// <summary>
	/// LOGO is declared on the next line, but enum members may refer to each other in any order, so
	/// START_SCENE resolves to 0.
	/// </summary>
	START_SCENE = (int) LOGO ,
	LOGO = 0 ,		// E.failcount 3_1.pdf 기준
	STARTUP = 1 ,	// E.failcount 3_1.pdf 기준
	LOGIN = 2 ,		// E.failcount 3_1.pdf 기준
	LOBBY = 3 ,		// E.failcount 3_1.pdf 기준
	BATTLE = 4 ,	// E.failcount 3_1.pdf 기준
	/// <summary>
	/// END_SCENE shares 4 with BATTLE, so it is an inclusive bound. Names with equal values compare
	/// equal, and a switch cannot list both as case labels.
	/// </summary>
	END_SCENE = 4 ,

	START_POPUPSCENE = 1000,
	ACHIEVEMENT = 1000 ,
	MISSION = 1001 ,
	GUILD = 1002,
	BLACKSMITH = 1003 ,
	EQUIPCREATE = 1004 ,
	ITEMINVEN = 1005 ,
	CUBICROOM = 1006 ,
	PIECEOFHERO = 1007 ,
	CUBICUSE = 1008 ,
	LIBRARY = 1009 ,
	CHARBOOK = 1010 ,
	EQUIPBOOK = 1011 ,
	CHRONICLEBOOK = 1012 ,
	HEADQUARTER = 1013 ,
	FRIEND = 1014 ,
	BATTLEMANAGEMENT = 1015 ,
	CHALLENGE = 1016,
    HADESDUNGEON = 1017,
    DAILYDUNGEON = 1018,
    PVPARENA = 1019,
    WORLDMAP = 1020,
    DUNGEONMAP = 1021,
    RAIDMAP = 1022,
    GUILDRAIDMAP = 1023,
    BATTLEPREP = 1024,
    ITEMSHOP = 1025,
    NEWS = 1026,
    MYEXPEDITION = 1027,
    FRIENDEXPEDITION = 1028,
    MERCENARY = 1029,
    MERCENARYOTHERS = 1030,
    MERCENARYSHOP = 1031,
    MERCENARYINVITE = 1032,
    MERCENARYINTRO = 1033,
    ROULETTE = 1034,
    HONORDUNGEON = 1035,
    GARRISON = 1036,
    /// <summary>
    /// Unlike END_SCENE, this bound sits one past GARRISON at 1036. A range check uses less-than
    /// here but less-or-equal with END_SCENE.
    /// </summary>
    END_POPUPSCENE = 1037
}
#endregion
}

namespace MELNERIO
{
	#region  NewMELNERIOMsgSturcture
	#region CommonDelegates
	/// <summary>
	/// Every delegate here returns void except BooleanDelegate.
	/// </summary>
	public delegate void ResultReceiver( ResultInfoBase receivedData );
	public delegate void AffectDataReceived( DGWAffectData affectData );
	public delegate void NewSkillActive( DGWNewSkill activeSkill , bool isActive );
	public delegate void ChangedBuffInfo( bool isCreated , int visualBuffType );
	public delegate void ResponseDelegate( HTTPResponse res );
	public delegate void OnEvent( string eventObj );
	public delegate void OnReceivedNews( string msg );
	public delegate void OnPreselectSkillClear( MELNERIOTeam team );
	public delegate void OnSomethingPushedIndex( int index );
	public delegate void OnSomethingPushedIndex2( int index , bool isSetup );
	public delegate void OnSomethingPushedBool( int modeIdx );
	public delegate bool BooleanDelegate( DGWGameSimulation simulator );
	public delegate void OnSpeechStart( int index );
	#endregion

    /// <summary>
    /// There is no zero member, so an unassigned field of this type holds 0, which matches no name.
    /// </summary>
    public enum HeroInvenSortingType
	{
		kGrade = 1 ,
		kLevel = 2 ,
		kClass = 3 ,
		kElemental = 4 ,
	}

	public enum HeroSortingType
	{
		kNone = -1 , // 정렬 안함, 조합 후

		kPriority = 0 , // 장착된 영웅(순서)
		kUsingDeck = 1 , // 내 덱

        kGrade = 2 , // 등급(4 - 3 - 2 - 1 - 5 : 다른 화면에서 온 경우)
		kReinforceLevel = 3 ,
		kLevel = 4 ,
		kClass = 5 ,
		kSubClass = 6 ,
		kElemental = 7 ,
		kOriginID = 8 , //영웅 id

		/// <summary>
		/// These values sit at 100 and up, apart from the ordering keys 0 to 8.
		/// </summary>
		kEqualCheck = 100 , // id 값 같음
		kEqualSubValueClass = 101 , // 서브 직업 값 같음
	}

    /// <summary>
    /// NONE is 0, the default for an unassigned value of this enum.
    /// </summary>
    public enum HeroTargetSortingType
    {
        NONE = 0,
        DEFENCEPOINT = 1,
        HITPOINT = 2,
        ATTACKPOINT = 3,
        HITPOINT_REMAING = 4
    }

    #region BasicPopup
    /// <summary>
    /// The numbers are not contiguous. Casting an int from a gap, such as 9, gives an unnamed
    /// value, and Enum.IsDefined returns false for it.
    /// </summary>
    public enum PopupUINo
	{
		kNone = 0 ,

		kAttendancePopup14 = 1 , 
		kAttendancePopup28 = 2 ,
		kQuestClearPopup = 3 ,
		kPromotionPopup = 4 , 
		kEquipBookDetailPopup = 5 , 
		kBattleResultPopup = 6 ,
		kMasterOrbUsePopup = 7 ,
		kItemReceivePopup = 8 ,
		kChattingPopup = 11 ,
		kSettingPopup = 12 ,
		kEventPoup = 14 ,
		kGuideBookPopup = 15 ,
		kAdvertisingPopup = 16 ,
        kArenaRewardListPopup = 26 ,

		kReinforceDirectionPopup = 41 ,
		kFusionPopup = 42 ,
		kRebirthConfirmPopup = 43 , 
		kRebirthResultPopup = 44 ,
		kTranscendenceDirectionPopup = 45 ,

		kDeckEffectPopup = 51 ,

		kHelpPopup = 61 ,

		kCouponInputPopup = 101 ,
		kGuildPopup = 104 ,
		kBlackSmithEquipmentPopup = 105 ,
		kEquipmentPopup = 106 , 
		kEquipManagementPopup = 109 ,
		kEnemyInfoPopup = 110 , 
		kFriendHelpPopup = 111 ,

		kEventPurchasePopup = 120 ,
		kStepEventPopup = 121 ,
		kEventDirectionPopup = 122 ,
		kCharacterEquipManagementPopup = 123 ,
		kCharacterGetDirectionPopup = 124 ,
		kRankingRewardPopup = 125 ,
		kSealUnlockPopup = 126 ,
		kMasterUnlockPopup = 131 ,

		kGarrisonNameInputPopup = 200 ,
		kGarrisonBuildingSelectPopup = 201 ,
		kGarrisonBuildingUpgradePopup = 202 ,
		kGarrisonBuildingRewardPopup = 203 ,
    }

    public enum AttachUINo
    {
        HeroInventory = 1,
        HeroDeck = 2
    }

    #endregion
    #endregion
}
