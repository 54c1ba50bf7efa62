// Stand-in for the game's servers: the shop, the time-sale shops, the mailbox and the coupon rewards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELNERIO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// Purchases, time-sale lists, gifts and coupon rewards, by the client's tables (Shop,
	/// ShopPackage, TimeSaleShop) and the player's state. What an item gives by its ItemID:
	/// goods at once; heroes for a summon; tickets, items and packages' other kinds, when bought,
	/// as a gift in the mailbox. The player's time-sale lists are kept in its "TimeSales".
	/// </summary>
	public static partial class GameHandlers
	{
		/// <summary>
		/// The answer's field for the goods an ItemID (or a sale type) stands for.
		/// </summary>
		private static readonly Dictionary<string, string> GoodsFields = new Dictionary<string, string>
		{
			{ "GOLD", "DeltaGold" }, { "DIAMOND", "DeltaDiamond" }, { "HNP", "DeltaHNP" }, { "FRIEND_DECK_USE_HNP", "DeltaHNP" },
			{ "AP", "AddedAP" }, { "MASTER_ORB", "MasterOrb" },
		};

		/// <summary>
		/// The player's User field an answer's goods field changes.
		/// </summary>
		private static readonly Dictionary<string, string> UserFields = new Dictionary<string, string>
		{
			{ "DeltaGold", "Gold" }, { "DeltaDiamond", "Diamond" }, { "DeltaHNP", "HNP" }, { "AddedAP", "TotalAP" }, { "MasterOrb", "MasterOrb" },
		};

		/// <summary>
		/// {ShopID, OrderID, repeatPurchase, ShopType}: the price paid, what the item gives as
		/// UpdateForBuyItem reads it: [goods changes, [gifts sent to the mailbox], [[heroes, items, cubic energy]]].
		/// </summary>
		private static JToken ShopItemBuy(GameRequest req)
		{
			JObject player = Owned(req);
			Dictionary<string, string> item = ShopItem((int)req.Params["ShopID"]);
			string saleType = item["SaleType"];
			if (saleType == "DOLLAR" || saleType == "WON" || saleType == "RUPEE")
				throw new GameError((int)MELNERIOError.CODE.PURCHASE_NOT_PAID);	// the billing server pays no order
			JObject sale = TimeSaleEntry(player, (int?)req.Params["ShopType"] ?? 0, int.Parse(item["ShopID"]));
			if (saleType == "COUPON" || (sale == null && IsTimeSaleGoods(player, item["ShopID"])) || (sale != null && !(bool)sale["Sale"]))
				throw new GameError((int)MELNERIOError.CODE.ITEM_NOT_ON_SALE);

			JObject delta = new JObject();
			Pay(player, saleType, int.Parse(item["Price"]), delta);
			if (sale != null)
				sale["Sale"] = false;
			JArray gifts = new JArray();
			JArray heroes = new JArray();
			JArray items = new JArray();
			Package(item).ForEach(part => Give(player, part, delta, heroes, items, gifts));
			return new JArray(delta, gifts, new JArray((object)new JArray(heroes, items, new JArray())));
		}

		/// <summary>
		/// {ShopType}: the time-sale list {ItemList: [{ID, Sale}], ExpireTime}, made anew once it
		/// has expired.
		/// </summary>
		private static JToken TimeSaleList(GameRequest req)
		{
			JObject player = Owned(req);
			JObject list = TimeSale(player, (int)req.Params["ShopType"]);
			if (DateTime.Parse((string)list["ExpireTime"]).ToUniversalTime() <= DateTime.UtcNow)
				Renew(player, list);
			return list;
		}

		/// <summary>
		/// {ShopType}: the list renewed at once for its reset price (TimeSaleShop table).
		/// </summary>
		private static JToken ResetTimeSale(GameRequest req)
		{
			JObject player = Owned(req);
			JObject list = TimeSale(player, (int)req.Params["ShopType"]);
			Dictionary<string, string> price = Tables.Rows("TimeSaleShop").First(r => r["ShopType"] == (string)list["Name"]);
			Pay(player, price["InstantResetCostType"], int.Parse(price["InstantResetCostValue"]), new JObject());
			Renew(player, list);
			return list;
		}

		/// <summary>
		/// {GSN}: one gift taken, as [the receive-all answer's entry]; a special gift's heroes and
		/// items come in the entry's "Gained" ([heroes, items, cubic energy]).
		/// </summary>
		private static JToken GiftReceive(GameRequest req)
		{
			JObject player = Owned(req);
			JObject gift = Gifts(player).FirstOrDefault(g => (ulong)g["GSN"] == (ulong)req.Params["GSN"]);
			if (gift == null || DateTime.Parse((string)gift["ExpireTime"]).ToUniversalTime() < DateTime.UtcNow)
				throw new GameError((int)MELNERIOError.CODE.GIFT_NOT_RECEIVABLE);
			return new JArray(Receive(player, gift));
		}

		/// <summary>
		/// {GSNs}: each gift still there and not expired taken: [{GSN, ShopID, DeltaGold,
		/// DeltaDiamond, DeltaHNP, AddedAP, MasterOrb, ArenaTicket, EquipTicket, DailyTicket,
		/// InfinityTicket}]; expired ones stay.
		/// </summary>
		private static JToken GiftReceiveAll(GameRequest req)
		{
			JObject player = Owned(req);
			HashSet<ulong> asked = new HashSet<ulong>(req.Params["GSNs"].Select(g => (ulong)g));
			JArray answer = new JArray();
			foreach (JObject gift in Gifts(player).Where(g => asked.Contains((ulong)g["GSN"])).ToList())
			{
				if (DateTime.Parse((string)gift["ExpireTime"]).ToUniversalTime() >= DateTime.UtcNow)
					answer.Add(Receive(player, gift));
			}
			return answer;
		}

		/// <summary>
		/// {CouponToken, CouponCode}: the coupon server's verified coupon gives its Gold and
		/// Diamond once, as UpdateForBuyItem reads it.
		/// </summary>
		private static JToken RewardCoupon(GameRequest req)
		{
			JObject player = Owned(req);
			JObject coupon = req.State.Coupons.Cast<JObject>().FirstOrDefault(c => c["Used"] == null && c["Token"] != null
				&& (string)c["Token"] == (string)req.Params["CouponToken"] && string.Equals((string)c["Code"], (string)req.Params["CouponCode"], StringComparison.OrdinalIgnoreCase));
			if (coupon == null)
				throw new GameError((int)MELNERIOError.CODE.COUPON_NOT_VERIFIED);
			coupon["Used"] = true;
			JObject delta = new JObject();
			AddGoods(player, delta, "DeltaGold", (int?)coupon["Gold"] ?? 0);
			AddGoods(player, delta, "DeltaDiamond", (int?)coupon["Diamond"] ?? 0);
			return new JArray(delta, new JArray(), new JArray());
		}

		/// <summary>
		/// Takes the price in the sale type's goods, or refuses when the player holds too little.
		/// </summary>
		private static void Pay(JObject player, string saleType, int price, JObject delta)
		{
			MELNERIOError.CODE shortOf;
			switch (saleType)
			{
				case "GOLD": shortOf = MELNERIOError.CODE.NOT_ENOUGH_GOLD; break;
				case "DIAMOND": shortOf = MELNERIOError.CODE.NOT_ENOUGH_DIAMOND; break;
				case "HNP": shortOf = MELNERIOError.CODE.NOT_ENOUGH_HNP; break;
				default: return;
			}
			if ((long)player["User"][UserFields[GoodsFields[saleType]]] < price)
				throw new GameError((int)shortOf);
			AddGoods(player, delta, GoodsFields[saleType], -price);
		}

		/// <summary>
		/// What one shop item gives, on buying it: goods into delta, heroes, and the rest as a new
		/// gift in the mailbox.
		/// </summary>
		private static void Give(JObject player, Dictionary<string, string> item, JObject delta, JArray heroes, JArray items, JArray gifts)
		{
			if (GiveGoods(player, item, delta) || GiveHeroesAndItems(player, item, heroes, items))
				return;
			JObject gift = new JObject
			{
				{ "GSN", Gifts(player).Select(g => (ulong)g["GSN"]).DefaultIfEmpty(0UL).Max() + 1 },
				{ "ShopID", int.Parse(item["ShopID"]) }, { "SenderType", 1 /* Gift.ESENDER_TYPE.BUY_SHOP */ }, { "SenderNick", "Shop" },
				{ "MessageType", 0 }, { "Message", item["Name"] }, { "BonusValue", 0 },
				{ "ExpireTime", DateTime.UtcNow.AddDays(7).ToString("o") }, { "Special", !IsTicket(item["ItemID"]) },
			};
			((JArray)player["Gifts"]).Add(gift);
			gifts.Add(gift);
		}

		/// <summary>
		/// A gift taken: its goods and tickets as the receive-all entry, its heroes and items in
		/// "Gained"; the gift leaves the mailbox.
		/// </summary>
		private static JObject Receive(JObject player, JObject gift)
		{
			Dictionary<string, string> item = ShopItem((int)gift["ShopID"]);
			JObject entry = new JObject { { "GSN", gift["GSN"] }, { "ShopID", gift["ShopID"] } };
			JArray heroes = new JArray();
			JArray items = new JArray();
			if (!GiveGoods(player, item, entry) && !GiveHeroesAndItems(player, item, heroes, items))
			{
				string field = new Dictionary<string, string> { { "ARENA_TICKET", "ArenaTicket" }, { "EQUIP_DUNGEON_TICKET", "EquipTicket" },
					{ "DAILY_DUNGEON_TICKET", "DailyTicket" }, { "INFINITY_DUNGEON_TICKET", "InfinityTicket" } }[item["ItemID"]];
				entry[field] = int.Parse(item["CommonValue"]);
			}
			entry["Gained"] = new JArray(heroes, items, new JArray());
			gift.Remove();
			return entry;
		}

		private static bool GiveGoods(JObject player, Dictionary<string, string> item, JObject delta)
		{
			string field;
			if (!GoodsFields.TryGetValue(item["ItemID"], out field))
				return false;
			AddGoods(player, delta, field, int.Parse(item["CommonValue"]));
			return true;
		}

		/// <summary>
		/// A summon gives GaugeValue heroes (the Character table's heroes in turn); an item kind
		/// gives GaugeValue of the item CommonValue.
		/// </summary>
		private static bool GiveHeroesAndItems(JObject player, Dictionary<string, string> item, JArray heroes, JArray items)
		{
			string kind = item["ItemID"];
			int count = int.Parse(item["GaugeValue"]);
			if (kind == "RAND_CUBIC" || kind == "RAND_CUBIC2" || kind == "APPOINTED_CHARACTER")
			{
				JArray chars = (JArray)player["Login"]["Chars"];
				List<string> pool = Tables.Rows("Character").Select(r => r["ID"]).Where(id => int.Parse(id) < 5000).ToList();
				for (int i = 0; i < Math.Max(count, 1); i++)
				{
					ulong csn = chars.Select(c => (ulong)c["CSN"]).DefaultIfEmpty(0UL).Max() + 1;
					JObject hero = new JObject { { "CSN", csn }, { "ID", int.Parse(pool[(int)(csn % (ulong)pool.Count)]) }, { "Lv", 1 }, { "EXP", 0 }, { "GeniiID", 100 }, { "ReinforceLv", 0 } };
					chars.Add(hero);
					heroes.Add(hero);
				}
				return true;
			}
			int type = Array.IndexOf(new[] { "", "EQUIPMENT", "ENCHANT_SCROLL", "ENCHANT_STONE", "EQUIP_RECIPE" }, kind);
			if (type < 1)
				return false;
			JArray inven = (JArray)player["Data"]["ITEM_INVEN"];
			ulong isn = type == 1 /* Item.ETYPE.EQUIPMENT */ ? inven.Select(i => (ulong)i["ISN"]).Max() + 1 : 0;
			JObject gained = new JObject { { "ISN", isn }, { "Type", type }, { "ID", int.Parse(item["CommonValue"]) }, { "Cnt", count },
				{ "ReinforceLv", 0 }, { "EnchantID", -1 }, { "OwnerCSN", 0 } };
			JObject held = inven.Cast<JObject>().FirstOrDefault(i => isn == 0 && (int)i["Type"] == type && (string)i["ID"] == item["CommonValue"]);
			if (held != null)
				held["Cnt"] = (int)held["Cnt"] + count;
			else
				inven.Add(gained.DeepClone());
			items.Add(gained);
			return true;
		}

		private static void AddGoods(JObject player, JObject delta, string field, long amount)
		{
			string user = UserFields[field];
			player["User"][user] = (long)player["User"][user] + amount;
			delta[field] = ((long?)delta[field] ?? 0) + amount;
		}

		private static bool IsTicket(string kind)
		{
			return kind.EndsWith("_TICKET");
		}

		/// <summary>
		/// The item itself, or each item of a package (ShopPackage table).
		/// </summary>
		private static List<Dictionary<string, string>> Package(Dictionary<string, string> item)
		{
			if (item["IsPackage"] != "true")
				return new List<Dictionary<string, string>> { item };
			return Tables.Rows("ShopPackage").First(r => r["ShopID"] == item["ShopID"])["ShopInfoID"].Split('|').Select(id => ShopItem(int.Parse(id))).ToList();
		}

		private static Dictionary<string, string> ShopItem(int shopID)
		{
			Dictionary<string, string> item = Tables.Rows("Shop").FirstOrDefault(r => r["ShopID"] == shopID.ToString());
			if (item == null)
				throw new GameError((int)MELNERIOError.CODE.ITEM_NOT_ON_SALE);
			return item;
		}

		private static IEnumerable<JObject> Gifts(JObject player)
		{
			return (player["Gifts"] ?? (player["Gifts"] = new JArray())).Cast<JObject>();
		}

		/// <summary>
		/// The player's list of a time-sale shop (seeded in TimeSaleShops: ShopType, Name, Goods,
		/// Count, Hours), made on first asking.
		/// </summary>
		private static JObject TimeSale(JObject player, int shopType)
		{
			JObject shop = player["TimeSaleShops"].Cast<JObject>().FirstOrDefault(s => (int)s["ShopType"] == shopType);
			if (shop == null)
				throw new GameError((int)MELNERIOError.CODE.ITEM_NOT_ON_SALE);
			if (shop["List"] == null)
			{
				shop["List"] = new JObject { { "Name", shop["Name"] }, { "Offset", 0 } };
				Renew(player, (JObject)shop["List"]);
			}
			return (JObject)shop["List"];
		}

		/// <summary>
		/// The next Count goods of the shop's pool, all on sale, until Hours from now.
		/// </summary>
		private static void Renew(JObject player, JObject list)
		{
			JObject shop = player["TimeSaleShops"].Cast<JObject>().First(s => (string)s["Name"] == (string)list["Name"]);
			List<int> goods = shop["Goods"].Select(g => (int)g).ToList();
			int offset = (int)list["Offset"];
			list["ItemList"] = new JArray(Enumerable.Range(offset, (int)shop["Count"]).Select(i => new JObject { { "ID", goods[i % goods.Count] }, { "Sale", true } }));
			list["Offset"] = (offset + (int)shop["Count"]) % goods.Count;
			list["ExpireTime"] = DateTime.UtcNow.AddHours((double)shop["Hours"]).ToString("o");
		}

		private static JObject TimeSaleEntry(JObject player, int shopType, int shopID)
		{
			JObject shop = player["TimeSaleShops"]?.Cast<JObject>().FirstOrDefault(s => (int)s["ShopType"] == shopType);
			return shop?["List"]?["ItemList"]?.Cast<JObject>().FirstOrDefault(e => (int)e["ID"] == shopID);
		}

		private static bool IsTimeSaleGoods(JObject player, string shopID)
		{
			return player["TimeSaleShops"]?.Any(s => s["Goods"].Any(g => (string)g == shopID)) ?? false;
		}
	}
}
