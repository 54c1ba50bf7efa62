namespace MELNERIO
{
	/**
	 * @brief 게임내 상수들 관리.
	 */
	public class DGWConst
	{
		/**
		 * @brief 먹거리X:월정액아이템확인시간.
		 */
		public static string MONTHLY_ITEM_BUY_CHECK = "MonthlyBuy";
		/// <summary>
		/// Every field here is static but neither const nor readonly, so any code can reassign it
		/// at runtime. SPLIT_CHARACTER is two characters long, so it can only be used as a string
		/// separator, not a single char.
		/// </summary>
		public static string SPLIT_CHARACTER = "//";
		public static int PVP_GAIN_HONOR_POINT 	= 100;

		public static int DAY_START_HOUR = 6;
		public static int NIGHT_START_HOUR = 18;

		public static string LOBBY_DAY_BACKGROUND = "bg_square";
		public static string LOBBY_NIGHT_BACKGROUND = "bg_square_night";

		/// <summary>
		/// Renaming these key strings leaves data saved under the old names unread.
		/// </summary>
		public static string FRIENDS_LIST_PREF_KEY = "FriendsList";
		public static string NEW_FRIEND_LIST_PREF_KEY = "NewFriendsList";

		public static string NORTATOR_URI_AUTO_POPUP = 	"nortatorui://web/popup/list";
		public static string NORTATOR_URI_INQUIRY = "nortatorui://web/inquiry";
		public static string NORTATOR_URI_PROMOTION_POPUP = "nortatorui://web/popup/manual?location=UI2";
		
		public static string BUNDLE_ATLAS_MAIN_PATH = "BundleResources/Atlas_MainUI/"; 
		public static string ATLAS_MAIN_PATH = "Atlas_MainUI";

		public static int PASSIVESKILL_REINFORCE_GOLDENAPPLE_RECIPE_NUM = 1;
		
		/// <summary>
		/// Six hex digits with no leading '#'.
		/// </summary>
		public static string ULTIMATE_TEXT_COLOR = "0078FF";
		public static string TRANSCENDENCE_TEXT_COLOR = "FF0000";

		public static int GUILD_RAID_OPEN_TIME = 10;		//길드 레이드 오픈 시간
		public static int GUILD_RAID_CLOSE_TIME = 22;		//길드 레이드 마감 시간
		
		public static string GIFT_LIST_KEY = "GiftsList";				//길드 선물 리스트 Key
		public static string SPECIAL_GIFT_LIST_KEY = "SpecialGiftsList";//특별선물 리스트 Key
		public static string MAX_GIFT_NUM = "MaxGSN";					//최대 선물 수령인원 Key

		public static int LIMIT_LV_GUILD = 10; //개방 레벨 (길드)

		public static int TEAMEFFECT_ITEM_COUNT = 7;	//팀 이팩트가 표현 되는 아이템 부위 갯수
	}
}
