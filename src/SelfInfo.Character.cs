using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	public partial class SelfInfo
	{
		/// <summary>
		/// A hero as a player holds it (or a monster of a round): its table row, level, sub class
		/// (GeniiID), reinforcement, transcendence, the equipment it wears (one ISN per Item.EPART
		/// from WEAPON to ACCESSORY, 0 for none) and the garrison building it works in (lsn -1 for
		/// none). Its stats are the table's level-1 values grown by level, scaled by the sub class
		/// and the reinforcement, plus what its equipment adds.
		/// </summary>
		public class Character
		{
			/// <summary>The level cap before transcendence; each transcendence level adds its ExpansionLevel.</summary>
			public const int BASE_MAX_LEVEL = 30;
			public const int EQUIP_PART_COUNT = 4;

			public ulong CSN;
			public int ID;
			public int Lv;
			public long EXP;
			public int GeniiID;
			public int ReinforceLv;
			/// <summary>The bonus (percent) that failed reinforcements have added to the next try.</summary>
			public int ReinforceProb;
			public int Transcendence;
			/// <summary>The inventory that holds the worn equipment; null for the player's own.</summary>
			public ItemInventory EquipInven;

			private readonly ulong[] _equipISNs = new ulong[EQUIP_PART_COUNT];
			private int _buildingLsn;
			private int _buildingHeroSlotNo = -1;

			public Character(int id, int lv, long exp, int geniiID, int reinforceLv)
				: this(id, lv, exp, geniiID, reinforceLv, 0, -1, null)
			{
			}

			public Character(int id, int lv, long exp, int geniiID, int reinforceLv, int reinforceProb, int buildingLsn, ulong[] equipISNs)
			{
				ID = id;
				Lv = lv;
				EXP = exp;
				GeniiID = geniiID;
				ReinforceLv = reinforceLv;
				ReinforceProb = reinforceProb;
				_buildingLsn = buildingLsn;
				if (equipISNs != null)
					System.Array.Copy(equipISNs, _equipISNs, Mathf.Min(equipISNs.Length, EQUIP_PART_COUNT));
			}

			public BaseData.Character tableData
			{
				get { return Singleton<BaseData>.Instance.GetCharacter(ID); }
			}

			public int MAX_LEVEL
			{
				get
				{
					BaseData.HeroTranscendenceTableData row = Singleton<BaseData>.Instance.GetHeroTranscendenceTableData((int)tableData.Grade, Transcendence);
					return BASE_MAX_LEVEL + (row == null ? 0 : row.ExpansionLevel);
				}
			}

			#region Stats
			public int Attack { get { return GrownStat(tableData.Attack, BaseData.Character.ESTAT.ATT, BaseData.Reinforcement.ESTAT.ATTACK); } }
			public int Defense { get { return GrownStat(tableData.Defense, BaseData.Character.ESTAT.DEF, BaseData.Reinforcement.ESTAT.DEFENSE); } }
			public int MaxHP { get { return GrownStat(tableData.MaxHP, BaseData.Character.ESTAT.HP, BaseData.Reinforcement.ESTAT.HP); } }
			public int Speed { get { return tableData.Speed; } }
			public int CounterAttack { get { return AddedStat(tableData.CounterAttack, BaseData.Character.ESTAT.CA); } }
			public int CriticalTrigger { get { return AddedStat(tableData.CriticalTrigger, BaseData.Character.ESTAT.CT); } }
			public int EvasionTrigger { get { return AddedStat(tableData.EvasionTrigger, BaseData.Character.ESTAT.ET); } }
			public int Accuracy { get { return AddedStat(tableData.Accuracy, BaseData.Character.ESTAT.ACC); } }
			public int CriticalRange { get { return AddedStat(tableData.CriticalRange, BaseData.Character.ESTAT.CR); } }
			public int SkillAccuracy { get { return AddedStat(tableData.SkillAccuracy, BaseData.Character.ESTAT.BASE_NUM); } }
			public int SkillResist { get { return AddedStat(tableData.SkillResist, BaseData.Character.ESTAT.SKILL_RESIST); } }

			/// <summary>
			/// A level-1 stat at this level: each level above 1 adds the table constant
			/// HeroStatGrowthPercent percent of it.
			/// </summary>
			private int GrowByLevel(int baseValue)
			{
				float growth = Singleton<BaseData>.Instance.GetConstantValue("HeroStatGrowthPercent", 0) / 100f;
				return Mathf.RoundToInt(baseValue * (1f + (Lv - 1) * growth));
			}

			public int CalculateCharAttr(int baseAttack) { return GrowByLevel(baseAttack); }
			public int CalculateCharDef(int baseDefense) { return GrowByLevel(baseDefense); }
			public int CalculateCharHp(int baseHP) { return GrowByLevel(baseHP); }

			/// <summary>Attack, defense and HP: grown by level, times the sub class, times the reinforcement, plus equipment.</summary>
			private int GrownStat(int baseValue, BaseData.Character.ESTAT stat, BaseData.Reinforcement.ESTAT reinforceStat)
			{
				BaseData baseData = Singleton<BaseData>.Instance;
				float value = GrowByLevel(baseValue) * baseData.GetGeniiFactor(GeniiID, stat);
				return Mathf.RoundToInt(value * (1f + baseData.GetReinforceStat(ReinforceLv, reinforceStat))) + GetEquipStat(stat);
			}

			/// <summary>The rate stats: the table's value plus the sub class's (not below 0), plus equipment.</summary>
			private int AddedStat(int baseValue, BaseData.Character.ESTAT stat)
			{
				float value = baseValue + Singleton<BaseData>.Instance.GetGeniiFactor(GeniiID, stat);
				return Mathf.RoundToInt(Mathf.Max(0, value)) + GetEquipStat(stat);
			}
			#endregion

			#region Equipment
			public ulong GetEquipISN(Item.EPART part)
			{
				return (int)part < EQUIP_PART_COUNT ? _equipISNs[(int)part] : 0;
			}

			public void SetEquipISN(Item.EPART part, ulong isn)
			{
				_equipISNs[(int)part] = isn;
			}

			private IEnumerable<Item.Equipment> GetEquipments(bool support)
			{
				for (int i = 0; i < EQUIP_PART_COUNT; i++)
				{
					if (_equipISNs[i] == 0 || ((Item.EPART)i == Item.EPART.ACCESSORY) != support)
						continue;
					Item.Equipment equip = (EquipInven ?? SelfInfo.Instance.ItemInven).GetEquipment(_equipISNs[i]);
					if (equip != null)
						yield return equip;
				}
			}

			private IEnumerable<Item.Equipment> GetAllEquipments()
			{
				foreach (Item.Equipment equip in GetEquipments(false))
					yield return equip;
				foreach (Item.Equipment equip in GetEquipments(true))
					yield return equip;
			}

			/// <summary>What the worn equipment adds to a stat.</summary>
			public int GetEquipStat(BaseData.Character.ESTAT stat)
			{
				int sum = 0;
				foreach (Item.Equipment equip in GetAllEquipments())
					sum += equip.Stats[(int)stat]();
				return sum;
			}

			/// <summary>
			/// What the worn equipment adds to a stat in battle. The lists are shared by the calls for
			/// every stat of one hero: a piece of equipment of the same id as one already counted for
			/// the stat (uniqueEquipOptionList/statTypeList in pairs, the value added in
			/// optionControlValueList) adds nothing again.
			/// </summary>
			public int GetEquipStatInGame(BaseData.Character.ESTAT stat, List<int> uniqueEquipOptionList, List<BaseData.Character.ESTAT> statTypeList, List<float> optionControlValueList)
			{
				int sum = 0;
				foreach (Item.Equipment equip in GetAllEquipments())
				{
					bool counted = false;
					for (int i = 0; i < uniqueEquipOptionList.Count; i++)
					{
						if (uniqueEquipOptionList[i] == equip.ID && statTypeList[i] == stat)
							counted = true;
					}
					if (counted)
						continue;

					int value = equip.Stats[(int)stat]();
					uniqueEquipOptionList.Add(equip.ID);
					statTypeList.Add(stat);
					optionControlValueList.Add(value);
					sum += value;
				}
				return sum;
			}

			/// <summary>The buff factor of the enchants on the weapon, armor and helmet.</summary>
			public float GetEEFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
			{
				return GetEnchantFactor(GetEquipments(false), type, etcInfo);
			}

			/// <summary>The buff factor of the enchant on the support item (the accessory).</summary>
			public float GetESFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
			{
				return GetEnchantFactor(GetEquipments(true), type, etcInfo);
			}

			private static float GetEnchantFactor(IEnumerable<Item.Equipment> equipments, BuffData.Factor.Type type, DGWEtcInfo etcInfo)
			{
				float factor = 0f;
				foreach (Item.Equipment equip in equipments)
				{
					BaseData.EquipEnchant enchant = equip.EnchantID == -1 ? null : Singleton<BaseData>.Instance.GetEquipEnchant(equip.EnchantID);
					if (enchant == null)
						continue;
					foreach (BuffData buff in enchant.LastingData)
						factor += Util.GetSingleBuffFactor(buff, type, etcInfo);
				}
				return factor;
			}
			#endregion

			#region Garrison
			public void SetBuildingLsn(int lsn)
			{
				_buildingLsn = lsn;
			}

			public void SetBuildingHeroSlotNo(int slotNo)
			{
				_buildingHeroSlotNo = slotNo;
			}

			public int GetBuildingHeroSlotNo()
			{
				return _buildingHeroSlotNo;
			}

			public void ClearGarrisonBuildingInformation()
			{
				_buildingLsn = -1;
				_buildingHeroSlotNo = -1;
			}

			public bool IsWorkingHero()
			{
				return _buildingLsn != -1;
			}

			public bool IsSameLocationWorkingHero(int lsn)
			{
				return IsWorkingHero() && _buildingLsn == lsn;
			}
			#endregion
		}
	}
}
