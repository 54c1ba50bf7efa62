using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// Orders fighters' snapshots by one value (defence, max HP, attack or the remaining HP
	/// percent), ascending or descending; NONE keeps them equal.
	/// </summary>
	public class DGWSortHeroList : IComparer<HeroSortInfo>
	{
		private HeroTargetSortingType _type;
		private bool _isDescending;

		public DGWSortHeroList(HeroTargetSortingType type, bool isDescending)
		{
			_type = type;
			_isDescending = isDescending;
		}

		public int Compare(HeroSortInfo x, HeroSortInfo y)
		{
			int result = GetValue(x).CompareTo(GetValue(y));
			return _isDescending ? -result : result;
		}

		private int GetValue(HeroSortInfo info)
		{
			switch (_type)
			{
				case HeroTargetSortingType.DEFENCEPOINT: return info.Defense;
				case HeroTargetSortingType.HITPOINT: return info.MaxHP;
				case HeroTargetSortingType.ATTACKPOINT: return info.Attack;
				case HeroTargetSortingType.HITPOINT_REMAING: return info.RemaingHP;
			}
			return 0;
		}
	}
}
