/*
 * Runs a single-stage PvE battle shown under a fixed localized title. The battle mode is forced to
 * Manual, the next and previous dungeon buttons are hidden, and the player team is created at slot
 * 0. Play then goes straight from the round banner and the ally warp-in into the turn loop, with
 * no opening camera tween. StartNewRound and IsBossRound are not overridden, so round changes and
 * boss checks use the base versions. Lost and TurnOver results are sent through the general PvE
 * endpoint, and the result window opens when the reply arrives.
 */
using System;
using System.Collections;
using UnityEngine;

namespace MELNERIO
{
	public class DGWGameRule_HadesVisual : DGWGameRule_PVEVisual
	{
		#region Public Init Function
		public override void InitPvE(DGWGameRule gameRule)
		{
			Init(gameRule);
			DontShowNextOrPrevDungeonBtn();
			
			// Setting initialBattleMode as well makes the forced Manual mode the starting mode
			// that other code reads.
			BattleMode = PanelBattle.BattleMode.Manual;
			PanelBattle.initialBattleMode = BattleMode;
			_ingameUi.SetAutoIcon();

			CreatePlayerTeamVisual(0);
			CreateEnemyTeamVisuals();

			_ingameUi.dungeonNameLabel.text = _Lang.Str(535);
			// (1280, 280) is slot 2 in the 640-by-140 step that the base class uses for round
			// slots.
			PanelBattle.Instance.camera.transform.localPosition = new Vector3(1280, 280, 0);
			
			RunCoroutine(FirstRoundSequence());
		}
		#endregion Public Init Function

		#region Protected Function
		protected override void SetBackground()
		{
			SetStageMap("MissionAslion_New");
		}
		
		protected override void SetMusic()
		{
			// NOTES: 이 곳에 던전에서 사용되는 음악 이름을 집어 넣어줍니다.
			BGMControlCenter.Instance.SetMusic(BGMControlCenter.HARD_BATTLE_GROUND, true);
		}
		
		protected IEnumerator FirstRoundSequence()
		{
			Simulator.InitializeFirstSkillAutoSelectTurn();
			// Passes true for the isHades flag, which ShowRound receives along with the stage
			// name.
			float waitingTime = ShowCurrentRoundIndicator(true);
			yield return new WaitForSeconds(waitingTime);

			_gameRule.ResetRound();
			yield return RunCoroutine(WarpAllyTeamToNextRound(CurrentRoundCount));
			// Adds a 30-frame pause on top of the 15-frame wait that WarpAllyTeamToNextRound
			// already ends with.
			yield return WaitForSeconds_30;
			_gameRule.ResumeTime();
			RunCoroutine(GameTurnSequence());
		}
		#endregion Protected Function
	
		#region DGW_GameRule_PVE Override

		protected override bool IsGameEnd()
		{
			bool isGameEnd = false;
			
			// A win goes to OnEndRound, which sends the result after the last round; a loss or a
			// turn-out is sent at once.
			switch (_gameRule.CurrentGameResult)
			{
				case DGWGameRule.GameResult.Win:
					RunCoroutine(OnEndRound());
					isGameEnd = true;
					break;
				case DGWGameRule.GameResult.Lost:
				case DGWGameRule.GameResult.TurnOver:
					SendGameResultToServer(()=>OnGameFinished());
					isGameEnd = true;
					break;
			}

			return isGameEnd;
		}

		protected override void OnGameFinished()
		{
			// Only Win skips the DelayedRun(1, ...) wait before the result window.
			switch (GameResult)
			{
				case DGWGameRule.GameResult.Win:
					ProceedGameResult();
					break;
				case DGWGameRule.GameResult.Lost:
					DelayedRun(1, ()=>ProceedGameResult());
					break;
				case DGWGameRule.GameResult.TurnOver:
					DelayedRun(1, ()=>ProceedGameResult());
					break;
			}
		}
		
		protected override void SendGameResultToServer(Action endAction)
		{
			_resultInfoBase = new PVEResultInfo();
			BaseResultSetting();
			_resultReceivedAction = endAction;
			// Uses SendPVEResultToServer, where the Equip and Honor visuals use their own dungeon
			// endpoints.
			DGWResultSender.SendPVEResultToServer((PVEResultInfo) _resultInfoBase, ResultReceiver);
		}

		protected override void ResultReceiver(ResultInfoBase receivedData)
		{
			_resultInfoBase = (PVEResultInfo) receivedData; 
			_resultReceivedAction();
		}
		#endregion DGW_GameRule_PVE Override
	}
}
