// Stand-in for the game's servers: the end of a battle (pveend, endPvEHonor, endPvEEquip, endSandbagBoss, pvpend).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// A battle's end. The battle's start (its handler) keeps what it started in the player's
	/// "Battle": {ActID, DungeonID, Difficulty, Drops: {round: {slot: [reward type, value]}}}. A won
	/// battle gives, from the dungeon's round table, the gold each monster pays
	/// (GoldPerMonster: base + per level, times the round's multiplier) and EXP (EXP_PER_LEVEL for
	/// each monster level) to the player and each hero that stood to the end, plus the gold and
	/// items the start dropped; the stage's clear count and next stage move on. A lost one gives
	/// nothing.
	/// </summary>
	public static partial class GameHandlers
	{
		private const int EXP_PER_LEVEL = 10;
		/// <summary>The EXP a level needs: the level times this.</summary>
		private const int EXP_TO_LEVEL = 100;
		private static readonly string[] Difficulties = { "EASY", "NORMAL", "HARD", "NIGHTMARE", "HELL" };
		/// <summary>Reward types (BaseData.PvEDungeon.EREWARD) that are items, as Item.ETYPE.</summary>
		private static readonly Dictionary<int, int> ItemTypes = new Dictionary<int, int> { { 6, 1 }, { 9, 2 }, { 8, 3 }, { 7, 4 } };

		/// <summary>[account, heroes, cubic energy, heroes gained, [the stage's clears], items gained, hero pieces, achievements].</summary>
		private static JToken PvEEnd(GameRequest req)
		{
			JObject battle = StartedBattle(req);
			JArray items = new JArray();
			JArray clears = new JArray();
			JArray heroes = Won(req) ? Reward(req, battle, items) : new JArray();
			if (Won(req))
				clears.Add(ClearStage(req, battle));
			return new JArray(Account(req), heroes, new JArray(), new JArray(), clears, items, new JArray(), new JArray());
		}

		/// <summary>[account, heroes, the next honor stage {ActID, DungeonID, Difficulty}].</summary>
		private static JToken HonorEnd(GameRequest req)
		{
			JObject battle = StartedBattle(req);
			JArray heroes = Won(req) ? Reward(req, battle, new JArray()) : new JArray();
			JObject data = (JObject)req.State.Player["Data"];
			if (Won(req))
				data["HONOR_NEXT"] = NextStage("HonorDungeon", battle);
			return new JArray(Account(req), heroes, data["HONOR_NEXT"]);
		}

		/// <summary>[account, heroes, items gained, the equip dungeon's state {Part, IsClear, NextKey}].</summary>
		private static JToken EquipEnd(GameRequest req)
		{
			JObject battle = StartedBattle(req);
			JArray items = new JArray();
			JArray heroes = Won(req) ? Reward(req, battle, items) : new JArray();
			int part = (int)battle["ActID"] - 500;
			JArray equipNext = (JArray)req.State.Player["Data"]["EQUIP_NEXT"];
			JObject state = equipNext.Cast<JObject>().FirstOrDefault(e => (int)e["Part"] == part);
			if (state == null)
				equipNext.Add(state = new JObject { { "Part", part }, { "NextKey", Key(battle) } });
			state["IsClear"] = Won(req);
			if (Won(req))
				state["NextKey"] = NextStage("EquipDungeon", battle);
			return new JArray(Account(req), heroes, items, state);
		}

		/// <summary>{Rank, Score, percent}: the guild's battle score, raised by the damage dealt.</summary>
		private static JToken SandbagBossEnd(GameRequest req)
		{
			StartedBattle(req);
			JObject guild = (JObject)req.State.Player["Login"]["Guild"][0];
			guild["Score"] = (int)guild["Score"] + (int)req.Params["Score"];
			return new JObject { { "Rank", guild["Rank"] }, { "Score", guild["Score"] }, { "percent", guild["percent"] } };
		}

		/// <summary>[account, the arena record {Win, Lose, ConsecutiveWin}]: a win pays its drops' gold.</summary>
		private static JToken PvPEnd(GameRequest req)
		{
			JObject battle = StartedBattle(req);
			JObject data = (JObject)req.State.Player["Data"];
			JObject record = (JObject)data["PVP_RECORD"] ?? new JObject { { "Win", 0 }, { "Lose", 0 }, { "ConsecutiveWin", 0 } };
			if (Won(req))
			{
				record["Win"] = (int)record["Win"] + 1;
				record["ConsecutiveWin"] = (int)record["ConsecutiveWin"] + 1;
				DropsOf(req, battle, new JArray());
			}
			else
			{
				record["Lose"] = (int)record["Lose"] + 1;
				record["ConsecutiveWin"] = 0;
			}
			data["PVP_RECORD"] = record;
			return new JArray(Account(req), record);
		}

		/// <summary>The battle the player's start began; it ends with this answer.</summary>
		private static JObject StartedBattle(GameRequest req)
		{
			JObject player = Owned(req);
			JObject battle = (JObject)player["Battle"];
			if (battle == null)
				throw new GameError((int)MELNERIO.MELNERIOError.CODE.UNHANDLED);
			player.Remove("Battle");
			return battle;
		}

		private static bool Won(GameRequest req)
		{
			return (bool)req.Params["IsWin"];
		}

		private static JObject Account(GameRequest req)
		{
			JObject user = req.State.User;
			return new JObject { { "Lv", user["Lv"] }, { "EXP", user["EXP"] }, { "Gold", user["Gold"] }, { "Diamond", user["Diamond"] }, { "HNP", user["HNP"] }, { "TotalAP", user["TotalAP"] } };
		}

		/// <summary>
		/// What a won battle gives: the rounds' gold and EXP, the start's drops (items into items);
		/// returns the heroes that went, as they are now [{CSN, Lv, EXP}].
		/// </summary>
		private static JArray Reward(GameRequest req, JObject battle, JArray items)
		{
			JObject user = req.State.User;
			long gold = 0;
			int exp = 0;
			int[] goldPerMonster = Table("Constant").First(r => r["Name"] == "GoldPerMonster")["Value"].Split('|').Select(int.Parse).ToArray();
			foreach (Dictionary<string, string> round in Rounds(battle))
			{
				float multiplier = float.Parse(round["GoldRewardMultiplier"], System.Globalization.CultureInfo.InvariantCulture);
				string[] ids = round["CharacterID"].Split('|');
				int[] levels = round["CharacterLv"].Split('|').Select(int.Parse).ToArray();
				for (int slot = 0; slot < ids.Length; slot++)
				{
					if (ids[slot] == "-1")
						continue;
					gold += (long)Math.Round((goldPerMonster[0] + goldPerMonster[1] * levels[slot]) * multiplier);
					exp += levels[slot] * EXP_PER_LEVEL;
				}
			}
			gold += DropsOf(req, battle, items);
			user["Gold"] = (long)user["Gold"] + gold;
			GainExp(user, exp);

			JArray heroes = new JArray();
			JObject decks = (JObject)req.State.Player["Login"]["Decks"];
			JObject deck = (JObject)decks[(int)battle["ActID"] >= 600 ? "GuildBattle" : "Normal"];
			JArray slots = (JArray)deck["Decks"][(int)deck["SelIdx"]];
			List<int> dead = ((JArray)req.Params["DeadSlotIdxs"] ?? new JArray()).Select(s => (int)s).ToList();
			for (int slot = 0; slot < slots.Count; slot++)
			{
				JObject hero = req.State.Player["Login"]["Chars"].Cast<JObject>().FirstOrDefault(c => (ulong)c["CSN"] == (ulong)slots[slot]);
				if (hero == null || dead.Contains(slot))
					continue;
				GainExp(hero, exp);
				heroes.Add(new JObject { { "CSN", hero["CSN"] }, { "Lv", hero["Lv"] }, { "EXP", hero["EXP"] } });
			}
			return heroes;
		}

		/// <summary>The start's drops: the gold they make, and their items added to the player's (and to items).</summary>
		private static long DropsOf(GameRequest req, JObject battle, JArray items)
		{
			long gold = 0;
			JArray inven = (JArray)req.State.Player["Data"]["ITEM_INVEN"];
			foreach (JProperty round in ((JObject)battle["Drops"] ?? new JObject()).Properties())
			{
				foreach (JProperty mob in ((JObject)round.Value).Properties())
				{
					int type = (int)mob.Value[0];
					int itemType;
					if (type == 1)
						gold += (long)(double)mob.Value[1];
					else if (ItemTypes.TryGetValue(type, out itemType))
						items.Add(AddItem(inven, itemType, (int)(double)mob.Value[1]));
				}
			}
			return gold;
		}

		/// <summary>One item of that type and id into the inventory: equipment as a new piece, others counted up.</summary>
		private static JObject AddItem(JArray inven, int type, int id)
		{
			JObject held = type == 1 ? null : inven.Cast<JObject>().FirstOrDefault(i => (int)i["Type"] == type && (int)i["ID"] == id);
			if (held != null)
			{
				held["Cnt"] = (int)held["Cnt"] + 1;
				return new JObject { { "ISN", 0 }, { "Type", type }, { "ID", id }, { "Cnt", 1 } };
			}
			ulong isn = type == 1 ? inven.Max(i => (ulong)i["ISN"]) + 1 : 0;
			JObject item = new JObject { { "ISN", isn }, { "Type", type }, { "ID", id }, { "Cnt", 1 }, { "ReinforceLv", 0 }, { "EnchantID", -1 }, { "OwnerCSN", 0 } };
			inven.Add(item);
			return (JObject)item.DeepClone();
		}

		/// <summary>EXP added to a player or hero {Lv, EXP}; each EXP_TO_LEVEL times its level makes a level.</summary>
		private static void GainExp(JObject owner, int exp)
		{
			long total = (long)owner["EXP"] + exp;
			int lv = (int)owner["Lv"];
			while (total >= (long)lv * EXP_TO_LEVEL)
			{
				total -= (long)lv * EXP_TO_LEVEL;
				lv++;
			}
			owner["Lv"] = lv;
			owner["EXP"] = total;
		}

		/// <summary>The stage's clear count up by one: {ActID, DungeonID, Difficulty, ClrCnt}.</summary>
		private static JObject ClearStage(GameRequest req, JObject battle)
		{
			JArray stages = (JArray)req.State.Player["Login"]["PvEDungeons"];
			JObject stage = stages.Cast<JObject>().FirstOrDefault(s => JToken.DeepEquals(Key(s), Key(battle)));
			if (stage == null)
			{
				stages.Add(stage = Key(battle));
				stage["ClrCnt"] = 0;
			}
			stage["ClrCnt"] = (int)stage["ClrCnt"] + 1;
			return stage;
		}

		private static JObject Key(JToken stage)
		{
			return new JObject { { "ActID", stage["ActID"] }, { "DungeonID", stage["DungeonID"] }, { "Difficulty", stage["Difficulty"] } };
		}

		/// <summary>The stage after battle's in the dungeon table: the next dungeon of its act, or itself when it is the last.</summary>
		private static JObject NextStage(string table, JObject battle)
		{
			bool hasNext = Table(table).Any(r => Is(r, battle, (int)battle["DungeonID"] + 1));
			JObject next = Key(battle);
			if (hasNext)
				next["DungeonID"] = (int)battle["DungeonID"] + 1;
			return next;
		}

		/// <summary>The rows of the battle's stage in the round table of its kind of dungeon.</summary>
		private static IEnumerable<Dictionary<string, string>> Rounds(JObject battle)
		{
			int act = (int)battle["ActID"];
			string table = act < 100 ? "PvERound" : act < 200 ? "HadesRound" : act < 300 ? "DailyRound" : act < 500 ? "HonorRound" : act < 600 ? "EquipRound" : "SandbagBossRound";
			return Table(table).Where(r => Is(r, battle, (int)battle["DungeonID"]));
		}

		private static bool Is(Dictionary<string, string> row, JObject stage, int dungeonID)
		{
			return row["ActID"] == ((int)stage["ActID"]).ToString() && row["DungeonID"] == dungeonID.ToString() && row["Difficulty"] == Difficulties[(int)stage["Difficulty"]];
		}

		/// <summary>A data table of the client's (Table/name.txt, tab-separated with a header), row by row.</summary>
		private static List<Dictionary<string, string>> Table(string name)
		{
			string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Table", name + ".txt")).Where(l => l.Length > 0 && !l.StartsWith("#")).ToArray();
			string[] header = lines[0].Split('\t');
			return lines.Skip(1).Select(l => l.Split('\t')).Select(cells => header.Select((h, i) => new { h, v = i < cells.Length ? cells[i] : string.Empty }).ToDictionary(c => c.h, c => c.v)).ToList();
		}
	}
}
