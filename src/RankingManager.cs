using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The rankings the server has told of, by ranking id.
	/// </summary>
	public class RankingManager : MonoSingleton<RankingManager>
	{
		private readonly Dictionary<int, Ranking> _rankings = new Dictionary<int, Ranking>();

		/// <summary>
		/// The ranking with that id, or null while the server has not told of it.
		/// </summary>
		public Ranking GetRanking(int rankingID)
		{
			Ranking ranking;
			return _rankings.TryGetValue(rankingID, out ranking) ? ranking : null;
		}
	}
}
