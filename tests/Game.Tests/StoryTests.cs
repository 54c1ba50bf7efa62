using MELNERIO;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The stories told where the battle asks for them: a dungeon's story event with its lines, and
	/// the friend's help taught in its own battle.
	/// </summary>
	public class StoryTests
	{
		/// <summary>Signed in (unless already), the adventure stage key entered from the adventure map and the battle-ready screen.</summary>
		private static void EnterAdventure(string key, bool signIn = true)
		{
			if (signIn)
			{
				SignInTests.SignInAsGuest();
			}
			Commands.Run("click 06_Screens/AdventureMapView");
			Commands.Run("wait 0.5");
			Commands.Run("click AdventureMapView/01_List/Grid/" + key);
			Commands.Run("wait 1");
			Commands.Run("click BattleReadyView/32_BattleEnter");
			Commands.Run("wait 1");
		}

		[Fact]
		public void ADungeonsStoryEventShowsItsLinesBeforeTheBattleAndOnlyOnce()
		{
			EnterAdventure("0_1_0");
			Assert.Equal(SceneList.Battle, SceneChanger.curScene);
			string speech = Commands.Run("tree SpeechPanel");
			Assert.Contains("02_Name \"Guide\"", speech);
			Assert.Contains("03_Speech \"The woods ahead are dark. Stay close, and strike first!\"", speech);
			// The battle waits for the story: no round has begun.
			Assert.Contains("Round \"\"", Commands.Run("tree InGameUI"));

			Commands.Run("click SpeechPanel/04_Next");
			Assert.Contains("03_Speech \"We are ready. Lead the way!\"", Commands.Run("tree SpeechPanel"));
			Commands.Run("click SpeechPanel/04_Next");
			Commands.Run("wait 3");

			Assert.DoesNotContain("SpeechPanel", Commands.Run("tree"));
			Assert.DoesNotContain("Round \"\"", Commands.Run("tree InGameUI"));
			Assert.Equal((int)StoryItem.Status.Ended, DGWPlayerPrefs.GetInt("Story_DeepWoods_Status", 0));
		}

		[Fact]
		public void TheFifthWonDungeonHasTheNextBattleTeachTheFriendsHelpInItsOwnBattle()
		{
			// The seeded player has won the first stage three times: the fourth win, then the fifth.
			SignInTests.SignInAsGuest();
			for (int win = 4; win <= 5; win++)
			{
				Assert.False(DGWGameRule_FriendVisual.shouldShowFriendHelpingScene);
				EnterAdventure("0_0_0", false);
				BattleSceneTests.SetFullAuto();
				Assert.Contains("07_Title \"Victory\"", BattleSceneTests.PlayToResult());
				Commands.Run("click 06_OK");
				Commands.Run("wait 1");
			}
			Assert.True(DGWGameRule_FriendVisual.shouldShowFriendHelpingScene);

			EnterAdventure("0_0_0", false);
			Assert.Contains("03_Speech \"Friends can lend you their heroes. Let me show you how.\"", Commands.Run("tree SpeechPanel"));

			Commands.Run("click SpeechPanel/04_Next");
			Commands.Run("wait 1");
			Assert.Equal(PanelBattle.GameMode.FriendHelpingTeaching, PanelBattle.initialGameMode);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<DGWGameRule_FriendVisual>());
			Assert.False(DGWGameRule_FriendVisual.shouldShowFriendHelpingScene);

			// The lesson's battle: the player's deck against the guard deck's monsters, by itself.
			string ui = Commands.Run("tree InGameUI");
			Assert.Contains("Name \"Bran\"", ui);
			Assert.Contains("Name \"Ogre Chief\"", ui);
			Assert.Contains("Label \"FullAuto\"", ui);
			Assert.Contains("Thumbnail [UITexture npc_varol_s]", ui);
			// The friend's heroes stand 170 levels above the monsters.
			DGWGameRule_FriendHelp rule = (DGWGameRule_FriendHelp)DGWGameRule.Instance;
			int monsterLv = rule.monsterDeckTeam.Deck.First(c => c != null).SelfInfoCharacter.Lv;
			Assert.All(rule.friendDeckTeam.Deck.Where(c => c != null), c => Assert.Equal(monsterLv + 170, c.SelfInfoCharacter.Lv));

			// The friend's heroes come in, in the player's place.
			Commands.Run("click InGameUI/Friend");
			Commands.Run("wait 15");
			ui = Commands.Run("tree InGameUI/Bars");
			Assert.Contains("Name \"Lume\"", ui);
			Assert.DoesNotContain("Name \"Bran\"", ui);

			// Won or lost, the lesson ends in the lobby.
			for (int second = 0; second < 900 && SceneChanger.curScene != SceneList.Lobby; second += 10)
			{
				Commands.Run("wait 10");
			}
			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);
		}
	}
}
