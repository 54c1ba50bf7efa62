/*
 * Runs the visual side of adventure dungeon battles. Setup builds the player, enemy and friend
 * visuals, dungeon labels, stage map, music and battle mode, then waits on story events before
 * moving the camera to the starting round. Each turn, GameTurnSequence pauses time, asks
 * IsGameEnd, gathers input, then either hands off to the friend swap or simulates the turn and
 * chains the next turn through a callback. When the friend deck is fighting, any end result first
 * recalls the player's deck. Otherwise a win goes to OnEndRound, and a loss sends the result to
 * the server and reaches OnGameFinished after the reply. Until the dungeon-clear tutorial is done,
 * tutorial speeches gate the first round, new rounds and the result.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWGameRule_AdventureVisual : DGWGameRule_PVEVisual 
	{
		//Fields
		private bool _didUsedFriendDeck;

		//Container
		private DGWFriendHandler_Visual _friendHandlerVisual = new DGWFriendHandler_Visual();

		//Property
		protected bool UsedFriendDeck
		{
			// The handler's view of friend use; the result sent to the server uses
			// _didUsedFriendDeck, which UseFriend sets.
			get{return AdvGameRule.FriendHandler.UsedFriendDeck; }
		}

		public DGWGameRule_Adventure AdvGameRule
		{
			// The cast throws InvalidCastException if _gameRule is not a DGWGameRule_Adventure.
			get{ return (DGWGameRule_Adventure)_gameRule; }
		}

		//Initialize
		public override void InitPvE(DGWGameRule gameRule)
		{
			Init(gameRule);
			//Creation
			CreatePlayerTeamVisual(-1);
			CreateEnemyTeamVisuals();
			
			// MaxRound is passed so the friend visuals can compute the same round-slot offset the
			// camera uses.
			_friendHandlerVisual.Init(gameRule, this, AdvGameRule.FriendHandler, MaxRound);

			//UI
			_ingameUi.dungeonNameUIObject.SetActive(true);
			_ingameUi.dungeonNameLabel.text = Singleton<BaseData>.Instance.GetPvEDungeon( AdvGameRule.SelectedDungeonKey ).GetName;
			

			// If player not cleared first dungeon, force manual battle and set GameSpeed to 1
			if(     !Util.DidClearDungeon( 0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY ) )
			{
				BattleMode = PanelBattle.BattleMode.Manual;
				// Disabling these colliders stops taps on the auto, chat and pause buttons, so the
				// forced manual mode can't be changed in this battle.
				_ingameUi.autoUIObject.GetComponent<BoxCollider>().enabled = false;
				_ingameUi.ChatBtn.GetComponent<BoxCollider>().enabled = false;
				_ingameUi.pauseUIObject.GetComponent<BoxCollider>().enabled = false;
				GameSpeed = 1;
			}
			else
				BattleMode = PanelBattle.initialBattleMode;
			
			// Checked after the lock above, so repeated auto play overrides it with full auto and
			// the saved battle speed; the colliders stay disabled.
			if( PanelBattle.AutoPlayRepeat )
			{
				BattleMode = PanelBattle.BattleMode.FullAuto;
				GameSpeed = SelfInfo.Instance.GetBattleSpeed();
			}
			
			// Stores the mode actually chosen here back into PanelBattle.
			PanelBattle.initialBattleMode = BattleMode;
			
			_ingameUi.SetAutoIcon();

			// A battle counts as a boss battle when _bossData has any entry; IsBossRound looks
			// those entries up by round count.
			bool isBossBattle = ((DGWGameRule_Adventure)gameRule)._bossData.Count > 0;
			_ingameUi.DisplayRoundInfoInitialize( isBossBattle );
			
			SetDungeonStageName();

			// (640, 140) is one round step of the camera; GameBeginningSequence multiplies the
			// same step by the starting round.
			PanelBattle.Instance.camera.transform.localPosition = new Vector3 (
				640f,
				140f,
				0f );
			
			// Nothing else starts until the story system reports the Battle_BeforeStart event and
			// runs this callback.
			StoryManager.OnEventEntry( StoryManager.EventEntry.Battle_BeforeStart, delegate 
			{ 
				RunCoroutine( GameBeginningSequence() ); 
			});
		}

		/// <summary>
		/// Builds the stage name as a difficulty prefix, formatted with a space argument, plus the
		/// dungeon name. A difficulty other than the three listed leaves the prefix empty.
		/// </summary>
		private void SetDungeonStageName()
		{
			BaseData.PvEDungeon dungeon = Singleton<BaseData>.Instance.GetPvEDungeon (_gameRule.SelectedDungeonKey);

			string difficultyStr = string.Empty;

			switch (_gameRule.SelectedDungeonKey.Difficulty) 
			{
				//Easy
				case BaseData.PvEDungeon.EDIFFICULTY.EASY:
					difficultyStr = Util.StringFormat(_Lang.Str(34), " ");
					break;
				
				//Normal
				case BaseData.PvEDungeon.EDIFFICULTY.NORMAL:
					difficultyStr = Util.StringFormat(_Lang.Str(35), " ");
					break;
				
				//Hard
				case BaseData.PvEDungeon.EDIFFICULTY.HARD:
					difficultyStr = Util.StringFormat(_Lang.Str(184), " ");
					break;
			}

			CurrentDungeonStageName = difficultyStr + dungeon.GetName;
		}

		/// <summary>
		/// ActID picks the region map and DungeonID bands 0–4, 5–9 and 10–14 pick its variant; act
		/// 2, dungeon 7 gives "GanidNormal_New". An ActID outside 0–3 or a DungeonID outside 0–14
		/// sets no map. The key comes from SelfInfo, not from _gameRule.
		/// </summary>
		protected override void SetBackground()
		{
			switch( SelfInfo.Instance.SelDungeonKey.ActID )
			{
			case 0:
				if( 0 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   5 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "AkeronEasyDark_New" );
				}
				else 
				if( 5 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   10 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "AkeronNormalDark_New" );
				}
				else 
				if( 10 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   15 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "AkeronHardDark_New" );
				}
				break;
			case 1:
				if( 0 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   5 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "JurionEasy_New" );
				}
				else 
				if( 5 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   10 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "JurionNormal_New" );
				}
				else 
				if( 10 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   15 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "JurionHard_New" );
				}
				break;
			case 2:
				if( 0 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   5 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "GanidEasy_New" );
				}
				else 
				if( 5 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   10 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "GanidNormal_New" );
				}
				else 
				if( 10 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   15 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "GanidHard_New" );
				}
				break;
			case 3:
				if( 0 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   5 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "ProgssEasy_New" );
				}
				else 
				if( 5 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   10 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "ProgssNormal_New" );
				}
				else 
				if( 10 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   15 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					SetStageMap( "ProgssHard_New" );
				}
				break;
			}
		}
		/// <summary>
		/// Uses the same bands as SetBackground, but every act gets the same track for a band, so
		/// only DungeonID matters. Out-of-range keys set no music.
		/// </summary>
		protected override void SetMusic()
		{
			switch( SelfInfo.Instance.SelDungeonKey.ActID )
			{
			case 0:
				if( 0 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   5 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.EASY_BATTLE_GROUND, true );
				}
				else 
				if( 5 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   10 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.NORMAL_BATTLE_GROUND, true );
				}
				else 
				if( 10 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   15 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.HARD_BATTLE_GROUND, true );
				}
				break;
			case 1:
				if( 0 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   5 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.EASY_BATTLE_GROUND, true );
				}
				else 
				if( 5 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   10 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.NORMAL_BATTLE_GROUND, true );
				}
				else 
				if( 10 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   15 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.HARD_BATTLE_GROUND, true );
				}
				break;
			case 2:
				if( 0 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   5 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.EASY_BATTLE_GROUND, true );
				}
				else 
				if( 5 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   10 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.NORMAL_BATTLE_GROUND, true );
				}
				else 
				if( 10 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   15 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.HARD_BATTLE_GROUND, true );
				}
				break;
			case 3:
				if( 0 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   5 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.EASY_BATTLE_GROUND, true );
				}
				else 
				if( 5 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   10 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.NORMAL_BATTLE_GROUND, true );
				}
				else 
				if( 10 <= SelfInfo.Instance.SelDungeonKey.DungeonID &&
				   15 > SelfInfo.Instance.SelDungeonKey.DungeonID )
				{
					BGMControlCenter.Instance.SetMusic( BGMControlCenter.HARD_BATTLE_GROUND, true );
				}
				break;
			}
		}
		private IEnumerator GameBeginningSequence( )
		{
			// move Camera to [ current round ]
			int  startingRoundPos = MaxRound - TotalRound;
			float totalTimeToReach = 0.1f;
			// With MaxRound 5 and TotalRound 3, startingRoundPos is 2 and the camera moves to
			// (1280, 280, 0).
			Vector3 movingPosition = new Vector3( 640f * startingRoundPos, 140.0f * startingRoundPos, 0f );
			
			PanelBattle.Instance.TweenCamera( movingPosition, iTween.EaseType.easeInOutExpo, totalTimeToReach );

			// to synchronize
			yield return new WaitForSeconds( totalTimeToReach );

			// if tutorial is not cleared
			if( !MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial( TutorialProcessInfo.TutorialFlag.kDungeonClear ) )
			{
				// While the tutorial is uncleared, the first-battle speech plays first. Its
				// callback then waits for the same Battle_RoundStart event as the other branch.
				EventDelegate ev = new EventDelegate( RunFirstRoundSequenceCoroutine );
				MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial( TutorialProcessInfo.SpeechFlag.kFirstBattle, ev );
				DGWInGameUI.Instance.SetTopRightCollider( true );
			}
			else
			{
				StoryManager.OnEventEntry( StoryManager.EventEntry.Battle_RoundStart, delegate 
				{ 
					RunCoroutine( FirstRoundSequence() );
				});
			} 
		}

		protected override bool IsBossRound()
		{
			DGWGameRule_Adventure rule = (DGWGameRule_Adventure)_gameRule;

			// _bossData is keyed by round count. A hit also starts BossRound here, so each call on
			// a boss round starts another run of it.
			if( rule._bossData.ContainsKey( CurrentRoundCount ) )
			{
				RunCoroutine( BossRound() );
				return true;
			}

			return false;
		}

		public void RunFirstRoundSequenceCoroutine()
		{
			StoryManager.OnEventEntry( StoryManager.EventEntry.Battle_RoundStart, delegate 
			{ 
				RunCoroutine( FirstRoundSequence() );
			});
		}
		private IEnumerator FirstRoundSequence()
		{
			Simulator.InitializeFirstSkillAutoSelectTurn();
			
			//AnimationStart
			float waitingTime = ShowCurrentRoundIndicator( false );
			
			//animation wait
			yield return new WaitForSeconds( waitingTime );
			
			
			// The round is reset only after the indicator animation has finished.
			AdvGameRule.ResetRound();
			
			// FirstRound runs as its own coroutine, and this one ends here.
			RunCoroutine( FirstRound() );

		}
		
		protected virtual IEnumerator FirstRound()
		{
			// The ally team finishes warping to the current round's slot before time resumes.
			yield return RunCoroutine( WarpAllyTeamToNextRound( CurrentRoundCount ) );

			AdvGameRule.ResumeTime();
			RunCoroutine( GameTurnSequence() );

		}
		
		/// <summary>
		/// Follows the same steps as the first round. While the tutorial is uncleared, time stays
		/// paused and the turn loop restarts only from the auto-skill speech's callback.
		/// </summary>
		protected override IEnumerator StartNewRound()
		{
			float waitingTime = ShowCurrentRoundIndicator( false );

			yield return new WaitForSeconds( waitingTime );
			AdvGameRule.ResetRound();
			yield return RunCoroutine( WarpAllyTeamToNextRound( CurrentRoundCount ) );
	
			Debug.LogWarning("curTutorialFlag : " + MonoSingleton<TutorialProcessInfo>.Instance.curTutorialFlag);
			if( !MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial( TutorialProcessInfo.TutorialFlag.kDungeonClear ) )
			{
				Debug.LogWarning("Tutorial Start");

				EventDelegate ev = new EventDelegate( RunSecondRoundForTutorial );
				MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial( TutorialProcessInfo.SpeechFlag.kUseAutoSkill, ev );

			}
			else
			{
				AdvGameRule.ResumeTime();
				RunCoroutine( GameTurnSequence() );
			}
		}

		
		/// <summary>
		/// Switches to semi-auto, records it as the initial mode and in SelfInfo as an int, then
		/// resumes time and the turn loop.
		/// </summary>
		private void RunSecondRoundForTutorial()
		{
			BattleMode = PanelBattle.BattleMode.SemiAuto;
			PanelBattle.initialBattleMode = BattleMode;

			DGWInGameUI.Instance.SetAutoIcon();
			SelfInfo.Instance.SetAdventureBattleMode( (int)BattleMode );

			AdvGameRule.ResumeTime();
			RunCoroutine( GameTurnSequence() );
		}


		
		
		//Battle
		protected override bool IsGameEnd()
		{
			// Returns true for Win, Lost and TurnOver, starting the follow-up coroutine or server
			// call as a side effect; any other result returns false so the turn continues.
			bool isGameEnded = false;
			
			switch(_gameRule.CurrentGameResult)
			{
				case DGWGameRule.GameResult.Win:
				{
					// When the friend deck is on the right, the recall plays first. It ends in
					// ChangeDeckEnd, which restarts GameTurnSequence and so calls this method
					// again.
					if( RightTeam == AdvGameRule.FriendHandler.FriendTeam )
					{
						RunCoroutine( _friendHandlerVisual.RecallPlayersDeckVisual() );
					}
					else
						RunCoroutine( OnEndRound() );
					isGameEnded = true;
					break;
				}
					
				
				case DGWGameRule.GameResult.Lost:
				case DGWGameRule.GameResult.TurnOver:
				{
					if( RightTeam == AdvGameRule.FriendHandler.FriendTeam )
					{
						RunCoroutine( _friendHandlerVisual.RecallPlayersDeckVisual() );
					}
					else
						SendGameResultToServer( delegate()
												{
					                                // Runs only when ResultReceiver gets the server's
					                                // reply; a win sends nothing from here.
					                                OnGameFinished();
					                            } );
					isGameEnded = true;
					break;
				}
			}
			
			return isGameEnded;
		}


		protected override IEnumerator UseFriend()
		{
			
			// Clears the flags set by the friend button, so the next SelectSequence waits for
			// input again, and marks friend use for the result.
			_skipUserInputWaitting = false;
			_isChangeToFriend = false;
			_didUsedFriendDeck = true;

			// The swap finishes in ChangeDeckEnd, which restarts GameTurnSequence, so the caller
			// ends after this.
			yield return RunCoroutine( _friendHandlerVisual.ChangeToFriendDeckVisual() );
			
			Debug.Log("UseFriend END!");
			yield break;
		}
		
		//User Intput Processing
		protected override IEnumerator GameTurnSequence()
		{
			
			_gameRule.PauseTime();

			if( IsGameEnd() )
				yield break;

			yield return RunCoroutine( SelectSequence() );
			
			if(_isChangeToFriend)
			{
				// The friend swap replaces this turn; the new turn loop starts from ChangeDeckEnd.
				yield return RunCoroutine( UseFriend() );
				yield break;
			}
			
			// Set here and polled once per frame below; the loop exits only when other code clears
			// the flag after the simulated turn.
			isWaitingForTurnFinished = true;
			
			_gameRule.ResumeTime();
			
			Simulator.SimulateTurnBaseOnPreCalculus( _preSimulateData );
			
			while( isWaitingForTurnFinished )
			{
				yield return null;
			}
			
			_gameRule.PauseTime();
			_gameRule.FinishedAction();
			
			// The next turn starts only when ShowAffectAfterDoTurn calls back, so turns chain
			// through callbacks rather than a loop.
			ShowAffectAfterDoTurn( delegate()
			                      {RunCoroutine( GameTurnSequence() );} );
		}
		
		
		/// <summary>
		/// A win waits for the Battle_Ended story event. Lost and TurnOver cancel the running story
		/// and proceed after one second.
		/// </summary>
		protected override void OnGameFinished()
		{
			switch(GameResult)
			{
				case DGWGameRule.GameResult.Win:
				{
					//Win
					StoryManager.OnEventEntry( StoryManager.EventEntry.Battle_Ended, delegate 
					{ 
						ProceedGameResult();
					});
					break;
				}
				case DGWGameRule.GameResult.Lost:
				{
					//Lose
					StoryManager.CancelCurrentStory();
					DelayedRun( 1f, delegate 
					{ 
						ProceedGameResult();
					});
					break;
				}

				case DGWGameRule.GameResult.TurnOver:
				{
					//Lose
					StoryManager.CancelCurrentStory();
					DelayedRun( 1f, delegate 
					{ 
						ProceedGameResult();
					});
					break;
				}
			}
		}
		
		protected override void SendGameResultToServer(Action endAction)
		{

			_resultInfoBase = new PVEResultInfo();
			BaseResultSetting();

			// Only adventure results carry whether the friend deck was used.
			_resultInfoBase.DidUsedFriendDeck = _didUsedFriendDeck;

			// Stored for ResultReceiver, which invokes it once the server replies.
			_resultReceivedAction = endAction;
				
			DGWResultSender.SendPVEResultToServer( (PVEResultInfo)_resultInfoBase, ResultReceiver );

		}
		
		protected override void ResultReceiver(ResultInfoBase receivedData)
		{
			// The server's reply replaces the local result before the stored action continues.
			_resultInfoBase = (PVEResultInfo)receivedData;
			_resultReceivedAction.Invoke();
		}
		
		protected override void ProceedGameResult()
		{
			base.ProceedGameResult();
			// The base result is shown first; the tutorial result speech then runs and finishes in
			// EndTutorial.
			if( !MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial( TutorialProcessInfo.TutorialFlag.kDungeonClear ) )
			{
				EventDelegate ev = new EventDelegate( EndTutorial );
				MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial( TutorialProcessInfo.SpeechFlag.kResult, ev );

			}
		}

		private void EndTutorial()
		{
			// Removes any result panel still open before changing to the lobby.
			DGWPanelBattleResult resultPanel = FindObjectOfType( typeof(DGWPanelBattleResult) ) as DGWPanelBattleResult;
			if(resultPanel != null)
			{
				GameObject.Destroy( resultPanel.gameObject );
			}
			
			SceneChanger.ChangeScene( SceneList.Lobby, ViewNo.kContentsMainView );
		}
		
		public override void ChangeDeckEnd(int flag = 0)
		{
			// Only the two swap flags act; kNone or any other value neither swaps nor restarts the
			// turn loop.
			switch( (DGWFriendHandler_Visual.ChangeDeckFlag)flag )
			{
			case DGWFriendHandler_Visual.ChangeDeckFlag.kChangeDeckToFriend :
				AdvGameRule.ChangeToFriendDeck();
				RunCoroutine( GameTurnSequence() );
				break;
				
			case DGWFriendHandler_Visual.ChangeDeckFlag.kRecallPlayerDeck :
				AdvGameRule.RecallPlayerDeck();
				Debug.Log ("RecallPlayerDeck");
				RunCoroutine( GameTurnSequence() );
				break;
			}
		}
		
		protected override void OnChangeToFriendDeckButtonPushed()
		{
			// These flags end the current SelectSequence's wait, and GameTurnSequence then sees
			// _isChangeToFriend and runs UseFriend.
			_skipUserInputWaitting = true;
			_isChangeToFriend = true;

			if(_ingameUi != null)
			{
				// The button is hidden as soon as it is pressed, so it can't be pressed again
				// during this selection.
				_ingameUi.SetFriendBtnVisual(false);
			}
		}

		protected override void OnTacticsBtnPressed(int tactics, bool isSetup ) 
		{
			//Check Unlock Condition
			if(!Util.DidClearDungeon(0, 9, BaseData.PvEDungeon.EDIFFICULTY.EASY))
			{
				return;
			}
			
			base.OnTacticsBtnPressed( tactics, isSetup );
		}
	}
}
