// Stand-in for the game's servers: the events' requests (event list, the step event and its draws) and the shop's current sales.
using System.Linq;
using MELNERIO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	public static partial class GameHandlers
	{
		/// <summary>
		/// The events on now: the player's "Events" whose time span holds the present.
		/// </summary>
		private static JToken EventList(GameRequest req)
		{
			System.DateTime now = System.DateTime.UtcNow;
			return new JArray(((JArray)Owned(req)["Events"] ?? new JArray()).Where(e => (System.DateTime)e["StartTime"] <= now && now < (System.DateTime)e["EndTime"]));
		}

		/// <summary>
		/// The step event's progress: its points and its rewards (what each needs, whether taken).
		/// </summary>
		private static JToken StepEventInfo(GameRequest req)
		{
			JObject stepEvent = StepEvent(req);
			return new JObject { { "Points", stepEvent["Points"] }, { "Rewards", stepEvent["Rewards"] } };
		}

		/// <summary>
		/// A draw of the step event's shop item shopId: its price in diamonds, a point, and its items
		/// as the result.
		/// </summary>
		private static JToken StepEventDraw(GameRequest req)
		{
			JObject stepEvent = StepEvent(req);
			JToken draw = stepEvent["Gacha"]?[(string)req.Params["shopId"]];
			JObject user = req.State.User;
			if (draw == null)
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			if ((int)user["Diamond"] < (int)draw["Price"])
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			user["Diamond"] = (int)user["Diamond"] - (int)draw["Price"];
			stepEvent["Points"] = (int)stepEvent["Points"] + 1;
			return new JObject { { "result", draw["Items"].DeepClone() }, { "Diamond", user["Diamond"] } };
		}

		/// <summary>
		/// Takes the step event's reward rewardId once its points are reached: its gold.
		/// </summary>
		private static JToken StepEventReward(GameRequest req)
		{
			JObject stepEvent = StepEvent(req);
			JToken reward = stepEvent["Rewards"].FirstOrDefault(r => (int)r["RewardId"] == (int)req.Params["rewardId"]);
			if (reward == null || (bool)reward["Received"] || (int)stepEvent["Points"] < (int)reward["Need"])
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			reward["Received"] = true;
			req.State.User["Gold"] = (int)req.State.User["Gold"] + (int)reward["Gold"];
			return new JObject { { "Gold", req.State.User["Gold"] } };
		}

		/// <summary>
		/// The shop items on sale now, by shop id.
		/// </summary>
		private static JToken ShopSaleList(GameRequest req)
		{
			return Owned(req)["ShopSale"] ?? new JObject();
		}

		private static JObject StepEvent(GameRequest req)
		{
			JObject stepEvent = (JObject)Owned(req)["StepEvent"];
			if (stepEvent == null)
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			return stepEvent;
		}
	}
}
