using System;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// One ranking (the arena's is id 2, the guild battle's 4): its season's time, the player's
	/// standing in it and last season's reward, the top of the world and the friends' rows.
	/// </summary>
	public class Ranking
	{
		public DateTime SeasonStartTime;
		public DateTime SeasonEndTime;
		public UserRanking MyRanking = new UserRanking();
		public UserRankingReward MyRankingReward = new UserRankingReward();
		public UserRankingReward MyLastSeasonRankingReward = new UserRankingReward();
		public List<OtherUserRanking> WorldRanking = new List<OtherUserRanking>();
		public List<OtherUserRanking> FriendRanking = new List<OtherUserRanking>();
		/// <summary>
		/// Set once last season's reward has been shown; kept when the ranking is read again.
		/// </summary>
		public bool LastRewardPopupOn;

		/// <summary>
		/// Whether the server's time is within the season.
		/// </summary>
		public bool IsSeasonOn()
		{
			DateTime now = ServerTime.Now;
			return SeasonStartTime <= now && now < SeasonEndTime;
		}

		/// <summary>
		/// Reads getRanking's answer: {SeasonStartTime, SeasonEndTime, MyRanking, MyRankingReward,
		/// MyLastSeasonRankingReward, WorldRanking, FriendRanking}; a part left out reads as none.
		/// </summary>
		public void SetInfo(HTTPResponse res)
		{
			SeasonStartTime = res.Decode<DateTime>("SeasonStartTime");
			SeasonEndTime = res.Decode<DateTime>("SeasonEndTime");
			MyRanking = res.Decode<UserRanking>("MyRanking") ?? new UserRanking();
			MyRankingReward = res.Decode<UserRankingReward>("MyRankingReward") ?? new UserRankingReward();
			MyLastSeasonRankingReward = res.Decode<UserRankingReward>("MyLastSeasonRankingReward") ?? new UserRankingReward();
			WorldRanking = res.Decode<List<OtherUserRanking>>("WorldRanking") ?? new List<OtherUserRanking>();
			FriendRanking = res.Decode<List<OtherUserRanking>>("FriendRanking") ?? new List<OtherUserRanking>();
		}
	}
}
