/*
 * Runs daily dungeon battles on screen. It always forces manual mode, builds the player and enemy
 * visuals, labels the dungeon with a fixed localized string and starts the first round at once,
 * without story events. Each round shows its indicator, resets, warps a team in and resumes the
 * turn loop. A win goes to OnEndRound; Lost and TurnOver send the result to the server and finish
 * after its reply.
 */
using System.Collections;

namespace MELNERIO
{
	public class DGWGameRule_DailyVisual : DGWGameRule_PVEVisual 
	{
		//Initialize
		public override void InitPvE(DGWGameRule gameRule)
		{
			Init(gameRule);
			
			//Force set manual
			BattleMode = PanelBattle.BattleMode.Manual;
			// Written back so PanelBattle's initial mode matches the forced manual mode.
			PanelBattle.initialBattleMode = BattleMode;

			_ingameUi.SetAutoIcon();

			//Creation
			CreatePlayerTeamVisual(  0 );
			CreateEnemyTeamVisuals();
			
			_ingameUi.dungeonNameUIObject.SetActive(true);
			_ingameUi.dungeonNameLabel.text = _Lang.Str(534);
	
			
			PanelBattle.Instance.camera.transform.localPosition = new UnityEngine.Vector3
																 ( 
																	1280f,
																	280f,
																	0f
																   );
			// Starts immediately; unlike the adventure rule, no story event or tutorial gates the
			// first round.
			RunCoroutine(FirstRoundSequence());
		}
		
	    //Game Start
		protected IEnumerator FirstRoundSequence()
		{
			Simulator.InitializeFirstSkillAutoSelectTurn();
			
			//AnimationStart
			float waitingTime = ShowCurrentRoundIndicator( false );
			
			//animation wait
			yield return new UnityEngine.WaitForSeconds( waitingTime );
			
			
			_gameRule.ResetRound();
			
			yield return RunCoroutine( WarpAllyTeamToNextRound( CurrentRoundCount ) );
			
			// An extra 30-frame pause follows the ally warp before time resumes.
			yield return WaitForSeconds_30;
			
			_gameRule.ResumeTime();
			
			RunCoroutine( GameTurnSequence() );
		}
			
		


		protected override IEnumerator StartNewRound()
		{
			float waitingTime = ShowCurrentRoundIndicator( false );
			
			//animation wait
			yield return new UnityEngine.WaitForSeconds( waitingTime );
			
			_gameRule.ResetRound();
			
			// New rounds warp in the enemy team at index CurrentRoundCount, so that count must be
			// a valid index into _enemyTeamVisualList.
			yield return RunCoroutine( PlaySequencedTeamWarpIn( _enemyTeamVisualList[ CurrentRoundCount ] ) );
		
			
			_gameRule.ResumeTime();
			
			RunCoroutine( GameTurnSequence() );

		}
		
		


		
		//Battle
		protected override bool IsGameEnd()
		{
			bool isGameEnded = false;
			
			// There is no friend deck here, so results map straight to OnEndRound or the server
			// call.
			switch(_gameRule.CurrentGameResult)
			{
				case DGWGameRule.GameResult.Win:
				{
					RunCoroutine( OnEndRound() );
					isGameEnded = true;
					break;
				}
					
				
				case DGWGameRule.GameResult.Lost:
				case DGWGameRule.GameResult.TurnOver:
				{
					SendGameResultToServer( delegate()
					                      {
					                          OnGameFinished();
					                      } );
					
					isGameEnded = true;
					break;
				}
			}
			
			return isGameEnded;
		}
		
		protected override void OnGameFinished()
		{
			switch(GameResult)
			{
				case DGWGameRule.GameResult.Win:
				{
					//Win
					ProceedGameResult();
					break;
				}
				case DGWGameRule.GameResult.Lost:
				{
					//Lose
					DelayedRun( 1f, delegate 
					{ 
						ProceedGameResult();
					});
					break;
				}

				case DGWGameRule.GameResult.TurnOver:
				{
					//Lose
					DelayedRun( 1f, delegate 
					{ 
						ProceedGameResult();
					});
					break;
				}
			}
		}
		
		protected override void SendGameResultToServer(System.Action endAction)
		{

			_resultInfoBase = new PVEResultInfo();
			BaseResultSetting();
				
			// Invoked by ResultReceiver after the server replies; the result carries no
			// friend-deck flag.
			_resultReceivedAction = endAction;
				
			DGWResultSender.SendPVEResultToServer( (PVEResultInfo)_resultInfoBase, ResultReceiver );

		}
		
		protected override void ResultReceiver(ResultInfoBase receivedData)
		{
			_resultInfoBase = (PVEResultInfo)receivedData;
			_resultReceivedAction.Invoke();
		}
	}
}
