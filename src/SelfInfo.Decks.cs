using System;
using System.Collections.Generic;

namespace MELNERIO
{
	public partial class SelfInfo
	{
		/// <summary>The player's deck sets: the normal decks (with a master each) and the guild battle deck.</summary>
		public enum DeckName
		{
			Normal = 0,
			DECK_NORMAL = Normal,
			GuildBattle = 1,
		}

		/// <summary>
		/// Six slots of hero CSNs (0 for an empty slot), read from a hero inventory: the player's
		/// own, or the one another user's deck came with.
		/// </summary>
		public class CharDeck
		{
			public const int SLOT_COUNT = 6;

			public ulong[] CharInvenCSNs;
			private readonly Dictionary<ulong, Character> _charInven;

			public CharDeck(ulong[] charInvenCSNs, Dictionary<ulong, Character> charInven = null)
			{
				CharInvenCSNs = new ulong[SLOT_COUNT];
				if (charInvenCSNs != null)
					Array.Copy(charInvenCSNs, CharInvenCSNs, Math.Min(charInvenCSNs.Length, SLOT_COUNT));
				_charInven = charInven;
			}

			private Dictionary<ulong, Character> Inven
			{
				get { return _charInven ?? SelfInfo.Instance.CharInven; }
			}

			/// <summary>The hero in a slot; null for an empty slot or one whose hero is gone.</summary>
			public Character GetCharacter(int slot)
			{
				Character character;
				if (slot < 0 || slot >= CharInvenCSNs.Length || CharInvenCSNs[slot] == 0)
					return null;
				return Inven.TryGetValue(CharInvenCSNs[slot], out character) ? character : null;
			}

			public bool CharExists(ulong csn)
			{
				return csn != 0 && Array.IndexOf(CharInvenCSNs, csn) >= 0;
			}

			public bool CharIDExists(int id)
			{
				return Array.IndexOf(GetDeckIDArray(), id) >= 0;
			}

			/// <summary>The hero ids by slot, -1 for an empty slot.</summary>
			public int[] GetDeckIDArray()
			{
				int[] ids = new int[CharInvenCSNs.Length];
				for (int i = 0; i < ids.Length; i++)
				{
					Character character = GetCharacter(i);
					ids[i] = character == null ? -1 : character.ID;
				}
				return ids;
			}
		}

		/// <summary>The decks of one deck set and the one chosen for battle.</summary>
		public class HeroDeckInfo
		{
			/// <summary>Before the sign-in (a new player's opening battle): one empty deck.</summary>
			public List<CharDeck> CharDeckList = new List<CharDeck> { new CharDeck(null) };
			public int SelCharDeckIdx;
		}

		/// <summary>The battle items chosen for the next battle, by kind; -1 where none is chosen.</summary>
		public class BattleItemList
		{
			public enum TYPE { FIXED_ATT_ID, FIXED_DEF_ID, FIXED_FRIENDTURN_ID, RAND_ID, SPECIAL_ID, NUM }

			private readonly int[] _ids = { -1, -1, -1, -1, -1 };

			public int GetID(TYPE type)
			{
				return _ids[(int)type];
			}

			public void SetID(TYPE type, int id)
			{
				_ids[(int)type] = id;
			}
		}

		/// <summary>A master the player owns: which one, the deck slot it leads, and its abilities.</summary>
		public class MasterData
		{
			public class AbilityId
			{
				public int id;
			}

			public int MasterId;
			public int Slot;
			public AbilityId[] abilityIds;

			/// <summary>Reads {MasterId, Slot, AbilityIds: [id, ...]}.</summary>
			public MasterData(HTTPResponse res)
			{
				MasterId = res.DecodeInt("MasterId");
				Slot = res.DecodeInt("Slot");
				HTTPResponse[] ids = res.DecodeArr("AbilityIds");
				abilityIds = new AbilityId[ids.Length];
				for (int i = 0; i < ids.Length; i++)
					abilityIds[i] = new AbilityId { id = ids[i].DecodeInt() };
			}
		}

		/// <summary>The data sections a scene switch may ask for (sent and answered by these names).</summary>
		public enum ELOGIN_RESPONSE_TYPE
		{
			ITEM_INVEN, EQUIP_CREATE, CHAR_EXPLORES, CHAR_LIBRARY, DAILY_MISSION, ACHIEVEMENTS, MERCENARY_INFO,
			PERIOD_ITEMS, PACKAGE_ITEMS, LEGEND_POTION, LIMITED_ITEMS, CHAR_EQUIP, FREE_TICKETS, MASTER_ORBS,
			HONOR_NEXT, EQUIP_NEXT, GARRISON_INFO, ALL_RANKING_FLAG, CHAR_PIECE,
		}

		/// <summary>Why repeated (auto) play stopped; NUM while it has not.</summary>
		public enum AUTOPLAY_STOPTYPE
		{
			AP_ALL_USED, INVENTORY_FULL, NOT_CLEARED_DUNGEON, THIRTY_TIME_PLAY, THREETIME_DEFEAT, EXPIRED_ITEM, CHARPIECE_FULL, NUM,
		}

		/// <summary>The signed-in player's account: name, level, goods and lobby flags.</summary>
		public class User
		{
			/// <summary>BlockInfo's BlockType.</summary>
			public enum BANNED_TYPE { NONE = 0, PERIOD = 1, FOREVER = 2 }

			/// <summary>The goods types (TableCode.GoodsType's numbers).</summary>
			public enum GoodsType { kNone = 0, kDiamond = TableCode.GoodsType.kGoodsPremium, kHonorPoint = TableCode.GoodsType.kGoodsHonor, kGold = TableCode.GoodsType.kGoodsGold }

			public long MemberNo;
			public string Nick = string.Empty;
			public int Lv = 1;
			public long EXP;
			public long Gold;
			public int Diamond;
			public int HNP;
			public int TotalAP;
			public int MasterOrb;
			public int MasterOrbUseLimit;
			public ulong FaceCSN;
			public DateTime GuardDeckUsedTime;
			public int KakaoInvitedCnt;
			public bool KakaoMessageReceive;
			public bool NewGuildChatting;
			/// <summary>The team effects each deck of each deck set fulfils (before the sign-in: none, of the empty decks).</summary>
			public Dictionary<DeckName, List<List<int>>> MyTeamEffectInfoList = new Dictionary<DeckName, List<List<int>>>
			{
				{ DeckName.Normal, new List<List<int>> { new List<int>() } }, { DeckName.GuildBattle, new List<List<int>> { new List<int>() } },
			};

			public int HeroInventoryCount
			{
				get { return Singleton<BaseData>.Instance.GetUserHeroInventoryCap(Lv); }
			}
		}
	}
}
