/*
 * These tests drive the lobby through text commands ("click", "wait", "tree") and check the
 * rendered UI tree against the state kept by TestServer.Server and by SelfInfo. OpenReady signs
 * in, opens a dungeon list from the main screen and picks a row, failing on any logged exception.
 * AssertEntered then presses enter and checks the request sent, the loaded scene and the game
 * mode. Equipment stages go through OpenEquipDungeon and EnterEquipStage instead, because the
 * first visit plays a tutorial. Tree expectations embed newlines and indentation, so they depend
 * on the exact layout the tree command prints.
 */
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The battle-ready screen from the lobby's main screen: a dungeon picked from its list, the
	/// screen's deck, boosts, battle item, popups and master orbs, and entering a battle of each mode.
	/// </summary>
	public class BattleReadyTests
	{
		private static JObject Player
		{
			get { return TestServer.Server.State.Player; }
		}

		private static void Click(string path)
		{
			// Any answer other than "ok" fails the test at the click itself, so a missing or
			// disabled control stops the test here; the last test calls Commands.Run directly so
			// it can read the "error: disabled" answer.
			Assert.Equal("ok", Commands.Run("click " + path));
		}

		/// <summary>
		/// Signed in, the dungeon list opened from the main screen and the row of its dungeon (null:
		/// the first) picked: the screen is made and shown with no exception.
		/// </summary>
		private static void OpenReady(string listView, string row = null)
		{
			SignInTests.SignInAsGuest();
			Click("06_Screens/" + listView);
			Commands.Run("wait 0.5");
			List<string> log = new List<string>();
			// The log is collected only around the row click and its wait, so exceptions raised
			// while signing in or opening the list are not checked here.
			EngineHost.Log += log.Add;
			// With no row given, the grid's first child is clicked, looked up under UIParentTrans
			// at the moment of the click.
			Click(listView + "/01_List/Grid/" + (row ?? GameObject.Find("UIParentTrans/" + listView + "/01_List/Grid").transform.GetChild(0).name));
			Commands.Run("wait 1");
			// Removing with a fresh log.Add delegate works because a delegate with the same target
			// and method compares equal, so later log lines stop being added to this list.
			EngineHost.Log -= log.Add;
			Assert.DoesNotContain(log, line => line.StartsWith("[Exception]"));
		}

		private static string Tree(string path)
		{
			return Commands.Run("tree " + path);
		}

		/// <summary>Entered: the start was answered and the Battle scene loaded with the mode.</summary>
		private static void AssertEntered(string request, PanelBattle.GameMode mode)
		{
			Click("BattleReadyView/32_BattleEnter");
			Commands.Run("wait 1");
			// The request type is searched among every request the server has recorded, not only
			// the last one.
			Assert.Contains(request, TestServer.Server.State.Requests.Select(r => r.Type));
			Assert.Equal(SceneList.Battle, SceneChanger.curScene);
			Assert.Equal(mode, PanelBattle.initialGameMode);
		}

		[Fact]
		public void AnAdventureStagePickedFromItsListIsShownAndEnteredForItsAP()
		{
			OpenReady("AdventureMapView", "0_0_0");

			string tree = Tree("UIParentTrans/BattleReadyView");
			Assert.Contains("03_DungeonTitle \"[Easy] Forest Edge\"", tree);
			// The Text child indented under Ap shows the stage's AP cost of 5.
			Assert.Contains("Ap\n      Text \"5\"", tree);
			Assert.Contains("Slot0 [UIButton]\n          01_Illust [UITexture hero_bran]", tree);
			Assert.Contains("Round2", tree);
			Assert.Contains("Thumbnail [UITexture mon_ogre]", tree);

			AssertEntered("pvestart", PanelBattle.GameMode.Adventure);
			// After the start, the client's and the server's AP totals must both read 55.
			Assert.Equal(55, SelfInfo.Instance.UserInfo.TotalAP);
			Assert.Equal(55, (int)TestServer.Server.State.User["TotalAP"]);
			// The server's battle key has the same text as the grid row that was picked.
			Assert.Equal("0_0_0", (string)Player["Battle"]["Key"]);
			// Drops is keyed by round index as text; round "2" must drop something, matching the
			// Round2 seen in the tree.
			Assert.NotEmpty(Player["Battle"]["Drops"]["2"]);
		}

		/// <summary>The tickets of a kind (FREE_TICKETS' name, its key in DungeonTicketManager) are one fewer than full on the server and as the client counts them.</summary>
		private static void AssertOneTicketSpent(string ticket, int key)
		{
			// FREE_TICKETS is keyed by the ticket's name, while DungeonTicketManager uses the
			// numeric key from the test data, for example "Hades" and 100.
			JToken tickets = Player["Data"]["FREE_TICKETS"][ticket];
			// The tickets grew back to the full count since the seed's time, and one was spent.
			Assert.Equal((int)tickets["maxTicket"] - 1, (int)tickets["ticketAmount"]);
			Assert.Equal((int)tickets["maxTicket"] - 1, MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(key));
		}

		[Theory]
		[InlineData("DailyDungeon", "missiondailydungeonstart", PanelBattle.GameMode.Daily, "Daily", 200)]
		[InlineData("InfiniteDungeonView", "missionhadesdungeonstart", PanelBattle.GameMode.Hades, "Hades", 100)]
		[InlineData("HonorDungeonView", "startPvEHonor", PanelBattle.GameMode.Honor, "Honor", 400)]
		public void AChallengeDungeonPickedFromItsListIsEnteredForATicket(string listView, string request, PanelBattle.GameMode mode, string ticket, int key)
		{
			OpenReady(listView);
			// The expected sprite comes from the same FixedUI lookup, keyed by the ActID of the
			// selected dungeon.
			Assert.Contains("ApFree\n    Icon [UISprite " + MonoSingleton<FixedUI>.Instance.GetTicketIconName(SelfInfo.Instance.SelDungeonKey.ActID) + "]", Tree("BattleReadyView/32_BattleEnter"));
			// Only the prefix up to the slash is matched, so the bar must show the full count as
			// the numerator.
			Assert.Contains("05_AP \"" + (int)Player["Data"]["FREE_TICKETS"][ticket]["maxTicket"] + "/", Tree("FixedUI/05_AP"));

			AssertEntered(request, mode);
			AssertOneTicketSpent(ticket, key);
		}

		/// <summary>Signed in, the equipment dungeon opened (the first visit plays its tutorial, five speeches, which ends going back).</summary>
		private static void OpenEquipDungeon()
		{
			SignInTests.SignInAsGuest();
			Click("06_Screens/EquipDungeonView");
			// The tutorial ends by going back to the main screen, which is why the dungeon is
			// clicked a second time.
			TutorialTests.TapThrough(5);
			Click("06_Screens/EquipDungeonView");
		}

		/// <summary>A tab or point clicked shows its stage's text; its enter opens the stage's battle-ready screen, entered.</summary>
		private static void EnterEquipStage(string click, string stageDesc, string title)
		{
			Click(click);
			Assert.Contains("\"" + stageDesc + "\"", Tree("EquipDungeonView/08_StageDesc"));
			Click("EquipDungeonView/07_BattleEnter");
			Commands.Run("wait 1");
			Assert.Contains("\"" + title + "\"", Tree("BattleReadyView/03_DungeonTitle"));
			AssertEntered("startPvEEquip", PanelBattle.GameMode.Equip);
		}

		[Fact]
		public void AnEquipmentDungeonPartsStageIsEnteredForAProtectorStone()
		{
			OpenEquipDungeon();
			EnterEquipStage("EquipDungeonView/02_ArmorTab", "Slimes block the way.", "Armor Vault 1");
			Assert.Equal("501_0_0", (string)Player["Battle"]["Key"]);
			// The armor stage's key begins with 501, yet its ticket is counted under 500, the same
			// key the equipment mode uses here.
			AssertOneTicketSpent("Equip", 500);
		}

		[Fact]
		public void AnEquipmentDungeonPointPastTheFirstShowsItsStageAndIsEnteredOnceOpen()
		{
			OpenEquipDungeon();
			// The weapon part's first stage was cleared: its second is open, on the server and as sign-in read it.
			Player["Data"]["EQUIP_NEXT"][0]["NextKey"]["DungeonID"] = 1;
			// Both sides are set because sign-in has already copied the server's state to the
			// client; changing only one would leave them disagreeing.
			SelfInfo.Instance.ChallengeInfo.EquipDungeonInfo.SetEquipDungeonNextKey(0, new BaseData.PvEDungeon.Key(500, 1, BaseData.PvEDungeon.EDIFFICULTY.EASY));
			Click("EquipDungeonView/01_WeaponTab");

			// Point2 is the third floor, one past the open second stage, so its enter is refused
			// with a popup.
			Click("00_Weapon/PointList/Point2/01_Round");
			Assert.Contains("\"Goblins guard the forge, floor 3.\"", Tree("EquipDungeonView/08_StageDesc"));
			Click("EquipDungeonView/07_BattleEnter");
			Assert.Contains("This stage is not open yet.", Tree("UIParentTrans/MessagePopup"));
			Click("MessagePopup/02_OK");

			EnterEquipStage("00_Weapon/PointList/Point1/01_Round", "Goblins guard the forge, floor 2.", "Weapon Forge 2");
			// Key(500, 1, EASY) comes back from the server as "500_1_0", so EASY is written as 0.
			Assert.Equal("500_1_0", (string)Player["Battle"]["Key"]);
		}

		[Fact]
		public void AStartTheServerFindsUnaffordableIsRefusedWithItsMessage()
		{
			OpenReady("InfiniteDungeonView");
			JObject tickets = (JObject)Player["Data"]["FREE_TICKETS"]["Hades"];
			// With the amount at zero and updatedTime set to now, no ticket can grow back before
			// the start, so the server refuses it.
			tickets["ticketAmount"] = 0;
			tickets["updatedTime"] = System.DateTime.UtcNow.ToString("o");

			Click("BattleReadyView/32_BattleEnter");
			Commands.Run("wait 1");

			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);
			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_TICKET), Tree("UIParentTrans/MessagePopup"));
			// A refused start leaves no battle record on the server.
			Assert.Null(Player["Battle"]);
		}

		[Fact]
		public void TheDeckPanelsArrowChoosesTheNextDeckAndTheServerKeepsIt()
		{
			OpenReady("AdventureMapView", "0_0_0");

			Click("HeroDeck/04_NextDeck");
			Commands.Run("wait 1");

			// The deck index is zero-based: index 1 is shown as "Deck 2/2".
			Assert.Equal(1, SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].SelCharDeckIdx);
			Assert.Equal(1, (int)Player["Login"]["Decks"]["Normal"]["SelIdx"]);
			string deck = Tree("BattleReadyView/01_DeckParent");
			Assert.Contains("02_DeckName \"Deck 2/2\"", deck);
			Assert.Contains("Slot0 [UIButton]\n        01_Illust [UITexture hero_sela]", deck);
		}

		[Fact]
		public void ABoostTurnedOnShowsItsGoldAndIsPaidAtTheStart()
		{
			OpenReady("AdventureMapView", "0_0_0");

			Click("BattleReadyView/21_AttackUp");

			// The seeded battle-item event takes 1,000 off the 5,000 of a boost (and of the random item) in this act.
			Assert.Contains("01_Gold \"11,000\"", Tree("UIParentTrans/FixedUI"));
			Assert.Contains("On [UISprite boost_on]", Tree("BattleReadyView/21_AttackUp"));
			AssertEntered("pvestart", PanelBattle.GameMode.Adventure);
			Assert.True((bool)Player["Battle"]["IsATTUpItemUsed"]);
			// The player starts with 15,000 gold; one boost at 4,000 leaves 11,000. The top bar
			// already showed that amount before the start, and the server holds it afterwards.
			Assert.Equal(11000, (long)TestServer.Server.State.User["Gold"]);
			Assert.Equal(11000, SelfInfo.Instance.UserInfo.Gold);
		}

		[Fact]
		public void ABoostThePendingGoldCannotPayIsRefusedByTheScreen()
		{
			OpenReady("AdventureMapView", "0_0_0");
			// Only the client's gold is lowered. After the attack boost's 4,000, the 3,000 left
			// cannot pay the defense boost, so the screen refuses it without asking the server.
			SelfInfo.Instance.UserInfo.Gold = 7000;

			Click("BattleReadyView/21_AttackUp");
			Click("BattleReadyView/22_DefenseUp");

			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), Tree("UIParentTrans/MessagePopup"));
			Assert.DoesNotContain("On", Tree("BattleReadyView/22_DefenseUp"));
			// A battle item slot that is not set reads -1.
			Assert.Equal(-1, SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_DEF_ID));
			Assert.Contains("01_Gold \"3,000\"", Tree("UIParentTrans/FixedUI"));
		}

		[Fact]
		public void TheRandomBattleItemIsBoughtForGoldAndShown()
		{
			OpenReady("AdventureMapView", "0_0_0");
			// The random item also costs 5,000 less the event's 1,000; buying it takes 15,000 down
			// to 11,000 immediately, with no battle started.
			Assert.Contains("Cost\n    Text \"4,000\"", Tree("BattleReadyView/25_RandomItem"));

			Click("BattleReadyView/25_RandomItem");
			Commands.Run("wait 1");

			// The server picks the item; the client's RAND_ID slot and the name shown must both
			// follow that choice.
			int itemID = (int)Player["BattleItem"];
			Assert.Equal(itemID, SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.RAND_ID));
			Assert.Equal(11000, (long)TestServer.Server.State.User["Gold"]);
			Assert.Equal(11000, SelfInfo.Instance.UserInfo.Gold);
			Assert.Contains("Text \"" + Singleton<BaseData>.Instance.GetBattleItem(itemID).GetName + "\"", Tree("BattleReadyView/24_RandomItemView"));
		}

		[Fact]
		public void TheEnemyInfoShowsEachRoundsMonstersAndChecksTheOneClicked()
		{
			OpenReady("AdventureMapView", "0_0_0");

			Click("BattleReadyView/35_OpenEnemyInfo");
			Click("EnemyInfoPopup/EnemyList/Round1/Slot4/Main");

			string round = Tree("EnemyInfoPopup/EnemyList/Round1");
			// Only the monster that was clicked is checked; the other slots in the round stay off.
			Assert.Contains("Slot4\n    Checkbox [UIToggle on]", round);
			Assert.Contains("Slot0\n    Checkbox [UIToggle off]", round);
			Assert.Contains("Thumbnail [UITexture mon_shaman]", round);
			Click("EnemyInfoPopup/BtnClose");
			// GameObject.Find only returns active objects, so this null holds whether the popup
			// was hidden or destroyed.
			Assert.Null(GameObject.Find("UIParentTrans/EnemyInfoPopup/EnemyInfoPopup"));
		}

		[Fact]
		public void TheDeckEffectInfoShowsTheDecksTeamEffectsThenItsHeroesForce()
		{
			OpenReady("AdventureMapView", "0_0_0");

			Click("HeroDeck/07_DeckEffectInfo");
			Commands.Run("wait 0.1");
			string effects = Tree("UIParentTrans/DeckEffectPopup");
			Assert.Contains("TeamEffectUIItem_0", effects);
			Assert.Contains("Name \"Iron Vanguard\"", effects);
			// The first view lists team effects only, with no hero rows.
			Assert.DoesNotContain("Char0", effects);

			// InfoState switches the popup to the heroes' force, which drops the team-effect list.
			Click("DeckEffectPopup/InfoState");
			string force = Tree("UIParentTrans/DeckEffectPopup");
			Assert.Contains("Char4", force);
			Assert.DoesNotContain("TeamEffectItemParent", force);
		}

		[Fact]
		public void AMasterOrbRunOfAClearedStageShowsItsRewardsAndUpdatesThePlayer()
		{
			OpenReady("AdventureMapView", "0_0_0");

			Click("BattleReadyView/08_MasterOrbDefault");
			Click("MasterOrbUsePopup/06_Use");
			Commands.Run("wait 1");

			string result = Tree("UIParentTrans/BattleResultPopup");
			// A master orb run gives EXP but here stays within level 12.
			Assert.Contains("01_Level \"12 > 12\"", result);
			Assert.Contains("02_Exp \"340 > " + SelfInfo.Instance.UserInfo.EXP + "\"", result);
			Assert.True(SelfInfo.Instance.UserInfo.EXP > 340);
			// One run spends one orb, counts against the use limit and spends the stage's AP, like
			// a played battle.
			Assert.Equal(2, SelfInfo.Instance.UserInfo.MasterOrb);
			Assert.Equal(29, SelfInfo.Instance.UserInfo.MasterOrbUseLimit);
			Assert.Equal(55, SelfInfo.Instance.UserInfo.TotalAP);
			// The clear count of stage 0_0 Easy rises to 4, as it does after a won battle.
			Assert.Equal(4, SelfInfo.Instance.GetPvEDungeon(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY).ClrCnt);
			Assert.Equal(SelfInfo.Instance.UserInfo.Gold, (long)TestServer.Server.State.User["Gold"]);
			Assert.Contains("\"2\"", Tree("BattleReadyView/10_MasterOrbCount"));
		}

		[Fact]
		public void TheMasterOrbsOfAStageNotClearedCannotBeUsed()
		{
			OpenReady("AdventureMapView", "0_1_0");

			// Stage 0_1_0 has not been cleared, so its master orb button answers "error:
			// disabled"; Click would fail the test on that answer.
			Assert.StartsWith("error: disabled", Commands.Run("click BattleReadyView/08_MasterOrbDefault"));
			// The refused button must not reach the server: no "pvepass" request is recorded.
			Assert.DoesNotContain("pvepass", TestServer.Server.State.Requests.Select(r => r.Type));
		}
	}
}
