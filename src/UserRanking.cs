namespace MELNERIO
{
	/// <summary>
	/// The player's standing in a ranking: rank, score and the top percent the rank is in.
	/// </summary>
	public class UserRanking
	{
		public int Rank;
		public int Score;
		public int percent;
	}
}
