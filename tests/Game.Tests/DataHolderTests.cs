/*
 * Checks the game's data holders (tables, dungeon tickets, admin events, gifts, achievements,
 * goods and the banned-word filter) by loading the tables or feeding each holder JSON shaped like
 * the server's answers, then asserting what its getters return. Each test starts with StartEngine,
 * so it runs on a reset engine with a data directory of its own.
 */
using MELNERIO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game's tables and the rules of the data holders, on answers shaped as the server's.
	/// </summary>
	public class DataHolderTests
	{
		/// <summary>
		/// Lets JSON be written with single quotes inside C# strings: every apostrophe becomes a
		/// double quote before JsonFx parses it, so no value can itself hold an apostrophe.
		/// </summary>
		private static HTTPResponse Json(string json)
		{
			return new HTTPResponse(JsonFx.Json.JsonReader.Deserialize(json.Replace('\'', '"')));
		}

		private static void StartEngine()
		{
			EngineHost.Reset();
			// A new directory under the temp path on each call, named with a GUID in N format (32
			// hex digits), so what a holder stores in one test is not there for the next.
			EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "data-tests-" + Guid.NewGuid().ToString("N"));
		}

		[Fact]
		public void BaseDataLoadsEveryTableAndAnswersTheGettersTheBattleAndTheScreensUse()
		{
			StartEngine();
			List<string> log = new List<string>();
			// Only log lines written while the two tables load are caught, and any containing "not
			// found" fails the test; unsubscribing right after keeps later logging out of the
			// list.
			EngineHost.Log += log.Add;
			BaseData data = new BaseData();
			ShopData shop = new ShopData();
			EngineHost.Log -= log.Add;

			Assert.DoesNotContain(log, line => line.Contains("not found"));
			BaseData.Character bran = data.GetCharacter(1001);
			Assert.Equal(BaseData.Character.ECLASS.TANKER, bran.Class);
			Assert.NotNull(data.GetSkill_table(bran.Skill[0]));
			Assert.Equal(1.1f, data.GetGeniiFactor(101, BaseData.Character.ESTAT.ATT));
			Assert.Equal(0f, data.GetGeniiFactor(101, BaseData.Character.ESTAT.CA));
			Assert.Equal(0.06f, data.GetReinforceStat(2, BaseData.Reinforcement.ESTAT.ATTACK));
			BaseData.PvERound round = data.GetPvERound(new BaseData.PvEDungeon.Key(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY), 0);
			Assert.True(round.Character[0].ID >= 5000);
			Assert.Equal(Item.EPART.WEAPON, data.GetEquipment(10001).Part);
			Assert.Equal(10L, data.GetAchievementGoal(1, 1));
			Assert.Equal((int)BaseData.TicketType.Regen.kTimeRegen, data.GetTicketType(data.GetDungeonConfigData(BaseData.DungeonList.PvPArena).TicketType).RegenType);
			Assert.Equal(ShopData.ITEM_ID.DIAMOND, shop.GetShopItem(1201).ItemID);
		}

		[Fact]
		public void TicketsComeBackOneAnHourOrAllAtTheDailyResetHour()
		{
			StartEngine();
			ServerTime.Initialize(new DateTime(2026, 3, 10, 6, 0, 0, DateTimeKind.Utc));
			DungeonTicketManager tickets = MonoSingleton<DungeonTicketManager>.Instance;
			// The arena's tickets (type 3) come back one an hour; the daily and equip dungeons'
			// (type 2) all at 05:00.
			tickets.SetAllDungeonTicketData(Json("{'PvP': {'ticketAmount': 1, 'maxTicket': 5, 'updatedTime': '2026-03-10T03:59:55Z'},"
				+ "'Daily': {'ticketAmount': 0, 'maxTicket': 3, 'updatedTime': '2026-03-10T04:30:00Z'},"
				+ "'Equip': {'ticketAmount': 0, 'maxTicket': 3, 'updatedTime': '2026-03-10T05:30:00Z'}}"));

			// At 06:00, PvP held 1 and gains one per whole hour since 03:59:55, which is two
			// hours, so 3 of its max 5. Daily was last updated at 04:30, before the 05:00 reset,
			// so it refills to its max 3. Equip was updated at 05:30, after the reset, so it stays
			// at 0. Keys 300, 200 and 500 are expected to read these counts.
			Assert.Equal(3, tickets.GetTicketCount(300));
			Assert.Equal(3, tickets.GetTicketCount(200));
			Assert.Equal(0, tickets.GetTicketCount(500));
			Assert.True(tickets.UseTicket(200, 1));
			Assert.Equal(2, tickets.GetTicketCount(200));
			Assert.False(tickets.UseTicket(500, 1));
		}

		[Fact]
		public void BattleBuffEventsApplyOnlyToTheStagesTheirWindowCovers()
		{
			StartEngine();
			AdminEvent events = new AdminEvent();
			events.InitData(Json("{'1': [{'Stage': '0_-1_-1', 'StageType': 0, 'StageBuff': 0, 'Value': 10},"
				+ "{'Stage': '0_1_0', 'StageType': 0, 'StageBuff': 1, 'Value': 5},"
				+ "{'Stage': '0_-1_-1', 'StageType': 0, 'StageBuff': 10, 'Value': 50}]}"));

			// The Stage '0_-1_-1' entry with StageBuff 0 reaches both keys and the '0_1_0' entry
			// reaches only the key whose middle value is 1; the StageBuff 10 entry, with value 50,
			// is in neither result.
			Dictionary<int, int> first = events.GetBattleBuffStat(new BaseData.PvEDungeon.Key(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY));
			Dictionary<int, int> second = events.GetBattleBuffStat(new BaseData.PvEDungeon.Key(0, 1, BaseData.PvEDungeon.EDIFFICULTY.EASY));
			Assert.Equal(new Dictionary<int, int> { { 0, 10 } }, first);
			Assert.Equal(new Dictionary<int, int> { { 0, 10 }, { 1, 5 } }, second);
			Assert.False(events.IsEventApplied(AdminEvent.Type.BATTLE_BUFF, new BaseData.PvEDungeon.Key(100, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY)));
			Assert.True(events.IsEventOn());
		}

		[Fact]
		public void GiftsSortByWhatTheyGiveExpireInUtcAndOnlyUnseenOnesAreNew()
		{
			StartEngine();
			HTTPResponse res = Json("{'Gifts': [{'GSN': 1, 'ShopID': 1201, 'ExpireTime': '2030-01-01T09:00:00+09:00'},"
				+ "{'GSN': 2, 'ShopID': 1101, 'ExpireTime': '2030-01-01T00:00:00Z'}]}");
			GiftList gifts = new GiftList();
			// The ShopID decides the dictionary: GSN 1 (ShopID 1201) goes to the regular gifts and
			// GSN 2 (ShopID 1101) to the special ones; a +09:00 expiry is kept in UTC.
			gifts.OnResponse(res, "Gifts");

			Assert.Equal(new ulong[] { 1 }, gifts.GetGiftDic().Keys);
			Assert.Equal(new ulong[] { 2 }, gifts.GetSpecialGiftDic().Keys);
			Assert.Equal(new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc), gifts.GetGift(1).ExpireTime);
			Assert.True(gifts.HasGiftNew && gifts.HasSpecialGiftNew);

			// A fresh GiftList given the same gifts reports nothing new, so the seen marks outlive
			// the instance that set them.
			GiftList again = new GiftList();
			again.OnResponse(res, "Gifts");
			Assert.False(again.HasGiftNew || again.HasSpecialGiftNew);

			// A new gift is new even when a seen one of its kind follows it.
			GiftList later = new GiftList();
			later.OnResponse(Json("{'Gifts': [{'GSN': 3, 'ShopID': 1201, 'ExpireTime': '2030-01-01T00:00:00Z'},"
				+ "{'GSN': 1, 'ShopID': 1201, 'ExpireTime': '2030-01-01T00:00:00Z'}]}"), "Gifts");
			// A seen gift of the same ShopID listed after a new one must not hide it: GSN 3 still
			// counts as new.
			Assert.True(later.HasGiftNew);
		}

		[Fact]
		public void AnAchievementsLevelIsItsFirstGoalNotReached()
		{
			StartEngine();
			UserAchievementDataList achievements = new UserAchievementDataList();
			// Goals: achievement 1 at 1, 10, 50 points; achievement 2 at 5, 20.
			achievements.InitData(Json("[{'ID': 1, 'Point': 12}, {'ID': 2, 'Point': 20, 'Lv': 2}, {'ID': 99, 'Point': 1}]"));

			// Point 12 passes goals 1 and 10 but not 50, so the level is 2, the index of the first
			// goal not reached; achievement 2, at 20, has passed both of its goals and also reads
			// 2.
			Assert.Equal(2, achievements.GetAchievement(1).Lv);
			Assert.Equal(2, achievements.GetAchievement(2).Lv);
			Assert.Null(achievements.GetAchievement(99));
			// Points are added rather than replaced (12 + 40 = 52); the update arrives as an array
			// nested inside an array.
			achievements.UpdatePoint(Json("[[{'ID': 1, 'Point': 40}]]"));
			Assert.Equal(52UL, achievements.GetAchievement(1).Point);
		}

		[Fact]
		public void HasEnoughGoodsComparesTheBalanceOfItsGoodsType()
		{
			StartEngine();
			SelfInfo.Instance.UserInfo = new SelfInfo.User { Gold = 100, Diamond = 5 };
			UserGoodsManagementBridge bridge = MonoSingleton<UserGoodsManagementBridge>.Instance;

			Assert.True(bridge.HasEnoughGoods(TableCode.GoodsType.kGoodsGold, 100));
			Assert.False(bridge.HasEnoughGoods(TableCode.GoodsType.kGoodsGold, 101));
			// Premium against 5 diamonds fails, and honor fails because this user has none set;
			// goods type 0 passes even at 1000 while type 7 fails even at 0.
			Assert.False(bridge.HasEnoughGoods(TableCode.GoodsType.kGoodsPremium, 6));
			Assert.False(bridge.HasEnoughGoods(TableCode.GoodsType.kGoodsHonor, 1));
			Assert.True(bridge.HasEnoughGoods(0, 1000));
			Assert.False(bridge.HasEnoughGoods(7, 0));
		}

		[Fact]
		public void BannedWordsCountOnlyForTheirUseIgnoringCaseAndSpaces()
		{
			StartEngine();
			BaseData data = new BaseData();

			// Spaces and case are ignored, so "I D I O T" matches. Each filter type has its own
			// list: "admin" passes in chat, yet "TheAdmin" is refused as a nickname.
			Assert.True(data.BannedWordFilter("you I D I O T", BaseData.BannedWord.FilterType.CHAT));
			Assert.False(data.BannedWordFilter("ask an admin", BaseData.BannedWord.FilterType.CHAT));
			Assert.True(data.BannedWordFilter("TheAdmin", BaseData.BannedWord.FilterType.NICK));
			Assert.False(data.BannedWordFilter("Aria", BaseData.BannedWord.FilterType.NICK));
		}
	}
}
