namespace MELNERIO
{
	/// <summary>
	/// Cinematic mode sets only a fixed map and music; setup, result and server hooks do nothing.
	/// </summary>
	public class DGWGameRule_CinematicVisual : DGWGameRule_Visual
	{
		//Fields
		/// <summary>The turns a round of the scripted battle may last.</summary>
		private const int ROUND_TURN = 30;

		private DGWVisualTeam protagonistTeamVisual;
		private DGWVisualTeam[] antagonistTeamVisual;
		private UnityEngine.GameObject dreamThingy;
		private UnityEngine.GameObject weatherThingy;
		
		private int currentRound;
		
		//Properties
		public static DGWGameRule_CinematicVisual Instance
		{
			get { return (DGWGameRule_CinematicVisual)singleton; }
		}
		public DGWGameRule_Cinematic CinematicRule
		{
			get { return (DGWGameRule_Cinematic)_gameRule; }
		}
		
		protected MELNERIOTeam ProtagonistTeam
		{
			get { return CinematicRule.protagonistTeam; }
		}
		
		protected MELNERIOTeam[] AntagonistTeams
		{
			get { return CinematicRule.antagonistTeam; }
		}
		
		//Initialize
		/// <summary>
		/// Shows the scripted battle: the heroes, both enemy teams at their stage slots, and the
		/// first round played by itself.
		/// </summary>
		public void InitCinematic(DGWGameRule_Cinematic cinematicGameRule)
		{
			Init(cinematicGameRule);
			BattleMode = PanelBattle.BattleMode.FullAuto;
			PanelBattle.initialBattleMode = BattleMode;
			_ingameUi.SetAutoIcon();
			CreatePlayerTeamVisual();
			CreateMonsterTeamVisuals();
			StartRound(0);
		}
	
		//Background and Music control
		protected override void SetBackground()
		{
			// Map and music do not depend on the selected dungeon.
			SetStageMap("Volcano_New");
		}
		
		protected override void SetMusic()
		{
			BGMControlCenter.Instance.SetMusic( BGMControlCenter.HARD_BATTLE_GROUND, true );
		}
		
	    //Game Start
	    private void CreatePlayerTeamVisual()
		{
			protagonistTeamVisual = CreateAllyTeamVisual(ProtagonistTeam, 0);
			_playerTeamVisual = protagonistTeamVisual;
			_ingameUi.SetCharacterVisual(protagonistTeamVisual.Deck, true);
		}
		
		/// <summary>Each enemy team at the stage slot of its round.</summary>
		private void CreateMonsterTeamVisuals()
		{
			for (int round = 0; round < AntagonistTeams.Length; round++)
			{
				CreateEnemyTeamVisual(AntagonistTeams[round], round);
			}
			antagonistTeamVisual = _enemyTeamVisualList.ToArray();
		}

		/// <summary>The heroes (and the camera) at round's slot against its enemy team; the round's turns begin.</summary>
		private void StartRound(int round)
		{
			currentRound = round;
			CinematicRule.SetLeftAndRightTeam(AntagonistTeams[round], ProtagonistTeam);
			CinematicRule.RemainingTurns = ROUND_TURN;
			PosCalculator.Instance.SetAllyPos(protagonistTeamVisual, round);
			PanelBattle.Instance.TweenCamera(new UnityEngine.Vector3(PosCalculator.ROUND_GAP_X * round, PosCalculator.ROUND_GAP_Y * round, 0), iTween.EaseType.easeInOutExpo, 3);
			RunCoroutine(GameTurnSequence());
		}
				
		/// <summary>
		/// A finished cinematic battle sends no result and shows no result screen: a won round
		/// brings the next enemy team on; after the last the new player goes back to the name
		/// prompt (the Login scene opens it).
		/// </summary>
		protected override void OnGameFinished()
		{
			if (GameResult == DGWGameRule.GameResult.Win && currentRound + 1 < AntagonistTeams.Length)
			{
				StartRound(currentRound + 1);
				return;
			}
			SceneChanger.ChangeScene(SceneList.Login, ViewNo.kNone);
		}
		
		protected override void SendGameResultToServer(System.Action endAction)
		{
			
		}
		
		protected override void ResultReceiver(ResultInfoBase receivedData)
		{
		}
		
	}
}
