namespace MELNERIO
{
	/// <summary>
	/// The reward tier the player stands at in a ranking's season: its grade sprite (Rating) and
	/// the shop item it gives (rewardID, 0 for none).
	/// </summary>
	public class UserRankingReward
	{
		public int seasonNum;
		public int rewardID;
		public string Rating;
	}
}
