// Stand-in for the game's servers: the reward of a rewarded ad that was watched to its end.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	public static partial class GameHandlers
	{
		/// <summary>
		/// A finished ad (endPPV): the player's ad views counted, and the ad's shop item (PpvShopId)
		/// sent to the mailbox as a gift: [{PPVCount}].
		/// </summary>
		private static JToken EndPPV(GameRequest req)
		{
			JObject player = Owned(req);
			int count = ((int?)player["PPVCount"] ?? 0) + 1;
			player["PPVCount"] = count;
			JArray gifts = (JArray)(player["Gifts"] ?? (player["Gifts"] = new JArray()));
			gifts.Add(new JObject
			{
				{ "GSN", gifts.Select(g => (ulong)g["GSN"]).DefaultIfEmpty(0UL).Max() + 1 },
				{ "ShopID", req.Params["PpvShopId"] },
				{ "SenderType", 0 }, { "SenderNick", "GM" }, { "MessageType", 0 }, { "Message", "Thank you for watching." },
				{ "BonusValue", 0 }, { "ExpireTime", DateTime.UtcNow.AddDays(7).ToString("o") }, { "Special", false },
			});
			return new JArray(new JObject { { "PPVCount", count } });
		}
	}
}
