using System;
using System.Collections.Generic;

namespace MELNERIO
{
	public partial class BaseData
	{
		/// <summary>
		/// The stages whose rounds the tables hold, in table order, for the acts isAct accepts.
		/// </summary>
		public List<PvEDungeon.Key> GetDungeonKeyList(Predicate<int> isAct)
		{
			List<PvEDungeon.Key> keys = new List<PvEDungeon.Key>();
			foreach (BaseRound round in _roundList)
			{
				if (round.Round == 0 && isAct(round.ActID))
					keys.Add(round.GetKey());
			}
			return keys;
		}
	}
}
