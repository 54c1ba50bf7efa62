using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The battle's result panel. CubicDic: the cubics got in the dungeon and not yet used, by
	/// cubic id (id: count).
	/// </summary>
	public class DGWPanelBattleResult : MonoBehaviour
	{
		public Dictionary<int, int> CubicDic = new Dictionary<int, int>();
	}
}
