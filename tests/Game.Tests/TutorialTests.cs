using MELNERIO;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The tutorials' speeches in the speech box, line by line, each ended by the player's taps, as
	/// a new player meets them.
	/// </summary>
	public class TutorialTests
	{
		/// <summary>The speech box's Next tapped once for each line.</summary>
		public static void TapThrough(int lines)
		{
			for (int line = 0; line < lines; line++)
			{
				Commands.Run("click SpeechPanel/04_Next");
				Commands.Run("wait 0.5");
			}
		}

		private static string Speech()
		{
			return Commands.Run("tree SpeechPanel/03_Speech");
		}

		[Fact]
		public void ANewPlayersFirstStageTellsTheBattleReadyTheFirstBattlesAndTheResultsSpeeches()
		{
			SignInTests.StartAsANewPlayer("Tamsin");
			Commands.Run("click 06_Screens/AdventureMapView");
			Commands.Run("wait 0.5");
			Commands.Run("click AdventureMapView/01_List/Grid/0_0_0");
			Commands.Run("wait 1");

			// The battle-ready speech, a line a tap; the screen waits, its hand not yet shown.
			Assert.Contains("\"Here you ready your heroes for the stage: your deck, boosts and battle items.\"", Speech());
			Commands.Run("click SpeechPanel/04_Next");
			Assert.Contains("\"When all is set, the battle begins. Off we go!\"", Speech());
			Assert.DoesNotContain("Hand", Commands.Run("tree BattleReadyView/32_BattleEnter"));
			// The last tap ends it: the screen shows its hand over the enter button, and the battle
			// is entered (the tap's one frame is seen before the battle's scene loads).
			float frameTime = Commands.FrameTime;
			Commands.FrameTime = Commands.SettleTime;
			try
			{
				Commands.Run("click SpeechPanel/04_Next");
				Assert.Contains("Hand [UISprite tutorial_hand]", Commands.Run("tree BattleReadyView/32_BattleEnter"));
			}
			finally
			{
				Commands.FrameTime = frameTime;
			}
			Commands.Run("wait 1");
			Assert.Equal(SceneList.Battle, SceneChanger.curScene);

			// The first battle's speech holds its first round until it is tapped away.
			Assert.Contains("\"Your heroes act in turn, the fastest first. Watch them fight!\"", Speech());
			Commands.Run("wait 3");
			Assert.Contains("Round \"\"", Commands.Run("tree InGameUI"));
			Commands.Run("click SpeechPanel/04_Next");

			// The player picks each target; each next round starts with the auto skill's speech.
			for (int second = 0; second < 900 && !Speech().Contains("Victory!"); second++)
			{
				if (Speech().Contains("semi-auto"))
				{
					Commands.Run("click SpeechPanel/04_Next");
				}
				foreach (Transform bar in GameObject.Find("UIParentTrans/InGameUI/Bars").transform)
				{
					if (bar.Find("Target") != null && bar.Find("Target").gameObject.activeSelf)
					{
						Commands.Run("click Bars/" + bar.name);
					}
				}
				Commands.Run("wait 1");
			}

			// The result's speech comes over the won battle's result, and its end goes to the lobby.
			Assert.Contains("\"Victory! A won stage brings gold, items and experience.\"", Speech());
			Assert.Contains("07_Title \"Victory\"", Commands.Run("tree DGWPanelBattleResult"));
			Commands.Run("click SpeechPanel/04_Next");
			Commands.Run("wait 1");
			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);
			Assert.Contains("01_Nick \"Tamsin\"", Commands.Run("tree ContentsMainView"));
			// The level-up popup went with the battle's scene, untapped: it holds back no later one.
			Assert.False(CongratPopUp.IsPopupActive);
		}
	}
}
