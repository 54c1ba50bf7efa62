using System;
using System.Collections;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The friend-help lesson's battle: the player's deck against the guard-deck monsters, played
	/// by itself; the Friend button brings the friend team in, in the player's place. Whatever
	/// its result, the battle sends nothing and goes back to the lobby.
	/// </summary>
	public class DGWGameRule_FriendVisual : DGWGameRule_Visual
	{
		#region Private Value
		/// <summary>The turns the lesson's battle may last.</summary>
		private const int ROUND_TURN = 30;

		DGWVisualTeam playerTeamVisual;
		DGWVisualTeam monsterTeamVisual;
		DGWVisualTeam friendTeamVisual;

		WaitForSeconds WaitForSeconds_1 = new WaitForSeconds(0.1f);
		WaitForSeconds WaitForSeconds_30 = new WaitForSeconds(Util.FrameToTime(30));
		#endregion Private Value

		#region Public Init/Override Function
		/// <summary>
		/// Static, so the flag persists across battle scenes until something resets it.
		/// </summary>
		public static bool shouldShowFriendHelpingScene = false;
		/// <summary>
		/// Shows both teams at the first stage slot, the friend team hidden until it is called,
		/// and the Friend button with the friend's face; the turns begin.
		/// </summary>
		public void InitFriendHelp(DGWGameRule_FriendHelp GameRule)
		{
			Init(GameRule);
			BattleMode = PanelBattle.BattleMode.FullAuto;
			PanelBattle.initialBattleMode = BattleMode;
			_ingameUi.SetAutoIcon();
			_ingameUi.dungeonNameUIObject.SetActive(false);
			PanelBattle.Instance.camera.transform.localPosition = Vector3.zero;

			playerTeamVisual = CreateAllyTeamVisual(GameRule.playerDeckTeam, 0);
			_playerTeamVisual = playerTeamVisual;
			_ingameUi.SetCharacterVisual(playerTeamVisual.Deck, true);
			CreateEnemyTeamVisual(GameRule.monsterDeckTeam, 0);
			monsterTeamVisual = _enemyTeamVisualList[0];

			// Hidden until the button calls it.
			friendTeamVisual = CreateAllyTeamVisual(GameRule.friendDeckTeam, -1);
			_ingameUi.SetFriendBtnVisual(true);
			_ingameUi.SetFriendBtnFace(GameRule.friendFaceCharID);

			GameRule.RemainingTurns = ROUND_TURN;
			RunCoroutine(GameTurnSequence());
		}

		/// <summary>The friend team is called: the next turn brings it in (UseFriend).</summary>
		protected override void OnChangeToFriendDeckButtonPushed()
		{
			_skipUserInputWaitting = true;
			_isChangeToFriend = true;
			_ingameUi.SetFriendBtnVisual(false);
		}

		/// <summary>
		/// The player's heroes warp out and the friend's warp in at their place; the friend team
		/// fights on against the same monsters.
		/// </summary>
		protected override IEnumerator UseFriend()
		{
			_skipUserInputWaitting = false;
			_isChangeToFriend = false;
			RightTeam.ClearPresettedSkill();
			_ingameUi.OnCharDeselect();
			_ingameUi.SetCharacterVisual(friendTeamVisual.Deck, true);
			Util.PlayAudio("Audio_Global", "FriendCallingHorn", 1f);
			yield return WaitForSeconds_30;

			foreach (DGWVisualChar hero in playerTeamVisual.Deck)
			{
				if (hero != null)
				{
					hero.WarpBack();
				}
			}
			PosCalculator.Instance.SetAllyPos(friendTeamVisual, 0);
			yield return WaitForSeconds_30;

			yield return RunCoroutine(new DGWFriendHandler_Visual().PlaySequencedTeamWarpIn(friendTeamVisual));
			yield return WaitForSeconds_1;

			((DGWGameRule_FriendHelp)_gameRule).ChangeToFriendDeck();
			RunCoroutine(GameTurnSequence());
		}
		protected override void SetBackground()
		{
			SetStageMap("Volcano_New");
		}

		protected override void SetMusic()
		{
			// NOTES: 이 곳에 던전에서 사용되는 음악 이름을 집어 넣어줍니다.
			BGMControlCenter.Instance.SetMusic(BGMControlCenter.HARD_BATTLE_GROUND, true);
		}

		/// <summary>Won or lost, the lesson ends in the lobby's main screen.</summary>
		protected override void OnGameFinished()
		{
			DelayedRun(1, () => SceneChanger.ChangeScene(SceneList.Lobby, ViewNo.kContentsMainView));
		}

		protected override void SendGameResultToServer(Action endAction)
		{
		}
		
		protected override void ResultReceiver(ResultInfoBase receivedData)
		{
		}
		#endregion Public Init/Override Function
	}
}
