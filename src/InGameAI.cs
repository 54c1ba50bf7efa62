using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// How the computer picks a target.
	/// </summary>
	public class InGameAI
	{
		/// <summary>
		/// A damage dealer's pick from the candidates: the row its attack type prefers
		/// (DGWEvent.IsAttackFront, from the RowSelection table), the other row when the preferred
		/// one has no candidate, then one of that row at random. Null for no candidate.
		/// </summary>
		public static DGWCharacter AI_SelectTargetFromListDamager(DGWCharacter caster, List<DGWCharacter> candidates)
		{
			if (candidates == null || candidates.Count == 0)
				return null;

			List<DGWCharacter> front = new List<DGWCharacter>();
			List<DGWCharacter> back = new List<DGWCharacter>();
			for (int i = 0; i < candidates.Count; i++)
			{
				if (MELNERIOTeam.IsFrontRow(candidates[i].Idx))
					front.Add(candidates[i]);
				else
					back.Add(candidates[i]);
			}

			List<DGWCharacter> row = DGWEvent.IsAttackFront(caster) ? front : back;
			if (row.Count == 0)
				row = row == front ? back : front;

			return row[DGWGameSimulation.Range(0, row.Count)];
		}
	}
}
