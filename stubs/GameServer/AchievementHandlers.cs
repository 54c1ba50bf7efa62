// Stand-in for the game's servers: the achievements' rewards, by the client's achievement table.
using System;
using System.Collections.Generic;
using System.Linq;
using MELNERIO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	public static partial class GameHandlers
	{
		/// <summary>
		/// Takes the reward of achievement BaseID's next level (its "Lv", the levels taken) once its
		/// points reach that level's goal: {BaseID, DeltaGold, DeltaDiamond, DeltaHNP, AddedAP}.
		/// </summary>
		private static JToken AchievementReward(GameRequest req)
		{
			int id = (int)req.Params["BaseID"];
			JToken mine = ((JArray)Owned(req)["Data"]["ACHIEVEMENTS"]).FirstOrDefault(a => (int)a["ID"] == id);
			Dictionary<string, string> row = Tables.Rows("Achievement").FirstOrDefault(r => r["ID"] == id.ToString());
			if (mine == null || row == null)
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			Func<string, string[]> column = name => row[name].Split('|');
			int level = (int?)mine["Lv"] ?? 0;
			string[] goals = column("Goal");
			if (level >= goals.Length || (long)mine["Point"] < long.Parse(goals[level]))
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);

			mine["Lv"] = level + 1;
			int qty = int.Parse(column("RewardQty")[level]);
			// The reward's goods (GOLD DIAMOND HNP AP) and the answer's key for each.
			string[] goods = { "Gold", "Diamond", "HNP", "TotalAP" };
			string[] deltas = { "DeltaGold", "DeltaDiamond", "DeltaHNP", "AddedAP" };
			int kind = Array.IndexOf(new[] { "GOLD", "DIAMOND", "HNP", "AP" }, column("RewardType")[0]);
			JObject user = req.State.User;
			user[goods[kind]] = (long)user[goods[kind]] + qty;
			return new JObject { { "BaseID", id }, { deltas[kind], qty } };
		}
	}
}
