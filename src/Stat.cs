using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The ten stats of a piece of equipment (or a sum of them).
	/// </summary>
	public class Stat
	{
		/// <summary>The stats in display order; the number also names the stat's icon (ability_N).</summary>
		public enum Type { ATTACK, DEFENSE, MAX_HP, COUNTER_ATTACK, CRITICAL_TRIGGER, EVASION_TRIGGER, ACCURACY, CRITICAL_RANGE, SKILL_ACCURACY, SKILL_RESIST }

		/// <summary>The same stats under the name some screens use.</summary>
		public static class EStat
		{
			public const Type ATTACK = Type.ATTACK;
			public const Type DEFENSE = Type.DEFENSE;
			public const Type MAX_HP = Type.MAX_HP;
			public const Type COUNTER_ATTACK = Type.COUNTER_ATTACK;
			public const Type CRITICAL_TRIGGER = Type.CRITICAL_TRIGGER;
			public const Type EVASION_TRIGGER = Type.EVASION_TRIGGER;
			public const Type ACCURACY = Type.ACCURACY;
			public const Type CRITICAL_RANGE = Type.CRITICAL_RANGE;
			public const Type SKILL_ACCURACY = Type.SKILL_ACCURACY;
			public const Type SKILL_RESIST = Type.SKILL_RESIST;
		}

		/// <summary>Stat names by (int)Type.</summary>
		public static readonly string[] EquipStatNames = { "Attack", "Defense", "HP", "Counter", "Critical", "Evasion", "Accuracy", "Critical Damage", "Skill Accuracy", "Skill Resist" };

		public int Attack;
		public int Defense;
		public int MaxHP;
		public int CounterAttack;
		public int CriticalTrigger;
		public int EvasionTrigger;
		public int Accuracy;
		public int CriticalRange;
		public int SkillAccuracy;
		public int SkillResist;

		/// <summary>Counter, critical, evasion, accuracy and critical damage are chances or rates in percent.</summary>
		public static bool IsPercentStat(Type type)
		{
			return type >= Type.COUNTER_ATTACK && type <= Type.CRITICAL_RANGE;
		}

		public static bool IsPercentStat(int type)
		{
			return IsPercentStat((Type)type);
		}

		/// <summary>The stats above zero, in Type order.</summary>
		public Dictionary<Type, int> ToDic()
		{
			int[] values = { Attack, Defense, MaxHP, CounterAttack, CriticalTrigger, EvasionTrigger, Accuracy, CriticalRange, SkillAccuracy, SkillResist };
			Dictionary<Type, int> result = new Dictionary<Type, int>();
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] > 0)
					result.Add((Type)i, values[i]);
			}
			return result;
		}
	}
}
