/*
 * Runs the on-screen side of an equipment dungeon battle. It builds the team visuals and moves the
 * camera to the first round's slot. It then chains coroutines from a short camera tween, through
 * the round banner and the ally warp-in, into the shared turn loop. Later rounds return through
 * StartNewRound, and boss rounds through IsBossRound. The end of play goes through IsGameEnd: a
 * win hands off to OnEndRound, while any other ending sends the result to the server. The reply
 * calls back through ResultReceiver, which runs the action that SendGameResultToServer stored in
 * _resultReceivedAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	public class DGWGameRule_EquipVisual : DGWGameRule_PVEVisual
	{
		#region Public Init Function
		public override void InitPvE(DGWGameRule gameRule)
		{
			Init(gameRule);
			
			// The player team is created at slot -1, not at a stage slot. FirstRound later places
			// it at the current round's slot through WarpAllyTeamToNextRound.
			CreatePlayerTeamVisual(-1);
			// Enemy teams are laid out one per round, starting at slot MaxRound - TotalRound.
			CreateEnemyTeamVisuals();

			_ingameUi.dungeonNameUIObject.SetActive(true);
			_ingameUi.dungeonNameLabel.text = Singleton<BaseData>.Instance.GetEquipDungeon(_gameRule.SelectedDungeonKey).DungeonName;
			
			// Keeps whatever mode PanelBattle.initialBattleMode already holds, where the Hades and
			// Honor visuals force Manual.
			BattleMode = PanelBattle.initialBattleMode;
			_ingameUi.SetAutoIcon();
			
			// True when any round has boss data. The cast expects a DGWGameRule_Equip; with any
			// other rule type it yields null.
			bool isBossRound = ( gameRule as DGWGameRule_Equip )._bossData.Count > 0;
			_ingameUi.DisplayRoundInfoInitialize(isBossRound);
			SetDungeonStageName();

			// NOTES: 장비 던전은 3막까지만 있기에 고정값으로 처리함.
			PanelBattle.Instance.camera.transform.localPosition = new Vector3(640, 140, 0);
			// The camera starts at the slot-1 position set just above, and GameBeginningSequence
			// then tweens it to the real starting slot.
			RunCoroutine(GameBeginningSequence());
		}
		
		/// <summary>
		/// 장비 던전의 스테이지 이름을 설정함
		/// </summary>
		private void SetDungeonStageName()
		{
			BaseData.EquipDungeon dungeon = Singleton<BaseData>.Instance.GetEquipDungeon(_gameRule.SelectedDungeonKey);
			CurrentDungeonStageName = dungeon.DungeonName;
		}
		#endregion Public Init Function
		
		#region Protected Function
		protected override void SetBackground()
		{
			SetStageMap("Equip_New");
		}
		
		private IEnumerator GameBeginningSequence()
		{
			// For example, with MaxRound 3 and TotalRound 2 this is 1, and the camera goes to
			// (640, 140, 0). With TotalRound 3 it is 0, and the camera goes to the origin.
			int startingRoundPos = MaxRound - TotalRound;
			float totalTimeToReach = 0.1f;

			Vector3 movingPosition = new Vector3(640 * startingRoundPos, 140 * startingRoundPos, 0);
			PanelBattle.Instance.TweenCamera(movingPosition, iTween.EaseType.easeInOutExpo, totalTimeToReach);
			// Waits exactly the tween time so the round banner shows only after the camera has
			// arrived.
			yield return new WaitForSeconds(totalTimeToReach);
			RunCoroutine(FirstRoundSequence());
		}
		
		private IEnumerator FirstRoundSequence()
		{
			// Runs only before the first round; StartNewRound skips it.
			Simulator.InitializeFirstSkillAutoSelectTurn();

			// ShowCurrentRoundIndicator returns how long the banner stays up, and the wait uses
			// that length.
			float waitingTime = ShowCurrentRoundIndicator();
			yield return new WaitForSeconds(waitingTime);

			_gameRule.ResetRound();
			RunCoroutine(FirstRound());
		}
		
		protected virtual IEnumerator FirstRound()
		{
			// ResumeTime runs only after the warp-in coroutine has finished, so the clock does not
			// run while heroes arrive.
			yield return RunCoroutine(WarpAllyTeamToNextRound(CurrentRoundCount));
			_gameRule.ResumeTime();
			RunCoroutine(GameTurnSequence());
		}
		
		/// <summary>
		/// 다음라운드 시퀀스를 실행함
		/// </summary>
		/// <returns></returns>
		protected override IEnumerator StartNewRound()
		{
			// Reached from the story-event callback in PrepareForNextRound or BossRound, after
			// CurrentRoundCount has been raised. It is the same as FirstRound but without the
			// skill auto-select reset.
			float waitingTime = ShowCurrentRoundIndicator();
			yield return new WaitForSeconds(waitingTime);
			
			_gameRule.ResetRound();
			yield return RunCoroutine(WarpAllyTeamToNextRound(CurrentRoundCount));
			_gameRule.ResumeTime();
			RunCoroutine(GameTurnSequence());
		}
		#endregion Protected Function
	
		#region DGW_GameRule_PVE Override
		/// <summary>
		/// Has a side effect: a true result also starts BossRound, and PrepareForNextRound then
		/// stops without tweening the camera itself.
		/// </summary>
		protected override bool IsBossRound()
		{
			if ( ( _gameRule as DGWGameRule_Equip )._bossData.ContainsKey(CurrentRoundCount) )
			{
				RunCoroutine(BossRound());
				return true;
			}
			else
				return false;
		}
		
		protected override bool IsGameEnd()
		{
			bool isGameEnd = false;
			
			// A win ends only the round; OnEndRound decides whether more rounds follow. Any result
			// other than the three listed returns false.
			switch (_gameRule.CurrentGameResult)
			{
				case DGWGameRule.GameResult.Win:
					RunCoroutine(OnEndRound());
					isGameEnd = true;
					break;
				case DGWGameRule.GameResult.Lost:
				case DGWGameRule.GameResult.TurnOver:
					// A loss or a turn-out sends the result at once, and OnGameFinished runs only
					// when the server reply arrives.
					SendGameResultToServer(()=>OnGameFinished());
					isGameEnd = true;
					break;
			}

			return isGameEnd;
		}

		protected override void OnGameFinished()
		{
			// A win shows the result window at once, while Lost and TurnOver wait for
			// DelayedRun(1, ...) first.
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
			// A new PVEResultInfo is built on every send, and BaseResultSetting then works on it.
			_resultInfoBase = new PVEResultInfo();

			BaseResultSetting();
			
			_resultReceivedAction = endAction;
			DGWResultSender.SendEquipDungeonResultToServer((PVEResultInfo) _resultInfoBase, ResultReceiver);
		}

		protected override void ResultReceiver(ResultInfoBase receivedData)
		{
			// The reply replaces the object that was sent, and the cast expects the server side to
			// return a PVEResultInfo.
			_resultInfoBase = (PVEResultInfo) receivedData; 
			_resultReceivedAction();
		}
		#endregion DGW_GameRule_PVE Override
	}
}
