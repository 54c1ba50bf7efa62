// Stand-in for the game's servers: the end of a battle (pveend, endPvEHonor, endPvEEquip, endSandbagBoss, pvpend).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// A battle's end: the battle its start kept in player["Battle"] (see BattleReadyHandlers) ends
	/// with it. A won dungeon battle brings what GrantStage gives (the monsters' gold, the drops'
	/// items, the hero pieces, EXP, a clear), and moves the honor and equipment dungeons on to their
	/// next stage; a lost one brings nothing.
	/// </summary>
	public static partial class GameHandlers
	{
		/// <summary>The round table of each mode's stages.</summary>
		private static readonly Dictionary<string, string> RoundTables = new Dictionary<string, string>
		{
			{ "Adventure", "PvERound" }, { "Daily", "DailyRound" }, { "Hades", "HadesRound" }, { "Honor", "HonorRound" }, { "Equip", "EquipRound" },
		};

		/// <summary>[account, heroes, cubic energy, heroes gained, [the stage's clears], items gained, hero pieces].</summary>
		private static JToken PvEEnd(GameRequest req)
		{
			return GrantEnded(req, EndBattle(req));
		}

		/// <summary>[account, heroes, the next honor stage {ActID, DungeonID, Difficulty}, hero pieces {ID, Cnt}].</summary>
		private static JToken HonorEnd(GameRequest req)
		{
			JObject battle = EndBattle(req);
			JArray granted = GrantEnded(req, battle);
			JObject data = (JObject)req.State.Player["Data"];
			if (Won(req))
				data["HONOR_NEXT"] = NextStage("HonorDungeon", (string)battle["Key"]);
			return new JArray(granted[0], granted[1], data["HONOR_NEXT"], granted[6]);
		}

		/// <summary>[account, heroes, items gained, the equipment dungeon's state {Part, IsClear, NextKey}, hero pieces {ID, Cnt}].</summary>
		private static JToken EquipEnd(GameRequest req)
		{
			JObject battle = EndBattle(req);
			JArray granted = GrantEnded(req, battle);
			JObject stage = StageOf((string)battle["Key"]);
			int part = (int)stage["ActID"] - 500;
			JArray states = (JArray)req.State.Player["Data"]["EQUIP_NEXT"];
			JObject state = states.Cast<JObject>().FirstOrDefault(e => (int)e["Part"] == part);
			if (state == null)
				states.Add(state = new JObject { { "Part", part }, { "NextKey", stage } });
			state["IsClear"] = Won(req);
			if (Won(req))
				state["NextKey"] = NextStage("EquipDungeon", (string)battle["Key"]);
			return new JArray(granted[0], granted[1], granted[5], state, granted[6]);
		}

		/// <summary>{Rank, Score, percent}: the guild's battle score, raised by the damage dealt (Score).</summary>
		private static JToken SandbagBossEnd(GameRequest req)
		{
			EndBattle(req);
			JObject guild = (JObject)req.State.Player["Login"]["Guild"][0];
			guild["Score"] = (int)guild["Score"] + (int)req.Params["Score"];
			return new JObject { { "Rank", guild["Rank"] }, { "Score", guild["Score"] }, { "percent", guild["percent"] } };
		}

		/// <summary>[account, the arena record {Win, Lose, ConsecutiveWin}].</summary>
		private static JToken PvPEnd(GameRequest req)
		{
			EndBattle(req);
			JObject data = (JObject)req.State.Player["Data"];
			JObject record = (JObject)data["PVP_RECORD"] ?? new JObject { { "Win", 0 }, { "Lose", 0 }, { "ConsecutiveWin", 0 } };
			string result = Won(req) ? "Win" : "Lose";
			record[result] = (int)record[result] + 1;
			record["ConsecutiveWin"] = Won(req) ? (int)record["ConsecutiveWin"] + 1 : 0;
			data["PVP_RECORD"] = record;
			JObject account = new JObject();
			foreach (string name in new[] { "Lv", "EXP", "Gold", "Diamond", "HNP", "TotalAP" })
				account[name] = req.State.User[name];
			return new JArray(account, record);
		}

		/// <summary>The battle the player's start began; it ends with this answer.</summary>
		private static JObject EndBattle(GameRequest req)
		{
			JObject player = Owned(req);
			JObject battle = (JObject)player["Battle"];
			Require(battle != null, MELNERIO.MELNERIOError.CODE.UNHANDLED);
			player.Remove("Battle");
			return battle;
		}

		private static bool Won(GameRequest req)
		{
			return (bool)req.Params["IsWin"];
		}

		/// <summary>What the battle brings: a won one as GrantStage gives it, a lost one nothing (in GrantStage's answer).</summary>
		private static JArray GrantEnded(GameRequest req, JObject battle)
		{
			string key = (string)battle["Key"];
			List<Dictionary<string, string>> rounds = Tables.StageRows(RoundTables[(string)battle["Mode"]], key);
			return GrantStage(req.State.Player, key, rounds, Won(req) ? new[] { battle } : new JObject[0]);
		}

		/// <summary>
		/// The stage after key in the dungeon table: the next dungeon of its act, or itself when it
		/// is the last.
		/// </summary>
		private static JObject NextStage(string table, string key)
		{
			string[] k = key.Split('_');
			string next = k[0] + "_" + (int.Parse(k[1]) + 1) + "_" + k[2];
			return StageOf(Tables.StageRows(table, next).Count > 0 ? next : key);
		}

		/// <summary>{ActID, DungeonID, Difficulty} of a stage's key "Act_Dungeon_Difficulty".</summary>
		private static JObject StageOf(string key)
		{
			string[] k = key.Split('_');
			return new JObject { { "ActID", int.Parse(k[0]) }, { "DungeonID", int.Parse(k[1]) }, { "Difficulty", int.Parse(k[2]) } };
		}
	}
}
