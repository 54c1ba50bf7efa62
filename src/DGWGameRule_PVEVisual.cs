/*
 * Shared base for PvE dungeon battle visuals. Rounds sit on a diagonal of stage slots 640 by 140
 * units apart, and round r uses slot r + MaxRound - TotalRound; enemy teams, the ally warp-in and
 * the camera tweens all use this offset. After a won round, OnEndRound adds round gold. On the
 * last round it sends the result and then raises CurrentRoundCount; otherwise it raises the
 * counter and runs PrepareForNextRound. PrepareForNextRound either hands off to BossRound or
 * tweens the camera itself. Both then wait for the Battle_RoundStart story event before calling
 * StartNewRound, which subclasses override.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	public abstract class DGWGameRule_PVEVisual : DGWGameRule_Visual
	{
		#region protected Value
		/// <summary>
		/// Cached waits: 0.1 seconds fixed, while the others are frame counts turned into seconds
		/// by Util.FrameToTime.
		/// </summary>
		protected WaitForSeconds WaitForSeconds_1 = new WaitForSeconds(0.1f);
		protected WaitForSeconds WaitForSeconds_15 = new WaitForSeconds(Util.FrameToTime(15));
		protected WaitForSeconds WaitForSeconds_30 = new WaitForSeconds(Util.FrameToTime(30));
		protected WaitForSeconds WaitForSeconds_90 = new WaitForSeconds(Util.FrameToTime(90));

		private string _currentDungeonStageName = string.Empty;
		#endregion protected Value
		
		#region public Function
		public abstract void InitPvE(DGWGameRule gameRule);
		#endregion public Function
		
		#region public Value
		/// <summary>
		/// The explicit cast throws InvalidCastException when the current singleton is a visual
		/// outside this hierarchy, such as the PvP one.
		/// </summary>
		public static DGWGameRule_PVEVisual Instance => (DGWGameRule_PVEVisual) singleton;
		public string CurrentDungeonStageName { get { return _currentDungeonStageName; } set { _currentDungeonStageName = value; } }

		protected MELNERIOTeam[] MonsterDeckTeams => _gameRule.EnemyTeamList.ToArray();
		
		// NOTES: 최대 라운드, 현재 라운드를 계산.. (영웅 인연던과 일반/장비 던전 라운드시작 타입이 다름)
		protected int MaxRound => _gameRule.MAX_ROUND;
		protected int TotalRound => _gameRule.TotalRound;
		#endregion public Value

		#region protected Function
		protected void CreateEnemyTeamVisuals()
		{
			// NOTES: 영웅, 일반, 장비 던전 3막 시작 지점 계산법이 각각 다름.. 주의
			int maxRound = MaxRound;
			int totalRound = TotalRound;
			// For example, with MaxRound 3 and TotalRound 2, the enemy teams go to slots 1 and 2.
			// A null team is skipped, but i still advances, so the later teams keep their round
			// slots.
			int startingRoundPos = maxRound - totalRound;
			
			for (int i = 0; i < MonsterDeckTeams.Length; i++)
			{
				var monsterDeckTeam = MonsterDeckTeams[i];
				if (monsterDeckTeam == null)
					continue;
                
				CreateEnemyTeamVisual(monsterDeckTeam, startingRoundPos + i);
			}
		}
		protected virtual IEnumerator StartNewRound()
		{
			// Does nothing by default; each subclass supplies the actual round-start sequence.
			yield return null;
		}

		#region WarpIn
		/// <summary>
		/// 살아있는 캐릭터들을 일정 시간 간격을 두고 순서대로 WarpIn 시켜,
		/// 단조로운 Animation출력이 되지 않도록 한다.
		/// </summary>
		/// <param name="teamValue"></param>
		/// <returns></returns>
		public IEnumerator PlaySequencedTeamWarpIn(DGWVisualTeam teamValue)
		{
			// Null slots and dead characters are filtered out first, so they add no 0.1-second gap
			// to the sequence.
			List<DGWVisualChar> charToWarpIn = new List<DGWVisualChar>();
			for(int i = 0; i < teamValue.Deck.Length; i++)
			{
				if( teamValue.Deck[i] == null )
					continue;

				if( teamValue.Deck[i].orig.IsDead )
					continue;
				
				charToWarpIn.Add(teamValue.Deck[i]);
			}
			
			for (int i = 0; i < charToWarpIn.Count; i++)
			{
				charToWarpIn[i].SetTotalActive(true);
				charToWarpIn[i].WarpIn();
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		protected IEnumerator WarpAllyTeamToNextRound(int roundNumber)
		{
			DGWVisualTeam tempTeam = _playerTeamVisual;
			// The slot matches the enemy layout: with round 0, MaxRound 3 and TotalRound 2, the
			// team goes to slot 1, where the first enemy team stands.
			PosCalculator.Instance.SetAllyPos(tempTeam, roundNumber + MaxRound - TotalRound);

			// Hides exactly six deck entries before the warp-in, so the deck must have at least
			// six. Dead characters stay hidden, because PlaySequencedTeamWarpIn skips them.
			for (int i = 0; i < 6; ++i)
			{
				if (tempTeam.Deck[i] != null)
					tempTeam.Deck[i].SetTotalActive(false);
			}
			
			// Started on PanelBattle and awaited, so the 15-frame wait comes only after every
			// character has warped in.
			yield return PanelBattle.Instance.StartCoroutine(PlaySequencedTeamWarpIn(tempTeam));
			
			yield return WaitForSeconds_15;
		}
		#endregion WarpIn
		
		protected virtual bool IsBossRound()
		{
			return false;
		}
		protected IEnumerator PrepareForNextRound()
		{
			// Stops the clock before anything else. StartNewRound resumes it only after the
			// warp-in is done.
			_gameRule.PauseTime();

			// IsBossRound starts BossRound itself when true, so this coroutine just ends.
			if (IsBossRound())
			{
				yield break;
			}

			// NOTES: 영웅, 일반, 장비 던전 다음 라운드로 갈 때 던전에 따라 3막 좌표가 다름 주의
			PanelBattle.Instance.TweenCamera(new Vector3(640 * (CurrentRoundCount + MaxRound - TotalRound), 140 * (CurrentRoundCount + MaxRound - TotalRound), 0),
				iTween.EaseType.easeInOutExpo, 3);
			// Waits 90 frames while the camera tweens over 3 seconds to slot CurrentRoundCount +
			// MaxRound - TotalRound.
			yield return WaitForSeconds_90;
			
			// The next round starts only when the story system calls this callback.
			StoryManager.OnEventEntry(StoryManager.EventEntry.Battle_RoundStart, ()=>
			{
				RunCoroutine(StartNewRound());
			});
		}
		
		protected IEnumerator BossRound()
		{
			RunCoroutine(BGMControlCenter.Instance.MusicDecrease());

			// Takes the enemy visual at index CurrentRoundCount, which the caller has already
			// raised to the new round.
			DGWVisualTeam bossTeam = _enemyTeamVisualList[CurrentRoundCount];
			// Stays null if no member is flagged IsBoss; later steps use it without a check, so
			// the boss team must contain a boss.
			DGWVisualChar bossCharacter = null;
			for (int i = 0; i < bossTeam.Deck.Length; i++)
			{
				if (bossTeam.Deck[i] == null)
					continue;

				if (bossTeam.Deck[i].orig.IsBoss)
				{
					bossCharacter = bossTeam.Deck[i];
					break;
				}
			}

			yield return WaitForSeconds_90;

			// Runs the alert at normal speed and restores the earlier scale afterwards. Without a
			// TimeScaleAnimator, neither step happens.
			float beforeSpeed = 0f;
			if (TimeScaleAnimator.Instance != null)
			{
				beforeSpeed = TimeScaleAnimator.Instance.CurTimeScale;
				TimeScaleAnimator.Instance.CurTimeScale = 1f;
			}

			// NOTES: 영웅, 일반, 장비 던전 다음 라운드로 갈 때 던전에 따라 3막 좌표 계산법 다름 주의
			PanelBattle.Instance.TweenCamera(new Vector3(640 * (CurrentRoundCount + MaxRound - TotalRound), 140 * (CurrentRoundCount + MaxRound - TotalRound), 0),
				iTween.EaseType.easeInOutExpo, 3);

			GameObject go = Util.CreatePrefabOnUI("InGamePrefab/Global/InGameUI/BossAlert", true);
			InGameBossAlert alert = go.GetComponent<InGameBossAlert>();
			alert.SetBossData(bossCharacter.orig.BaseDataCharacter);
			// The alert object is destroyed after 3 seconds, and the coroutine waits 3.5 seconds
			// so the alert is gone first.
			Destroy(alert.gameObject, 3);

			Util.PlayAudio("Audio_Global","bossalert",1);
			yield return new WaitForSeconds(3.5f);

			if (TimeScaleAnimator.Instance != null)
			{
				TimeScaleAnimator.Instance.CurTimeScale = beforeSpeed;
			}

			// Boss music, the boss UI, and hiding the boss's own health bar all wait for the
			// story-event callback, along with the round start.
			StoryManager.OnEventEntry(StoryManager.EventEntry.Battle_RoundStart, ()=>
			{
				RunCoroutine(StartNewRound());
				BGMControlCenter.Instance.SetMusic(BGMControlCenter.BOSS_THEME, true);
				_ingameUi.SetBossUI(bossCharacter);
				bossCharacter.UIBar.gameObject.SetActive(false);
			});
		}
		
		/// <summary>
		/// 던전 라운드가 끝이 날 때 사용
		/// </summary>
		/// <returns></returns>
		protected virtual IEnumerator OnEndRound()
		{
			// Stops the clock and clears zone effects before the between-round steps run.
			_gameRule.PauseTime();
			_ingameUi.DisposeZoneEffects();
			yield return WaitForSeconds_15;
			
			DelayedRun(1, () =>UIBoxPusher.AbandonAll());

			// Gold is added for every won round, including the last one.
			_gameRule.CalculateRoundRewardGold();

			// Checked before the increment. For example, with TotalRound 3 and CurrentRoundCount
			// 2, 2 + 1 == 3, so this is the final round, and the counter rises only when the
			// server reply arrives.
			if (CurrentRoundCount + 1 == TotalRound)
			{
				_gameRule.CalculateAllRoundItemToGold();
				SendGameResultToServer(()=>
				{
					CurrentRoundCount++;
					OnGameFinished();
				});
			}
			else
			{
				CurrentRoundCount++;

				if (CurrentRoundCount < TotalRound)
				{
					RunCoroutine(PrepareForNextRound());
				}
			}
		}
		
		protected override void ProceedGameResult()
		{
			base.ProceedGameResult();
			// Added after the base call, which sets up _panelBattleResult.
			_panelBattleResult.onPlayAgainClickedDelegate = OnGameResultWindow_OnPlayAgainClicked;
			_panelBattleResult.onShopMoveClickedDelegate = OnGameResultWindow_ShopMoveClicked;
			_panelBattleResult.onHeroInvenMoveClickedDelegate = OnGameResultWindow_HeroInvenMoveClicked;
			_panelBattleResult.onItemInvenMoveClickedDelegate = OnGameResultWindow_ItemInvenMoveClicked;

			SelfInfo.Instance.UpdateNewItemCount();
		}
		
		protected void SetSkillPreselectUIToFastestCharInMyDeck()
		{
			// Speeds of zero or less are never picked, and a tie keeps the earlier slot. For
			// speeds 5, 9, 9 the result is slot 1.
			int topSpeedCardPos = -1;
			int maxSpeed = 0;
			
			for (int i=0; i<RightTeam.Deck.Length; i++)
			{
				if (RightTeam.Deck[i] == null)
					continue;

				int currentCharSpeed = RightTeam.Deck[i].BaseDataCharacter.Speed;
				if (currentCharSpeed > maxSpeed)
				{
					topSpeedCardPos = i;
					maxSpeed = currentCharSpeed;
				}
			}
			
			if (topSpeedCardPos != -1)
			{
				_ingameUi.SetLeftCornerClicked(topSpeedCardPos);
			}
		}
		
		protected float ShowCurrentRoundIndicator(bool isHades = false)
		{
			// The returned length is used by callers as a WaitForSeconds duration.
			return _ingameUi.ShowRound(CurrentRoundCount, false, _currentDungeonStageName, isHades);
		}

		/// <summary>
		/// 다시 도전
		/// </summary>
		protected void OnGameResultWindow_OnPlayAgainClicked()
		{
			// Closes the result window, if one exists, before returning to the lobby with no
			// specific view.
			DGWPanelBattleResult window = FindObjectOfType(typeof(DGWPanelBattleResult)) as DGWPanelBattleResult;
			if (window != null)
				Destroy(window.gameObject);
			SceneChanger.ChangeScene(SceneList.Lobby, ViewNo.kNone);
		}
		#endregion protected Function
	}
}
