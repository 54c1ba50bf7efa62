/*
 * Each test signs in as a guest through SignInTests, drives the client with Commands' click, tree,
 * wait and key commands, and then checks the printed UI tree against TestServer's JSON state and
 * request log. Click, Tree and Asked wrap those three steps, and Open and OpenArena chain them
 * into the usual way of reaching a screen. Several tests change Player or SelfInfo between sign-in
 * and the click that opens a screen, so that screen is built from the changed values.
 */
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The arena, the ranking screen and the guild battle from the lobby's main screen: their
	/// rankings, missions, season rewards and the ways into their battles.
	/// </summary>
	public class ArenaTests
	{
		private static JObject Player => TestServer.Server.State.Player;

		/// <summary>Clicks the object (it must take the click), then runs the game for wait seconds.</summary>
		private static void Click(string path, double wait = 0)
		{
			// Any other answer, such as "error: disabled" or "error: inactive", fails the test at
			// the click itself rather than at a later check.
			Assert.Equal("ok", Commands.Run("click " + path));
			if (wait > 0)
				Commands.Run("wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		private static string Tree(string path) => Commands.Run("tree " + path);

		/// <summary>
		/// This is true for any logged request of that type, whenever it was sent.
		/// </summary>
		private static bool Asked(string type) => TestServer.Server.State.Requests.Any(r => r.Type == type);

		/// <summary>Signed in and the screen opened from the main screen (its ranking fetched).</summary>
		private static void Open(string view)
		{
			SignInTests.SignInAsGuest();
			Click("06_Screens/" + view, 1);
		}

		/// <summary>The arena opened and last season's reward popup, seeded, closed.</summary>
		private static void OpenArena()
		{
			Open("ArenaView");
			Click("RankingRewardPopup/06_OK", 0.5);
		}

		[Fact]
		public void TheArenaShowsThePlayersRankRecordAndTheWorldAndFriendRankings()
		{
			SignInTests.SignInAsGuest();
			// The record is written after sign-in and before the arena opens, so the arena reads
			// it: 2 wins and 1 loss give 3 played and a win rate of 2/3, shown as 66%, cut down
			// rather than rounded.
			Player["Data"]["PVP_RECORD"] = JObject.Parse("{Win: 2, Lose: 1, ConsecutiveWin: 1}");
			Click("06_Screens/ArenaView", 1);
			Click("RankingRewardPopup/06_OK", 0.5);

			string info = Tree("UIParentTrans/ArenaView/01_MyRankingInfo");
			Assert.Contains("01_Grade [UISprite rank_silver]", info);
			Assert.Contains("02_Rank \"3\"", info);
			Assert.Contains("03_RankPercent \"[43%]\"", info);
			Assert.Contains("04_Score \"1,350\"", info);
			Assert.Contains("06_Reward \"x 5,000\"", info);
			Assert.Contains("1001_Played \"3\"", info);
			Assert.Contains("1004_WinRate \"[66%]\"", info);
			Assert.Contains("01_Title \"Win 3 arena battles\"", Tree("UIParentTrans/ArenaView/02_Tabs"));

			Click("UIParentTrans/ArenaView/02_Tabs/04_WorldTab");
			string world = Tree("UIParentTrans/ArenaView/02_Tabs");
			Assert.Contains("01_Rank \"1\"\n        02_Nick \"Cyra\"", world);
			Assert.Contains("01_Rank \"7\"\n        02_Nick \"Dain\"", world);
			// The world tab hides the missions list that the arena's first tab shows.
			Assert.DoesNotContain("03_Missions", world);

			Click("UIParentTrans/ArenaView/02_Tabs/05_FriendTab");
			string friends = Tree("UIParentTrans/ArenaView/02_Tabs/02_FriendRanking");
			Assert.Contains("02_Nick \"Cyra\"", friends);
			Assert.Contains("02_Nick \"Aria\"\n      03_Level \"12\"", friends);
			// Dain is in the world ranking but is not a friend, so the friend list leaves him out.
			Assert.DoesNotContain("Dain", friends);
			Assert.Contains("07_Message \"\"", Tree("UIParentTrans/ArenaView/02_Tabs"));
		}

		[Fact]
		public void AFinishedMissionsRewardGoesToTheMailboxOnceThenItsButtonIsOff()
		{
			OpenArena();
			// The gifts are counted before the click so that the check below sees exactly one new
			// gift.
			int gifts = Player["Gifts"].Count();
			string row = "UIParentTrans/ArenaView/02_Tabs/03_Missions/Grid/Row/06_Receive";
			Assert.Contains("08_MissionNotice", Tree("UIParentTrans/ArenaView/02_Tabs"));

			Click(row, 0.5);

			Assert.Contains("The reward was sent to your mailbox.", Tree("UIParentTrans/MessagePopup"));
			Assert.Equal(1, (int)Player["Data"]["DAILY_MISSION"][0]["IsReceived"]);
			Assert.Equal(9003, (int)Player["Gifts"].Last["ShopID"]);
			Assert.Equal(gifts + 1, Player["Gifts"].Count());
			string missions = Tree("UIParentTrans/ArenaView/02_Tabs");
			Assert.Contains("06_Receive [UIButton disabled] [UISprite btn_receive]\n        07_Complete", missions);
			Assert.DoesNotContain("08_MissionNotice", missions);
			// The button now refuses the click, so Click is bypassed and the raw answer is
			// checked.
			Assert.StartsWith("error: disabled", Commands.Run("click " + row));
		}

		[Fact]
		public void TheArenasShopButtonOpensTheArenaTimeSaleShop()
		{
			OpenArena();
			Click("UIParentTrans/ArenaView/1001_Shop", 1);

			Assert.Contains("Title \"Arena Shop\"", Tree("UIParentTrans/RandomShopView"));
			Assert.True(Asked("timeSaleList"));
		}

		[Fact]
		public void EnteringTheArenaOpensTheBattleReadyScreenAndStartsAPvPBattleAgainstTheNearestScore()
		{
			OpenArena();
			Click("UIParentTrans/ArenaView/1000_Enter", 1);
			Assert.Contains("03_DungeonTitle \"2026 Arena Season 3\"", Tree("UIParentTrans/BattleReadyView"));

			Click("BattleReadyView/32_BattleEnter", 1);

			// PanelBattle keeps the mode and the extra info it was opened with in static members,
			// so they can still be read after the scene has changed.
			Assert.Equal(SceneList.Battle, SceneChanger.curScene);
			Assert.Equal(PanelBattle.GameMode.PvPArena, PanelBattle.initialGameMode);
			Assert.Equal("Cyra", ((OtherUserInfo.Base)PanelBattle.initialEtcInfo["EnemyInfo"]).Nick);
			Assert.Equal(1003, ((OtherUserInfo.BriefInfo)PanelBattle.initialEtcInfo["EnemyDeckInfo"]).CharDeck.GetDeckIDArray()[0]);
			Assert.Equal("PvP", (string)Player["Battle"]["Mode"]);
			// The tickets grew back to the full five since the seed's time, and one was spent.
			Assert.Equal(4, (int)Player["Data"]["FREE_TICKETS"]["PvP"]["ticketAmount"]);
		}

		[Fact]
		public void TheRankingScreenShowsLastSeasonsRewardOnceAndBothRankings()
		{
			Open("RankingInfoView");
			Assert.Contains("01_Title \"Ranking reward\"\n  02_Grade [UISprite rank_silver]\n  03_Season \"Season 2\"", Tree("UIParentTrans/RankingRewardPopup"));
			Click("RankingRewardPopup/06_OK");

			Assert.Contains("02_Nick \"Cyra\"", Tree("UIParentTrans/RankingInfoView/02_Tabs/01_WorldRanking"));
			Click("UIParentTrans/RankingInfoView/02_Tabs/04_FriendTab");
			Assert.Contains("02_Nick \"Aria\"", Tree("UIParentTrans/RankingInfoView/02_Tabs/02_FriendRanking"));

			// Escape backs out of the ranking screen, and the arena is then opened from the main
			// screen.
			Commands.Run("key Escape");
			Click("06_Screens/ArenaView", 1);
			// "error: inactive" means the popup object still exists but is hidden: it was closed
			// once this session and is not shown again for the arena.
			Assert.StartsWith("error: inactive", Tree("UIParentTrans/RankingRewardPopup"));
			Assert.Contains("02_Rank \"3\"", Tree("UIParentTrans/ArenaView"));
		}

		[Fact]
		public void AnEndedSeasonIsToldAndItsScreenStaysClosed()
		{
			SignInTests.SignInAsGuest();
			// Ranking 2's end time is moved to a time already past, before the ranking screen is
			// opened.
			Player["Rankings"]["2"]["SeasonEndTime"] = "2026-01-02T00:00:00Z";
			Click("06_Screens/RankingInfoView", 1);

			Assert.Contains("The season is over.", Tree("UIParentTrans/MessagePopup"));
			Assert.StartsWith("error: inactive", Tree("UIParentTrans/RankingInfoView"));
			Assert.False(MonoSingleton<RankingManager>.Instance.GetRanking(2).IsSeasonOn());
		}

		[Fact]
		public void APlayerBelowTheArenasLevelIsToldAndNoRankingIsAsked()
		{
			SignInTests.SignInAsGuest();
			SelfInfo.Instance.UserInfo.Lv = 4;
			Click("06_Screens/ArenaView", 1);

			Assert.Contains("The arena opens at level 5.", Tree("UIParentTrans/MessagePopup"));
			// No getRanking request is sent at all, so the level is checked before the server is
			// asked.
			Assert.False(Asked("getRanking"));
		}

		[Fact]
		public void VisitingAPlayerFromARankingRowShowsTheirHeroesAndBackReturnsToTheArena()
		{
			OpenArena();
			Click("UIParentTrans/ArenaView/02_Tabs/04_WorldTab");
			Click("UIParentTrans/ArenaView/02_Tabs/01_WorldRanking/Grid/Row/05_Visit", 0.5);

			string view = Tree("UIParentTrans/FriendExpeditionView");
			Assert.Contains("01_Name \"Cyra\"", view);
			Assert.Contains("12_Thumbnail [UITexture hero_rook]", view);
			Assert.Contains("12_Thumbnail [UITexture hero_vex]", view);
			// The visit request carries the USN of the clicked row, 3003.
			Assert.Equal(3003UL, (ulong)TestServer.Server.State.Requests.Last(r => r.Type == "uservisit").Params["USN"]);

			Commands.Run("key Escape");
			Assert.StartsWith("error: inactive", Tree("UIParentTrans/FriendExpeditionView"));
			Assert.Contains("02_Rank \"3\"", Tree("UIParentTrans/ArenaView"));
		}

		[Fact]
		public void TheGuildBattleShowsFourBossesAndEntersTheChosenOne()
		{
			Open("GuildBattleView");
			string info = Tree("UIParentTrans/GuildBattleView/01_MyGuildBattleInfo");
			Assert.Contains("05_BossName \"Akeron Colossus\"", info);
			Assert.Contains("07_Score \"1,200\"", info);
			Assert.Contains("02_Name \"Night Owls\"", Tree("UIParentTrans/GuildBattleView/02_Rankings"));

			Click("GuildBattleView/01_MyGuildBattleInfo/03_Ganid");
			Assert.Contains("05_BossName \"Ganid Ogre Chief\"\n    06_BossImage [UITexture GuildBattle_Ganid]", Tree("UIParentTrans/GuildBattleView"));
			// Choosing a boss sets the selected dungeon key; Ganid is act 602, which the server
			// later records as battle key "602_0_0".
			Assert.Equal(602, SelfInfo.Instance.SelDungeonKey.ActID);

			Click("UIParentTrans/GuildBattleView/1000_Enter", 1);
			Assert.Contains("03_DungeonTitle \"Ganid Ogre Chief\"", Tree("UIParentTrans/BattleReadyView"));
			Click("BattleReadyView/32_BattleEnter");
			// Entering asks a question in MessagePopup; answering Yes goes on, and the one-second
			// wait lets the start request and the scene change finish.
			Click("MessagePopup/03_Yes", 1);
			Assert.Equal("602_0_0", (string)Player["Battle"]["Key"]);
			Assert.Equal(SceneList.Battle, SceneChanger.curScene);
		}

		[Fact]
		public void AGuildsRowOfTheGuildBattleOpensThatGuild()
		{
			Open("GuildBattleView");
			Click("UIParentTrans/GuildBattleView/02_Rankings/01_GuildRanking/Grid/Row/05_Open", 0.5);

			Assert.Contains("01_Name \"Night Owls\"", Tree("UIParentTrans/GuildView"));
			Assert.True(Asked("guild/visitGuild"));
		}

		[Fact]
		public void ThePlayerWithoutAGuildIsToldAndTheGuildBattleStaysClosed()
		{
			SignInTests.SignInAsGuest();
			// Resetting the guild info leaves the signed-in player outside any guild.
			SelfInfo.Instance.GuildInfo.Init();
			Click("06_Screens/GuildBattleView", 1);

			Assert.Contains("You are not in a guild.", Tree("UIParentTrans/MessagePopup"));
			Assert.False(Asked("getRanking"));
		}
		[Fact]
		public void LastSeasonsRewardIsTakenFromItsPopupIntoTheMailboxAndItsPopupDoesNotComeBack()
		{
			SignInTests.SignInAsGuest();
			int gifts = Player["Gifts"].Count();
			Click("06_Screens/ArenaView", 1);
			// Closing the reward popup with OK also takes the reward: one gift, with shop ID 9002,
			// goes to the mailbox.
			Click("RankingRewardPopup/06_OK", 0.5);

			Assert.Equal(gifts + 1, Player["Gifts"].Count());
			Assert.Equal(9002, (int)Player["Gifts"].Last["ShopID"]);

			// The next session: the reward is not offered again.
			UnityEngine.EngineHost.Reset();
			Commands.Boot();
			Commands.Run("wait 1");
			Click("LoginMenu/GuestLogin", 1);
			Click("06_Screens/ArenaView", 1);
			// The answer is "error: no object" rather than "error: inactive" because this session
			// never made the popup, and the gift count below shows that no second reward was sent.
			Assert.StartsWith("error: no object", Tree("UIParentTrans/RankingRewardPopup"));
			Assert.Contains("02_Rank \"3\"", Tree("UIParentTrans/ArenaView"));
			Assert.Equal(gifts + 1, Player["Gifts"].Count());
		}
	}
}
