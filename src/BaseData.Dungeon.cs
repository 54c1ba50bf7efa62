using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Acts, dungeons of every kind, their rounds of monsters, tickets and the battle's tables.
	/// </summary>
	public partial class BaseData
	{
		public enum DungeonList { None, HadesDungeon, DailyDungeon, PvPArena, HonorDungeon, EquipDungeon, SandbagBoss1, SandbagBoss2, SandbagBoss3, SandbagBoss4 }

		/// <summary>
		/// An act (Act.txt). The act id tells the dungeon kind: adventure 0-99, hades 100-199, daily
		/// 200-206 (200 + day of week), arena 300, honor 400-499, equip 500 + Item.EPART, guild
		/// battle (sandbag boss) 600-603.
		/// </summary>
		public class Act
		{
			public enum ActType
			{
				ActType_1 = 0, ActType_2, ActType_3, ActType_4,
				ACT_HADES_SERVEN = 100, ACT_HADES_ALONSO, ACT_HADES_KAEL, ACT_HADES_CECILE, ACT_HADES_LAURA, ACT_HADES_SIEG, ACT_HADES_EPILOGUE, ACT_HADES_UNDERWORLD,
			}

			public int ID;
			public string Name;

			public string GetName { get { return Name; } }

			public static bool IsAdventure(int actID) { return actID >= 0 && actID < 100; }
			public static bool IsHades(int actID) { return actID >= 100 && actID < 200; }
			public static bool IsDaily(int actID) { return actID >= 200 && actID < 300; }
			public static bool IsArena(int actID) { return actID == 300; }
			public static bool IsHonor(int actID) { return actID >= 400 && actID < 500; }
			public static bool IsEquip(int actID) { return actID >= 500 && actID < 600; }
			public static bool IsGuildBattle(int actID) { return actID >= 600 && actID < 700; }
		}

		/// <summary>An adventure or hades stage (PvEDungeon.txt) with its drops.</summary>
		public class PvEDungeon
		{
			public enum EDIFFICULTY { NONE = -1, EASY, NORMAL, HARD, NIGHTMARE, HELL, NUM }
			public enum ESTAGETYPE { NONE, ACT, HADES }
			/// <summary>The stats an event may raise in a stage: Character.ESTAT, then EXP.</summary>
			public enum ESTAT { ATT, DEF, HP, CA, CT, ET, ACC, CR, SKILL_ACCURACY, SKILL_RESIST, EXP }
			/// <summary>The reward kinds of the server's drop lists (pveend).</summary>
			public enum EREWARD { UNDEFINED, GOLD, GOLD_JACKPOT, DIAMOND, GLORIOUS_PIECE, CUBIC_ENERGY, EQUIPMENT, EQUIP_RECIPE, ENCHANT_STONE, ENCHANT_SCROLL, CHARACTER_PIECE, INVALID }

			public static readonly string[] RewardImagePrefixes = { "", "gold_", "gold_jackpot_", "diamond", "glorious_piece_", "cubic_", "equip_", "recipe_", "stone_", "scroll_", "piece_", "" };
			public static readonly string[] RewardName = { "Nothing", "Gold", "Gold Jackpot", "Diamond", "Glorious Piece", "Cubic Energy", "Equipment", "Equipment Recipe", "Enchant Stone", "Enchant Scroll", "Hero Piece", "Nothing" };

			/// <summary>A stage: act, stage number and difficulty. Written "Act_Dungeon_Difficulty".</summary>
			public class Key
			{
				private static readonly int[] DifficultyNameIDs = { 34, 35, 184, 36, 37 };

				public int ActID;
				public int DungeonID;
				public EDIFFICULTY Difficulty;

				public Key()
				{
				}

				public Key(int actID, int dungeonID, EDIFFICULTY difficulty)
				{
					ActID = actID;
					DungeonID = dungeonID;
					Difficulty = difficulty;
				}

				/// <summary>Reads "Act_Dungeon_Difficulty"; the difficulty may be a number or a name.</summary>
				public Key(string text)
				{
					string[] parts = text.Split('_');
					ActID = Convert.ToInt32(parts[0]);
					DungeonID = Convert.ToInt32(parts[1]);
					Difficulty = (EDIFFICULTY)Enum.Parse(typeof(EDIFFICULTY), parts[2], true);
				}

				public string DifficultyName
				{
					get
					{
						int idx = (int)Difficulty;
						return idx >= 0 && idx < DifficultyNameIDs.Length ? _Lang.Str(DifficultyNameIDs[idx]) : string.Empty;
					}
				}

				public override string ToString()
				{
					return ActID + "_" + DungeonID + "_" + (int)Difficulty;
				}

				public override bool Equals(object obj)
				{
					Key other = obj as Key;
					return !ReferenceEquals(other, null) && other.ActID == ActID && other.DungeonID == DungeonID && other.Difficulty == Difficulty;
				}

				public override int GetHashCode()
				{
					return (ActID * 1000 + DungeonID) * 16 + (int)Difficulty;
				}

				/// <summary>Stages compare as Equals does (AdminEvent and Challenge compare keys with == and !=).</summary>
				public static bool operator ==(Key a, Key b)
				{
					return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
				}

				public static bool operator !=(Key a, Key b)
				{
					return !(a == b);
				}
			}

			public int ActID;
			public int DungeonID;
			public EDIFFICULTY Difficulty;
			public string Name;
			public int NeedAP;
			public int[] EquipmentID = new int[0];
			public int[] EquipRecipeID = new int[0];
			public int[] EnchantScrollID = new int[0];
			public int[] EnchantStoneID = new int[0];

			public string GetName { get { return Name; } }
			public Key GetKey() { return new Key(ActID, DungeonID, Difficulty); }
		}

		/// <summary>The columns that every dungeon table starts with.</summary>
		public class DungeonBase
		{
			public int ActID;
			public int DungeonID;
			public PvEDungeon.EDIFFICULTY Difficulty;

			public PvEDungeon.Key GetKey() { return new PvEDungeon.Key(ActID, DungeonID, Difficulty); }
		}

		public class DailyDungeon : DungeonBase
		{
			public string Desc;
			public string Desc2;

			public string GetDesc { get { return Desc; } }
			public string GetDesc2 { get { return Desc2; } }
		}

		public class EquipDungeon : DungeonBase
		{
			public string DungeonName;
			public string DungeonDesc;
			public string StageDesc;
			/// <summary>The rewards shown: (int)Item.ETYPE and item id, pairwise.</summary>
			public int[] RewardViewType = new int[0];
			public int[] RewardViewValue = new int[0];

			public string GetStageDesc { get { return StageDesc; } }
		}

		public class HonorDungeon : DungeonBase
		{
			public string DungeonName;
			public int HonorDungeonDia;
			public int HonorDungeonTicket;
		}

		public class SandbagBossDungeon : DungeonBase
		{
			public string DungeonName;
			public string DungeonDesc;
			public string BackgroundImage;
		}

		/// <summary>Which heroes a sandbag boss dungeon ("Act_Dungeon_Difficulty") takes.</summary>
		public class SandbagBossDungeonHeroLimitTableData
		{
			public enum HeroLimitType { kNone, kClass, kElemental }

			public string DungeonKey;
			public int PlacementLimitType;
			public int PlacementLimitValue;
		}

		/// <summary>Buffs given to the heroes when the remaining turns of a sandbag boss battle reach RemainingTurns.</summary>
		public class SandbagBossDungeonStatIncreaseTableData
		{
			public string DungeonKey;
			public int RemainingTurns;
			public string Buff;
			private BuffData[] _lastingData;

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

		/// <summary>
		/// One round of a dungeon: up to six monsters, one per slot. CharacterID is 9000000 + the
		/// character id (-1 for an empty slot); Character holds them at CharacterLv.
		/// </summary>
		public class BaseRound
		{
			public int ActID;
			public int DungeonID;
			public PvEDungeon.EDIFFICULTY Difficulty;
			public int Round;
			public int MaxTurn;
			public float GoldRewardMultiplier = 1f;
			public int[] CharacterID = new int[0];
			public int[] CharacterLv = new int[0];
			public float[] CharacterSize = new float[0];
			public int[] BossCharacter = new int[0];
			private SelfInfo.Character[] _character;

			/// <summary>Built on first use (not while the tables load, as SelfInfo.Character reads them).</summary>
			public SelfInfo.Character[] Character
			{
				get { return _character ?? (_character = MakeCharacters(CharacterID, CharacterLv, 9000000)); }
			}

			public PvEDungeon.Key GetKey() { return new PvEDungeon.Key(ActID, DungeonID, Difficulty); }
		}

		public class PvERound : BaseRound { }
		public class DailyRound : BaseRound { }
		public class EquipRound : BaseRound { }
		public class HonorRound : BaseRound { }
		public class SandbagBossRound : BaseRound { }

		/// <summary>A hades stage is described by its rounds; round 0 carries the texts.</summary>
		public class HadesDungeon : BaseRound
		{
			public string Desc;
			public string Desc2;

			public string GetDesc { get { return Desc; } }
			public string GetDesc2 { get { return Desc2; } }
		}

		/// <summary>A fixed deck of monsters or helpers (GuardDeck.txt).</summary>
		public class GuardDeck
		{
			public int ID;
			public int[] CharacterID = new int[0];
			public int[] CharacterLv = new int[0];
			private SelfInfo.Character[] _character;

			public SelfInfo.Character[] Character
			{
				get { return _character ?? (_character = MakeCharacters(CharacterID, CharacterLv, 0)); }
			}
		}

		public class DungeonConfigData
		{
			public DungeonList Dungeon;
			public int TicketType;
			public int RankLimit;
		}

		/// <summary>How a ticket comes back: once a day at hour Time, or one every Time seconds.</summary>
		public class TicketType
		{
			public enum Regen { kNone, kDailyReset, kTimeRegen }

			public int ID;
			public int RegenType;
			public int Time;
		}

		/// <summary>An amount the battle adds to a stat of the enemy in a round slot.</summary>
		public class StatControl
		{
			public int Round;
			public int Slot;
			public Character.ESTAT Stat;
			public float Value;
		}

		/// <summary>Chance (in tens of percent) that an attack of this type goes to the front row, then the rear.</summary>
		public class RowSelection
		{
			public Character.EATTACK_TYPE2 AttackType;
			public int[] Prob = new int[0];
		}

		private Dictionary<int, Act> _actDic;
		private Dictionary<PvEDungeon.Key, PvEDungeon> _pveDungeonDic;
		private Dictionary<PvEDungeon.Key, DailyDungeon> _dailyDungeonDic;
		private Dictionary<PvEDungeon.Key, EquipDungeon> _equipDungeonDic;
		private Dictionary<PvEDungeon.Key, HonorDungeon> _honorDungeonDic;
		private Dictionary<PvEDungeon.Key, SandbagBossDungeon> _sandbagBossDungeonDic;
		private List<SandbagBossDungeonHeroLimitTableData> _sandbagHeroLimitList;
		private List<SandbagBossDungeonStatIncreaseTableData> _sandbagStatIncreaseList;
		private List<BaseRound> _roundList = new List<BaseRound>();
		private Dictionary<int, GuardDeck> _guardDeckDic;
		private Dictionary<DungeonList, DungeonConfigData> _dungeonConfigDic;
		private Dictionary<int, TicketType> _ticketTypeDic;
		private List<StatControl> _statControlList;
		private Dictionary<Character.EATTACK_TYPE2, RowSelection> _rowSelectionDic;

		private void LoadDungeonTables()
		{
			_actDic = ToDic(ReadTable<Act>("Act"), r => r.ID);
			_pveDungeonDic = ToDic(ReadTable<PvEDungeon>("PvEDungeon"), r => r.GetKey());
			_dailyDungeonDic = ToDic(ReadTable<DailyDungeon>("DailyDungeon"), r => r.GetKey());
			_equipDungeonDic = ToDic(ReadTable<EquipDungeon>("EquipDungeon"), r => r.GetKey());
			_honorDungeonDic = ToDic(ReadTable<HonorDungeon>("HonorDungeon"), r => r.GetKey());
			_sandbagBossDungeonDic = ToDic(ReadTable<SandbagBossDungeon>("SandbagBossDungeon"), r => r.GetKey());
			_sandbagHeroLimitList = ReadTable<SandbagBossDungeonHeroLimitTableData>("SandbagBossHeroLimit");
			_sandbagStatIncreaseList = ReadTable<SandbagBossDungeonStatIncreaseTableData>("SandbagBossStatIncrease");

			_roundList.AddRange(ReadTable<PvERound>("PvERound").ConvertAll(r => (BaseRound)r));
			_roundList.AddRange(ReadTable<HadesDungeon>("HadesRound").ConvertAll(r => (BaseRound)r));
			_roundList.AddRange(ReadTable<DailyRound>("DailyRound").ConvertAll(r => (BaseRound)r));
			_roundList.AddRange(ReadTable<EquipRound>("EquipRound").ConvertAll(r => (BaseRound)r));
			_roundList.AddRange(ReadTable<HonorRound>("HonorRound").ConvertAll(r => (BaseRound)r));
			_roundList.AddRange(ReadTable<SandbagBossRound>("SandbagBossRound").ConvertAll(r => (BaseRound)r));
			_guardDeckDic = ToDic(ReadTable<GuardDeck>("GuardDeck"), r => r.ID);

			_dungeonConfigDic = ToDic(ReadTable<DungeonConfigData>("DungeonConfig"), r => r.Dungeon);
			_ticketTypeDic = ToDic(ReadTable<TicketType>("TicketType"), r => r.ID);
			_statControlList = ReadTable<StatControl>("StatControl");
			_rowSelectionDic = ToDic(ReadTable<RowSelection>("RowSelection"), r => r.AttackType);
		}

		/// <summary>Six slots; an id of -1 (or a missing one) is an empty slot with character id -1.</summary>
		private static SelfInfo.Character[] MakeCharacters(int[] ids, int[] levels, int idBase)
		{
			SelfInfo.Character[] result = new SelfInfo.Character[6];
			for (int i = 0; i < result.Length; i++)
			{
				int id = i < ids.Length && ids[i] != -1 ? ids[i] - idBase : -1;
				int lv = i < levels.Length ? levels[i] : 1;
				result[i] = new SelfInfo.Character(id, lv, 0, 0, 0);
			}
			return result;
		}

		public Act GetAct(int actID)
		{
			return Find(_actDic, actID);
		}

		public string GetActName(int actID)
		{
			Act act = GetAct(actID);
			return act == null ? string.Empty : act.Name;
		}

		public PvEDungeon GetPvEDungeon(PvEDungeon.Key key)
		{
			return Find(_pveDungeonDic, key);
		}

		public Dictionary<PvEDungeon.Key, PvEDungeon> GetPvEDungeonDic()
		{
			return _pveDungeonDic;
		}

		public PvEDungeon.Key GetPvEDungeonKey(string text)
		{
			return new PvEDungeon.Key(text);
		}

		public DailyDungeon GetDailyDungeon(PvEDungeon.Key key)
		{
			return Find(_dailyDungeonDic, key);
		}

		public EquipDungeon GetEquipDungeon(PvEDungeon.Key key)
		{
			return Find(_equipDungeonDic, key);
		}

		public HonorDungeon GetHonorDungeon(PvEDungeon.Key key)
		{
			return Find(_honorDungeonDic, key);
		}

		public SandbagBossDungeon GetSandbagBossDungeon(PvEDungeon.Key key)
		{
			return Find(_sandbagBossDungeonDic, key);
		}

		/// <summary>The background of a guild battle boss (its act id, stage 0 easy).</summary>
		public string GetSandbagBossBackgroundImageName(int actID)
		{
			SandbagBossDungeon dungeon = GetSandbagBossDungeon(new PvEDungeon.Key(actID, 0, PvEDungeon.EDIFFICULTY.EASY));
			return dungeon == null ? string.Empty : dungeon.BackgroundImage;
		}

		public List<SandbagBossDungeonHeroLimitTableData> GetSandbagDungeonHeroLimitData(string dungeonKey)
		{
			return _sandbagHeroLimitList.FindAll(r => r.DungeonKey == dungeonKey);
		}

		public SandbagBossDungeonStatIncreaseTableData GetSandbagBossDungeonStatIncraseData(string dungeonKey, int remainingTurns)
		{
			return _sandbagStatIncreaseList.Find(r => r.DungeonKey == dungeonKey && r.RemainingTurns == remainingTurns);
		}

		/// <summary>The number of rounds of a stage of any kind.</summary>
		public int GetPvERoundCount(int actID, int dungeonID, PvEDungeon.EDIFFICULTY difficulty)
		{
			return _roundList.FindAll(r => r.ActID == actID && r.DungeonID == dungeonID && r.Difficulty == difficulty).Count;
		}

		/// <summary>Round number round (from 0) of a stage of any kind; null if it has none.</summary>
		public BaseRound GetBasePvERound(PvEDungeon.Key key, int round)
		{
			return _roundList.Find(r => r.ActID == key.ActID && r.DungeonID == key.DungeonID && r.Difficulty == key.Difficulty && r.Round == round);
		}

		public PvERound GetPvERound(PvEDungeon.Key key, int round) { return GetBasePvERound(key, round) as PvERound; }
		public DailyRound GetDailyRound(PvEDungeon.Key key, int round) { return GetBasePvERound(key, round) as DailyRound; }
		public EquipRound GetEquipRound(PvEDungeon.Key key, int round) { return GetBasePvERound(key, round) as EquipRound; }
		public HonorRound GetHonorRound(PvEDungeon.Key key, int round) { return GetBasePvERound(key, round) as HonorRound; }
		public SandbagBossRound GetSandbagBossRound(PvEDungeon.Key key, int round) { return GetBasePvERound(key, round) as SandbagBossRound; }
		public HadesDungeon GetHadesDungeon(PvEDungeon.Key key, int round) { return GetBasePvERound(key, round) as HadesDungeon; }
		public HadesDungeon GetHadesDungeon(PvEDungeon.Key key) { return GetHadesDungeon(key, 0); }

		public GuardDeck GetGuardDeck(int id)
		{
			return Find(_guardDeckDic, id);
		}

		public DungeonConfigData GetDungeonConfigData(DungeonList dungeon)
		{
			return Find(_dungeonConfigDic, dungeon);
		}

		public TicketType GetTicketType(int id)
		{
			return Find(_ticketTypeDic, id);
		}

		/// <summary>What the battle adds to an enemy's stat in a round slot (0 when the table has nothing).</summary>
		public float GetStatControl(Character.ESTAT stat, int round, int slot)
		{
			StatControl row = _statControlList.Find(r => r.Stat == stat && r.Round == round && r.Slot == slot);
			return row == null ? 0f : row.Value;
		}

		public int[] GetRowSelectionProbDataByAttackType(Character.EATTACK_TYPE2 attackType)
		{
			RowSelection row = Find(_rowSelectionDic, attackType);
			return row == null ? new int[] { 5, 5 } : row.Prob;
		}

		/// <summary>
		/// Gold for a defeated monster: (GoldPerMonster[0] + GoldPerMonster[1] * level) * the round's
		/// multiplier, rounded.
		/// </summary>
		public int GetRewardGoldPerOppChar(int characterID, int lv, float multiplier)
		{
			return Mathf.RoundToInt((GetConstantValue("GoldPerMonster", 0) + GetConstantValue("GoldPerMonster", 1) * lv) * multiplier);
		}
	}
}
