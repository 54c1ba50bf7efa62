/*
 * Copies a character's index, stats and HP share at construction, for the selector's remaining-HP
 * sort.
 */
using System;

namespace MELNERIO
{
	public class HeroSortInfo
	{
		private int _index;
		private int _attack;
		private int _defense;
		private int _maxHP;
		private int _remaingHP;

		public HeroSortInfo(DGWCharacter character)
		{
			_index = character.Idx;
			_attack = character.Attack;
			_defense = character.Defense;
			_maxHP = character.MaxHP;
			// Stored as a truncated whole percentage: a rate of 0.599 becomes 59.
			_remaingHP = (int)(character.CurrentHPRate * 100f);
		}

		public int Index { get { return _index; } }

		public int Attack { get { return _attack; } }

		public int Defense { get { return _defense; } }

		public int MaxHP { get { return _maxHP; } }

		public int RemaingHP { get { return _remaingHP; } }
	}
}
