using System.Collections;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// What the battle scene reads of the battle's start answer: the drops the server decided.
	/// </summary>
	public partial class SelfInfo
	{
		/// <summary>The drops by round, then by the dropping monster's deck slot: [reward type (BaseData.PvEDungeon.EREWARD), amount or kind].</summary>
		public Dictionary<int, Dictionary<int, ArrayList>> StartedBattleRewards;

		/// <summary>The hero pieces dropped, each "round_slot" of the monster that drops it.</summary>
		public string[] StartedBattleCharPieces;

		/// <summary>
		/// A dungeon's start answer: [goods changes, drops {round: {slot: [type, value]}}, hero
		/// pieces ["round_slot"]]. The arena's start carries the enemy in their place, and no drops.
		/// </summary>
		private void ReadBattleStart(HTTPResponse start)
		{
			StartedBattleRewards = new Dictionary<int, Dictionary<int, ArrayList>>();
			StartedBattleCharPieces = null;
			if (!(start.GetData(1) is IDictionary<string, object>))
			{
				return;
			}
			foreach (KeyValuePair<string, HTTPResponse> round in start.DecodeDic(1))
			{
				Dictionary<int, ArrayList> slots = new Dictionary<int, ArrayList>();
				foreach (KeyValuePair<string, HTTPResponse> slot in round.Value.DecodeDic())
				{
					slots[int.Parse(slot.Key)] = new ArrayList { slot.Value.DecodeInt(0), slot.Value.Decode<float>(1) };
				}
				StartedBattleRewards[int.Parse(round.Key)] = slots;
			}
			StartedBattleCharPieces = start.Decode<string[]>(2);
		}
	}
}
