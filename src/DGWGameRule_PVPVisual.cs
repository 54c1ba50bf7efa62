/*
 * Runs a player-versus-player battle with a single stage: both teams are created at slot 0, and
 * the camera sits at the origin. The battle mode is kept in this class's own field and forced to
 * Manual at start. The battle opens with a versus popup shown at normal speed. After 60 frames the
 * earlier time scale comes back, PrepareForFirstBattle runs, and the turn loop begins. Every
 * outcome is sent to the server when the game finishes, and the result window opens from the
 * reply. A win first turns the collected round items into gold.
 */
using System;
using System.Collections;
using UnityEngine;

namespace MELNERIO
{
	public class DGWGameRule_PVPVisual : DGWGameRule_Visual
	{
		#region private Value
		WaitForSeconds WaitForSeconds_60 = new WaitForSeconds(Util.FrameToTime(60));
		WaitForSeconds WaitForSeconds_90 = new WaitForSeconds(Util.FrameToTime(90));

		/// <summary>
		/// Backing field for the overridden BattleMode, so this class holds its own mode value.
		/// </summary>
		private PanelBattle.BattleMode _battleMode;
		#endregion private Value
		
		#region public Value
		public override PanelBattle.BattleMode BattleMode
		{
			get { return _battleMode; }
			set { _battleMode = value; }
		}
		public DGWGameRule_PVP PVPGameRule => (DGWGameRule_PVP) _gameRule;
		#endregion public Value

		#region Public Init, Override Function
		/// <summary>
		/// DGW_GameRule 의 Instance 를 가져와서 초기화를 진행한다.
		/// </summary>
		public void InitPVP(DGWGameRule gameRule)
		{
			Init(gameRule);
			
			BattleMode = PanelBattle.BattleMode.Manual;
			PanelBattle.initialBattleMode = BattleMode;
			_ingameUi.SetAutoIcon();
			
			// Marks the result screen to show the win prefab.
			_battleResultShowWinPrefab = true;

			CreatePlayerTeamVisual(0);
			CreateEnemyTeamVisual(EnemyDeckTeam, 0);
			

			_ingameUi.dungeonNameUIObject.SetActive(false);					// NOTES : PvP 에서는 처리하지 않음.
			PanelBattle.Instance.camera.transform.localPosition = new Vector3(0, 0, 0);

			RunCoroutine(FirstScene());
		}
		
		protected override void SetBackground()
		{
			SetStageMap("PVP_New");
		}
		
		protected override void SetMusic()
		{
			// NOTES: 이 곳에 던전에서 사용되는 음악 이름을 집어 넣어줍니다.
			BGMControlCenter.Instance.SetMusic(BGMControlCenter.HARD_BATTLE_GROUND, true);
		}

		private IEnumerator FirstScene()
		{
			// If there is no TimeScaleAnimator, beforeSpeed stays 0 and is never applied.
			float beforeSpeed = 0f;
			if (TimeScaleAnimator.Instance != null)
			{
				beforeSpeed = TimeScaleAnimator.Instance.CurTimeScale;
				TimeScaleAnimator.Instance.CurTimeScale = 1f;
			}
			
			ShowVersusInfo();
			// The popup lasts 5 seconds, but play continues after 60 frames.
			yield return WaitForSeconds_60;
			
			if (TimeScaleAnimator.Instance != null)
			{
				TimeScaleAnimator.Instance.CurTimeScale = beforeSpeed;
			}

			// The first-battle setup on the game rule must finish before GameTurnSequence starts.
			PVPGameRule.PrepareForFirstBattle();
			RunCoroutine(GameTurnSequence());
		}
		
		private void ShowVersusInfo()
		{
			GameObject window = Util.CreatePrefabOnUI("Prefab/PvPVersusPopUp", true);
			UIViewObject versusInfo = window.GetComponent<UIViewObject>();
			Destroy(window, 5);
			
			Texture texture = null;
			
			// Each face comes from the character entry found by its _faceCharID, and each panel
			// gets a nickname and level.
			texture = Util.GetCharacterTexture(Singleton<BaseData>.Instance.GetCharacter(PVPGameRule.PlayerInfo._faceCharID).ImageName);
			versusInfo.GetViewItem("PlayerChar").GetComponent<UITexture>().mainTexture = texture;
			versusInfo.GetViewItem("PlayerNameLabel").GetComponent<UILabel>().text = PVPGameRule.PlayerInfo._nick;
			versusInfo.GetViewItem("PlayerRankValue").GetComponent<UILabel>().text = PVPGameRule.PlayerInfo._lv.ToString();

			texture = Util.GetCharacterTexture(Singleton<BaseData>.Instance.GetCharacter(PVPGameRule.EnemyInfo._faceCharID).ImageName);
			versusInfo.GetViewItem("EnemyChar").GetComponent<UITexture>().mainTexture = texture;
			versusInfo.GetViewItem("EnemyNameLabel").GetComponent<UILabel>().text = PVPGameRule.EnemyInfo._nick;
			versusInfo.GetViewItem("EnemyRankValue").GetComponent<UILabel>().text = PVPGameRule.EnemyInfo._lv.ToString();
		}
		
		protected override void OnGameFinished()
		{
			switch (GameResult)
			{
				case DGWGameRule.GameResult.Win:
					// Only a win converts the round items to gold, and it does so before the
					// result is built and sent.
					PVPGameRule.CalculateAllRoundItemToGold();
					SendGameResultToServer(ProceedGameResult);
					break;
				case DGWGameRule.GameResult.Lost:
					// Lost and TurnOver wait DelayedRun(1, ...) before sending, and a win sends at
					// once.
					DelayedRun(1,()=>SendGameResultToServer(ProceedGameResult));
					break;
				case DGWGameRule.GameResult.TurnOver:
					DelayedRun(1, ()=>SendGameResultToServer(ProceedGameResult));
					break;
			}
		}

		protected override void SendGameResultToServer(Action endAction)
		{
			// PvP sends a plain ResultInfoBase, where the PvE visuals send a PVEResultInfo.
			_resultInfoBase = new ResultInfoBase();
			BaseResultSetting();
			_resultReceivedAction = endAction;
			DGWResultSender.SendPvPResultToServer(_resultInfoBase, ResultReceiver);
		}

		protected override void ResultReceiver(ResultInfoBase receivedData)
		{
			_resultInfoBase = receivedData;
			
			// Runs the end action stored by SendGameResultToServer, which here is
			// ProceedGameResult.
			_resultReceivedAction();
		}
		#endregion Public Init, Override Function
	}
}
