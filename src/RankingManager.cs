using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The rankings the server has told of, by ranking id, kept across scenes (a battle and back).
	/// </summary>
	public class RankingManager : MonoSingleton<RankingManager>
	{
		private readonly Dictionary<int, Ranking> _rankings = new Dictionary<int, Ranking>();

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// The ranking with that id, or null while the server has not told of it.
		/// </summary>
		public Ranking GetRanking(int rankingID)
		{
			Ranking ranking;
			return _rankings.TryGetValue(rankingID, out ranking) ? ranking : null;
		}

		/// <summary>
		/// Keeps getRanking's answer for the ranking: the ranking told of before is read again, so
		/// what was shown of it stays known.
		/// </summary>
		public void SetRankingInfo(int rankingID, HTTPResponse res)
		{
			Ranking ranking = GetRanking(rankingID);
			if (ranking == null)
			{
				ranking = new Ranking();
				_rankings[rankingID] = ranking;
			}
			ranking.SetInfo(res);
		}
	}
}
