/*
 * Runs an honor dungeon battle, with the same round flow as the equipment dungeon visual. The
 * player team is created off-stage and enemy teams are laid out from slot MaxRound - TotalRound. A
 * short camera tween, the round banner and the ally warp-in then lead into the turn loop, and
 * StartNewRound repeats the banner and warp-in for each later round. Unlike the equipment visual,
 * it forces Manual mode, plays its own music, and adds honor-shop and diamond-shop buttons to the
 * result window. Each shop button destroys the result window, resets the time scale and loads the
 * lobby shop view.
 */
using System;
using System.Collections;
using UnityEngine;

namespace MELNERIO
{
	public class DGWGameRule_HonorVisual : DGWGameRule_PVEVisual
	{
		#region Public Init Function
		public override void InitPvE(DGWGameRule gameRule)
		{
			Init(gameRule);

			// Slot -1 is temporary; FirstRound moves the team to the current round's slot through
			// WarpAllyTeamToNextRound.
			CreatePlayerTeamVisual(-1);
			CreateEnemyTeamVisuals();

			_ingameUi.dungeonNameUIObject.SetActive(true);
			_ingameUi.dungeonNameLabel.text = Singleton<BaseData>.Instance.GetHonorDungeon(_gameRule.SelectedDungeonKey).DungeonName;
			
			// Forced to Manual and stored as the initial mode, so the player always starts this
			// dungeon in Manual.
			BattleMode = PanelBattle.BattleMode.Manual;
			PanelBattle.initialBattleMode = BattleMode;
			_ingameUi.SetAutoIcon();
			
			// The cast expects a DGWGameRule_Honor, and the flag is true when any round has boss
			// data.
			bool isBossRound = ( gameRule as DGWGameRule_Honor )._bossData.Count > 0;
			_ingameUi.DisplayRoundInfoInitialize(isBossRound);
			SetDungeonStageName();

			PanelBattle.Instance.camera.transform.localPosition = new Vector3(640, 140, 0);
			RunCoroutine(GameBeginningSequence());
		}

		private void SetDungeonStageName()
		{
			BaseData.HonorDungeon dungeon = Singleton<BaseData>.Instance.GetHonorDungeon(_gameRule.SelectedDungeonKey);
			CurrentDungeonStageName = dungeon.DungeonName;
		}
		#endregion Public Init Function
		#region Protected Function
		protected override void SetBackground()
		{
			SetStageMap("Honor_New");
		}

		protected override void SetMusic()
		{
			// NOTES: 이 곳에 던전에서 사용되는 음악 이름을 집어 넣어줍니다.
			BGMControlCenter.Instance.SetMusic(BGMControlCenter.SANDWORM_RAID_BGM, true);
		}
		
		private IEnumerator GameBeginningSequence()
		{
			// With MaxRound 3 and TotalRound 3 this is 0, and the camera tweens from (640, 140)
			// back to the origin. With TotalRound 2 it is 1, and the camera stays at (640, 140).
			int startingRoundPos = MaxRound - TotalRound;
			float totalTimeToReach = 0.1f;

			// NOTES : 영웅 인연던전은 3막 시작방식이 다름
			Vector3 movingPosition = new Vector3(640 * startingRoundPos, 140 * startingRoundPos, 0);		
			PanelBattle.Instance.TweenCamera(movingPosition, iTween.EaseType.easeInOutExpo, totalTimeToReach);
			// The wait equals the 0.1-second tween, so the round banner starts after the camera
			// settles.
			yield return new WaitForSeconds(totalTimeToReach);
			RunCoroutine(FirstRoundSequence());
		}
		
		private IEnumerator FirstRoundSequence()
		{
			// Done once before the first round only; StartNewRound does not repeat it.
			Simulator.InitializeFirstSkillAutoSelectTurn();

			float waitingTime = ShowCurrentRoundIndicator();
			yield return new WaitForSeconds(waitingTime);

			_gameRule.ResetRound();
			RunCoroutine(FirstRound());
		}
		
