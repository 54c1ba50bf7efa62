namespace MELNERIO
{
	/// <summary>
	/// Cinematic mode sets only a fixed map and music; setup, result and server hooks do nothing.
	/// </summary>
	public class DGWGameRule_CinematicVisual : DGWGameRule_Visual
	{
		//Fields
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
		public void InitCinematic(DGWGameRule_Cinematic cinematicGameRule)
		{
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
		}
		
		private void CreateMonsterTeamVisuals()
		{
		}
				
		/// <summary>
		/// With these hooks empty, a finished cinematic battle sends no result and shows no result
		/// screen.
		/// </summary>
		protected override void OnGameFinished()
		{
		}
		
		protected override void SendGameResultToServer(System.Action endAction)
		{
			
		}
		
		protected override void ResultReceiver(ResultInfoBase receivedData)
		{
		}
		
	}
}
