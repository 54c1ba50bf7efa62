namespace MELNERIO
{
	/// <summary>
	/// The two sides of a battle. A team's Side is also its slot in DGWGameSimulation.ActiveTeam:
	/// the player's side 0 is DGWGameRule.RightTeam, the enemy's side 1 is DGWGameRule.LeftTeam.
	/// </summary>
	public class MELNERIOTeamBase
	{
		public const int ALLY_SIDE = 0;
		public const int ENEMY_SIDE = 1;
	}
}
