using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The answers that change the player's state. Amounts of goods arrive as changes under the
	/// names the gift answer uses: DeltaGold, DeltaDiamond, DeltaHNP, AddedAP, MasterOrb.
	/// </summary>
	public partial class SelfInfo
	{
		#region Sign-in and scene switch
		/// <summary>
		/// Fills the state from pjcharget's answer: [User, Login]. User holds MemberNo, Nick, Lv,
		/// EXP, Gold, Diamond, HNP, TotalAP, MasterOrb, MasterOrbUseLimit, FaceCSN; Login holds the
		/// sections Chars, Decks, Masters, CubicEnergy, PvEDungeons, Challenge, Guild, AdminEvents,
		/// SkillTactics and Tutorials (a section may be left out).
		/// </summary>
		public void CopyLoginResponseData(HTTPResponse res)
		{
			HTTPResponse user = new HTTPResponse(res.GetData(0));
			UserInfo = new User();
			UserInfo.MemberNo = user.DecodeInt64("MemberNo");
			UserInfo.Nick = user.DecodeStr("Nick");
			ReadAccount(user);
			UserInfo.MasterOrb = user.DecodeInt("MasterOrb");
			UserInfo.MasterOrbUseLimit = user.DecodeInt("MasterOrbUseLimit");
			UserInfo.FaceCSN = user.DecodeUInt64("FaceCSN");
			// The garrison's name (none before it is made): the garrison asks for one while it has none.
			MonoSingleton<GarrisonManager>.Instance.SetGarrisonName(user.DecodeStr("GarrisonName") ?? string.Empty);

			HTTPResponse login = new HTTPResponse(res.GetData(1));
			CharInven.Clear();
			CharCSNList.Clear();
			foreach (HTTPResponse character in login.DecodeArr("Chars"))
				AddCharacter(ReadCharacter(character));

			foreach (KeyValuePair<string, HTTPResponse> deckSet in login.DecodeDic("Decks"))
			{
				HeroDeckInfo info = HeroDeckInfoList[(DeckName)Enum.Parse(typeof(DeckName), deckSet.Key)];
				info.CharDeckList.Clear();
				foreach (HTTPResponse deck in deckSet.Value.DecodeArr("Decks"))
					info.CharDeckList.Add(new CharDeck(deck.Decode<ulong[]>()));
				info.SelCharDeckIdx = deckSet.Value.DecodeInt("SelIdx");
			}
			UpdateTeamEffects();

			_masters.Clear();
			foreach (HTTPResponse master in login.DecodeArr("Masters"))
				AddMasterData(new MasterData(master));

			CubicEnergy.Clear();
			foreach (HTTPResponse cubic in login.DecodeArr("CubicEnergy"))
				CubicEnergy[cubic.DecodeInt("CubicID")] = cubic.DecodeInt("Cnt");

			_pveDungeons.Clear();
			ReadDungeonClears(login.DecodeArr("PvEDungeons"));

			if (!login.IsEmpty("Challenge"))
				ChallengeInfo.InitData(new HTTPResponse(login.GetData("Challenge")), 1);

			GuildInfo.Init();
			GuildInfo.OnResponse(login, true, "Guild");

			AdminEvents.InitData(new HTTPResponse(login.GetData("AdminEvents")));
			AdminEvents.LoadEventName();

			if (!login.IsEmpty("SkillTactics"))
				_skillTactics = (BaseData.SkillTactics.ETYPE)login.DecodeInt("SkillTactics");
			ReadClearedTutorials(login);

			_isLoggedIn = true;
		}

		/// <summary>
		/// Applies a scene switch's answer: [sections by ELOGIN_RESPONSE_TYPE name, ...]. The
		/// mailbox's switch also carries the gifts (section Gifts), the friend screen's its lists (Friends).
		/// </summary>
		public void SetDataForView(HTTPResponse res)
		{
			if (res == null)
				return;
			foreach (KeyValuePair<string, HTTPResponse> section in res.DecodeDic(0))
			{
				HTTPResponse data = section.Value;
				switch (section.Key)
				{
					case "ITEM_INVEN":
						ItemInven.Load(data.DecodeArr());
						break;
					case "EQUIP_CREATE":
						foreach (HTTPResponse create in data.DecodeArr())
							ItemInven.SetEquipCreate(create.DecodeInt("EquipID"), create.Decode<DateTime>("CompleteTime"));
						break;
					case "CHAR_EXPLORES":
						_reservedCSNs.Clear();
						_reservedCSNs.AddRange(data.Decode<ulong[]>());
						break;
					case "CHAR_LIBRARY":
						foreach (HTTPResponse entry in data.DecodeArr())
							CharLib[entry.DecodeInt("ID")] = entry.DecodeBool("IsMaxLv");
						break;
					case "DAILY_MISSION":
						DailyMissions.InitData(data);
						break;
					case "ACHIEVEMENTS":
						Achievements.InitData(data);
						break;
					case "MERCENARY_INFO":
						if (!data.IsEmpty("GuardDeckUsedTime"))
							UserInfo.GuardDeckUsedTime = data.Decode<DateTime>("GuardDeckUsedTime");
						break;
					case "PERIOD_ITEMS":
						IBManager.InitData(data);
						break;
					case "PACKAGE_ITEMS":
						foreach (KeyValuePair<string, HTTPResponse> package in data.DecodeDic())
							PackageItems[Convert.ToUInt64(package.Key)] = package.Value.DecodeInt();
						break;
					case "CHAR_EQUIP":
						foreach (HTTPResponse equip in data.DecodeArr())
						{
							Character character = GetCharFromCharInven(equip.DecodeUInt64("CSN"));
							ulong[] isns = equip.Decode<ulong[]>("Equip");
							for (int i = 0; character != null && i < isns.Length && i < Character.EQUIP_PART_COUNT; i++)
								character.SetEquipISN((Item.EPART)i, isns[i]);
						}
						break;
					case "FREE_TICKETS":
						MonoSingleton<DungeonTicketManager>.Instance.SetAllDungeonTicketData(data);
						break;
					case "MASTER_ORBS":
						SetMasterOrbInfo(data);
						break;
					case "HONOR_NEXT":
						ChallengeInfo.HonorDungeonInfo.SetNextDungeon(data.DecodeInt("ActID"), data.DecodeInt("DungeonID"), data.DecodeInt("Difficulty"));
						break;
					case "EQUIP_NEXT":
						foreach (HTTPResponse next in data.DecodeArr())
							ReadEquipDungeonInfo(next);
						break;
					case "GARRISON_INFO":
						MonoSingleton<GarrisonManager>.Instance.SetGarrisonInfo(data);
						break;
					case "CHAR_PIECE":
						foreach (KeyValuePair<string, HTTPResponse> piece in data.DecodeDic())
							NumberPieceOfHeroDic[Convert.ToInt32(piece.Key)] = piece.Value.DecodeInt();
						break;
					case "Gifts":
						Gifts.OnResponse(data);
						break;
					case "Friends":
						FriendListInfo.UpdateFriendList(data);
						break;
				}
			}
		}
		#endregion

		#region Goods
		/// <summary>Adds the goods changes an answer carries (absent ones are 0).</summary>
		private void ApplyGoodsDelta(HTTPResponse res)
		{
			UserInfo.Gold += res.DecodeInt64("DeltaGold");
			UserInfo.Diamond += res.DecodeInt("DeltaDiamond");
			UserInfo.HNP += res.DecodeInt("DeltaHNP");
			UserInfo.TotalAP += res.DecodeInt("AddedAP");
			UserInfo.MasterOrb += res.DecodeInt("MasterOrb");
		}

		/// <summary>The account as sign-in and each battle's end give it: {Lv, EXP, Gold, Diamond, HNP, TotalAP}.</summary>
		private void ReadAccount(HTTPResponse user)
		{
			if (user.IsEmpty())
				return;
			UserInfo.Lv = user.DecodeInt("Lv");
			UserInfo.EXP = user.DecodeInt64("EXP");
			UserInfo.Gold = user.DecodeInt64("Gold");
			UserInfo.Diamond = user.DecodeInt("Diamond");
			UserInfo.HNP = user.DecodeInt("HNP");
			UserInfo.TotalAP = user.DecodeInt("TotalAP");
		}

		public void GoldUpdateAfterSell(int deltaGold)
		{
			UserInfo.Gold += deltaGold;
		}

		/// <summary>{MasterOrb, MasterOrbUseLimit}: what is left of the master orbs and of today's uses.</summary>
		public void SetMasterOrbInfo(HTTPResponse res)
		{
			UserInfo.MasterOrb = res.DecodeInt("MasterOrb");
			UserInfo.MasterOrbUseLimit = res.DecodeInt("MasterOrbUseLimit");
		}

		/// <summary>
		/// A purchase (or a coupon): [goods changes, [gifts sent to the mailbox], [what was gained,
		/// each [heroes, items, cubic energy {CubicID, Cnt}]]].
		/// </summary>
		public void UpdateForBuyItem(HTTPResponse res)
		{
			ApplyGoodsDelta(new HTTPResponse(res.GetData(0)));
			foreach (HTTPResponse giftRes in res.DecodeArr(1))
			{
				Gift gift = giftRes.Decode<Gift>();
				Gifts.AddGift(giftRes.DecodeUInt64("GSN"), gift);
				Gifts.SetGiftNew(Singleton<ShopData>.Instance.GetShopItem(gift.ShopID));
			}
			foreach (HTTPResponse gained in res.DecodeArr(2))
				AddGained(gained);
		}

		/// <summary>[heroes, items, cubic energy]: adds what a purchase or a cubic gave.</summary>
		private void AddGained(HTTPResponse gained)
		{
			foreach (HTTPResponse character in gained.DecodeArr(0))
			{
				Character newChar = ReadCharacter(character);
				AddCharacter(newChar);
				SetNewCharCSN(newChar.CSN);
			}
			AddItems(gained.DecodeArr(1));
			foreach (HTTPResponse cubic in gained.DecodeArr(2))
			{
				int cubicID = cubic.DecodeInt("CubicID");
				int count;
				CubicEnergy.TryGetValue(cubicID, out count);
				CubicEnergy[cubicID] = count + cubic.DecodeInt("Cnt");
			}
		}

		/// <summary>Items gained ({ISN, Type, ID, Cnt, ...}), each marked new.</summary>
		private void AddItems(HTTPResponse[] items)
		{
			foreach (HTTPResponse item in items)
			{
				ItemInven.AddFromResponse(item);
				Item.ETYPE type = (Item.ETYPE)item.DecodeInt("Type");
				SetNewItem(new Item.Key(type == Item.ETYPE.EQUIPMENT ? item.DecodeUInt64("ISN") : 0, type, item.DecodeInt("ID")));
			}
		}

		/// <summary>{DeltaDiamond, ID, Cnt}: crafting materials bought for diamonds.</summary>
		public void UpdateForBuyRecipe(HTTPResponse res)
		{
			ApplyGoodsDelta(res);
			ItemInven.AddItem(Item.ETYPE.EQUIP_RECIPE, res.DecodeInt("ID"), res.DecodeInt("Cnt"));
			SetNewItem(new Item.Key(0, Item.ETYPE.EQUIP_RECIPE, res.DecodeInt("ID")));
		}

		/// <summary>
		/// The mailbox's gifts taken: [{GSN, ShopID, DeltaGold, DeltaDiamond, DeltaHNP, AddedAP,
		/// MasterOrb, ArenaTicket, EquipTicket, DailyTicket, InfinityTicket}].
		/// </summary>
		public void UpdateForReceiveGiftAll(HTTPResponse res)
		{
			DungeonTicketManager tickets = MonoSingleton<DungeonTicketManager>.Instance;
			foreach (HTTPResponse gift in res.DecodeArr())
			{
				ApplyGoodsDelta(gift);
				AddTickets(tickets, 300, gift.DecodeInt("ArenaTicket"));
				AddTickets(tickets, 500, gift.DecodeInt("EquipTicket"));
				AddTickets(tickets, 200, gift.DecodeInt("DailyTicket"));
				AddTickets(tickets, 100, gift.DecodeInt("InfinityTicket"));
			}
		}

		private static void AddTickets(DungeonTicketManager tickets, int ticketKey, int count)
		{
			if (count != 0 && tickets.GetTicketData(ticketKey) != null)
				tickets.AddTicket(ticketKey, count);
		}

		/// <summary>{CubicID, Cnt (what is left), Chars: [heroes gained]}.</summary>
		public void UsingCubic(HTTPResponse res)
		{
			CubicEnergy[res.DecodeInt("CubicID")] = res.DecodeInt("Cnt");
			foreach (HTTPResponse character in res.DecodeArr("Chars"))
			{
				Character newChar = ReadCharacter(character);
				AddCharacter(newChar);
				SetNewCharCSN(newChar.CSN);
			}
		}
		#endregion

		#region Heroes and equipment
		/// <summary>{CSN, ID, Lv, EXP, GeniiID, ReinforceLv, ReinforceProb, Transcendence, Equip: [ISN by part]}.</summary>
		public Character ReadCharacter(HTTPResponse res)
		{
			ulong[] equip = res.IsEmpty("Equip") ? null : res.Decode<ulong[]>("Equip");
			Character character = new Character(res.DecodeInt("ID"), res.DecodeInt("Lv"), res.DecodeInt64("EXP"), res.DecodeInt("GeniiID"),
				res.DecodeInt("ReinforceLv"), res.DecodeInt("ReinforceProb"), -1, equip);
			character.CSN = res.DecodeUInt64("CSN");
			character.Transcendence = res.DecodeInt("Transcendence");
			return character;
		}

		/// <summary>
		/// Friends' decks (briefuserinfoget): one entry a friend, [deck slots as BriefInfo reads
		/// them, {USN}].
		/// </summary>
		public void SetBriefUserInfo(HTTPResponse res)
		{
			for (int i = 0; i < res.DecodeArrCnt(); i++)
			{
				OtherUserInfo.BriefInfo info = new OtherUserInfo.BriefInfo();
				info.OnBriefInfoGetResponse(res, i, false);
				FriendListInfo.BrifeInfoDic[res.DecodeUInt64(i, 1, "USN")] = info;
			}
		}

		/// <summary>A friend request was sent: [achievement points {ID, Point}, the user asked].</summary>
		public void RequestFriend(HTTPResponse res)
		{
			Achievements.UpdatePoint(res, 0);
		}

		/// <summary>A time-sale shop's goods were renewed at once: its reset price (BaseData.TimeSaleShop) is paid.</summary>
		public void ResetRandomShopGoodsList(Enum shopType)
		{
			BaseData.TimeSaleShop price = Singleton<BaseData>.Instance.GetTimeSaleShopData(shopType);
			if (price == null)
				return;
			switch (price.InstantResetCostType)
			{
				case ShopData.SALE_TYPE.GOLD: UserInfo.Gold -= price.InstantResetCostValue; break;
				case ShopData.SALE_TYPE.DIAMOND: UserInfo.Diamond -= price.InstantResetCostValue; break;
				case ShopData.SALE_TYPE.HNP: UserInfo.HNP -= price.InstantResetCostValue; break;
			}
			Util.UpdateMainBar();
		}

		/// <summary>{CSN, Part, ISN}: the hero now wears ISN in that part (0: takes it off).</summary>
		public void UpdateCharacterEquipment(HTTPResponse res)
		{
			Character character = GetCharFromCharInven(res.DecodeUInt64("CSN"));
			if (character == null)
				return;
			Item.EPART part = (Item.EPART)res.DecodeInt("Part");
			ulong isn = res.DecodeUInt64("ISN");

			Item.Equipment old = ItemInven.GetEquipment(character.GetEquipISN(part));
			if (old != null)
				old.OwnerCSN = 0;
			Item.Equipment equip = ItemInven.GetEquipment(isn);
			if (equip != null)
			{
				Character formerOwner = GetCharFromCharInven(equip.OwnerCSN);
				if (formerOwner != null)
					formerOwner.SetEquipISN(part, 0);
				equip.OwnerCSN = character.CSN;
			}
			character.SetEquipISN(part, isn);
		}

		/// <summary>[{CSN, Lv, EXP}]: the heroes' levels after a battle.</summary>
		private void ReadHeroesAfterBattle(HTTPResponse[] heroes)
		{
			foreach (HTTPResponse hero in heroes)
			{
				Character character = GetCharFromCharInven(hero.DecodeUInt64("CSN"));
				if (character == null)
					continue;
				character.Lv = hero.DecodeInt("Lv");
				character.EXP = hero.DecodeInt64("EXP");
				if (character.Lv >= character.MAX_LEVEL)
					CharLib[character.ID] = true;
			}
		}
		#endregion

		#region Battles
		/// <summary>[{ActID, DungeonID, Difficulty, ClrCnt}]: the stages' clear counts.</summary>
		private void ReadDungeonClears(HTTPResponse[] dungeons)
		{
			foreach (HTTPResponse dungeon in dungeons)
			{
				BaseData.PvEDungeon.Key key = new BaseData.PvEDungeon.Key(dungeon.DecodeInt("ActID"), dungeon.DecodeInt("DungeonID"), (BaseData.PvEDungeon.EDIFFICULTY)dungeon.DecodeInt("Difficulty"));
				DungeonRecord record;
				if (!_pveDungeons.TryGetValue(key, out record))
					_pveDungeons.Add(key, record = new DungeonRecord());
				record.ClrCnt = dungeon.DecodeInt("ClrCnt");
			}
		}

		/// <summary>{Part, IsClear, NextKey: {ActID, DungeonID, Difficulty}} for one equip dungeon act.</summary>
		private void ReadEquipDungeonInfo(HTTPResponse res)
		{
			int part = res.DecodeInt("Part");
			ChallengeInfo.EquipDungeonInfo.SetLastClear(part, res.DecodeBool("IsClear"));
			ChallengeInfo.EquipDungeonInfo.SetEquipDungeonNextKey(part, new BaseData.PvEDungeon.Key(res.DecodeInt("NextKey", "ActID"), res.DecodeInt("NextKey", "DungeonID"), (BaseData.PvEDungeon.EDIFFICULTY)res.DecodeInt("NextKey", "Difficulty")));
		}

		/// <summary>What entering a battle cost: the goods changes, first in the answer's array or the answer itself (and the battle's drops).</summary>
		private void ApplyStartCost(HTTPResponse res)
		{
			ApplyGoodsDelta(res.GetData() is IList ? new HTTPResponse(res.GetData(0)) : res);
			ReadBattleStart(res);
		}

		/// <summary>
		/// A start whose screen does not count the ticket itself (honor, equipment, guild): the
		/// tickets as the answer's [3] holds them after it (FREE_TICKETS).
		/// </summary>
		private void ApplyStartCostAndTickets(HTTPResponse res)
		{
			ApplyStartCost(res);
			MonoSingleton<DungeonTicketManager>.Instance.SetAllDungeonTicketData(new HTTPResponse(res.GetData(3)));
		}

		public void StartPvE(HTTPResponse res) { ApplyStartCost(res); }
		public void StartHonorDungeon(HTTPResponse res) { ApplyStartCostAndTickets(res); }
		public void StartEquipDungeon(HTTPResponse res) { ApplyStartCostAndTickets(res); }
		public void StartGuildBattleDungeon(HTTPResponse res) { ApplyStartCostAndTickets(res); }
		public void StartPvP(HTTPResponse res) { ApplyStartCost(res); }

		/// <summary>
		/// An adventure, hades or daily battle's end (or the same reached by master orbs): [account,
		/// heroes, cubic energy {CubicID, Cnt (the new total)}, heroes gained, [stage clears],
		/// items gained, hero pieces {ID, Cnt}, achievement points {ID, Point}].
		/// </summary>
		public void EndPvE(HTTPResponse res, bool byMasterOrb)
		{
			ReadAccount(new HTTPResponse(res.GetData(0)));
			ReadHeroesAfterBattle(res.DecodeArr(1));
			foreach (HTTPResponse cubic in res.DecodeArr(2))
				CubicEnergy[cubic.DecodeInt("CubicID")] = cubic.DecodeInt("Cnt");
			foreach (HTTPResponse character in res.DecodeArr(3))
			{
				Character newChar = ReadCharacter(character);
				AddCharacter(newChar);
				SetNewCharCSN(newChar.CSN);
			}
			int wins = GetAdventureClearCount();
			ReadDungeonClears(res.DecodeArr(4));
			// The fifth won adventure dungeon: the next battle's start teaches the friend's help (the FriendCall story).
			if (wins < FRIEND_HELP_WIN_COUNT && GetAdventureClearCount() >= FRIEND_HELP_WIN_COUNT)
				DGWGameRule_FriendVisual.shouldShowFriendHelpingScene = true;
			AddItems(res.DecodeArr(5));
			AddPieces(res.DecodeArr(6));
			if (res.DecodeArrCnt() > 7)
				Achievements.UpdatePoint(res.DecodeArr(7));
			if (!byMasterOrb)
				UpdateNewItemCount();
		}

		/// <summary>Hero pieces gained ({ID, Cnt}).</summary>
		private void AddPieces(HTTPResponse[] pieces)
		{
			foreach (HTTPResponse piece in pieces)
				NumberPieceOfHeroDic[piece.DecodeInt("ID")] = GetNumberPieceOfHero(piece.DecodeInt("ID")) + piece.DecodeInt("Cnt");
		}

		/// <summary>[account, heroes, next stage {ActID, DungeonID, Difficulty}, hero pieces gained].</summary>
		public void EndHonorDungeon(HTTPResponse res)
		{
			ReadAccount(new HTTPResponse(res.GetData(0)));
			ReadHeroesAfterBattle(res.DecodeArr(1));
			if (!res.IsEmpty(2))
				ChallengeInfo.HonorDungeonInfo.SetNextDungeon(res.DecodeInt(2, "ActID"), res.DecodeInt(2, "DungeonID"), res.DecodeInt(2, "Difficulty"));
			AddPieces(res.DecodeArr(3));
		}

		/// <summary>[account, heroes, items gained, equip dungeon state {Part, IsClear, NextKey}, hero pieces gained].</summary>
		public void EndEquipDungeon(HTTPResponse res)
		{
			ReadAccount(new HTTPResponse(res.GetData(0)));
			ReadHeroesAfterBattle(res.DecodeArr(1));
			AddItems(res.DecodeArr(2));
			if (!res.IsEmpty(3))
				ReadEquipDungeonInfo(new HTTPResponse(res.GetData(3)));
			AddPieces(res.DecodeArr(4));
		}

		/// <summary>{Rank, Score, percent}: the guild's battle score.</summary>
		public void EndGuildBattleDungeon(HTTPResponse res)
		{
			GuildInfo.SetGuildBattleScore(res);
		}

		/// <summary>[account, arena record {Win, Lose, ConsecutiveWin}].</summary>
		public void EndPvP(HTTPResponse res)
		{
			ReadAccount(new HTTPResponse(res.GetData(0)));
			PvPArenaInfo.UpdatePVPUserInfo(res, 1);
		}
		#endregion

		/// <summary>
		/// The mission and achievement notices follow the state: those already done or taken are
		/// dropped.
		/// </summary>
		public void UpdateMissionPopup()
		{
			Achievements.RemoveExpireAchievementNews();
			MonoSingleton<PopUpNewsData>.Instance.RemoveExpiredDailyMissionNews();
		}
	}
}
