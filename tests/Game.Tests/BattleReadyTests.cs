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
			Assert.Equal("ok", Commands.Run("click " + path));
		}

		/// <summary>Signed in, the dungeon list opened from the main screen and the row of its dungeon (null: the first) picked.</summary>
		private static void OpenReady(string listView, string row = null)
		{
			SignInTests.SignInAsGuest();
			Click("06_Screens/" + listView);
			Commands.Run("wait 0.5");
			Click(listView + "/01_List/Grid/" + (row ?? GameObject.Find("UIParentTrans/" + listView + "/01_List/Grid").transform.GetChild(0).name));
			Commands.Run("wait 1");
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
			Assert.Contains("Ap\n      Text \"5\"", tree);
			Assert.Contains("Slot0 [UIButton]\n          01_Illust [UITexture hero_bran]", tree);
			Assert.Contains("Round2", tree);
			Assert.Contains("Thumbnail [UITexture mon_ogre]", tree);

			AssertEntered("pvestart", PanelBattle.GameMode.Adventure);
			Assert.Equal(55, SelfInfo.Instance.UserInfo.TotalAP);
			Assert.Equal(55, (int)TestServer.Server.State.User["TotalAP"]);
			Assert.Equal("0_0_0", (string)Player["Battle"]["Key"]);
			Assert.NotEmpty(Player["Battle"]["Drops"]["2"]);
		}

		[Theory]
		[InlineData("DailyDungeon", "missiondailydungeonstart", PanelBattle.GameMode.Daily, "Daily")]
		[InlineData("InfiniteDungeonView", "missionhadesdungeonstart", PanelBattle.GameMode.Hades, "Hades")]
		[InlineData("HonorDungeonView", "startPvEHonor", PanelBattle.GameMode.Honor, "Honor")]
		public void AChallengeDungeonPickedFromItsListIsEnteredForATicket(string listView, string request, PanelBattle.GameMode mode, string ticket)
		{
			OpenReady(listView);
			Assert.Contains("ApFree\n    Icon [UISprite " + MonoSingleton<FixedUI>.Instance.GetTicketIconName(SelfInfo.Instance.SelDungeonKey.ActID) + "]", Tree("BattleReadyView/32_BattleEnter"));

			AssertEntered(request, mode);
			JToken tickets = Player["Data"]["FREE_TICKETS"][ticket];
			// The tickets grew back to the full count since the seed's time, and one was spent.
			Assert.Equal((int)tickets["maxTicket"] - 1, (int)tickets["ticketAmount"]);
		}

		[Fact]
		public void AnEquipmentDungeonPartsStageIsEnteredForAProtectorStone()
		{
			SignInTests.SignInAsGuest();
			// The first visit plays the equipment dungeon's tutorial, five speeches, which ends going back.
			Click("06_Screens/EquipDungeonView");
			TutorialTests.TapThrough(5);
			Click("06_Screens/EquipDungeonView");
			Click("EquipDungeonView/02_ArmorTab");
			Assert.Contains("\"Slimes block the way.\"", Tree("EquipDungeonView/08_StageDesc"));
			Click("EquipDungeonView/07_BattleEnter");
			Commands.Run("wait 1");
			Assert.Contains("\"Armor Vault 1\"", Tree("BattleReadyView/03_DungeonTitle"));

			AssertEntered("startPvEEquip", PanelBattle.GameMode.Equip);
			Assert.Equal("501_0_0", (string)Player["Battle"]["Key"]);
			Assert.Equal(2, (int)Player["Data"]["FREE_TICKETS"]["Equip"]["ticketAmount"]);
		}

		[Fact]
		public void AStartTheServerFindsUnaffordableIsRefusedWithItsMessage()
		{
			OpenReady("InfiniteDungeonView");
			JObject tickets = (JObject)Player["Data"]["FREE_TICKETS"]["Hades"];
			tickets["ticketAmount"] = 0;
			tickets["updatedTime"] = System.DateTime.UtcNow.ToString("o");

			Click("BattleReadyView/32_BattleEnter");
			Commands.Run("wait 1");

			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);
			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_TICKET), Tree("UIParentTrans/MessagePopup"));
			Assert.Null(Player["Battle"]);
		}

		[Fact]
		public void TheDeckPanelsArrowChoosesTheNextDeckAndTheServerKeepsIt()
		{
			OpenReady("AdventureMapView", "0_0_0");

			Click("HeroDeck/04_NextDeck");
			Commands.Run("wait 1");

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

			// The seeded battle-item event takes 1,000 off the 5,000 of a boost in this act.
			Assert.Contains("01_Gold \"11,000\"", Tree("UIParentTrans/FixedUI"));
			Assert.Contains("On [UISprite boost_on]", Tree("BattleReadyView/21_AttackUp"));
			AssertEntered("pvestart", PanelBattle.GameMode.Adventure);
			Assert.True((bool)Player["Battle"]["IsATTUpItemUsed"]);
			Assert.Equal(11000, (long)TestServer.Server.State.User["Gold"]);
			Assert.Equal(11000, SelfInfo.Instance.UserInfo.Gold);
		}

		[Fact]
		public void ABoostThePendingGoldCannotPayIsRefusedByTheScreen()
		{
			OpenReady("AdventureMapView", "0_0_0");
			SelfInfo.Instance.UserInfo.Gold = 7000;

			Click("BattleReadyView/21_AttackUp");
			Click("BattleReadyView/22_DefenseUp");

			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), Tree("UIParentTrans/MessagePopup"));
			Assert.DoesNotContain("On", Tree("BattleReadyView/22_DefenseUp"));
			Assert.Equal(-1, SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_DEF_ID));
			Assert.Contains("01_Gold \"3,000\"", Tree("UIParentTrans/FixedUI"));
		}

		[Fact]
		public void TheRandomBattleItemIsBoughtForGoldAndShown()
		{
			OpenReady("AdventureMapView", "0_0_0");

			Click("BattleReadyView/25_RandomItem");
			Commands.Run("wait 1");

			int itemID = (int)Player["BattleItem"];
			Assert.Equal(itemID, SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.RAND_ID));
			Assert.Equal(10000, (long)TestServer.Server.State.User["Gold"]);
			Assert.Equal(10000, SelfInfo.Instance.UserInfo.Gold);
			Assert.Contains("Text \"" + Singleton<BaseData>.Instance.GetBattleItem(itemID).GetName + "\"", Tree("BattleReadyView/24_RandomItemView"));
		}

		[Fact]
		public void TheEnemyInfoShowsEachRoundsMonstersAndChecksTheOneClicked()
		{
			OpenReady("AdventureMapView", "0_0_0");

			Click("BattleReadyView/35_OpenEnemyInfo");
			Click("EnemyInfoPopup/EnemyList/Round1/Slot4/Main");

			string round = Tree("EnemyInfoPopup/EnemyList/Round1");
			Assert.Contains("Slot4\n    Checkbox [UIToggle on]", round);
			Assert.Contains("Slot0\n    Checkbox [UIToggle off]", round);
			Assert.Contains("Thumbnail [UITexture mon_shaman]", round);
			Click("EnemyInfoPopup/BtnClose");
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
			Assert.DoesNotContain("Char0", effects);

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
			Assert.Contains("01_Level \"12 > 12\"", result);
			Assert.Contains("02_Exp \"340 > " + SelfInfo.Instance.UserInfo.EXP + "\"", result);
			Assert.True(SelfInfo.Instance.UserInfo.EXP > 340);
			Assert.Equal(2, SelfInfo.Instance.UserInfo.MasterOrb);
			Assert.Equal(29, SelfInfo.Instance.UserInfo.MasterOrbUseLimit);
			Assert.Equal(55, SelfInfo.Instance.UserInfo.TotalAP);
			Assert.Equal(4, SelfInfo.Instance.GetPvEDungeon(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY).ClrCnt);
			Assert.Equal(SelfInfo.Instance.UserInfo.Gold, (long)TestServer.Server.State.User["Gold"]);
			Assert.Contains("\"2\"", Tree("BattleReadyView/10_MasterOrbCount"));
		}

		[Fact]
		public void TheMasterOrbsOfAStageNotClearedCannotBeUsed()
		{
			OpenReady("AdventureMapView", "0_1_0");

			Assert.StartsWith("error: disabled", Commands.Run("click BattleReadyView/08_MasterOrbDefault"));
			Assert.DoesNotContain("pvepass", TestServer.Server.State.Requests.Select(r => r.Type));
		}
	}
}
