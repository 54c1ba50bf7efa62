/*
 * Reads the lobby tables into the private fields below, and then answers screen queries from them.
 * LoadLobbyTables has to run before any getter, because every field stays null until it does.
 * Tables that are keyed once are stored as dictionaries and looked up directly. Per-garrison and
 * per-building tables are stored as flat lists, and each query filters them by gsn or bsn and
 * builds a new list or dictionary on every call. Other getters return the stored collections
 * themselves, so a caller that edits one of them changes it for everyone.
 */
using System;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The tables behind the lobby's screens: garrison, ranking, missions, achievements, shop
	/// extras, tips, the guide book, banned words, user levels and constants.
	/// </summary>
	public partial class BaseData
	{
		/// <summary>
		/// Gives code that works in BaseData terms a short name for Character.EATTACK_TYPE2.SELF.
		/// </summary>
		public static class AtkType2
		{
			public const Character.EATTACK_TYPE2 SELF = Character.EATTACK_TYPE2.SELF;
		}

		/// <summary>Goods a garrison building yields (the goods type numbers, and items for ore and whetstones).</summary>
		public enum RewardGoodsType { kRewardDiamond = 2, kRewardHonorPoint = 3, kRewardGold = 4, kRewardIronOre = 70000, kRewardWhetstone = 80000 }

		/// <summary>Material texture of a reward, by ShopData.ITEM_ID or RewardGoodsType number.</summary>
		public static readonly Dictionary<int, string> RewardGoodsTextureImageName = new Dictionary<int, string>()
		{
			{ 2, "diamond" }, { 3, "honor_point" }, { 4, "gold" }, { 7, "action_point" }, { 8, "friend_point" }, { 9, "master_orb" },
			{ 10, "ticket_arena" }, { 11, "ticket_equip" }, { 12, "ticket_daily" }, { 13, "ticket_hades" },
			{ 70000, "iron_ore" }, { 80000, "whetstone" },
		};

		/// <summary>
		/// Rows are keyed by ID in _garrisonDic, and GetGarrisonData looks them up by that ID as
		/// gsn.
		/// </summary>
		public class GarrisonData
		{
			public int ID;
			public string GarrisonBackground;
			public int MaxUnlockLocation;
		}

		/// <summary>
		/// Gsn ties a location to its garrison, and LocationIndex is its key in the dictionary that
		/// GetGarrisonLocationData returns. The initializer sets Visible to 1 before the row's
		/// values are assigned.
		/// </summary>
		public class GarrisonLocationData
		{
			public int Gsn;
			public int LocationIndex;
			public int SceneObjectIndex;
			public int Visible = 1;
			public int UnlockCostType;
			public int UnlockCostValue;
		}

		/// <summary>
		/// GetGarrisonBuildLimitData reduces the rows of one garrison to a map from BuildingType to
		/// MaxCount.
		/// </summary>
		public class GarrisonBuildLimitData
		{
			public int Gsn;
			public int BuildingType;
			public int MaxCount;
		}

		public class GarrisonBuildingData
		{
			public int BuildingType;
		}

		/// <summary>A kind of building (GarrisonBuilding.txt), keyed by BuildingIndex (bsn).</summary>
		public class GarrisonBuildingInfoData : GarrisonBuildingData
		{
			public int BuildingIndex;
			public string StringName;
			public string StringDescription;
			public string StringPlacementLimitDescription;
			public string BuildingInfoImage;
			public int MaxGrade;
			public int MaxHeroPlacement;
		}

		/// <summary>What a building yields once IsInCompletable percent of NeedCompleteMinute has passed.</summary>
		public class GarrisonBuildingAcquireData
		{
			/// <summary>
			/// Enum of reward kinds; no field in this class has this enum type, and AcquireType is
			/// stored as a plain int.
			/// </summary>
			public enum RewardType { kDefault, kBuildingGrade, kHero, kTotal }

			public int Bsn;
			public int AcquireType;
			public int AcquireValue;
			public int IsInCompletable;
			public int NeedCompleteMinute;
		}

		public class GarrisonBuildingHeroPlacementData
		{
			public enum HeroPlacementLimitType { kNone, kClass, kSubClass, kElemental, kCount }

			public int Bsn;
			public int PlacementLimitType;
			public int PlacementLimitValue;
		}

		public class GarrisonBuildingUpgradeData
		{
			public int Bsn;
			public int BuildGrade;
			public string BuildingImage;
			public int ExtendHeroSlotCount;
			public int PlusAquireValue;
			public int UpgradeCostType;
			public int UpgradeCostValue;
		}

		/// <summary>Extra yield when PlaceCount heroes of HeroGrade work in the building.</summary>
		public class GarrisonBuildingHeroAddAcquireData
		{
			public int Bsn;
			public int HeroGrade;
			public int PlaceCount;
			public int AddValueType;
			public int AddValue;
		}

		/// <summary>
		/// ID is the key of _rankingInfoDic, and RankingRewardData.ranking_id refers back to it.
		/// </summary>
		public class RankingInfoData
		{
			public enum RankingType { kArena = 2, kGuild = 4, kGuildMember = 5 }

			public int ID;
			public int VisibleRank;
		}

		/// <summary>A reward band of a ranking: range_type 1 ranks, 2 percent, 3 score; reward_id is a shop item.</summary>
		public class RankingRewardData
		{
			public int ranking_id;
			public int range_type;
			public int range_min;
			public int range_max;
			public string Rating;
			public int reward_id;
		}

		public class Achievement
		{
			/// <summary>What a mission or achievement gives; SHOPDATA means the shop item whose id is the quantity.</summary>
			public enum REWARD { GOLD, DIAMOND, HNP, AP, SHOPDATA }

			/// <summary>
			/// Indexed by the REWARD value, so its five entries line up with the five members in
			/// order.
			/// </summary>
			public static readonly string[] RewardImageName = { "gold", "diamond", "honor_point", "action_point", "" };

			public int ID;
			public string Name;
			/// <summary>The points needed for each level.</summary>
			public long[] Goal = new long[0];
			/// <summary>The social achievement id of each level ("none" for none).</summary>
			public string[] GooglePlayID = new string[0];
			/// <summary>What reaching a level gives, and how much for each level.</summary>
			public REWARD RewardType;
			/// <summary>
			/// RewardQty is parallel to Goal: index i holds what reaching level i gives.
			/// </summary>
			public int[] RewardQty = new int[0];
		}

		public class DailyMission
		{
			public enum MISSION_STATE { MISSION_DOING, MISSION_COMP, MISSION_GET_REWARD }
			public enum CONTENTS_TYPE { ADVENTURE, ARENA, DAILY, HADES }

			public int ID;
			public string Name;
			public CONTENTS_TYPE ContentsType;
			public int GoalQty;
			public Achievement.REWARD RewardType;
			public int RewardQty;

			public string GetName { get { return Name; } }
		}

		/// <summary>Instant reset price of a time-sale (random) shop, by RandomShopManager.TYPE name.</summary>
		public class TimeSaleShop
		{
			/// <summary>
			/// Matched against the member name of the shop enum passed to GetTimeSaleShopData, so a
			/// renamed enum member no longer finds its row.
			/// </summary>
			public string ShopType;
			public ShopData.SALE_TYPE InstantResetCostType;
			public int InstantResetCostValue;
		}

		public class TipList
		{
			public int ID;
			public string Desc;

			public string GetDesc { get { return Desc; } }
		}

		public class PromotionData
		{
			public enum PlacementType { Lobby, Shop }

			public int ID;
			public PlacementType Placement;
			public string ImageName;
			public string StartTime;
			public string EndTime;

			/// <summary>
			/// Parses StartTime and EndTime on every call and converts both to UTC before comparing
			/// them with ServerTime.Now. The window is half-open: for a start of 10:00 and an end
			/// of 12:00, the promotion is open at 10:00 exactly and closed at 12:00 exactly. A time
			/// string that cannot be parsed makes DateTime.Parse throw.
			/// </summary>
			public bool IsOpen(PlacementType placement)
			{
				DateTime now = ServerTime.Now;
				return Placement == placement && DateTime.Parse(StartTime).ToUniversalTime() <= now && now < DateTime.Parse(EndTime).ToUniversalTime();
			}
		}

		/// <summary>An entry of the guide book, keyed by its Key text.</summary>
		public class WalkThroughItem
		{
			public string Key;
			public string Name;
			public string Desc;

			public string GetName { get { return Name; } }
			public string GetDesc { get { return Desc; } }
		}

		public class BannedWord
		{
			public enum FilterType { CHAT, NICK }

			/// <summary>
			/// BannedWordFilter lowercases Word before searching for it, so the case used in the
			/// table does not matter.
			/// </summary>
			public string Word;
			public FilterType Type;
		}

		public class UserLevel
		{
			public int Lv;
			public int ItemInventoryCap;
			public int HeroInventoryCap;
			public int MaxActionPoint;
			/// <summary>The player's total EXP at which the level is reached (the server levels up by it).</summary>
			public long EXP;
		}

		public class ConstantValueDefinition
		{
			public string Name;
			/// <summary>
			/// Read by position through GetConstantValue.
			/// </summary>
			public int[] Value = new int[0];
		}

		/// <summary>
		/// Every field from here down is assigned only in LoadLobbyTables.
		/// </summary>
		private Dictionary<int, GarrisonData> _garrisonDic;
		private List<GarrisonLocationData> _garrisonLocationList;
		private List<GarrisonBuildLimitData> _garrisonBuildLimitList;
		private Dictionary<int, GarrisonBuildingInfoData> _garrisonBuildingDic;
		private List<GarrisonBuildingAcquireData> _garrisonAcquireList;
		private List<GarrisonBuildingHeroPlacementData> _garrisonPlacementList;
		private List<GarrisonBuildingUpgradeData> _garrisonUpgradeList;
		private List<GarrisonBuildingHeroAddAcquireData> _garrisonHeroAddAcquireList;
		private Dictionary<int, RankingInfoData> _rankingInfoDic;
		private List<RankingRewardData> _rankingRewardList;
		private Dictionary<int, Achievement> _achievementDic;
		private Dictionary<int, DailyMission> _dailyMissionDic;
		private List<TimeSaleShop> _timeSaleShopList;
		private ReadOnlyDictionary<int, TipList> _tipDic;
		private Dictionary<int, PromotionData> _promotionDic;
		private Dictionary<string, WalkThroughItem> _walkThroughDic;
		private List<BannedWord> _bannedWordList;
		private List<UserLevel> _userLevelList;
		private Dictionary<string, ConstantValueDefinition> _constantDic;

		private void LoadLobbyTables()
		{
			_garrisonDic = ToDic(ReadTable<GarrisonData>("Garrison"), r => r.ID);
			_garrisonLocationList = ReadTable<GarrisonLocationData>("GarrisonLocation");
			_garrisonBuildLimitList = ReadTable<GarrisonBuildLimitData>("GarrisonBuildLimit");
			_garrisonBuildingDic = ToDic(ReadTable<GarrisonBuildingInfoData>("GarrisonBuilding"), r => r.BuildingIndex);
			_garrisonAcquireList = ReadTable<GarrisonBuildingAcquireData>("GarrisonBuildingAcquire");
			_garrisonPlacementList = ReadTable<GarrisonBuildingHeroPlacementData>("GarrisonBuildingHeroPlacement");
			_garrisonUpgradeList = ReadTable<GarrisonBuildingUpgradeData>("GarrisonBuildingUpgrade");
			_garrisonHeroAddAcquireList = ReadTable<GarrisonBuildingHeroAddAcquireData>("GarrisonBuildingHeroAddAcquire");
			_rankingInfoDic = ToDic(ReadTable<RankingInfoData>("RankingInfo"), r => r.ID);
			_rankingRewardList = ReadTable<RankingRewardData>("RankingReward");
			_achievementDic = ToDic(ReadTable<Achievement>("Achievement"), r => r.ID);
			_dailyMissionDic = ToDic(ReadTable<DailyMission>("DailyMission"), r => r.ID);
			_timeSaleShopList = ReadTable<TimeSaleShop>("TimeSaleShop");
			// Tips are wrapped in ReadOnlyDictionary, and GetTipListDic returns that wrapper
			// rather than the plain dictionary.
			_tipDic = new ReadOnlyDictionary<int, TipList>(ToDic(ReadTable<TipList>("Tip"), r => r.ID));
			_promotionDic = ToDic(ReadTable<PromotionData>("Promotion"), r => r.ID);
			// Guide entries are keyed by their Key text and constants by their Name, so lookups on
			// these two tables use strings rather than ids.
			_walkThroughDic = ToDic(ReadTable<WalkThroughItem>("WalkThrough"), r => r.Key);
			_bannedWordList = ReadTable<BannedWord>("BannedWord");
			_userLevelList = ReadTable<UserLevel>("UserLevel");
			_constantDic = ToDic(ReadTable<ConstantValueDefinition>("Constant"), r => r.Name);
		}

		public GarrisonData GetGarrisonData(int gsn)
		{
			return Find(_garrisonDic, gsn);
		}

		/// <summary>The locations of a garrison, keyed by location index (lsn).</summary>
		public Dictionary<int, GarrisonLocationData> GetGarrisonLocationData(int gsn)
		{
			// Builds a new dictionary on each call from the garrison's rows, keyed by
			// LocationIndex; a gsn with no rows gives an empty one.
			return ToDic(_garrisonLocationList.FindAll(r => r.Gsn == gsn), r => r.LocationIndex);
		}

		/// <summary>How many buildings of each type a garrison allows.</summary>
		public Dictionary<int, int> GetGarrisonBuildLimitData(int gsn)
		{
			Dictionary<int, int> result = new Dictionary<int, int>();
			// The indexer assignment means that a later row with the same BuildingType replaces an
			// earlier one. For example, rows (type 3, max 2) followed by (type 3, max 5) give 3 →
			// 5.
			foreach (GarrisonBuildLimitData row in _garrisonBuildLimitList.FindAll(r => r.Gsn == gsn))
				result[row.BuildingType] = row.MaxCount;
			return result;
		}

		public Dictionary<int, GarrisonBuildingInfoData> GetGarrisonBuildingData()
		{
			return _garrisonBuildingDic;
		}

		public GarrisonBuildingInfoData GetGarrisonBuildingData(int bsn)
		{
			return Find(_garrisonBuildingDic, bsn);
		}

		public List<GarrisonBuildingAcquireData> GetGarrisonBuildingAcquireData(int bsn)
		{
			// FindAll returns a new list in table order, which is empty for an unknown bsn.
			return _garrisonAcquireList.FindAll(r => r.Bsn == bsn);
		}

		public List<GarrisonBuildingHeroPlacementData> GetGarrisonBuildingHeroPlacementData(int bsn)
		{
			return _garrisonPlacementList.FindAll(r => r.Bsn == bsn);
		}

		/// <summary>The grades of a building, keyed by BuildGrade.</summary>
		public Dictionary<int, GarrisonBuildingUpgradeData> GetGarrisonBuildingUpgradeData(int bsn)
		{
			// One entry per BuildGrade of the building, built fresh on each call.
			return ToDic(_garrisonUpgradeList.FindAll(r => r.Bsn == bsn), r => r.BuildGrade);
		}

		/// <summary>The extra yields of a building, by hero grade.</summary>
		public Dictionary<int, List<GarrisonBuildingHeroAddAcquireData>> GetGarrisonBuildingHeroAddAcquireData(int bsn)
		{
			Dictionary<int, List<GarrisonBuildingHeroAddAcquireData>> result = new Dictionary<int, List<GarrisonBuildingHeroAddAcquireData>>();
			// Groups rows by HeroGrade, creating each list the first time its grade appears, so
			// rows within a grade keep their table order.
			foreach (GarrisonBuildingHeroAddAcquireData row in _garrisonHeroAddAcquireList.FindAll(r => r.Bsn == bsn))
			{
				if (!result.ContainsKey(row.HeroGrade))
					result.Add(row.HeroGrade, new List<GarrisonBuildingHeroAddAcquireData>());
				result[row.HeroGrade].Add(row);
			}
			return result;
		}

		public RankingInfoData GetRankingInfoData(int rankingID)
		{
			return Find(_rankingInfoDic, rankingID);
		}

		public List<RankingRewardData> GetRankingRewardData(int rankingID)
		{
			return _rankingRewardList.FindAll(r => r.ranking_id == rankingID);
		}

		public Achievement GetAchievement(int id)
		{
			return Find(_achievementDic, id);
		}

		public Dictionary<int, Achievement> GetAchievementDic()
		{
			return _achievementDic;
		}

		public int GetAchivementTotalGoalCnt(int id)
		{
			Achievement achievement = GetAchievement(id);
			// The number of levels the achievement has, or 0 when the id is unknown. This is the
			// exclusive upper bound for the level passed to GetAchievementGoal.
			return achievement == null ? 0 : achievement.Goal.Length;
		}

		public long GetAchievementGoal(int id, int level)
		{
			// level indexes Goal from 0, and a level at or past Goal.Length throws
			// IndexOutOfRangeException.
			return GetAchievement(id).Goal[level];
		}

		public DailyMission GetDailyMission(int id)
		{
			return Find(_dailyMissionDic, id);
		}

		public Dictionary<int, DailyMission> GetDailyMissionDic()
		{
			return _dailyMissionDic;
		}

		/// <summary>Takes a RandomShopManager.TYPE; rows are keyed by its member name.</summary>
		public TimeSaleShop GetTimeSaleShopData(Enum shopType)
		{
			// An enum's ToString gives its member name, which is the ShopType text in the table;
			// List.Find returns null when no row matches.
			string name = shopType.ToString();
			return _timeSaleShopList.Find(r => r.ShopType == name);
		}

		public ReadOnlyDictionary<int, TipList> GetTipListDic()
		{
			return _tipDic;
		}

		public TipList GetTipList(int id)
		{
			// Returns null for an id with no tip instead of throwing.
			return _tipDic.ContainsKey(id) ? _tipDic[id] : null;
		}

		public Dictionary<int, PromotionData> GetPromotionDataDic()
		{
			return _promotionDic;
		}

		public Dictionary<string, WalkThroughItem> GetWalkThroughItemDic()
		{
			return _walkThroughDic;
		}

		/// <summary>True when the text holds a word banned for that use (ignoring case and spaces).</summary>
		public bool BannedWordFilter(string text, BannedWord.FilterType type)
		{
			// text must not be null. Removing spaces and lowercasing lets "Bad Word" match a
			// banned "badword". Any banned word of the requested filter type that occurs anywhere
			// inside the text counts, even as part of a longer word.
			string plain = text.Replace(" ", string.Empty).ToLowerInvariant();
			return _bannedWordList.Exists(r => r.Type == type && plain.Contains(r.Word.ToLowerInvariant()));
		}

		public int GetUserItemInventoryCap(int lv)
		{
			// These three cap getters never hit a null row, because GetUserLevel always returns an
			// object.
			return GetUserLevel(lv).ItemInventoryCap;
		}

		public int GetUserHeroInventoryCap(int lv)
		{
			return GetUserLevel(lv).HeroInventoryCap;
		}

		public int GetUserMaxActionPointCap(int lv)
		{
			return GetUserLevel(lv).MaxActionPoint;
		}

		/// <summary>The row of the highest level not above lv (the last row's caps hold past it).</summary>
		private UserLevel GetUserLevel(int lv)
		{
			// Starts from a new UserLevel whose Lv and caps are all 0. A level below every row, or
			// an empty table, therefore yields caps of 0.
			UserLevel result = new UserLevel();
			foreach (UserLevel row in _userLevelList)
			{
				// Keeps the row with the highest Lv not above lv; because the test uses >=, a
				// later row with an equal Lv replaces an earlier one. With rows at Lv 1, 10 and
				// 20, lv 15 gives the Lv 10 row and lv 25 gives the Lv 20 row. Rows with a
				// negative Lv are never chosen.
				if (row.Lv <= lv && row.Lv >= result.Lv)
					result = row;
			}
			return result;
		}

		public ConstantValueDefinition GetConstantValueDefinition(string name)
		{
			return Find(_constantDic, name);
		}

		public int GetConstantValue(string name, int index)
		{
			ConstantValueDefinition row = GetConstantValueDefinition(name);
			// Gives 0 for an unknown name or an index past the end of Value, but a negative index
			// still throws.
			return row == null || index >= row.Value.Length ? 0 : row.Value[index];
		}
	}
}