		protected virtual IEnumerator FirstRound()
		{
			// The team is placed and warped in before ResumeTime, so the clock stays stopped
			// during the entrance.
			yield return RunCoroutine(WarpAllyTeamToNextRound(CurrentRoundCount));
			_gameRule.ResumeTime();
			RunCoroutine(GameTurnSequence());
		}
		
		/// <summary>
		/// Started from the story-event callback after CurrentRoundCount has already been raised by
		/// OnEndRound.
		/// </summary>
		protected override IEnumerator StartNewRound()
		{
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
		/// Starting BossRound here means PrepareForNextRound exits early; BossRound then does its
		/// own camera move and story event.
		/// </summary>
		protected override bool IsBossRound()
		{
			if ( ( _gameRule as DGWGameRule_Honor )._bossData.ContainsKey(CurrentRoundCount) )
			{
				RunCoroutine(BossRound());
				return true;
			}
			else
				return false;
		}
		
		protected override void ProceedGameResult()
		{
			// The base call builds the result window and wires the shared buttons; only then can
			// the honor-specific delegates be added.
			base.ProceedGameResult();
			_panelBattleResult.onHonorShopMoveClickedDelegate = HonorShopMoveClicked;
			_panelBattleResult.onDiamondShopMoveClickedDelegate = DiamondShopMoveClicked;
		}
		
		protected void HonorShopMoveClicked()
		{
			// Removes the result window before the scene change, if one is still in the scene.
			DGWPanelBattleResult window = FindObjectOfType(typeof(DGWPanelBattleResult)) as DGWPanelBattleResult;
			if (window != null)
				Destroy(window.gameObject);

			// The tab is chosen before the lobby loads, so the shop view can open on the honor
			// category.
			ShopView.SetShopOpenTab(ShopData.CATEGORY.HONOR);
			// Resets the time scale to normal, since the battle may have left it sped up.
			TimeScaleAnimator.Instance.CurTimeScale = 1f;
			SceneChanger.ChangeScene(SceneList.Lobby, ViewNo.kShopView);
		}

		protected void DiamondShopMoveClicked()
		{
			DGWPanelBattleResult window = FindObjectOfType(typeof(DGWPanelBattleResult)) as DGWPanelBattleResult;
			if (window != null)
				Destroy(window.gameObject);

			ShopView.SetShopOpenTab(ShopData.CATEGORY.DIAMOND);
			TimeScaleAnimator.Instance.CurTimeScale = 1f;
			SceneChanger.ChangeScene(SceneList.Lobby, ViewNo.kShopView);
		}

		protected override bool IsGameEnd()
		{
			bool isGameEnd = false;
			
			switch (_gameRule.CurrentGameResult)
			{
				// Only a win passes through OnEndRound, which sends the result itself after the
				// final round.
				case DGWGameRule.GameResult.Win:
					RunCoroutine(OnEndRound());
					isGameEnd = true;
					break;
				case DGWGameRule.GameResult.Lost:
				case DGWGameRule.GameResult.TurnOver:
					// Loss or turn-out: the result is sent now, and OnGameFinished waits for the
					// server reply.
					SendGameResultToServer(()=>OnGameFinished());
					isGameEnd = true;
					break;
			}

			return isGameEnd;
		}

		protected override void OnGameFinished()
		{
			// Lost and TurnOver both go through DelayedRun(1, ...) before the window; Win does
			// not.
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
			// Sent through the honor dungeon endpoint, and ResultReceiver runs the stored end
			// action on reply.
			DGWResultSender.SendHonorDungeonResultToServer((PVEResultInfo) _resultInfoBase, ResultReceiver);
		}

		protected override void ResultReceiver(ResultInfoBase receivedData)
		{
			// The returned data replaces the sent object before the end action reads it.
			_resultInfoBase = (PVEResultInfo) receivedData;
			_resultReceivedAction();
		}
		#endregion DGW_GameRule_PVE Override
	}
}
