// Stand-in for the game's servers: entering a battle of each mode, the master orb's runs, the random battle item, friends' decks and the deck chosen.
using System;
using System.Collections.Generic;
using System.Linq;
using MELNERIO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// A start (pvestart, missiondailydungeonstart, missionhadesdungeonstart, startPvEHonor,
	/// startPvEEquip, startSandbagBoss) pays the entry (AP, tickets or diamonds) and the boosts asked
	/// for, refusing what the player can't afford, decides what each monster drops and keeps the
	/// battle for its end in player["Battle"]: {Mode, Key "Act_Dungeon_Difficulty", Drops,
	/// CharPieces, Gold, IsATTUpItemUsed, IsDEFUpItemUsed, IsFriendTurnItemUsed, FriendUSN,
	/// RandomItem, HeroList}. Its answer: [goods changes {AddedAP, DeltaGold, DeltaDiamond}, Drops
	/// {round: {slot: [EREWARD, item id]}}, CharPieces ["round_slot"] (the monster's hero piece, in
	/// the modes whose battle places it), the tickets (FREE_TICKETS) after it]. GrantStage gives what
	/// a won battle of the stage brings.
	/// </summary>
	public static partial class GameHandlers
	{
		private const int BoostGold = 5000;
		/// <summary>EREWARD of each Item.ETYPE (1 equipment, 2 enchant scroll, 3 enchant stone, 4 recipe).</summary>
		private static readonly Dictionary<int, int> ItemRewards = new Dictionary<int, int> { { 1, 6 }, { 2, 9 }, { 3, 8 }, { 4, 7 } };
		private static readonly Random Dice = new Random();

		/// <summary>Refuses the request with code unless ok.</summary>
		private static void Require(bool ok, MELNERIOError.CODE code)
		{
			if (!ok)
				throw new GameError((int)code);
		}

		private static JToken PvEStart(GameRequest req) { return StartBattle(req, "Adventure", "PvERound", "DungeonID"); }
		private static JToken DailyDungeonStart(GameRequest req) { return StartBattle(req, "Daily", "DailyRound", "DungeonID"); }
		private static JToken HadesDungeonStart(GameRequest req) { return StartBattle(req, "Hades", "HadesRound", "PlayDungeonID"); }
		private static JToken HonorStart(GameRequest req) { return StartBattle(req, "Honor", "HonorRound", "DungeonID"); }
		private static JToken EquipStart(GameRequest req) { return StartBattle(req, "Equip", "EquipRound", "DungeonID"); }
		private static JToken SandbagBossStart(GameRequest req) { return StartBattle(req, "SandbagBoss", "SandbagBossRound", "DungeonID"); }

		private static JToken StartBattle(GameRequest req, string mode, string roundTable, string dungeonParam)
		{
			JObject player = Owned(req);
			JObject user = req.State.User;
			JObject p = req.Params;
			int actID = (int)p["ActID"];
			string key = actID + "_" + (int)p[dungeonParam] + "_" + (int)p["Difficulty"];
			List<Dictionary<string, string>> rounds = Tables.StageRows(roundTable, key);
			Require(rounds.Count > 0, MELNERIOError.CODE.UNHANDLED);

			int heldItem = (int?)player["BattleItem"] ?? -1;
			int ap = 0, diamonds = 0, tickets = 1;
			string ticket = mode == "SandbagBoss" ? "Sandbag" + (actID - 599) : mode;
			if (mode == "Adventure")
			{
				ticket = null;
				ap = Tables.Int(Tables.StageRows("PvEDungeon", key).First(), "NeedAP");
			}
			else if (mode == "Honor")
			{
				Dictionary<string, string> honor = Tables.StageRows("HonorDungeon", key).First();
				tickets = Tables.Int(honor, "HonorDungeonTicket");
				if ((bool?)p["UseDia"] == true)
				{
					ticket = null;
					diamonds = Tables.Int(honor, "HonorDungeonDia");
				}
			}
			int gold = ((bool?)p["IsATTUpItemUsed"] == true ? BoostCost(player, key, 1) : 0)
				+ ((bool?)p["IsDEFUpItemUsed"] == true ? BoostCost(player, key, 2) : 0)
				+ ((bool?)p["IsFriendTurnItemUsed"] == true ? BoostGold : 0);

			Require((int)user["TotalAP"] >= ap, MELNERIOError.CODE.NOT_ENOUGH_AP);
			Require(ticket == null || TicketCount(player, ticket) >= tickets, MELNERIOError.CODE.NOT_ENOUGH_TICKET);
			Require((int)user["Diamond"] >= diamonds, MELNERIOError.CODE.UNHANDLED);
			Require((long)user["Gold"] >= gold, MELNERIOError.CODE.NOT_ENOUGH_GOLD);

			user["TotalAP"] = (int)user["TotalAP"] - ap;
			user["Diamond"] = (int)user["Diamond"] - diamonds;
			user["Gold"] = (long)user["Gold"] - gold;
			if (ticket != null)
				SpendTickets(player, ticket, tickets);

			JObject battle = RollDrops(key, rounds);
			battle.Merge(new JObject
			{
				{ "Mode", mode }, { "Key", key },
				{ "IsATTUpItemUsed", p["IsATTUpItemUsed"] }, { "IsDEFUpItemUsed", p["IsDEFUpItemUsed"] },
				{ "IsFriendTurnItemUsed", p["IsFriendTurnItemUsed"] }, { "FriendUSN", p["FriendUSN"] },
				{ "RandomItem", heldItem }, { "HeroList", p["HeroList"] },
			});
			player["Battle"] = battle;
			player.Remove("BattleItem");
			// The client places a monster's hero piece in adventure, daily and hades rounds only; the
			// honor and equipment dungeons' pieces are told with the battle's end.
			JToken pieces = mode == "Adventure" || mode == "Daily" || mode == "Hades" ? battle["CharPieces"] : new JArray();
			return new JArray(new JObject { { "AddedAP", -ap }, { "DeltaGold", -gold }, { "DeltaDiamond", -diamonds } }, battle["Drops"], pieces, player["Data"]["FREE_TICKETS"]);
		}

		/// <summary>
		/// What the stage's monsters bring, as the client's battle counts it: each its gold
		/// ((GoldPerMonster[0] + GoldPerMonster[1] * level) * the round's multiplier); the boss of
		/// the last round (or its first monster) drops an item of the stage's rewards when it has
		/// some; a monster leaves its hero piece one time in ten. {Drops, CharPieces, Gold}.
		/// </summary>
		private static JObject RollDrops(string key, List<Dictionary<string, string>> rounds)
		{
			JObject drops = new JObject();
			JArray pieces = new JArray();
			long gold = 0;
			List<int[]> items = StageItems(key);
			for (int r = 0; r < rounds.Count; r++)
			{
				double[] ids = Tables.Numbers(rounds[r], "CharacterID");
				double[] levels = Tables.Numbers(rounds[r], "CharacterLv");
				double[] bosses = Tables.Numbers(rounds[r], "BossCharacter");
				int itemSlot = r < rounds.Count - 1 ? -1 : Array.IndexOf(bosses, 1.0) >= 0 ? Array.IndexOf(bosses, 1.0) : Array.FindIndex(ids, id => id != -1);
				JObject mobs = new JObject();
				for (int slot = 0; slot < ids.Length; slot++)
				{
					if (ids[slot] == -1)
						continue;
					gold += (long)Math.Round((Tables.Constant("GoldPerMonster", 0) + Tables.Constant("GoldPerMonster", 1) * levels[slot]) * double.Parse(rounds[r]["GoldRewardMultiplier"], System.Globalization.CultureInfo.InvariantCulture));
					if (slot == itemSlot && items.Count > 0)
					{
						int[] item = items[Dice.Next(items.Count)];
						mobs[slot.ToString()] = new JArray(item[0], (double)item[1]);
					}
					if (Dice.Next(10) == 0)
						pieces.Add(rounds[r]["Round"] + "_" + slot);
				}
				drops[rounds[r]["Round"]] = mobs;
			}
			return new JObject { { "Drops", drops }, { "CharPieces", pieces }, { "Gold", gold } };
		}

		/// <summary>[EREWARD, item id] of what a stage may give: an adventure stage's item lists, an equipment dungeon's rewards.</summary>
		private static List<int[]> StageItems(string key)
		{
			List<int[]> items = new List<int[]>();
			foreach (Dictionary<string, string> stage in Tables.StageRows("PvEDungeon", key))
			{
				foreach (KeyValuePair<string, int> list in new Dictionary<string, int> { { "EquipmentID", 6 }, { "EquipRecipeID", 7 }, { "EnchantScrollID", 9 }, { "EnchantStoneID", 8 } })
					items.AddRange(Tables.Numbers(stage, list.Key).Select(id => new[] { list.Value, (int)id }));
			}
			foreach (Dictionary<string, string> stage in Tables.StageRows("EquipDungeon", key))
			{
				double[] types = Tables.Numbers(stage, "RewardViewType");
				double[] ids = Tables.Numbers(stage, "RewardViewValue");
				for (int i = 0; i < types.Length; i++)
					items.Add(new[] { ItemRewards[(int)types[i]], (int)ids[i] });
			}
			return items;
		}

		/// <summary>
		/// What won battles of a stage bring (each battle as player["Battle"] keeps it): the monsters'
		/// gold, the drops' items, the hero pieces, EXP (the monsters' levels) to the player and the
		/// chosen deck's heroes, a clear each. The answer as SelfInfo.EndPvE reads it: [account, heroes
		/// {CSN, Lv, EXP}, cubic energy, heroes gained, [the stage's clears], items gained, hero pieces
		/// {ID, Cnt}].
		/// </summary>
		public static JArray GrantStage(JObject player, string key, List<Dictionary<string, string>> rounds, IEnumerable<JObject> battles)
		{
			JObject user = (JObject)player["User"];
			JObject login = (JObject)player["Login"];
			JArray items = new JArray(), pieces = new JArray();
			long gold = 0, exp = 0;
			int runs = 0;
			foreach (JObject battle in battles)
			{
				runs++;
				exp += rounds.Sum(r => Tables.Numbers(r, "CharacterID").Zip(Tables.Numbers(r, "CharacterLv"), (id, lv) => id == -1 ? 0 : (long)lv).Sum());
				gold += (long)battle["Gold"];
				foreach (JProperty mob in battle["Drops"].Children<JProperty>().SelectMany(round => round.Value.Children<JProperty>()))
					items.Add(GainItem(player, ItemRewards.First(t => t.Value == (int)mob.Value[0]).Key, (int)(double)mob.Value[1]));
				foreach (string piece in battle["CharPieces"].Values<string>())
				{
					string[] at = piece.Split('_');
					int id = (int)Tables.Numbers(rounds.First(r => r["Round"] == at[0]), "CharacterID")[int.Parse(at[1])] - 9000000;
					JObject owned = (JObject)player["Data"]["CHAR_PIECE"];
					owned[id.ToString()] = ((int?)owned[id.ToString()] ?? 0) + 1;
					pieces.Add(new JObject { { "ID", id }, { "Cnt", 1 } });
				}
			}
			user["Gold"] = (long)user["Gold"] + gold;
			user["EXP"] = (long)user["EXP"] + exp;
			// The player's level: the highest the user level table's EXP reaches (a level is never lost).
			user["Lv"] = Math.Max((int)user["Lv"], Tables.Rows("UserLevel").Where(r => long.Parse(r["EXP"]) <= (long)user["EXP"]).Max(r => Tables.Int(r, "Lv")));

			JArray heroes = new JArray();
			JObject decks = (JObject)login["Decks"]["Normal"];
			foreach (ulong csn in decks["Decks"][(int)decks["SelIdx"]].Values<ulong>().Where(csn => csn != 0))
			{
				JObject hero = (JObject)login["Chars"].First(c => (ulong)c["CSN"] == csn);
				hero["EXP"] = (long)hero["EXP"] + exp;
				heroes.Add(new JObject { { "CSN", csn }, { "Lv", hero["Lv"] }, { "EXP", hero["EXP"] } });
			}

			string[] k = key.Split('_');
			JObject clear = (JObject)login["PvEDungeons"].FirstOrDefault(d => (string)d["ActID"] + "_" + d["DungeonID"] + "_" + d["Difficulty"] == key);
			if (clear == null)
				((JArray)login["PvEDungeons"]).Add(clear = new JObject { { "ActID", int.Parse(k[0]) }, { "DungeonID", int.Parse(k[1]) }, { "Difficulty", int.Parse(k[2]) }, { "ClrCnt", 0 } });
			clear["ClrCnt"] = (int)clear["ClrCnt"] + runs;

			JObject account = new JObject();
			foreach (string name in new[] { "Lv", "EXP", "Gold", "Diamond", "HNP", "TotalAP" })
				account[name] = user[name];
			return new JArray(account, heroes, new JArray(), new JArray(), new JArray(clear.DeepClone()), items, pieces);
		}

		/// <summary>One item into the inventory: equipment with an ISN of its own, others counted together; the item as gained.</summary>
		private static JObject GainItem(JObject player, int type, int id)
		{
			JArray inven = (JArray)player["Data"]["ITEM_INVEN"];
			JObject gained = new JObject { { "ISN", 0 }, { "Type", type }, { "ID", id }, { "Cnt", 1 }, { "ReinforceLv", 0 }, { "EnchantID", -1 }, { "OwnerCSN", 0 } };
			JToken stack = inven.FirstOrDefault(i => (int)i["Type"] == type && (int)i["ID"] == id);
			if (type == 1)
			{
				gained["ISN"] = inven.Select(i => (ulong)i["ISN"]).DefaultIfEmpty(0UL).Max() + 1;
				inven.Add(gained.DeepClone());
			}
			else if (stack != null)
				stack["Cnt"] = (int)stack["Cnt"] + 1;
			else
				inven.Add(gained.DeepClone());
			return gained;
		}

		/// <summary>
		/// The master orb's runs of a cleared adventure stage (ActID, DungeonID, Difficulty,
		/// RepeatCnt): each takes an orb, one of today's uses and the stage's AP, and brings what a
		/// won battle brings. The answer: {PvEInfo: GrantStage's, OrbInfo: {MasterOrb, MasterOrbUseLimit}}.
		/// </summary>
		private static JToken PvEPass(GameRequest req)
		{
			JObject player = Owned(req);
			JObject user = req.State.User;
			JObject p = req.Params;
			string key = (int)p["ActID"] + "_" + (int)p["DungeonID"] + "_" + (int)p["Difficulty"];
			int runs = (int)p["RepeatCnt"];
			Dictionary<string, string> stage = Tables.StageRows("PvEDungeon", key).FirstOrDefault();
			Require(stage != null && runs >= 1, MELNERIOError.CODE.UNHANDLED);
			int ap = Tables.Int(stage, "NeedAP") * runs;
			Require(player["Login"]["PvEDungeons"].Any(d => (string)d["ActID"] + "_" + d["DungeonID"] + "_" + d["Difficulty"] == key && (int)d["ClrCnt"] > 0), MELNERIOError.CODE.MASTER_ORB_DUNGEON_NOT_CLEAR_YET);
			Require((int)user["MasterOrb"] >= runs, MELNERIOError.CODE.NOT_ENOUGH_MASTER_ORB);
			Require((int)user["TotalAP"] >= ap, MELNERIOError.CODE.NOT_ENOUGH_AP);
			Require((int)user["MasterOrbUseLimit"] >= runs, MELNERIOError.CODE.EXCEED_MASTER_ORB_LIMIT);

			user["MasterOrb"] = (int)user["MasterOrb"] - runs;
			user["MasterOrbUseLimit"] = (int)user["MasterOrbUseLimit"] - runs;
			user["TotalAP"] = (int)user["TotalAP"] - ap;
			JObject orbs = new JObject { { "MasterOrb", user["MasterOrb"] }, { "MasterOrbUseLimit", user["MasterOrbUseLimit"] } };
			player["Data"]["MASTER_ORBS"] = orbs.DeepClone();

			List<Dictionary<string, string>> rounds = Tables.StageRows("PvERound", key);
			List<JObject> battles = new List<JObject>();
			for (int i = 0; i < runs; i++)
				battles.Add(RollDrops(key, rounds));
			return new JObject { { "PvEInfo", GrantStage(player, key, rounds, battles) }, { "OrbInfo", orbs } };
		}

		/// <summary>
		/// A boost's gold at the stage: BoostGold less the operators' battle-item events (AdminEvents
		/// "8") whose Stage covers it (-1: any) and whose BattleItem is the boost's (1 attack, 2
		/// defence, 3 the random item) or 0 (all), as the client's AdminEvent reckons the price it shows.
		/// </summary>
		private static int BoostCost(JObject player, string key, int item)
		{
			string[] stage = key.Split('_');
			int cost = BoostGold;
			foreach (JToken e in player["Login"]?["AdminEvents"]?["8"] ?? new JArray())
			{
				string[] covered = ((string)e["Stage"]).Split('_');
				if (Enumerable.Range(0, 3).All(i => covered[i] == "-1" || covered[i] == stage[i]) && ((int)e["BattleItem"] <= 0 || (int)e["BattleItem"] == item))
					cost -= (int)e["Value"];
			}
			return cost;
		}

		/// <summary>
		/// The random battle item (IsSpecial false) for the stage (ActID, DungeonID, Difficulty): one
		/// of the BattleItem table for its gold, less the stage's battle-item events as a boost's.
		/// {DeltaGold, IsSpecial, ItemID}.
		/// </summary>
		private static JToken BattleItemBuy(GameRequest req)
		{
			JObject player = Owned(req);
			JObject user = req.State.User;
			int cost = BoostCost(player, req.Params["ActID"] + "_" + req.Params["DungeonID"] + "_" + req.Params["Difficulty"], 3);
			Require((long)user["Gold"] >= cost, MELNERIOError.CODE.NOT_ENOUGH_GOLD);
			List<Dictionary<string, string>> items = Tables.Rows("BattleItem");
			int id = Tables.Int(items[Dice.Next(items.Count)], "ID");
			user["Gold"] = (long)user["Gold"] - cost;
			player["BattleItem"] = id;
			return new JObject { { "DeltaGold", -cost }, { "IsSpecial", false }, { "ItemID", id } };
		}

		/// <summary>The decks of the friends asked for (InfoUSNs) that player["Friends"] holds: one entry each, [deck slots, {USN}].</summary>
		private static JToken BriefUserInfoGet(GameRequest req)
		{
			JObject player = Owned(req);
			JArray answer = new JArray();
			foreach (ulong usn in ((JArray)req.Params["InfoUSNs"] ?? new JArray()).Values<ulong>())
			{
				JToken friend = (player["Friends"] ?? new JArray()).FirstOrDefault(f => (ulong)f["USN"] == usn);
				if (friend != null)
					answer.Add(new JArray(friend["Deck"], new JObject { { "USN", usn } }));
			}
			return answer;
		}

		/// <summary>The normal deck set's deck DeckIdx becomes the chosen one: {DeckIdx}.</summary>
		private static JToken CharDeckUpdate(GameRequest req)
		{
			JObject normal = (JObject)Owned(req)["Login"]["Decks"]["Normal"];
			int index = (int)req.Params["DeckIdx"];
			Require(index >= 0 && index < ((JArray)normal["Decks"]).Count, MELNERIOError.CODE.UNHANDLED);
			normal["SelIdx"] = index;
			return new JObject { { "DeckIdx", index } };
		}

		/// <summary>
		/// The tickets of a kind (FREE_TICKETS' name) now, grown back as the client counts them
		/// (DungeonConfig's TicketType): a daily reset fills them up at its hour each day, a time
		/// regen gives one every Time seconds, up to maxTicket.
		/// </summary>
		private static int TicketCount(JObject player, string name)
		{
			JObject ticket = (JObject)player["Data"]["FREE_TICKETS"][name];
			if (ticket == null)
				return 0;
			string dungeon = name.StartsWith("Sandbag") ? "SandbagBoss" + name.Substring(7) : name == "PvP" ? "PvPArena" : name + "Dungeon";
			Dictionary<string, string> type = Tables.Rows("TicketType").First(t => t["ID"] == Tables.Rows("DungeonConfig").First(d => d["Dungeon"] == dungeon)["TicketType"]);
			int amount = (int)ticket["ticketAmount"], max = (int)ticket["maxTicket"], time = Tables.Int(type, "Time");
			DateTime updated = ((DateTime)ticket["updatedTime"]).ToUniversalTime(), now = DateTime.UtcNow, newUpdated = now;
			int regen = 0;
			if (type["RegenType"] == "1")
			{
				DateTime last = updated.Hour < time ? updated.AddDays(-1) : updated, today = now.Hour < time ? now.AddDays(-1) : now;
				regen = (today.Date - last.Date).TotalDays > 0 ? max : 0;
			}
			else
			{
				int seconds = (int)(now - updated).TotalSeconds;
				regen = (int)Math.Floor(Math.Max(seconds - 1, 0) / (double)time);
				newUpdated = regen > 0 ? now.AddSeconds(-(seconds % time)) : updated;
			}
			if (amount < max && Math.Min(amount + regen, max) != amount)
			{
				ticket["ticketAmount"] = amount = Math.Min(amount + regen, max);
				ticket["updatedTime"] = newUpdated.ToString("o");
			}
			return amount;
		}

		private static void SpendTickets(JObject player, string name, int count)
		{
			JObject ticket = (JObject)player["Data"]["FREE_TICKETS"][name];
			if (TicketCount(player, name) >= (int)ticket["maxTicket"])
				ticket["updatedTime"] = DateTime.UtcNow.ToString("o");
			ticket["ticketAmount"] = (int)ticket["ticketAmount"] - count;
		}
	}
}
