// Stand-in for the game's servers: the rankings (the arena's, the guild battle's) from the scores of the players and guilds it holds, the arena's missions, entering the arena and its seasons' rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using MELNERIO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// A ranking's state is player["Rankings"][its id]: {SeasonNum, SeasonStartTime, SeasonEndTime,
	/// LastSeasonReward {seasonNum, rewardID, Rating} (the ended season's, until arena/reward/get
	/// takes it), Scores {USN: score}}; the guild battle's (4) keeps the other guilds' scores by GSN
	/// (the player's guild's is its Login.Guild score), its members' in MemberScores and the heroes
	/// used this season in HeroList. The arena record is Data.PVP_RECORD {Win, Lose, ConsecutiveWin}.
	/// </summary>
	public static partial class GameHandlers
	{
		private const int ArenaRankingID = 2;
		private const int GuildRankingID = 4;

		/// <summary>
		/// {RankingID, RangeMin, RangeMax}: {SeasonStartTime, SeasonEndTime, MyRanking {Rank, Score,
		/// percent}, MyRankingReward and MyLastSeasonRankingReward {seasonNum, rewardID, Rating},
		/// WorldRanking (the ranks asked for) and FriendRanking [{USN, Rank, Nick, GuildName, Score,
		/// Lv, FaceCharID}], and RankDetail (the arena record) or HeroList (the guild battle's)}.
		/// The arena's friends are the player and its friends, ranked with the world; the guild
		/// battle's world is the guilds (USN: the GSN) and its friends the player and its guild's members.
		/// </summary>
		private static JToken GetRanking(GameRequest req)
		{
			JObject player = Owned(req);
			int id = (int)req.Params["RankingID"];
			JObject state = (JObject)player["Rankings"]?[id.ToString()];
			Require(state != null, MELNERIOError.CODE.UNHANDLED);
			JObject answer = new JObject
			{
				{ "SeasonStartTime", state["SeasonStartTime"] }, { "SeasonEndTime", state["SeasonEndTime"] },
				{ "MyLastSeasonRankingReward", state["LastSeasonReward"] ?? new JObject() },
			};
			List<JObject> world, friends;
			JObject mine;
			if (id == GuildRankingID)
			{
				JArray guild = OwnGuild(req);
				mine = RankingRow(guild[1]["GSN"], guild[1]["Name"], "", guild[1]["Name"], 0);
				world = Ranked(new[] { mine }.Concat(List(player, "Guilds").Select(g => RankingRow(g["GSN"], g["Name"], "", g["Name"], 0))), (JObject)state["Scores"], (ulong)mine["USN"], (int)guild[0]["Score"]);
				JObject user = req.State.User;
				IEnumerable<JObject> members = new[] { RankingRow(user["MemberNo"], user["Nick"], user["Lv"], guild[1]["Name"], FaceOf(player, (ulong)user["MemberNo"])) }
					.Concat(((JArray)guild[2]).Select(m => RankingRow(m["USN"], m["Nick"], m["Lv"], guild[1]["Name"], FaceOf(player, (ulong)m["USN"]))));
				friends = Ranked(members, (JObject)state["MemberScores"], 0, 0);
				answer["HeroList"] = state["HeroList"] ?? new JArray();
			}
			else
			{
				JObject user = req.State.User;
				mine = RankingRow(user["MemberNo"], user["Nick"], user["Lv"], GuildNameOf(player, (ulong)user["MemberNo"]), FaceOf(player, (ulong)user["MemberNo"]));
				world = Ranked(new[] { mine }.Concat(List(player, "Users").Select(u => RankingRow(u["USN"], u["Nick"], u["Lv"], GuildNameOf(player, (ulong)u["USN"]), (int)u["FaceCharID"]))), (JObject)state["Scores"], 0, 0);
				HashSet<ulong> friendUsns = new HashSet<ulong>(List(player, "Friends").Select(f => (ulong)f["USN"])) { (ulong)mine["USN"] };
				friends = world.Where(r => friendUsns.Contains((ulong)r["USN"])).ToList();
				answer["RankDetail"] = player["Data"]["PVP_RECORD"] ?? new JObject { { "Win", 0 }, { "Lose", 0 }, { "ConsecutiveWin", 0 } };
			}
			int rank = (int)mine["Rank"], ranked = world.Count(r => (int)r["Rank"] > 0);
			int percent = rank == 0 ? 0 : (rank * 100 + ranked - 1) / ranked;
			answer["MyRanking"] = new JObject { { "Rank", rank }, { "Score", mine["Score"] }, { "percent", percent } };
			answer["MyRankingReward"] = RankingReward(id, (int)state["SeasonNum"], rank, percent, (int)mine["Score"]);
			int min = (int)req.Params["RangeMin"], max = (int)req.Params["RangeMax"];
			answer["WorldRanking"] = new JArray(world.Where(r => (int)r["Rank"] >= min && (int)r["Rank"] <= max).OrderBy(r => (int)r["Rank"]));
			answer["FriendRanking"] = new JArray(friends);
			return answer;
		}

		private static JObject RankingRow(JToken usn, JToken nick, JToken lv, JToken guildName, int faceCharID)
		{
			return new JObject { { "USN", usn }, { "Nick", nick }, { "Lv", (string)lv }, { "GuildName", guildName ?? "" }, { "FaceCharID", faceCharID } };
		}

		/// <summary>
		/// The rows with their Score and Rank: those with a score ranked from the highest (rank 1),
		/// the others rank and score 0. ownUsn's score, when given, is ownScore.
		/// </summary>
		private static List<JObject> Ranked(IEnumerable<JObject> rows, JObject scores, ulong ownUsn, int ownScore)
		{
			List<JObject> all = rows.ToList();
			foreach (JObject row in all)
			{
				JToken score = ownUsn != 0 && (ulong)row["USN"] == ownUsn ? ownScore : scores?[(string)row["USN"]];
				row["Score"] = score ?? 0;
				row["Rank"] = 0;
			}
			List<JObject> order = all.Where(r => scores?[(string)r["USN"]] != null || (ownUsn != 0 && (ulong)r["USN"] == ownUsn))
				.OrderByDescending(r => (int)r["Score"]).ThenBy(r => (ulong)r["USN"]).ToList();
			for (int i = 0; i < order.Count; i++)
				order[i]["Rank"] = i + 1;
			return all;
		}

		/// <summary>
		/// The ranking's first reward band (the client's RankingReward table) the standing is in:
		/// range_type 1 by rank, 2 by percent, 3 by score. None: rewardID 0.
		/// </summary>
		private static JObject RankingReward(int id, int seasonNum, int rank, int percent, int score)
		{
			Dictionary<string, string> band = rank == 0 ? null : Tables.Rows("RankingReward").FirstOrDefault(r =>
			{
				int value = new[] { 0, rank, percent, score }[Tables.Int(r, "range_type")];
				return Tables.Int(r, "ranking_id") == id && Tables.Int(r, "range_min") <= value && value <= Tables.Int(r, "range_max");
			});
			return new JObject { { "seasonNum", seasonNum }, { "rewardID", band == null ? 0 : Tables.Int(band, "reward_id") }, { "Rating", band?["Rating"] ?? "" } };
		}

		/// <summary>The face hero of the player (its FaceCSN's hero) or of another player it holds.</summary>
		private static int FaceOf(JObject player, ulong usn)
		{
			if (usn == (ulong)player["User"]["MemberNo"])
				return (int)player["Login"]["Chars"].First(c => (ulong)c["CSN"] == (ulong)player["User"]["FaceCSN"])["ID"];
			return (int?)Entry(List(player, "Users"), usn)?["FaceCharID"] ?? 0;
		}

		/// <summary>The name of the guild (the player's or another) that has usn (the player or another) as a member, or "".</summary>
		private static string GuildNameOf(JObject player, ulong usn)
		{
			JArray own = player["Login"]?["Guild"] as JArray;
			if (own != null && own.Count > 2 && own[1].HasValues && (usn == (ulong)player["User"]["MemberNo"] || own[2].Any(m => (ulong)m["USN"] == usn)))
				return (string)own[1]["Name"];
			JToken other = List(player, "Guilds").FirstOrDefault(g => g["Members"].Any(m => (ulong)m["USN"] == usn));
			return (string)other?["Name"] ?? "";
		}

		/// <summary>
		/// {MissionID}: {RewardTake}: true when the daily mission (Data.DAILY_MISSION) reached its goal
		/// (the DailyMission table's GoalQty) and its reward was not taken; the reward (a shop item's)
		/// goes to the mailbox, goods to the player at once.
		/// </summary>
		private static JToken QuestClearReward(GameRequest req)
		{
			JObject player = Owned(req);
			int id = (int)req.Params["MissionID"];
			JToken mission = player["Data"]["DAILY_MISSION"].FirstOrDefault(m => (int)m["ID"] == id);
			Dictionary<string, string> table = Tables.Rows("DailyMission").FirstOrDefault(r => Tables.Int(r, "ID") == id);
			if (mission == null || table == null || (int)mission["IsReceived"] == 1 || (int)mission["Point"] < Tables.Int(table, "GoalQty"))
				return new JObject { { "RewardTake", false } };
			mission["IsReceived"] = 1;
			int quantity = Tables.Int(table, "RewardQty");
			if (table["RewardType"] == "SHOPDATA")
				MailReward(player, quantity, table["Name"]);
			else
			{
				string field = new Dictionary<string, string> { { "GOLD", "Gold" }, { "DIAMOND", "Diamond" }, { "HNP", "HNP" }, { "AP", "TotalAP" } }[table["RewardType"]];
				req.State.User[field] = (long)req.State.User[field] + quantity;
			}
			return new JObject { { "RewardTake", true } };
		}

		/// <summary>A shop item (a reward) as a new gift in the mailbox.</summary>
		private static void MailReward(JObject player, int shopID, string message)
		{
			JArray gifts = List(player, "Gifts");
			gifts.Add(new JObject
			{
				{ "GSN", gifts.Select(g => (ulong)g["GSN"]).DefaultIfEmpty(0UL).Max() + 1 }, { "ShopID", shopID },
				{ "SenderType", 0 }, { "SenderNick", "GM" }, { "MessageType", 0 }, { "Message", message }, { "BonusValue", 0 },
				{ "ExpireTime", DateTime.UtcNow.AddDays(7).ToString("o") }, { "Special", false },
			});
		}

		/// <summary>
		/// Enters the arena for an arena ticket and the boosts asked for (IsATTUpItemUsed,
		/// IsDEFUpItemUsed): the enemy is the other player with a deck whose arena score is nearest
		/// the player's. [goods changes {AddedAP, DeltaGold, DeltaDiamond}, [the enemy's deck slots
		/// (hero or {}), {USN}, [{Nick, Lv, FaceCharID}]]]; the battle is kept for pvpend.
		/// </summary>
		private static JToken PvPStart(GameRequest req)
		{
			JObject player = Owned(req);
			JObject user = req.State.User;
			int gold = BoostGold * new[] { "IsATTUpItemUsed", "IsDEFUpItemUsed" }.Count(name => (bool?)req.Params[name] == true);
			Require(TicketCount(player, "PvP") >= 1, MELNERIOError.CODE.NOT_ENOUGH_TICKET);
			Require((long)user["Gold"] >= gold, MELNERIOError.CODE.NOT_ENOUGH_GOLD);
			JObject scores = (JObject)player["Rankings"]?[ArenaRankingID.ToString()]?["Scores"] ?? new JObject();
			int own = (int?)scores[(string)user["MemberNo"]] ?? 0;
			JObject enemy = List(player, "Users").Cast<JObject>().Where(u => u["Deck"] != null && u["Chars"] != null)
				.OrderBy(u => Math.Abs(((int?)scores[(string)u["USN"]] ?? 0) - own)).ThenBy(u => (ulong)u["USN"]).FirstOrDefault();
			Require(enemy != null, MELNERIOError.CODE.UNHANDLED);

			SpendTickets(player, "PvP", 1);
			user["Gold"] = (long)user["Gold"] - gold;
			player["Battle"] = new JObject
			{
				{ "Mode", "PvP" }, { "EnemyUSN", enemy["USN"] },
				{ "IsATTUpItemUsed", req.Params["IsATTUpItemUsed"] }, { "IsDEFUpItemUsed", req.Params["IsDEFUpItemUsed"] },
			};
			JArray slots = new JArray(enemy["Deck"].Select(csn => (JToken)enemy["Chars"].FirstOrDefault(c => (ulong)c["CSN"] == (ulong)csn && (ulong)csn != 0) ?? new JObject()));
			JObject face = new JObject { { "Nick", enemy["Nick"] }, { "Lv", enemy["Lv"] }, { "FaceCharID", enemy["FaceCharID"] } };
			return new JArray(new JObject { { "AddedAP", 0 }, { "DeltaGold", -gold }, { "DeltaDiamond", 0 } }, new JArray(slots, new JObject { { "USN", enemy["USN"] } }, new JArray(face)));
		}

		/// <summary>{at}: when the arena's season next starts or ends, "" when no season is to come.</summary>
		private static JToken PvPArenaGetNext(GameRequest req)
		{
			JObject state = (JObject)Owned(req)["Rankings"][ArenaRankingID.ToString()];
			DateTime now = DateTime.UtcNow;
			DateTime start = ((DateTime)state["SeasonStartTime"]).ToUniversalTime(), end = ((DateTime)state["SeasonEndTime"]).ToUniversalTime();
			return new JObject { { "at", now < start ? start.ToString("o") : now < end ? end.ToString("o") : "" } };
		}

		/// <summary>The arena rewards of ended seasons not taken yet: [{seasonNum, rewardID, Rating}].</summary>
		private static JToken ArenaRewardList(GameRequest req)
		{
			JToken reward = Owned(req)["Rankings"][ArenaRankingID.ToString()]["LastSeasonReward"];
			return reward == null ? new JArray() : new JArray(reward);
		}

		/// <summary>Takes the arena rewards of ended seasons: each goes to the mailbox. {}.</summary>
		private static JToken ArenaRewardGet(GameRequest req)
		{
			JObject player = Owned(req);
			JObject state = (JObject)player["Rankings"][ArenaRankingID.ToString()];
			if (state["LastSeasonReward"] != null)
			{
				MailReward(player, (int)state["LastSeasonReward"]["rewardID"], "Arena season reward");
				state.Remove("LastSeasonReward");
			}
			return new JObject();
		}
	}
}
