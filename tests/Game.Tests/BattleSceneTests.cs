using System.Collections.Generic;
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The battle scene: each mode's battle from the Battle scene's load to its result window and
	/// back to the lobby, against the server stand-in; and the turn loop's rules the battles rest
	/// on (its end on each result, round advance, the friend's deck, the player's choices).
	/// </summary>
	public class BattleSceneTests
	{
		/// <summary>
		/// Signed in, a dungeon entered from the lobby as the player enters it: its list opened
		/// from the main screen, its row (null: the first) picked, the battle-ready screen's enter.
		/// </summary>
		private static void EnterFromList(string listView, string row = null, bool signIn = true)
		{
			if (signIn)
			{
				SignInTests.SignInAsGuest();
			}
			Commands.Run("click 06_Screens/" + listView);
			Commands.Run("wait 0.5");
			Commands.Run("click " + listView + "/01_List/Grid/" + (row ?? UnityEngine.GameObject.Find("UIParentTrans/" + listView + "/01_List/Grid").transform.GetChild(0).name));
			Commands.Run("wait 1");
			EnterFromReadyScreen();
		}

		private static void EnterFromReadyScreen()
		{
			Commands.Run("click BattleReadyView/32_BattleEnter");
			Commands.Run("wait 1");
			Assert.Equal(SceneList.Battle, SceneChanger.curScene);
		}

		/// <summary>
		/// Signed in, a screen of the main screen opened (the popup it shows first, if named, closed)
		/// and its enter clicked: the battle-ready screen.
		/// </summary>
		private static void OpenReadyScreen(string view, string firstPopupsOK = null)
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/" + view);
			Commands.Run("wait 1");
			if (firstPopupsOK != null)
			{
				Assert.Equal("ok", Commands.Run("click " + firstPopupsOK));
			}
			Commands.Run("click UIParentTrans/" + view + "/1000_Enter");
			Commands.Run("wait 1");
		}

		/// <summary>The battle mode button clicked until the battle plays itself (the modes that start in manual).</summary>
		internal static void SetFullAuto()
		{
			for (int click = 0; click < 3 && DGWGameRule_Visual.Instance.BattleMode != PanelBattle.BattleMode.FullAuto; click++)
			{
				Commands.Run("click InGameUI/Auto");
			}
		}

		/// <summary>Game time runs until the result window shows (at most limit seconds); the UI tree then.</summary>
		internal static string PlayToResult(int limit = 900)
		{
			string tree = string.Empty;
			for (int second = 0; second < limit && !tree.Contains("07_Title"); second += 10)
			{
				Commands.Run("wait 10");
				tree = Commands.Run("tree");
			}
			return tree;
		}

		private static JObject EndRequest(string type)
		{
			return TestServer.Server.State.Requests.Last(r => r.Type == type).Params;
		}

		/// <summary>The result window's OK: the lobby's main screen, showing the player's gold.</summary>
		private static void BackToLobby(string gold)
		{
			Commands.Run("click 06_OK");
			Commands.Run("wait 1");
			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);
			Assert.Contains("03_Gold \"" + gold + "\"", Commands.Run("tree"));
		}

		/// <summary>The items the start decided the monsters drop (each its EREWARD).</summary>
		private static List<int> DroppedItems(JToken battle)
		{
			return battle["Drops"].Children<JProperty>().SelectMany(round => round.Value.Children<JProperty>()).Select(mob => (int)mob.Value[0]).ToList();
		}

		private static string Line(string tree, string part)
		{
			return tree.Split('\n').First(line => line.Contains(part));
		}

		[Fact]
		public void AnAdventureBattleIsWonAndItsResultReturnsToTheLobbyWithTheServersRewards()
		{
			EnterFromList("AdventureMapView", "0_0_0");
			SetFullAuto();
			JToken battle = TestServer.Server.State.Player["Battle"].DeepClone();

			string tree = PlayToResult();
			long gold = SelfInfo.Instance.UserInfo.Gold;
			Assert.Contains("07_Title \"Victory\"", tree);
			Assert.Contains("03_Gold \"15,000 > " + Util.GetNumberStr(gold) + "\"", tree);
			// The window lists the gold and items the server gave, and the battle's counters counted them.
			string rewards = Line(tree, "05_Rewards");
			Assert.Contains("\"Gold x" + (gold - 15000), rewards);
			Assert.All(DroppedItems(battle), item => Assert.Contains(BaseData.PvEDungeon.RewardName[item] + " x", rewards));
			string counters = Commands.Run("tree InGameUI");
			Assert.Contains("Gold\n    Label \"Gold\"\n    Value \"" + (gold - 15000) + "\"", counters);
			Assert.Contains("Items\n    Label \"Items\"\n    Value \"" + (DroppedItems(battle).Count + battle["CharPieces"].Count()) + "\"", counters);
			Assert.True(gold > 15000);
			Assert.Equal((long)TestServer.Server.State.User["Gold"], gold);
			Assert.Equal(4, SelfInfo.Instance.GetPvEDungeon(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY).ClrCnt);
			Assert.True((bool)EndRequest("pveend")["IsWin"]);

			BackToLobby(Util.GetNumberStr(gold));
		}

		[Fact]
		public void ABattlesEXPReachingTheNextLevelRaisesItAndTheResultCongratulates()
		{
			SignInTests.SignInAsGuest();
			// One EXP short of level 13 (390 in the user level table), on the server and as sign-in read it.
			TestServer.Server.State.User["EXP"] = 389;
			SelfInfo.Instance.UserInfo.EXP = 389;
			EnterFromList("AdventureMapView", "0_0_0", false);
			SetFullAuto();

			string tree = PlayToResult();
			Assert.Contains("01_Level \"12 > 13\"", tree);
			Assert.Equal(13, (int)TestServer.Server.State.User["Lv"]);
			// The first deck's master, the player, and the caps of level 13.
			Assert.Contains("Title \"Level Up\"\n    LevelUp\n      Master [UITexture master_aldric_s]\n      Nick \"Aria\"\n      Level \"13\"\n"
				+ "      ItemInven \"120\"\n      HeroInven \"60\"\n      MaxAP \"70\"", Commands.Run("tree CongratPopUp"));
			Commands.Run("click CongratPopUp");
			Commands.Run("wait 1");
			Assert.StartsWith("error", Commands.Run("tree CongratPopUp"));

			BackToLobby(Util.GetNumberStr(SelfInfo.Instance.UserInfo.Gold));
			Assert.Contains("02_Level \"Lv.13\"", Commands.Run("tree"));
		}

		[Fact]
		public void AWeakDeckLosesAndTheLossGivesNothing()
		{
			SignInTests.SignInAsGuest();
			// The second deck with one hero left: Lume (level 7) alone.
			SelfInfo.HeroDeckInfo decks = SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal];
			decks.CharDeckList[1].CharInvenCSNs = new ulong[] { 6, 0, 0, 0, 0, 0 };
			decks.SelCharDeckIdx = 1;
			EnterFromList("HonorDungeonView", null, false);
			SetFullAuto();

			string tree = PlayToResult();
			Assert.Contains("DGWPanelBattleResultDefeat", tree);
			Assert.Contains("07_Title \"Defeat\"", tree);
			Assert.Contains("03_Gold \"15,000 > 15,000\"", tree);
			Assert.False((bool)EndRequest("endPvEHonor")["IsWin"]);
			BackToLobby("15,000");
		}

		[Theory]
		[InlineData("DailyDungeon", "pveend")]
		[InlineData("InfiniteDungeonView", "pveend")]
		[InlineData("HonorDungeonView", "endPvEHonor")]
		[InlineData("EquipDungeonView", "endPvEEquip")]
		public void EachDungeonsBattleIsWonAndItsEndAnswerShownAndKept(string listView, string endRequest)
		{
			if (listView == "EquipDungeonView")
			{
				// The first visit plays the equipment dungeon's tutorial, five speeches, which ends going back.
				SignInTests.SignInAsGuest();
				Commands.Run("click 06_Screens/EquipDungeonView");
				TutorialTests.TapThrough(5);
				Commands.Run("click 06_Screens/EquipDungeonView");
				Commands.Run("click EquipDungeonView/07_BattleEnter");
				Commands.Run("wait 1");
				EnterFromReadyScreen();
			}
			else
			{
				EnterFromList(listView);
			}
			SetFullAuto();
			// The server grants a hero piece of round 0's second monster, which its end answer tells.
			TestServer.Server.State.Player["Battle"]["CharPieces"] = new JArray("0_1");
			int pieces = SelfInfo.Instance.NumberPieceOfHeroDic.Values.Sum();

			string tree = PlayToResult();
			long gold = SelfInfo.Instance.UserInfo.Gold;
			long exp = SelfInfo.Instance.UserInfo.EXP;
			Assert.Contains("07_Title \"Victory\"", tree);
			Assert.Contains("02_Exp \"340 > " + Util.GetNumberStr(exp) + "\"", tree);
			Assert.Contains("03_Gold \"15,000 > " + Util.GetNumberStr(gold) + "\"", tree);
			Assert.Contains("05_Rewards \"Gold x" + (gold - 15000), tree);
			Assert.Contains("Hero Piece x1", Line(tree, "05_Rewards"));
			Assert.Equal(pieces + 1, SelfInfo.Instance.NumberPieceOfHeroDic.Values.Sum());
			Assert.True(exp > 340);
			Assert.Equal((long)TestServer.Server.State.User["Gold"], gold);
			Assert.True((bool)EndRequest(endRequest)["IsWin"]);
			BackToLobby(Util.GetNumberStr(gold));
		}

		[Fact]
		public void TheGuildBattlesDamageIsItsScoreAddedToTheGuilds()
		{
			OpenReadyScreen("GuildBattleView");
			Commands.Run("click BattleReadyView/32_BattleEnter");
			Commands.Run("click MessagePopup/03_Yes");
			Commands.Run("wait 1");
			Assert.Equal(PanelBattle.GameMode.SandbagBoss, PanelBattle.initialGameMode);
			SetFullAuto();

			string tree = PlayToResult();
			int score = (int)EndRequest("endSandbagBoss")["Score"];
			Assert.True(score > 0);
			Assert.Contains("07_Title \"Score " + Util.GetNumberStr(score) + "\"", tree);
			Assert.Equal(1200 + score, SelfInfo.Instance.GuildInfo.GuildBattleScore);
			BackToLobby("15,000");
		}

		/// <summary>Game time runs until the player is asked to pick a target (at most 60 seconds): a marked bar's name.</summary>
		private static string WaitForTargetChoice()
		{
			for (int frame = 0; frame < 1800; frame++)
			{
				foreach (UnityEngine.Transform bar in DGWInGameUI.Instance.BarParent)
				{
					if (bar.Find("Target").gameObject.activeSelf)
					{
						return bar.name;
					}
				}
				Commands.Run("wait 0.033");
			}
			return null;
		}

		[Fact]
		public void InManualModeThePlayerPicksASkillToFireOrTheTarget()
		{
			EnterFromList("AdventureMapView", "0_0_0");
			Assert.NotNull(WaitForTargetChoice());

			// Kaia (slot 1) picked: her skills; Shield Wall fires instead of the turn's attack.
			Commands.Run("click InGameUI/Heroes/1");
			Assert.Contains("Label \"Shield Wall\"", Commands.Run("tree InGameUI/Skills"));
			Commands.Run("click InGameUI/Skills/0");
			DGWNewSkill shieldWall = DGWGameRule.Instance.PlayerTeam.Deck[1].ActiveSkill[0];
			Assert.True(shieldWall.CurrentCoolTime > DGWNewSkill.GLOBAL_COOLTIME);
			Assert.Equal("Shield Wall", UnityEngine.GameObject.Find("SkillInfo").GetComponentInChildren<UILabel>().text);
			Assert.DoesNotContain("Skills", Commands.Run("tree InGameUI"));

			// The next hero's turn: the bar clicked is the one hit.
			string target = WaitForTargetChoice();
			DGWCharacter enemy = System.Array.Find(DGWGameRule.Instance.LeftTeam.Deck, c => c != null && "Bar" + c.ID == target);
			Commands.Run("click InGameUI/Bars/" + target);
			Commands.Run("wait 2");
			Assert.True(enemy.CurrentHP < enemy.MaxHP);
		}

		[Fact]
		public void ARoundThatRunsOutOfTurnsEndsTheBattleAsLost()
		{
			EnterFromList("HonorDungeonView");
			SetFullAuto();
			DGWGameRule.Instance.RemainingTurns = 1;

			string tree = PlayToResult();
			Assert.Equal(DGWGameRule.GameResult.TurnOver, DGWGameRule.Instance.CurrentGameResult);
			Assert.Contains("07_Title \"Defeat\"", tree);
			Assert.False((bool)EndRequest("endPvEHonor")["IsWin"]);
		}

		[Fact]
		public void AWonRoundAdvancesToTheNextRoundsEnemiesAndStageSlot()
		{
			EnterFromList("AdventureMapView", "0_0_0");
			SetFullAuto();
			DGWGameRule rule = DGWGameRule.Instance;
			for (int second = 0; second < 120 && rule.LeftTeam != rule.EnemyTeamList[1]; second++)
			{
				Commands.Run("wait 1");
			}

			// Round 1's team fights the heroes, who stand (and the camera looks) at the next stage slot.
			Assert.Equal(1, rule.CurrentRound);
			Assert.Same(rule.EnemyTeamList[1], rule.LeftTeam);
			Assert.Equal(DGWGameRule.GameResult.Invalid, rule.CurrentGameResult);
			Assert.Equal(1, DGWGameRule_Visual.Instance.PlayerTeamVisual.RoundPos);
			Assert.Equal(new UnityEngine.Vector3(640, 140, 0), PanelBattle.Instance.camera.transform.localPosition);
			Assert.Contains("Round \"Easy Forest Edge Round 2\"", Commands.Run("tree InGameUI"));
		}

		[Fact]
		public void TheFriendsDeckFightsItsTurnsThenThePlayersDeckComesBackWithTheTurnsItHad()
		{
			// The friend screen seen, the battle-ready screen's helper button turns a friend's deck
			// on: Cyra's (Rook and Vex), whose face the button shows.
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/FriendView");
			Commands.Run("wait 0.5");
			Commands.Run("key Escape");
			Commands.Run("click 06_Screens/AdventureMapView");
			Commands.Run("wait 0.5");
			Commands.Run("click AdventureMapView/01_List/Grid/0_0_0");
			Commands.Run("wait 1");
			Commands.Run("click BattleReadyView/34_OpenFriendHero");
			Commands.Run("wait 1");
			Assert.Contains("Character [UITexture hero_rook]", Commands.Run("tree BattleReadyView/34_OpenFriendHero"));
			EnterFromReadyScreen();
			SetFullAuto();
			DGWGameRule_Adventure rule = (DGWGameRule_Adventure)DGWGameRule.Instance;

			Commands.Run("click InGameUI/Friend");
			for (int frame = 0; frame < 900 && rule.RightTeam != rule.FriendHandler.FriendTeam; frame++)
			{
				Commands.Run("wait 0.033");
			}
			Assert.Same(rule.FriendHandler.FriendTeam, rule.RightTeam);
			Assert.Equal(2, rule.RemainingTurns);
			int playersTurns = rule.FriendHandler.GetRemainingTurn();
			Assert.DoesNotContain("Friend [UIButton]", Commands.Run("tree InGameUI"));

			for (int frame = 0; frame < 1800 && rule.RightTeam != rule.PlayerTeam; frame++)
			{
				Commands.Run("wait 0.033");
			}
			Assert.Same(rule.PlayerTeam, rule.RightTeam);
			Assert.Equal(playersTurns, rule.RemainingTurns);
			Assert.True(rule.FriendHandler.UsedFriendDeck);
			PlayToResult();
			Assert.Equal(3003UL, (ulong)EndRequest("pvestart")["FriendUSN"]);
			Assert.True((bool)EndRequest("pveend")["UseFriendDeck"]);
		}

		[Fact]
		public void AnArenaBattleAgainstAnotherPlayersDeckIsWonAndCountedInTheRecord()
		{
			OpenReadyScreen("ArenaView", "RankingRewardPopup/06_OK");
			// The nearest score's player, Cyra, fields her two heroes at level 1 (at their own level
			// the battle is a toss-up once the player's one damage dealer falls).
			foreach (JToken hero in TestServer.Server.State.Player["Users"].First(u => (string)u["Nick"] == "Cyra")["Chars"])
			{
				hero["Lv"] = 1;
			}
			EnterFromReadyScreen();

			string versus = Commands.Run("tree PvPVersusPopUp");
			Assert.Contains("PlayerNameLabel \"Aria\"", versus);
			Assert.Contains("EnemyNameLabel \"Cyra\"", versus);
			Assert.Contains("EnemyRankValue \"15\"", versus);
			SetFullAuto();

			string tree = PlayToResult();
			Assert.Contains("07_Title \"Victory\"", tree);
			Assert.True((bool)EndRequest("pvpend")["IsWin"]);
			Assert.Equal(1, SelfInfo.Instance.PvPArenaInfo.PVPUserInfo.Win);
			BackToLobby("15,000");
		}
	}
}
