using System;

namespace MELNERIO
{
	/// <summary>
	/// One ranking (the arena's is id 2): its season's time and the player's standing in it.
	/// </summary>
	public class Ranking
	{
		public DateTime SeasonStartTime;
		public DateTime SeasonEndTime;
		public UserRankingReward MyRankingReward = new UserRankingReward();

		/// <summary>
		/// Whether the server's time is within the season.
		/// </summary>
		public bool IsSeasonOn()
		{
			DateTime now = ServerTime.Now;
			return SeasonStartTime <= now && now < SeasonEndTime;
		}
	}
}
