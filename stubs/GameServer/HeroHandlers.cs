// Stand-in for the game's servers: the heroes' requests (decks, masters, hero actions, summons).
using System.Collections.Generic;
using System.Linq;
using MELNERIO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	public static partial class GameHandlers
	{
		/// <summary>
		/// The goods types (TableCode.GoodsType) and the account field that holds each.
		/// </summary>
		private static readonly Dictionary<int, string> GoodsFields = new Dictionary<int, string>
		{
			{ TableCode.GoodsType.kGoodsPremium, "Diamond" },
			{ TableCode.GoodsType.kGoodsHonor, "HNP" },
			{ TableCode.GoodsType.kGoodsGold, "Gold" },
		};

		/// <summary>
		/// Takes cost of the goods type from the account; refused (the account untouched) when it
		/// holds less. Type 0 costs nothing.
		/// </summary>
		private static void SpendGoods(JObject user, int goodsType, long cost)
		{
			if (goodsType == 0 || cost == 0)
				return;
			string field;
			if (!GoodsFields.TryGetValue(goodsType, out field))
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			if ((long)user[field] < cost)
			{
				MELNERIOError.CODE code = goodsType == TableCode.GoodsType.kGoodsGold ? MELNERIOError.CODE.NOT_ENOUGH_GOLD
					: goodsType == TableCode.GoodsType.kGoodsHonor ? MELNERIOError.CODE.NOT_ENOUGH_HNP : MELNERIOError.CODE.UNHANDLED;
				throw new GameError((int)code);
			}
			user[field] = (long)user[field] - cost;
		}

		private static JArray NormalDecks(JObject player)
		{
			return (JArray)player["Login"]["Decks"]["Normal"]["Decks"];
		}

		/// <summary>
		/// {DeckIdx}: that normal deck is the one chosen for battle; the answer is {DeckIdx}.
		/// </summary>
		private static JToken CharDeckUpdate(GameRequest req)
		{
			JObject player = Owned(req);
			int deckIdx = (int)req.Params["DeckIdx"];
			if (deckIdx < 0 || deckIdx >= NormalDecks(player).Count)
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			player["Login"]["Decks"]["Normal"]["SelIdx"] = deckIdx;
			return new JObject { { "DeckIdx", deckIdx } };
		}

		/// <summary>
		/// {DeckIdx, MasterId}: the master (Master table) leads that deck for its price; the answer
		/// is {SaleType, Cost, MasterData: {MasterId, Slot, AbilityIds}}. Refused for a master
		/// owned already, a deck the player has not, or a price the player can't pay.
		/// </summary>
		private static JToken UnlockMaster(GameRequest req)
		{
			JObject player = Owned(req);
			int deckIdx = (int)req.Params["DeckIdx"];
			Dictionary<string, string> master = Tables.Find("Master", "MasterId", (int)req.Params["MasterId"]);
			JArray masters = (JArray)player["Login"]["Masters"];
			if (master == null || deckIdx < 0 || deckIdx >= NormalDecks(player).Count
				|| masters.Any(m => (string)m["MasterId"] == master["MasterId"] || (int)m["Slot"] == deckIdx))
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);

			int saleType = int.Parse(master["MasterSaleType"]);
			int cost = int.Parse(master["MasterSaleValue"]);
			SpendGoods(req.State.User, saleType, cost);
			JObject masterData = new JObject
			{
				{ "MasterId", int.Parse(master["MasterId"]) },
				{ "Slot", deckIdx },
				{ "AbilityIds", new JArray(new[] { "MasterAbilityIndex1", "MasterAbilityIndex2", "MasterAbilityIndex3" }.Select(c => int.Parse(master[c]))) },
			};
			masters.Add(masterData);
			return new JObject { { "SaleType", saleType }, { "Cost", cost }, { "MasterData", masterData } };
		}
	}
}
