using System;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// Equipment, crafting materials, enchants, battle items and reinforcement.
	/// </summary>
	public partial class BaseData
	{
		/// <summary>Equipment graded below NORMAL cannot be reinforced, enchanted or broken.</summary>
		public static class Grade
		{
			public const Character.EGRADE NORMAL = Character.EGRADE.B;
		}

		public enum EBattleItem { E_BATTLE_ITEM_BLACK_CAT_RECOVER = 1, E_BATTLE_ITEM_BLACK_CAT_IMMUNE = 2, E_BATTLE_ITEM_COUGAR_RECOVER = 3 }

		/// <summary>Stat raise per reinforce level (Reinforce.txt for heroes, EquipReinforce.txt per equipment grade).</summary>
		public class Reinforcement
		{
			public enum ESTAT { ATTACK, DEFENSE, HP }

			public Character.EGRADE Grade;
			public int Level;
			public float Attack;
			public float Defense;
			public float HP;
			/// <summary>Equipment only: the gold that reinforcing to this level (up to the next listed one) costs.</summary>
			public int Gold;

			public float Get(ESTAT stat)
			{
				return stat == ESTAT.ATTACK ? Attack : stat == ESTAT.DEFENSE ? Defense : HP;
			}
		}

		/// <summary>A material (enchant scroll or stone, equipment recipe) or a piece of equipment.</summary>
		public class BaseItem
		{
			public int ID;
			public string Name;
			public string Desc;
			public Character.EGRADE Grade;
			public int Price;

			public string GetName { get { return Name; } }
			public string GetDesc { get { return Desc; } }
			public int GradeStar { get { return GetGradeStarCount(Grade); } }
		}

		/// <summary>A crafting material; Type 1 is ore that only drops in dungeons. Diamond is its shop price.</summary>
		public class EquipRecipe : BaseItem
		{
			public int Type;
			public int Diamond;
		}

		/// <summary>
		/// A piece of equipment (Equipment.txt). EquipRecipeID/RecipeQuantity is what crafting it takes;
		/// the entry at CreateRecipeEquipIndex is a lower equipment that must be reinforced to +10.
		/// </summary>
		public class Equipment : BaseItem
		{
			public Item.EPART Part;
			/// <summary>1 for awakened equipment.</summary>
			public int Type;
			public string ImageName;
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
			public int[] EquipRecipeID = new int[0];
			public int[] RecipeQuantity = new int[0];
			public int CreateRecipeEquipIndex = -1;
			public int[] UpgradeCraftID = new int[] { -1 };
			/// <summary>The id that dungeons list as this equipment's drop.</summary>
			public int CubicEquipID;
			public bool IsEventEquip;
			public bool IsRaidEquip;

			public int GetEquipRecipeCnt()
			{
				return Array.FindAll(EquipRecipeID, id => id != -1).Length;
			}

			public Stat GetStat()
			{
				Stat stat = new Stat();
				stat.Attack = Attack;
				stat.Defense = Defense;
				stat.MaxHP = MaxHP;
				stat.CounterAttack = CounterAttack;
				stat.CriticalTrigger = CriticalTrigger;
				stat.EvasionTrigger = EvasionTrigger;
				stat.Accuracy = Accuracy;
				stat.CriticalRange = CriticalRange;
				stat.SkillAccuracy = SkillAccuracy;
				stat.SkillResist = SkillResist;
				return stat;
			}
		}

		/// <summary>An enchant on equipment: a buff text (BuffData format) and its description.</summary>
		public class EquipEnchant
		{
			public int ID;
			public string Desc;
			public string Buff;
			/// <summary>The enchant scroll that gives this enchant (0 none), and the enchant stones it takes besides.</summary>
			public int ScrollID;
			public int StoneID;
			public int StoneCnt;
			private BuffData[] _lastingData;

			public string GetDesc { get { return Desc; } }

			public BuffData[] LastingData
			{
				get
				{
					if (_lastingData == null)
						_lastingData = BuffData.CreateMoreThanOneBuffNuffBasedOnString(Buff);
					return _lastingData;
				}
			}
		}

		/// <summary>An entry of the equipment book.</summary>
		public class EquipDictionary
		{
			public int ID;
			public int EquipmentID;
			public Item.EPART Part;
			public string Desc;

			public string GetDesc { get { return Desc; } }
		}

		public class BattleItem
		{
			public int ID;
			public string Name;

			public string GetName { get { return Name; } }
		}

		private Dictionary<int, Equipment> _equipmentDic;
		private Dictionary<int, EquipRecipe> _equipRecipeDic;
		private Dictionary<int, BaseItem> _enchantScrollDic;
		private Dictionary<int, BaseItem> _enchantStoneDic;
		private Dictionary<int, EquipEnchant> _equipEnchantDic;
		private Dictionary<int, EquipDictionary> _equipDictionaryDic;
		private Dictionary<int, BattleItem> _battleItemDic;
		private List<Reinforcement> _reinforceList;
		private List<Reinforcement> _equipReinforceList;

		private void LoadItemTables()
		{
			_equipmentDic = ToDic(ReadTable<Equipment>("Equipment"), r => r.ID);
			_equipRecipeDic = ToDic(ReadTable<EquipRecipe>("EquipRecipe"), r => r.ID);
			_enchantScrollDic = ToDic(ReadTable<BaseItem>("EnchantScroll"), r => r.ID);
			_enchantStoneDic = ToDic(ReadTable<BaseItem>("EnchantStone"), r => r.ID);
			_equipEnchantDic = ToDic(ReadTable<EquipEnchant>("EquipEnchant"), r => r.ID);
			_equipDictionaryDic = ToDic(ReadTable<EquipDictionary>("EquipDictionary"), r => r.ID);
			_battleItemDic = ToDic(ReadTable<BattleItem>("BattleItem"), r => r.ID);
			_reinforceList = ReadTable<Reinforcement>("Reinforce");
			_equipReinforceList = ReadTable<Reinforcement>("EquipReinforce");
		}

		public Equipment GetEquipment(int id)
		{
			return Find(_equipmentDic, id);
		}

		public int GetCubicEquipID(int equipmentID)
		{
			Equipment equipment = GetEquipment(equipmentID);
			return equipment == null ? -1 : equipment.CubicEquipID;
		}

		public EquipRecipe GetEquipRecipe(int id)
		{
			return Find(_equipRecipeDic, id);
		}

		public BaseItem GetEnchantScroll(int id)
		{
			return Find(_enchantScrollDic, id);
		}

		public BaseItem GetEnchantStone(int id)
		{
			return Find(_enchantStoneDic, id);
		}

		/// <summary>The table row of an item of any kind; null for ETC.</summary>
		public BaseItem GetItem(Item.ETYPE type, int id)
		{
			switch (type)
			{
				case Item.ETYPE.EQUIPMENT: return GetEquipment(id);
				case Item.ETYPE.EQUIP_RECIPE: return GetEquipRecipe(id);
				case Item.ETYPE.ENCHANT_SCROLL: return GetEnchantScroll(id);
				case Item.ETYPE.ENCHANT_STONE: return GetEnchantStone(id);
			}
			return null;
		}

		public EquipEnchant GetEquipEnchant(int id)
		{
			return Find(_equipEnchantDic, id);
		}

		public Dictionary<int, EquipDictionary> GetEquipDictionary()
		{
			return _equipDictionaryDic;
		}

		public EquipDictionary GetEquipDictionaryItem(int id)
		{
			return Find(_equipDictionaryDic, id);
		}

		public BattleItem GetBattleItem(int id)
		{
			return Find(_battleItemDic, id);
		}

		/// <summary>The fraction a hero's reinforce level adds to a stat (0 at level 0).</summary>
		public float GetReinforceStat(int level, Reinforcement.ESTAT stat)
		{
			return GetReinforcement(_reinforceList, level, Character.EGRADE.C, stat);
		}

		/// <summary>The fraction an equipment's reinforce level adds to a stat, by equipment grade.</summary>
		public float GetEquipReinforceStat(int level, Character.EGRADE grade, Reinforcement.ESTAT stat)
		{
			return GetReinforcement(_equipReinforceList, level, grade, stat);
		}

		/// <summary>The row of the grade with the highest Level not above level (0 when none).</summary>
		private static float GetReinforcement(List<Reinforcement> rows, int level, Character.EGRADE grade, Reinforcement.ESTAT stat)
		{
			Reinforcement found = FindReinforcement(rows, level, grade);
			return found == null ? 0f : found.Get(stat);
		}
	}
}
