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
		/// The goods types (TableCode.GoodsType) as the shop names them (Pay's sale types).
		/// </summary>
		private static readonly Dictionary<int, string> GoodsTypeSaleTypes = new Dictionary<int, string>
		{
			{ TableCode.GoodsType.kGoodsPremium, "DIAMOND" },
			{ TableCode.GoodsType.kGoodsHonor, "HNP" },
			{ TableCode.GoodsType.kGoodsGold, "GOLD" },
		};

		/// <summary>
		/// Takes cost of the goods type (TableCode.GoodsType), or refuses when the player holds
		/// less; type 0 costs nothing.
		/// </summary>
		private static void SpendGoods(JObject player, int goodsType, int cost)
		{
			if (goodsType == 0)
				return;
			string saleType;
			if (!GoodsTypeSaleTypes.TryGetValue(goodsType, out saleType))
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			Pay(player, saleType, cost, new JObject());
		}

		private static JArray NormalDecks(JObject player)
		{
			return (JArray)player["Login"]["Decks"]["Normal"]["Decks"];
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
			Dictionary<string, string> master = Tables.Rows("Master").FirstOrDefault(row => row["MasterId"] == req.Params["MasterId"].ToString());
			JArray masters = (JArray)player["Login"]["Masters"];
			if (master == null || deckIdx < 0 || deckIdx >= NormalDecks(player).Count
				|| masters.Any(m => (string)m["MasterId"] == master["MasterId"] || (int)m["Slot"] == deckIdx))
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);

			int saleType = int.Parse(master["MasterSaleType"]);
			int cost = int.Parse(master["MasterSaleValue"]);
			SpendGoods(player, saleType, cost);
			JObject masterData = new JObject
			{
				{ "MasterId", int.Parse(master["MasterId"]) },
				{ "Slot", deckIdx },
				{ "AbilityIds", new JArray(new[] { "MasterAbilityIndex1", "MasterAbilityIndex2", "MasterAbilityIndex3" }.Select(c => int.Parse(master[c]))) },
			};
			masters.Add(masterData);
			return new JObject { { "SaleType", saleType }, { "Cost", cost }, { "MasterData", masterData } };
		}
	
		/// <summary>The grades as the tables number them (Character's, Equipment's and HeroTranscendence's Grade).</summary>
		private static readonly string[] Grades = { "C", "B", "A", "S", "SS", "L", "LPLUS", "SSPLUS" };

		private static JArray Chars(JObject player)
		{
			return (JArray)player["Login"]["Chars"];
		}

		/// <summary>The player's hero of this CSN; refused when there is none.</summary>
		private static JObject OwnedChar(JObject player, ulong csn)
		{
			JObject hero = (JObject)Chars(player).FirstOrDefault(c => (ulong)c["CSN"] == csn);
			if (hero == null)
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			return hero;
		}

		private static bool InAnyDeck(JObject player, ulong csn)
		{
			return ((JObject)player["Login"]["Decks"]).Properties()
				.Any(set => set.Value["Decks"].Any(deck => deck.Any(slot => (ulong)slot == csn)));
		}

		/// <summary>
		/// The heroes spent on target: each the player's own, not the target, not the face hero
		/// and in no deck (else the whole request is refused, nothing spent); then pay, when
		/// given, takes the price (or refuses). They are gone, and what they wore is free.
		/// </summary>
		private static JArray SpendHeroes(JObject player, ulong target, IEnumerable<ulong> csns, System.Action pay = null)
		{
			List<JObject> heroes = csns.Select(csn => OwnedChar(player, csn)).ToList();
			if (heroes.Count == 0 || heroes.Any(h => (ulong)h["CSN"] == target || (ulong)h["CSN"] == (ulong)player["User"]["FaceCSN"]
				|| InAnyDeck(player, (ulong)h["CSN"])) || heroes.Distinct().Count() != heroes.Count)
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			if (pay != null)
				pay();
			foreach (JObject hero in heroes)
			{
				ulong csn = (ulong)hero["CSN"];
				hero.Remove();
				foreach (JToken item in player["Data"]["ITEM_INVEN"].Where(i => (ulong)i["OwnerCSN"] == csn))
					item["OwnerCSN"] = 0;
				player["Data"]["CHAR_EQUIP"].Where(e => (ulong)e["CSN"] == csn).ToList().ForEach(e => e.Remove());
			}
			return new JArray(heroes.Select(h => h["CSN"]));
		}

		/// <summary>
		/// {Target, Recipe}: the target's reinforce level one up (up to the Reinforce table's
		/// last), the recipe hero spent; the answer is {Target: the hero, Recipe: [its CSN]}.
		/// </summary>
		private static JToken CharReinforce(GameRequest req)
		{
			JObject player = Owned(req);
			JObject hero = OwnedChar(player, (ulong)req.Params["Target"]);
			int maxLevel = Tables.Rows("Reinforce").Max(row => int.Parse(row["Level"]));
			if ((int)(hero["ReinforceLv"] ?? 0) >= maxLevel)
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			JArray recipe = SpendHeroes(player, (ulong)hero["CSN"], new[] { (ulong)req.Params["Recipe"] });
			hero["ReinforceLv"] = (int)(hero["ReinforceLv"] ?? 0) + 1;
			return new JObject { { "Target", hero }, { "Recipe", recipe } };
		}

		/// <summary>
		/// {Target, Recipe}: the target takes another sub class of the Genii table by chance, the
		/// recipe hero spent; the answer is {Target: the hero, Recipe: [its CSN]}.
		/// </summary>
		private static JToken CharRebirth(GameRequest req)
		{
			JObject player = Owned(req);
			JObject hero = OwnedChar(player, (ulong)req.Params["Target"]);
			List<int> others = Tables.Rows("Genii").Select(row => int.Parse(row["ID"])).Where(id => id != (int)hero["GeniiID"]).ToList();
			JArray recipe = SpendHeroes(player, (ulong)hero["CSN"], new[] { (ulong)req.Params["Recipe"] });
			hero["GeniiID"] = others[Dice.Next(others.Count)];
			return new JObject { { "Target", hero }, { "Recipe", recipe } };
		}

		/// <summary>{FaceCSN}: that hero of the player's is the face hero; the answer is {FaceCSN}.</summary>
		private static JToken FaceCharUpdate(GameRequest req)
		{
			JObject player = Owned(req);
			JObject hero = OwnedChar(player, (ulong)req.Params["FaceCSN"]);
			req.State.User["FaceCSN"] = hero["CSN"];
			return new JObject { { "FaceCSN", hero["CSN"] } };
		}

		/// <summary>
		/// {Target, Recipe: [CSN]}: by the HeroTranscendence row of the target's grade and level,
		/// a target at its max level spends RecipeHeroQty heroes of its own id and the row's price,
		/// and rises a level; the answer is {Target, Transcendence, Recipe, CostType, CostValue}.
		/// </summary>
		private static JToken CharTranscendence(GameRequest req)
		{
			JObject player = Owned(req);
			JObject hero = OwnedChar(player, (ulong)req.Params["Target"]);
			Dictionary<string, string> character = Tables.Rows("Character").First(row => row["ID"] == hero["ID"].ToString());
			int grade = System.Array.IndexOf(Grades, character["Grade"]);
			int level = (int)(hero["Transcendence"] ?? 0);
			Dictionary<string, string> row = Tables.Rows("HeroTranscendence").FirstOrDefault(r => int.Parse(r["Grade"]) == grade && int.Parse(r["Level"]) == level);
			List<ulong> recipe = ((JArray)req.Params["Recipe"]).Select(csn => (ulong)csn).ToList();
			if (row == null || row["TranscendencePossible"] != "1" || (int)hero["Lv"] < 30 + int.Parse(row["ExpansionLevel"])
				|| recipe.Count != int.Parse(row["RecipeHeroQty"]) || recipe.Any(csn => (int)OwnedChar(player, csn)["ID"] != (int)hero["ID"]))
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			int costType = int.Parse(row["CostType"]);
			int costValue = int.Parse(row["CostValue"]);
			JArray spent = SpendHeroes(player, (ulong)hero["CSN"], recipe, () => SpendGoods(player, costType, costValue));
			hero["Transcendence"] = level + 1;
			return new JObject { { "Target", hero["CSN"] }, { "Transcendence", level + 1 }, { "Recipe", spent }, { "CostType", costType }, { "CostValue", costValue } };
		}
	
		/// <summary>
		/// {CubicID, Count (1 when left out)}: that many cubics of the kind spent, a hero drawn for
		/// each among the heroes whose grade shows as many stars (HeroGrade) as the cubic's id
		/// announces (CubicEnergy), and announced on the chat; the answer is {CubicID, Cnt (what is
		/// left), Chars: [heroes]}.
		/// </summary>
		private static JToken CubicUse(GameRequest req)
		{
			JObject player = Owned(req);
			int cubicID = (int)req.Params["CubicID"];
			int count = (int?)req.Params["Count"] ?? 1;
			JObject cubic = (JObject)player["Login"]["CubicEnergy"].FirstOrDefault(c => (int)c["CubicID"] == cubicID);
			if (count < 1 || cubic == null || (int)cubic["Cnt"] < count)
				throw new GameError((int)MELNERIOError.CODE.NOT_ENOUGH_CUBIC_ENERGY);
			string stars = cubicID.ToString();
			List<Dictionary<string, string>> pool = Tables.Rows("Character").Where(row => int.Parse(row["ID"]) < 5000
				&& Tables.Rows("HeroGrade").Any(grade => grade["Grade"] == row["Grade"] && grade["StarCount"] == stars)).ToList();
			if (pool.Count == 0 || !Tables.Rows("CubicEnergy").Any(row => row["ID"] == stars))
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);

			cubic["Cnt"] = (int)cubic["Cnt"] - count;
			JArray drawn = new JArray();
			for (int i = 0; i < count; i++)
			{
				Dictionary<string, string> row = pool[Dice.Next(pool.Count)];
				JObject hero = new JObject
				{
					{ "CSN", Chars(player).Select(c => (ulong)c["CSN"]).DefaultIfEmpty(0UL).Max() + 1 },
					{ "ID", int.Parse(row["ID"]) }, { "Lv", 1 }, { "EXP", 0 }, { "GeniiID", int.Parse(row["Genii"]) }, { "ReinforceLv", 0 },
				};
				Chars(player).Add(hero);
				drawn.Add(hero);
				req.State.Chat.SendSystem(req.State.User, ChatServer.Hero, ChatServer.CubicUse, cubicID, (int)hero["ID"]);
			}
			return new JObject { { "CubicID", cubicID }, { "Cnt", cubic["Cnt"] }, { "Chars", drawn } };
		}

		/// <summary>
		/// The summon result closed; the stand-in keeps no summon waiting to be bought again, so
		/// the answer is empty.
		/// </summary>
		private static JToken BuyCharReset(GameRequest req)
		{
			Owned(req);
			return new JObject();
		}
	
		/// <summary>
		/// The pieces of these heroes (CHAR_PIECE) cleared for the gold their grades cost
		/// (HeroGrade's Cost); refused, nothing spent, when a hero holds none or the gold is short.
		/// The answer's first entry is {DeltaGold}.
		/// </summary>
		private static JObject ResetPieces(JObject player, List<int> heroIDs)
		{
			JObject pieces = (JObject)player["Data"]["CHAR_PIECE"];
			if (heroIDs.Count == 0 || heroIDs.Any(id => (int)(pieces[id.ToString()] ?? 0) <= 0))
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			int cost = heroIDs.Sum(id => int.Parse(Tables.Rows("HeroGrade").First(grade =>
				grade["Grade"] == Tables.Rows("Character").First(row => row["ID"] == id.ToString())["Grade"])["Cost"]));
			SpendGoods(player, TableCode.GoodsType.kGoodsGold, cost);
			heroIDs.ForEach(id => pieces[id.ToString()] = 0);
			return new JObject { { "DeltaGold", -cost } };
		}

		/// <summary>{CharID}: that hero's pieces unlocked; the answer is [{DeltaGold}, {ID}, [achievement points]].</summary>
		private static JToken ResetCharPiece(GameRequest req)
		{
			int id = (int)req.Params["CharID"];
			return new JArray(ResetPieces(Owned(req), new List<int> { id }), new JObject { { "ID", id } }, new JArray());
		}

		/// <summary>
		/// The pieces of every hero that holds some unlocked; the answer is [{DeltaGold}, [hero
		/// id], [achievement points]].
		/// </summary>
		private static JToken ResetAllCharPieces(GameRequest req)
		{
			JObject player = Owned(req);
			List<int> ids = ((JObject)player["Data"]["CHAR_PIECE"]).Properties().Where(p => (int)p.Value > 0).Select(p => int.Parse(p.Name)).ToList();
			return new JArray(ResetPieces(player, ids), new JArray(ids), new JArray());
		}
	}
}
