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
		/// A battle's start answer ({..., GainedPvERoundRewards: {round: {slot: [type, value]}},
		/// GainedCharPiece: ["round_slot"]}, alone or first in an array): its drops for the battle.
		/// </summary>
		private void ReadBattleStart(HTTPResponse start)
		{
			StartedBattleRewards = new Dictionary<int, Dictionary<int, ArrayList>>();
			if (!start.IsEmpty("GainedPvERoundRewards"))
			{
				foreach (KeyValuePair<string, HTTPResponse> round in start.DecodeDic("GainedPvERoundRewards"))
				{
					Dictionary<int, ArrayList> slots = new Dictionary<int, ArrayList>();
					foreach (KeyValuePair<string, HTTPResponse> slot in round.Value.DecodeDic())
					{
						slots[int.Parse(slot.Key)] = new ArrayList { slot.Value.DecodeInt(0), slot.Value.Decode<float>(1) };
					}
					StartedBattleRewards[int.Parse(round.Key)] = slots;
				}
			}
			StartedBattleCharPieces = start.IsEmpty("GainedCharPiece") ? null : start.Decode<string[]>("GainedCharPiece");
		}
	}
}
