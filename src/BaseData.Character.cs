using System;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// Heroes and monsters, their skills and skill effects, and the tables that scale them.
	/// </summary>
	public partial class BaseData
	{
		/// <summary>
		/// A hero or monster (Character.txt). Enum values match GameData's, which buff texts use.
		/// </summary>
		public class Character
		{
			public enum EGRADE { C, B, A, S, SS, L, LPLUS, SSPLUS }
			public enum ECLASS { TANKER, DEALER, MEZER, HEALER }
			public enum EATTACK_TYPE2 { NEAR, FAR, SELF }
			public enum EATTACK_TYPE3 { WATER, FIRE, TREE, LIGHT, DARKNESS }
			public enum EREGION { INVALID = -1, AKERON, JURION, GANID, PROGSS, RAID_SANDWORM }
			public enum EAWAKEN_TYPE { NORMAL, AWAKEN, ULTIMATE }
			/// <summary>BASE_NUM is the skill accuracy.</summary>
			public enum ESTAT { ATT, DEF, HP, CA, CT, ET, ACC, CR, BASE_NUM, SKILL_RESIST }

			public static readonly string[] AttackType2Name = { "Melee", "Ranged", "Self" };
			public static readonly string[] CharStatNames = { "Attack", "Defense", "HP", "Counter", "Critical", "Evasion", "Accuracy", "Critical Damage", "Skill Accuracy", "Skill Resist" };
			private static readonly string[] ClassNames = { "Tanker", "Dealer", "Mezer", "Healer" };

			public int ID;
			public string Name;
			public string Nick;
			public string Desc1;
			public ECLASS Class;
			public EGRADE Grade;
			public EATTACK_TYPE2 AttackType2;
			public EATTACK_TYPE3 AttackType3;
			public EREGION Region = EREGION.INVALID;
			public EAWAKEN_TYPE AwakenType;
			public int OriginID;
			public int Genii;
			public int Attack;
			public int Defense;
			public int MaxHP;
			public int Speed;
			public int CounterAttack;
			public int CriticalTrigger;
			public int EvasionTrigger;
			public int Accuracy;
			public int CriticalRange;
			public int SkillAccuracy;
			public int SkillResist;
			public int[] Skill = new int[0];
			public int PassiveSkill = -1;
			public int[] LeaderSkill = new int[0];
			public int PieceNumber;
			public string ImageName;
			public string BGName;
			public string AttackAction;
			public float ImageSize = 1f;

			public int Key { get { return ID; } }
			public EATTACK_TYPE3 Element { get { return AttackType3; } }
			public int GradeStar { get { return GetGradeStarCount(Grade); } }
			public string GetHeroName { get { return Name; } }
			public string NameWithNextLine { get { return string.IsNullOrEmpty(Nick) ? Name : Nick + "\n" + Name; } }
			public string GetDesc1 { get { return Desc1; } }
			public string GetAttackType2ImageName { get { return "attack_" + AttackType2.ToString().ToLower(); } }
			/// <summary>The active skills plus the passive one, if any.</summary>
			public int SkillCount { get { return Skill.Length + (PassiveSkill == -1 ? 0 : 1); } }

			public bool IsAwaken()
			{
				return AwakenType != EAWAKEN_TYPE.NORMAL;
			}

			/// <summary>Playable heroes have ids 1000-4999; monsters and summons lie outside.</summary>
			public static bool IsNormal(int id)
			{
				return id >= 1000 && id < 5000;
			}

			public static string GetClassName(ECLASS value)
			{
				return ClassNames[(int)value];
			}

			public static BuffData.Factor.Type StatTypeToBuffStat(ESTAT stat)
			{
				switch (stat)
				{
					case ESTAT.ATT: return BuffData.Factor.Type.ATT;
					case ESTAT.DEF: return BuffData.Factor.Type.DEF;
					case ESTAT.HP: return BuffData.Factor.Type.MHP;
					case ESTAT.CA: return BuffData.Factor.Type.CA;
					case ESTAT.CT: return BuffData.Factor.Type.CT;
					case ESTAT.ET: return BuffData.Factor.Type.ET;
					case ESTAT.ACC: return BuffData.Factor.Type.ACC;
					case ESTAT.CR: return BuffData.Factor.Type.CR;
					case ESTAT.BASE_NUM: return BuffData.Factor.Type.SKILL_ACCURACY;
					case ESTAT.SKILL_RESIST: return BuffData.Factor.Type.SKILL_RESIST;
				}
				return BuffData.Factor.Type.NONE;
			}
		}

		/// <summary>A skill (Skill.txt): what it targets, its cooldown and up to five effect rows.</summary>
		public partial class skill_table
		{
			public int key;
			public string Name;
			public string ImageName;
			/// <summary>A DGWNewSkill.ActionType name, or "Passive".</summary>
			public string ActionType;
			/// <summary>For a passive skill: the DGWNewSkill.ActionType that builds it.</summary>
			public string FuncType;
			public float CoolTime;
			public int SkillLevel;
			public int TacticsAttr;
			public DGWNewSkillTargetSelector.TARGET_TYPE TargetInfoType = DGWNewSkillTargetSelector.TARGET_TYPE.INVALID;
			public DGWNewSkillTargetSelector.FIRSTTARGET_CONDITION FirstTargetingInfoType;
			public int SkillIndex_1;
			public int SkillIndex_2;
			public int SkillIndex_3;
			public int SkillIndex_4;
			public int SkillIndex_5;

			public string GetSkillName { get { return Name; } }

			public DGWNewSkill.ActionType GetActionType()
			{
				return ParseActionType(ActionType);
			}

			public DGWNewSkill.ActionType GetFuncType()
			{
				return ParseActionType(FuncType);
			}

			private static DGWNewSkill.ActionType ParseActionType(string value)
			{
				DGWNewSkill.ActionType result;
				return Enum.TryParse(value, out result) ? result : DGWNewSkill.ActionType.Invalid;
			}
		}

		/// <summary>
		/// One effect of a skill (SkillEffect.txt). ActionType is None (SkillFunction Damaging or
		/// Healing), Buff/Debuff (SkillFunction a BuffData.Factor.Type name) or Dot (SkillFunction a
		/// DGWCharacter.DOTType name); the value is BasicRateValue + IncreaseValuePerLv * level.
		/// </summary>
		public class skill_effect_table
		{
			public int key;
			public string ActionType = string.Empty;
			public string SkillFunction = string.Empty;
			public string CalculatorType = string.Empty;
			public float BasicRateValue;
			public float IncreaseValuePerLv;
			public int TotalDuration;
			public float AccRate;
			public string BuffIcon = string.Empty;
			public string BuffEffect = string.Empty;
			public string AddFunction = string.Empty;
		}

		/// <summary>The team's skill tactics (SkillTactics.txt).</summary>
		public class SkillTactics
		{
			public enum ETYPE { STANDBY, NORMAL, OFFENSE, DEFENSE }

			public ETYPE Type;
			/// <summary>TacticsStat id for each tactics level (level 1 reads index 0).</summary>
			public int[] Stat = new int[0];
			/// <summary>The weight of a skill for each TacticsAttr value.</summary>
			public int[] Perc = new int[0];
		}

		/// <summary>Buffs that a tactic gives each of the six team slots (TacticsStat.txt).</summary>
		public class TacticsStat
		{
			public int ID;
			/// <summary>Six buff texts, one per slot; empty for none.</summary>
			public string[] Buff = new string[0];
			private BuffData[] _buffDataArr;

			/// <summary>The slot buffs, parsed on first use; null for an empty slot.</summary>
			public BuffData[] BuffDataArr
			{
				get
				{
					if (_buffDataArr == null)
						_buffDataArr = Array.ConvertAll(Buff, text => text.Length == 0 ? null : BuffData.CreatedBuffNuffBasedOnString(text));
					return _buffDataArr;
				}
			}
		}

		public class LeaderSkill
		{
			public int ID;
			public string Desc;

			public string ToFullStringDesc()
			{
				return Desc;
			}
		}

		/// <summary>A sub class (Genii.txt): ATT/DEF/HP multiply the stat, the others add to it.</summary>
		public class Genii
		{
			public int ID;
			public string Name;
			public float ATT = 1f;
			public float DEF = 1f;
			public float HP = 1f;
			public float CA;
			public float CT;
			public float ET;
			public float ACC;
			public float CR;
			public float BASE_NUM;
			public float SKILL_RESIST;

			public string GetName { get { return Name; } }
		}

		/// <summary>Per grade: stars, resist coefficient and the seal unlock cost (HeroGrade.txt).</summary>
		public class HeroGrade
		{
			public Character.EGRADE Grade;
			public int StarCount;
			public int Coefficient;
			public int Cost;
		}

		/// <summary>
		/// A team effect (TeamEffect.txt). Keys below 20000 need all CharacterID heroes in the deck;
		/// keys from 20000 need CharacterID[2] heroes of element CharacterID[0] and class CharacterID[1]
		/// (-1 for any).
		/// </summary>
		public class TeamEffect
		{
			public int ID;
			public string Name = string.Empty;
			public string TeamIcon = string.Empty;
			public int[] CharacterID = new int[0];
			public BuffData.Factor.Type[] effectTypes = new BuffData.Factor.Type[0];
			public float[] effectValues = new float[0];

			public string GetName { get { return Name; } }
		}

		public class MasterTableData
		{
			public int MasterId;
			public string StringMasterName;
			public string StringMasterStory;
			public string StringMasterUnlockDesc;
			public string MasterImage;
			public string MasterThumbnail;
			public int MasterSaleType;
			public int MasterSaleValue;
			public int MasterAbilityIndex1;
			public int MasterAbilityIndex2;
			public int MasterAbilityIndex3;
		}

		/// <summary>Main type 1 raises the heroes of element MasterAbilitySubType.</summary>
		public class MasterAbilityTableData
		{
			public int ID;
			public string StringMasterAbilityName;
			public string StringMasterAbilityDescription;
			public string MasterAbilityIcon;
			public int MasterAbilityMainType;
			public int MasterAbilitySubType;
			public int MasterAbilityValue;
		}

		public class HeroTranscendenceTableData
		{
			public int Grade;
			public int Level;
			public int ExpansionLevel;
			public int RecipeHeroQty;
			public int CostType;
			public int CostValue;
			public int TranscendencePossible;
		}

		public class CubicEnergy
		{
			public int ID;
			public string Name;
			public string ImageName;

			public string GetName { get { return Name; } }
		}

		/// <summary>Natural (element) advantage of an attacker over a defender; 1 when absent.</summary>
		public class NaturalFactor
		{
			public Character.EATTACK_TYPE3 Attacker;
			public Character.EATTACK_TYPE3 Defender;
			public float Factor = 1f;
		}

		private Dictionary<int, Character> _characterDic;
		private Dictionary<int, skill_table> _skillDic;
		private Dictionary<int, skill_effect_table> _skillEffectDic;
		private Dictionary<SkillTactics.ETYPE, SkillTactics> _skillTacticsDic;
		private Dictionary<int, TacticsStat> _tacticsStatDic;
		private Dictionary<int, LeaderSkill> _leaderSkillDic;
		private Dictionary<int, Genii> _geniiDic;
		private Dictionary<int, HeroGrade> _heroGradeDic;
		private Dictionary<int, TeamEffect> _teamEffectDic;
		private Dictionary<int, MasterTableData> _masterDic;
		private Dictionary<int, MasterAbilityTableData> _masterAbilityDic;
		private List<HeroTranscendenceTableData> _transcendenceList;
		private Dictionary<int, CubicEnergy> _cubicEnergyDic;
		private List<NaturalFactor> _naturalFactorList;

		private void LoadCharacterTables()
		{
			_characterDic = ToDic(ReadTable<Character>("Character"), r => r.ID);
			_skillDic = ToDic(ReadTable<skill_table>("Skill"), r => r.key);
			_skillEffectDic = ToDic(ReadTable<skill_effect_table>("SkillEffect"), r => r.key);
			_skillTacticsDic = ToDic(ReadTable<SkillTactics>("SkillTactics"), r => r.Type);
			_tacticsStatDic = ToDic(ReadTable<TacticsStat>("TacticsStat"), r => r.ID);
			_leaderSkillDic = ToDic(ReadTable<LeaderSkill>("LeaderSkill"), r => r.ID);
			_geniiDic = ToDic(ReadTable<Genii>("Genii"), r => r.ID);
			_heroGradeDic = ToDic(ReadTable<HeroGrade>("HeroGrade"), r => (int)r.Grade);
			_teamEffectDic = ToDic(ReadTable<TeamEffect>("TeamEffect"), r => r.ID);
			// Keyed by deck number from 1 (the row order); MasterId is the master's own id (100, 200 ...).
			List<MasterTableData> masters = ReadTable<MasterTableData>("Master");
			_masterDic = ToDic(masters, r => masters.IndexOf(r) + 1);
			_masterAbilityDic = ToDic(ReadTable<MasterAbilityTableData>("MasterAbility"), r => r.ID);
			_transcendenceList = ReadTable<HeroTranscendenceTableData>("HeroTranscendence");
			_cubicEnergyDic = ToDic(ReadTable<CubicEnergy>("CubicEnergy"), r => r.ID);
			_naturalFactorList = ReadTable<NaturalFactor>("NaturalFactor");
		}

		public static int GetGradeStarCount(Character.EGRADE grade)
		{
			HeroGrade row = Find(Singleton<BaseData>.Instance._heroGradeDic, (int)grade);
			return row == null ? 0 : row.StarCount;
		}

		public Character GetCharacter(int id)
		{
			return Find(_characterDic, id);
		}

		public Dictionary<int, Character> GetCharacterDic()
		{
			return _characterDic;
		}

		public skill_table GetSkill_table(int id)
		{
			return Find(_skillDic, id);
		}

		public skill_effect_table GetSkill_Effect_table(int id)
		{
			return Find(_skillEffectDic, id);
		}

		public SkillTactics GetSkillTactics(SkillTactics.ETYPE type)
		{
			return Find(_skillTacticsDic, type);
		}

		public TacticsStat GetTacticsStat(int id)
		{
			return Find(_tacticsStatDic, id);
		}

		/// <summary>The weight with which a tactic picks a skill of the given attribute.</summary>
		public int GetSkillTacticsPerc_New(SkillTactics.ETYPE type, int tacticsAttr)
		{
			SkillTactics tactics = GetSkillTactics(type);
			if (tactics == null || tacticsAttr < 0 || tacticsAttr >= tactics.Perc.Length)
				return 0;
			return tactics.Perc[tacticsAttr];
		}

		public LeaderSkill GetLeaderSkill(int id)
		{
			return Find(_leaderSkillDic, id);
		}

		public Genii GetGenii(int id)
		{
			return Find(_geniiDic, id);
		}

		/// <summary>
		/// ATT, DEF and HP give a multiplier (1 without a sub class); the other stats give an amount
		/// to add (0 without one).
		/// </summary>
		public float GetGeniiFactor(int geniiID, Character.ESTAT stat)
		{
			Genii genii = GetGenii(geniiID);
			switch (stat)
			{
				case Character.ESTAT.ATT: return genii == null ? 1f : genii.ATT;
				case Character.ESTAT.DEF: return genii == null ? 1f : genii.DEF;
				case Character.ESTAT.HP: return genii == null ? 1f : genii.HP;
			}
			if (genii == null)
				return 0f;
			switch (stat)
			{
				case Character.ESTAT.CA: return genii.CA;
				case Character.ESTAT.CT: return genii.CT;
				case Character.ESTAT.ET: return genii.ET;
				case Character.ESTAT.ACC: return genii.ACC;
				case Character.ESTAT.CR: return genii.CR;
				case Character.ESTAT.BASE_NUM: return genii.BASE_NUM;
				default: return genii.SKILL_RESIST;
			}
		}

		public int GetHeroGradeCoefficient(Character.EGRADE grade)
		{
			HeroGrade row = Find(_heroGradeDic, (int)grade);
			return row == null ? 1 : row.Coefficient;
		}

		/// <summary>Keyed by (int)Character.EGRADE.</summary>
		public Dictionary<int, HeroGrade> GetResetCharPieceDic()
		{
			return _heroGradeDic;
		}

		public float GetNaturalFactor(Character.EATTACK_TYPE3 attacker, Character.EATTACK_TYPE3 defender)
		{
			foreach (NaturalFactor row in _naturalFactorList)
			{
				if (row.Attacker == attacker && row.Defender == defender)
					return row.Factor;
			}
			return 1f;
		}

		public Dictionary<int, TeamEffect> GetTeamEffectDic()
		{
			return _teamEffectDic;
		}

		public bool GetTeamEffectInKey(int key)
		{
			return _teamEffectDic.ContainsKey(key);
		}

		public TeamEffect GetTeamEffectByKey(int key)
		{
			return Find(_teamEffectDic, key);
		}

		/// <summary>
		/// The team effects that a deck (hero ids, -1 or 0 for an empty slot) fulfils. The CSNs and the
		/// flag are not needed for the check.
		/// </summary>
		public List<int> GetAvailableTeamEffectKeyList(int[] charDeck, ulong[] charCSNs, bool isFriend)
		{
			List<int> result = new List<int>();
			if (charDeck == null)
				return result;

			foreach (TeamEffect effect in _teamEffectDic.Values)
			{
				bool fulfilled;
				if (effect.ID >= 20000)
				{
					int count = 0;
					foreach (int id in charDeck)
					{
						Character hero = GetCharacter(id);
						if (hero != null
							&& (effect.CharacterID[0] == -1 || (int)hero.AttackType3 == effect.CharacterID[0])
							&& (effect.CharacterID[1] == -1 || (int)hero.Class == effect.CharacterID[1]))
							count++;
					}
					fulfilled = count >= effect.CharacterID[2];
				}
				else
				{
					fulfilled = effect.CharacterID.Length > 0 && Array.TrueForAll(effect.CharacterID, id => Array.IndexOf(charDeck, id) >= 0);
				}
				if (fulfilled)
					result.Add(effect.ID);
			}
			return result;
		}

		public MasterTableData GetMasterData(int masterId)
		{
			return Find(_masterDic, masterId);
		}

		public MasterAbilityTableData GetMasterAbilityData(int id)
		{
			return Find(_masterAbilityDic, id);
		}

		/// <summary>The transcendence row for a hero grade (int) and transcendence level; null past the last.</summary>
		public HeroTranscendenceTableData GetHeroTranscendenceTableData(int grade, int level)
		{
			return _transcendenceList.Find(r => r.Grade == grade && r.Level == level);
		}

		public CubicEnergy GetCubicEnergy(int id)
		{
			return Find(_cubicEnergyDic, id);
		}
	}
}
