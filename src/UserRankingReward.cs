namespace MELNERIO
{
	/// <summary>
	/// The reward tier the player stands at in a ranking's season.
	/// </summary>
	public class UserRankingReward
	{
		public int seasonNum;
	}
}
