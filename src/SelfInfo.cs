using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The signed-in player's state: account, heroes, decks, items, missions, gifts, guild and the
	/// rest the screens and the battle read. It lives on its own object for the whole run. The
	/// network handlers send it each answer through a method named like the request's callback
	/// (SelfInfo.Responses.cs); the screens call its Update*/Start*/End* methods with the answers
	/// they get.
	/// </summary>
	public partial class SelfInfo : MonoSingleton<SelfInfo>
	{
		public User UserInfo = new User();
		public Dictionary<ulong, Character> CharInven = new Dictionary<ulong, Character>();
		/// <summary>The hero CSNs in the order they were gained (the newest last).</summary>
		public List<ulong> CharCSNList = new List<ulong>();
		/// <summary>Every hero id the player has had, and whether it reached its max level.</summary>
		public Dictionary<int, bool> CharLib = new Dictionary<int, bool>();
		public Dictionary<int, int> CubicEnergy = new Dictionary<int, int>();
		/// <summary>How many of each package (admin event esn) the player has bought.</summary>
		public Dictionary<ulong, int> PackageItems = new Dictionary<ulong, int>();
		public Dictionary<int, int> NumberPieceOfHeroDic = new Dictionary<int, int>();
		public ItemInventory ItemInven = new ItemInventory();
		public Dictionary<DeckName, HeroDeckInfo> HeroDeckInfoList = new Dictionary<DeckName, HeroDeckInfo>
		{
			{ DeckName.Normal, new HeroDeckInfo() },
			{ DeckName.GuildBattle, new HeroDeckInfo() },
		};
		/// <summary>The heroes (CSN) a special deck (the guild battle) has used and may not use again.</summary>
		public Dictionary<DeckName, List<ulong>> SpecialDeckUsingCharList = new Dictionary<DeckName, List<ulong>>
		{
			{ DeckName.Normal, new List<ulong>() },
			{ DeckName.GuildBattle, new List<ulong>() },
		};
		public BattleItemList BattleItems = new BattleItemList();
		public GiftList Gifts = new GiftList();
		public Guild GuildInfo = new Guild();
		public Challenge ChallengeInfo = new Challenge();
		public AdminEvent AdminEvents = new AdminEvent();
		public UserAchievementDataList Achievements = new UserAchievementDataList();
		public DailyMissionList DailyMissions = new DailyMissionList();
		public FriendList FriendListInfo = new FriendList();
		public PvPArena PvPArenaInfo = new PvPArena();
		public ItemBuffManager IBManager = new ItemBuffManager();
		/// <summary>The data sections the next scene switch asks for (ELOGIN_RESPONSE_TYPE names).</summary>
		public List<string> RequestDataList = new List<string>();

		public BaseData.PvEDungeon.Key SelDungeonKey = new BaseData.PvEDungeon.Key();
		public int SelActID;
		public AUTOPLAY_STOPTYPE AutoPlayStopType = AUTOPLAY_STOPTYPE.NUM;
		public bool ShouldBringOriginalGuardDeck;

		private bool _isLoggedIn;
		private readonly List<MasterData> _masters = new List<MasterData>();
		private readonly Dictionary<BaseData.PvEDungeon.Key, DungeonRecord> _pveDungeons = new Dictionary<BaseData.PvEDungeon.Key, DungeonRecord>();
		private readonly HashSet<Item.Key> _newItems = new HashSet<Item.Key>();
		private readonly HashSet<ulong> _newCharCSNs = new HashSet<ulong>();
		/// <summary>Heroes away on an exploration: they may not be used or spent.</summary>
		private readonly List<ulong> _reservedCSNs = new List<ulong>();
		private readonly List<ulong> _seenAdminPopupIDs = new List<ulong>();
		private BaseData.PvEDungeon.EDIFFICULTY _dailyDungeonLevel = BaseData.PvEDungeon.EDIFFICULTY.NONE;
		private BaseData.SkillTactics.ETYPE _skillTactics = BaseData.SkillTactics.ETYPE.NORMAL;
		private readonly Dictionary<int, BaseData.PvEDungeon.Key> _lastFocusEquipDungeon = new Dictionary<int, BaseData.PvEDungeon.Key>();
		private Item.EPART _lastFocusEquipPart = Item.EPART.WEAPON;

		/// <summary>The won adventure dungeons after which the friend's help is taught.</summary>
		private const int FRIEND_HELP_WIN_COUNT = 5;
		private const string BATTLE_SPEED_KEY = "BattleSpeed";
		private const string ADVENTURE_BATTLE_MODE_KEY = "AdventureBattleMode";
		private const string EQUIP_BATTLE_MODE_KEY = "EquipBattleMode";
		private const string OTHER_BATTLE_MODE_KEY = "OtherBattleMode";

		/// <summary>A stage's record: how often the player has cleared it.</summary>
		public class DungeonRecord
		{
			public int ClrCnt;
		}

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
			// The player's tickets and garrison are kept beside the rest of the state, across scenes.
			if (FindObjectOfType<DungeonTicketManager>(true) == null)
				gameObject.AddComponent<DungeonTicketManager>();
			if (FindObjectOfType<GarrisonManager>(true) == null)
				gameObject.AddComponent<GarrisonManager>();
		}

		public bool IsLoggedIn()
		{
			return _isLoggedIn;
		}

		public string GetUserNick()
		{
			return UserInfo.Nick;
		}

		#region Heroes
		public Character GetCharFromCharInven(ulong csn)
		{
			Character character;
			return CharInven.TryGetValue(csn, out character) ? character : null;
		}

		/// <summary>The face hero (FaceCSN); a blank one (ID -1) for a player without heroes (a new player's opening battle).</summary>
		public Character GetFaceCharacter()
		{
			return GetCharFromCharInven(UserInfo.FaceCSN) ?? new Character(-1, 0, 0, 0, 0);
		}

		/// <summary>Adds (or replaces) a hero and records its id in the library.</summary>
		public void AddCharacter(Character character)
		{
			if (!CharInven.ContainsKey(character.CSN))
				CharCSNList.Add(character.CSN);
			CharInven[character.CSN] = character;
			if (!CharLib.ContainsKey(character.ID))
				CharLib[character.ID] = false;
		}

		public void RemoveCharacter(ulong csn)
		{
			CharInven.Remove(csn);
			CharCSNList.Remove(csn);
			_newCharCSNs.Remove(csn);
		}

		public bool IsNewCharCSN(ulong csn)
		{
			return _newCharCSNs.Contains(csn);
		}

		public void SetNewCharCSN(ulong csn)
		{
			_newCharCSNs.Add(csn);
		}

		public bool IsReservedCSN(ulong csn)
		{
			return _reservedCSNs.Contains(csn);
		}

		public int GetNumberPieceOfHero(int charID)
		{
			int count;
			return NumberPieceOfHeroDic.TryGetValue(charID, out count) ? count : 0;
		}
		#endregion

		#region Decks
		public CharDeck GetNormalSelCharDeck()
		{
			HeroDeckInfo info = HeroDeckInfoList[DeckName.Normal];
			return info.CharDeckList.Count > info.SelCharDeckIdx ? info.CharDeckList[info.SelCharDeckIdx] : null;
		}

		public CharDeck GetGuildBattleCharDeck()
		{
			HeroDeckInfo info = HeroDeckInfoList[DeckName.GuildBattle];
			return info.CharDeckList.Count > info.SelCharDeckIdx ? info.CharDeckList[info.SelCharDeckIdx] : null;
		}

		public void SetCharacterDeckIndex(int deckIdx)
		{
			HeroDeckInfoList[DeckName.Normal].SelCharDeckIdx = deckIdx;
		}

		/// <summary>The heroes of a normal deck, empty slots left out.</summary>
		public List<Character> GetHeroListByDeckIdx(int deckIdx)
		{
			List<Character> result = new List<Character>();
			CharDeck deck = HeroDeckInfoList[DeckName.Normal].CharDeckList[deckIdx];
			for (int i = 0; i < deck.CharInvenCSNs.Length; i++)
			{
				Character character = deck.GetCharacter(i);
				if (character != null)
					result.Add(character);
			}
			return result;
		}

		/// <summary>The heroes of the chosen normal deck.</summary>
		public List<Character> GetDeckCharacterList()
		{
			return GetHeroListByDeckIdx(HeroDeckInfoList[DeckName.Normal].SelCharDeckIdx);
		}

		/// <summary>True when the hero stands in any deck.</summary>
		public bool IsUsingChar(ulong csn)
		{
			foreach (HeroDeckInfo info in HeroDeckInfoList.Values)
			{
				foreach (CharDeck deck in info.CharDeckList)
				{
					if (deck.CharExists(csn))
						return true;
				}
			}
			return false;
		}

		/// <summary>The indexes of the normal decks the hero stands in.</summary>
		public List<int> UsingCharDeckIndex(ulong csn)
		{
			List<int> result = new List<int>();
			List<CharDeck> decks = HeroDeckInfoList[DeckName.Normal].CharDeckList;
			for (int i = 0; i < decks.Count; i++)
			{
				if (decks[i].CharExists(csn))
					result.Add(i);
			}
			return result;
		}

		/// <summary>Works out the team effects each deck fulfils (UserInfo.MyTeamEffectInfoList).</summary>
		private void UpdateTeamEffects()
		{
			foreach (KeyValuePair<DeckName, HeroDeckInfo> pair in HeroDeckInfoList)
			{
				List<List<int>> effects = new List<List<int>>();
				foreach (CharDeck deck in pair.Value.CharDeckList)
					effects.Add(Singleton<BaseData>.Instance.GetAvailableTeamEffectKeyList(deck.GetDeckIDArray(), deck.CharInvenCSNs, false));
				UserInfo.MyTeamEffectInfoList[pair.Key] = effects;
			}
		}
		#endregion

		#region Masters
		public void AddMasterData(MasterData masterData)
		{
			_masters.RemoveAll(m => m.MasterId == masterData.MasterId);
			_masters.Add(masterData);
		}

		public MasterData GetMasterDataByMasterId(int masterId)
		{
			return _masters.Find(m => m.MasterId == masterId);
		}

		/// <summary>The master that leads the normal deck of this index.</summary>
		public MasterData GetMasterDataBySlot(int slot)
		{
			return _masters.Find(m => m.Slot == slot);
		}
		#endregion

		#region Items
		public int GetItemInvenCapacity()
		{
			return ItemInven.GetCapacity(UserInfo.Lv);
		}

		public int GetItemInvenItemSlotLeft()
		{
			return ItemInven.GetItemSlotLeft(UserInfo.Lv);
		}

		public bool IsNewItem(Item.Key key)
		{
			return _newItems.Contains(key);
		}

		public void SetNewItem(Item.Key key)
		{
			_newItems.Add(key);
		}

		public void UnsetNewItem(Item.Key key)
		{
			_newItems.Remove(key);
		}

		/// <summary>How many items are marked new (those no longer held are dropped first).</summary>
		public int NewItemCount { get; private set; }

		public void UpdateNewItemCount()
		{
			_newItems.RemoveWhere(key => !ItemInven.GetInven().ContainsKey(key));
			NewItemCount = _newItems.Count;
		}
		#endregion

		#region Dungeons
		public bool HasPvEDungeon(int actID, int dungeonID, BaseData.PvEDungeon.EDIFFICULTY difficulty)
		{
			return _pveDungeons.ContainsKey(new BaseData.PvEDungeon.Key(actID, dungeonID, difficulty));
		}

		public DungeonRecord GetPvEDungeon(int actID, int dungeonID, BaseData.PvEDungeon.EDIFFICULTY difficulty)
		{
			DungeonRecord record;
			return _pveDungeons.TryGetValue(new BaseData.PvEDungeon.Key(actID, dungeonID, difficulty), out record) ? record : null;
		}

		public bool isPvEDungeonClear(int actID, int dungeonID, BaseData.PvEDungeon.EDIFFICULTY difficulty)
		{
			DungeonRecord record = GetPvEDungeon(actID, dungeonID, difficulty);
			return record != null && record.ClrCnt > 0;
		}

		/// <summary>The adventure stages' clears all told: the adventure dungeons won.</summary>
		private int GetAdventureClearCount()
		{
			int count = 0;
			foreach (KeyValuePair<BaseData.PvEDungeon.Key, DungeonRecord> dungeon in _pveDungeons)
			{
				if (BaseData.Act.IsAdventure(dungeon.Key.ActID))
					count += dungeon.Value.ClrCnt;
			}
			return count;
		}

		private void AddDungeonClear(BaseData.PvEDungeon.Key key, int count)
		{
			DungeonRecord record;
			if (!_pveDungeons.TryGetValue(key, out record))
				_pveDungeons.Add(key, record = new DungeonRecord());
			record.ClrCnt += count;
		}

		public BaseData.PvEDungeon.EDIFFICULTY GetDailyDungeonLevel()
		{
			return _dailyDungeonLevel;
		}

		public void SetDailyDungeonLevel(BaseData.PvEDungeon.EDIFFICULTY level)
		{
			_dailyDungeonLevel = level;
		}

		/// <summary>The last equip dungeon stage looked at in an act (500 + Item.EPART); its first stage at first.</summary>
		public BaseData.PvEDungeon.Key GetLastFocusEquipDungeon(int actID)
		{
			BaseData.PvEDungeon.Key key;
			return _lastFocusEquipDungeon.TryGetValue(actID, out key) ? key : new BaseData.PvEDungeon.Key(actID, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY);
		}

		public void SetLastFocusEquipDungeon(BaseData.PvEDungeon.Key key)
		{
			_lastFocusEquipDungeon[key.ActID] = key;
		}

		public Item.EPART GetLastFocusEquipPartRound()
		{
			return _lastFocusEquipPart;
		}

		public void SetLastFocusEquipPartRound(Item.EPART part)
		{
			_lastFocusEquipPart = part;
		}
		#endregion

		#region Battle settings (kept on the device)
		public float GetBattleSpeed()
		{
			return DGWPlayerPrefs.GetInt(BATTLE_SPEED_KEY, 1);
		}

		/// <summary>The saved PanelBattle.BattleMode of adventure stages (Manual, 0, at first).</summary>
		public int GetAdventureBattleMode()
		{
			return DGWPlayerPrefs.GetInt(ADVENTURE_BATTLE_MODE_KEY, 0);
		}

		public void SetAdventureBattleMode(int battleMode)
		{
			DGWPlayerPrefs.SetInt(ADVENTURE_BATTLE_MODE_KEY, battleMode);
		}

		public int GetEquipBattleMode()
		{
			return DGWPlayerPrefs.GetInt(EQUIP_BATTLE_MODE_KEY, 0);
		}

		public int GetOtherBattleMode()
		{
			return DGWPlayerPrefs.GetInt(OTHER_BATTLE_MODE_KEY, 0);
		}

		public BaseData.SkillTactics.ETYPE GetSkillTactics()
		{
			return _skillTactics;
		}

		public void SetSkillTactics(BaseData.SkillTactics.ETYPE tactics)
		{
			_skillTactics = tactics;
		}
		#endregion

		/// <summary>The operators' popups already shown (NetHandler skips them).</summary>
		public List<ulong> GetSeenAdminPopupIDs()
		{
			return _seenAdminPopupIDs;
		}
	}
}
