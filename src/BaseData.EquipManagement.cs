using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// What managing equipment takes: reinforcement's gold by grade and level, the enchant a scroll
	/// gives, and the equipment that can be crafted.
	/// </summary>
	public partial class BaseData
	{
		public Dictionary<int, Equipment> GetEquipmentDic()
		{
			return _equipmentDic;
		}

		/// <summary>
		/// The EquipReinforce row that reinforcing equipment of the grade to level falls under; null
		/// above the grade's highest listed level (the most it can be reinforced to).
		/// </summary>
		public Reinforcement GetEquipReinforceRow(int level, Character.EGRADE grade)
		{
			foreach (Reinforcement row in _equipReinforceList)
			{
				if (row.Grade == grade && row.Level >= level)
					return FindReinforcement(_equipReinforceList, level, grade);
			}
			return null;
		}

		/// <summary>The enchant that the enchant scroll gives; null when it gives none.</summary>
		public EquipEnchant GetEquipEnchantByScroll(int scrollID)
		{
			foreach (EquipEnchant enchant in _equipEnchantDic.Values)
			{
				if (enchant.ScrollID == scrollID)
					return enchant;
			}
			return null;
		}

		/// <summary>The row of the grade with the highest Level not above level, or null.</summary>
		private static Reinforcement FindReinforcement(List<Reinforcement> rows, int level, Character.EGRADE grade)
		{
			Reinforcement found = null;
			foreach (Reinforcement row in rows)
			{
				if (row.Grade == grade && row.Level <= level && (found == null || row.Level > found.Level))
					found = row;
			}
			return found;
		}
	}
}
