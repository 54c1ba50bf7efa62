using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Where the battle's fighters stand. Each round has its stage slot along the map, 640 right
	/// and 140 up from the one before (as the camera moves between rounds); in a slot the player's
	/// team stands right of the middle and the enemy left, the front row (deck slots 0-2) nearer
	/// the middle than the back row (3-5).
	/// </summary>
	public class PosCalculator
	{
		public const float ROUND_GAP_X = 640f;
		public const float ROUND_GAP_Y = 140f;
		private const float FRONT_X = 110f;
		private const float BACK_X = 220f;
		private const float ROW_GAP_Y = 90f;

		private static PosCalculator _instance;

		public static PosCalculator Instance
		{
			get { return _instance ?? (_instance = new PosCalculator()); }
		}

		public Vector3 GetAllyPos(int idx, int roundPos)
		{
			return GetPos(idx, roundPos, 1f);
		}

		public Vector3 GetEnemyPos(int idx, int roundPos)
		{
			return GetPos(idx, roundPos, -1f);
		}

		/// <summary>Where the fighter of that side and deck slot stands in the stage slot.</summary>
		public Vector3 GetStandingPos(int side, int idx, int roundPos)
		{
			return side == MELNERIOTeamBase.ALLY_SIDE ? GetAllyPos(idx, roundPos) : GetEnemyPos(idx, roundPos);
		}

		/// <summary>The team moves to stage slot roundPos, each fighter to its deck slot's place.</summary>
		public void SetAllyPos(DGWVisualTeam team, int roundPos)
		{
			SetTeamPos(team, roundPos, 1f);
		}

		public void SetEnemyPos(DGWVisualTeam team, int roundPos)
		{
			SetTeamPos(team, roundPos, -1f);
		}

		private void SetTeamPos(DGWVisualTeam team, int roundPos, float direction)
		{
			team.RoundPos = roundPos;
			for (int i = 0; i < team.Deck.Length; i++)
			{
				if (team.Deck[i] != null)
				{
					team.Deck[i].Pos = GetPos(i, roundPos, direction);
				}
			}
		}

		private Vector3 GetPos(int idx, int roundPos, float direction)
		{
			float x = ROUND_GAP_X * roundPos + direction * (MELNERIOTeam.IsFrontRow(idx) ? FRONT_X : BACK_X);
			float y = ROUND_GAP_Y * roundPos + ROW_GAP_Y * (1 - idx % 3);
			return new Vector3(x, y, -DGWInGameDepth.DEPTH.CHARACTER);
		}
	}
}
