namespace MELNERIO
{
	public partial class SelfInfo
	{
		/// <summary>{BaseID, DeltaGold, DeltaDiamond, DeltaHNP, AddedAP}: an achievement's level taken, and what it gave.</summary>
		public void ReceiveAchievementReward(HTTPResponse res)
		{
			Achievements.UpdateAchievementRewardReceive(res);
			ApplyGoodsDelta(res);
		}
	}
}
