namespace MELNERIO
{
	/// <summary>
	/// Another player's (or, in the guild ranking, a guild's: USN is then its GSN) row of a ranking.
	/// </summary>
	public class OtherUserRanking
	{
		public ulong USN;
		public int Rank;
		public string Nick;
		public string GuildName;
		public int Score;
		public string Lv;
		public int FaceCharID;
	}
}
