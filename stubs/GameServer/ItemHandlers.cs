// Stand-in for the game's servers: the player's items and equipment (selling, wearing, managing, crafting).
using System;
using System.Collections.Generic;
using System.Linq;
using MELNERIO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// The items are the player's ITEM_INVEN list ({ISN, Type, ID, Cnt, ReinforceLv, EnchantID,
	/// OwnerCSN}: equipment one a piece with its ISN, other items a stack with ISN 0) and CHAR_EQUIP
	/// (each hero's ISN by part); prices, costs and recipes come from the client's tables.
	/// </summary>
	public static partial class GameHandlers
	{
		private const int EQUIPMENT = 1;
		private const int EQUIP_RECIPE = 4;
		private static readonly string[] ItemTables = { null, "Equipment", "EnchantScroll", "EnchantStone", "EquipRecipe" };
		private static readonly string[] EquipParts = { "WEAPON", "ARMOR", "HELMET", "ACCESSORY" };

		/// <summary>
		/// {ISN}: {ISN, DeltaGold}; {ISNs: [...]}: one of those a piece. The equipment goes (off
		/// its hero) for its table price.
		/// </summary>
		private static JToken SellEquipment(GameRequest req)
		{
			JArray isns = (JArray)req.Params["ISNs"] ?? new JArray(req.Params["ISN"]);
			List<JObject> sold = isns.Select(isn => Equipment(req, (ulong)isn)).ToList();
			JArray answers = new JArray();
			foreach (JObject equip in sold)
			{
				int price = Price(EQUIPMENT, (int)equip["ID"]);
				RemoveEquipment(req, equip);
				req.State.User["Gold"] = (long)req.State.User["Gold"] + price;
				answers.Add(new JObject { { "ISN", equip["ISN"] }, { "DeltaGold", price } });
			}
			return req.Params["ISNs"] != null ? answers : answers[0];
		}

		/// <summary>
		/// {Type, ID, Cnt}: [{Type, ID, Cnt, DeltaGold}, [achievement points]]; {Items: [[Type, ID,
		/// Cnt], ...]}: one of those a stack. The count goes from the stack for its table price each.
		/// </summary>
		private static JToken SellItem(GameRequest req)
		{
			JArray items = (JArray)req.Params["Items"] ?? new JArray { new JArray(req.Params["Type"], req.Params["ID"], req.Params["Cnt"]) };
			foreach (JArray item in items)
				Stack(req, (int)item[0], (int)item[1], (int)item[2], MELNERIOError.CODE.INVALID_EQUIP_RECIPE);
			JArray answers = new JArray();
			foreach (JArray item in items)
			{
				int type = (int)item[0], id = (int)item[1], count = (int)item[2];
				int gold = Price(type, id) * count;
				TakeStack(req, type, id, count);
				req.State.User["Gold"] = (long)req.State.User["Gold"] + gold;
				answers.Add(new JArray(new JObject { { "Type", type }, { "ID", id }, { "Cnt", count }, { "DeltaGold", gold } }, new JArray()));
			}
			return req.Params["Items"] != null ? answers : answers[0];
		}

		/// <summary>
		/// {CSN, Part, ISN}: the hero wears ISN in that part (taken off whoever wore it), or nothing
		/// for ISN 0; the answer is the request.
		/// </summary>
		private static JToken CharEquipUpdate(GameRequest req)
		{
			ulong csn = (ulong)req.Params["CSN"];
			int part = (int)req.Params["Part"];
			ulong isn = (ulong)req.Params["ISN"];
			JObject equip = isn == 0 ? null : Equipment(req, isn);
			if (equip != null && Row("Equipment", (int)equip["ID"])["Part"] != EquipParts[part])
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			if (equip != null)
				Unequip(req, equip);
			JArray worn = HeroEquip(req, csn);
			JObject old = (ulong)worn[part] == 0 ? null : Equipment(req, (ulong)worn[part]);
			if (old != null)
				old["OwnerCSN"] = 0;
			worn[part] = isn;
			if (equip != null)
				equip["OwnerCSN"] = csn;
			return new JObject { { "CSN", csn }, { "Part", part }, { "ISN", isn } };
		}

		/// <summary>
		/// {EquipID, RecipeIndex, BuyCount}: {DeltaDiamond, ID, Cnt}, crafting materials of the
		/// equipment's recipe bought at EquipRecipe's diamond price; ore (Type 1) is not sold.
		/// </summary>
		private static JToken BuyEquipRecipe(GameRequest req)
		{
			int id = Ints(Row("Equipment", (int)req.Params["EquipID"])["EquipRecipeID"])[(int)req.Params["RecipeIndex"]];
			int count = (int)req.Params["BuyCount"];
			Dictionary<string, string> recipe = Row("EquipRecipe", id);
			int price = int.Parse(recipe["Diamond"]) * count;
			if (recipe["Type"] == "1" || count <= 0)
				throw new GameError((int)MELNERIOError.CODE.INVALID_EQUIP_RECIPE);
			if ((int)req.State.User["Diamond"] < price)
				throw new GameError((int)MELNERIOError.CODE.NOT_ENOUGH_DIAMOND);
			req.State.User["Diamond"] = (int)req.State.User["Diamond"] - price;
			AddStack(req, EQUIP_RECIPE, id, count);
			return new JObject { { "DeltaDiamond", -price }, { "ID", id }, { "Cnt", count } };
		}

		/// <summary>
		/// {ISN}: one reinforce level more, for EquipReinforce's gold (the grade's row of the new
		/// level); refused past the grade's last level or without the gold.
		/// </summary>
		private static JToken ReinforceEquipment(GameRequest req)
		{
			JObject equip = Equipment(req, (ulong)req.Params["ISN"]);
			string grade = Row("Equipment", (int)equip["ID"])["Grade"];
			int level = (int)equip["ReinforceLv"] + 1;
			List<Dictionary<string, string>> rows = Tables.Rows("EquipReinforce").Where(r => r["Grade"] == grade).OrderBy(r => int.Parse(r["Level"])).ToList();
			if (rows.Count == 0 || int.Parse(rows.Last()["Level"]) < level)
				throw new GameError((int)MELNERIOError.CODE.INVALID_EQUIP_RECIPE);
			int gold = int.Parse(rows.Last(r => int.Parse(r["Level"]) <= level)["Gold"]);
			if ((long)req.State.User["Gold"] < gold)
				throw new GameError((int)MELNERIOError.CODE.NOT_ENOUGH_GOLD);
			req.State.User["Gold"] = (long)req.State.User["Gold"] - gold;
			equip["ReinforceLv"] = level;
			return Managed(-gold, new JArray(), new JArray(), equip, new JArray());
		}

		/// <summary>
		/// {ISN, ScrollID}: the enchant that EquipEnchant gives for the scroll, for the scroll and
		/// the enchant's stones; refused without them.
		/// </summary>
		private static JToken EnchantEquipment(GameRequest req)
		{
			JObject equip = Equipment(req, (ulong)req.Params["ISN"]);
			int scrollID = (int)req.Params["ScrollID"];
			Dictionary<string, string> enchant = Tables.Rows("EquipEnchant").FirstOrDefault(r => r["ScrollID"] == scrollID.ToString());
			if (enchant == null)
				throw new GameError((int)MELNERIOError.CODE.INVALID_EQUIP_RECIPE);
			JArray spent = new JArray(Spent(2, scrollID, 1), Spent(3, int.Parse(enchant["StoneID"]), int.Parse(enchant["StoneCnt"])));
			foreach (JObject item in spent)
				Stack(req, (int)item["Type"], (int)item["ID"], (int)item["Cnt"], MELNERIOError.CODE.INVALID_EQUIP_RECIPE);
			foreach (JObject item in spent)
				TakeStack(req, (int)item["Type"], (int)item["ID"], (int)item["Cnt"]);
			equip["EnchantID"] = int.Parse(enchant["ID"]);
			return Managed(0, spent, new JArray(), equip, new JArray());
		}

		/// <summary>
		/// {ISN}: the equipment goes (off its hero) and gives back half (rounded up) of each
		/// crafting material of its recipe.
		/// </summary>
		private static JToken BreakEquipment(GameRequest req)
		{
			JObject equip = Equipment(req, (ulong)req.Params["ISN"]);
			Dictionary<string, string> row = Row("Equipment", (int)equip["ID"]);
			int[] ids = Ints(row["EquipRecipeID"]), counts = Ints(row["RecipeQuantity"]);
			JArray gained = new JArray();
			for (int i = 0; i < ids.Length; i++)
			{
				if (i != int.Parse(row["CreateRecipeEquipIndex"]) && ids[i] != -1)
					gained.Add(AddStack(req, EQUIP_RECIPE, ids[i], (counts[i] + 1) / 2));
			}
			RemoveEquipment(req, equip);
			return Managed(0, new JArray(), new JArray(equip["ISN"]), null, gained);
		}

		/// <summary>
		/// {EquipID, ISN}: new equipment from its recipe: the crafting materials, and the base
		/// equipment (ISN, of the recipe's id and reinforced to +10) where the recipe has one;
		/// refused when one is missing. What is made is announced on the chat.
		/// </summary>
		private static JToken CraftEquipment(GameRequest req)
		{
			int equipID = (int)req.Params["EquipID"];
			Dictionary<string, string> row = Row("Equipment", equipID);
			int[] ids = Ints(row["EquipRecipeID"]), counts = Ints(row["RecipeQuantity"]);
			int baseIndex = int.Parse(row["CreateRecipeEquipIndex"]);
			JObject baseEquip = null;
			JArray spent = new JArray();
			for (int i = 0; i < ids.Length; i++)
			{
				if (i == baseIndex && ids[i] != -1)
				{
					baseEquip = Inven(req).OfType<JObject>().FirstOrDefault(e => (int)e["Type"] == EQUIPMENT && (ulong)e["ISN"] == (ulong)req.Params["ISN"]);
					if (baseEquip == null || (int)baseEquip["ID"] != ids[i] || (int)baseEquip["ReinforceLv"] < 10)
						throw new GameError((int)MELNERIOError.CODE.INVALID_EQUIP_RECIPE);
				}
				else if (ids[i] != -1)
				{
					spent.Add(Spent(EQUIP_RECIPE, ids[i], counts[i]));
					Stack(req, EQUIP_RECIPE, ids[i], counts[i], MELNERIOError.CODE.INVALID_EQUIP_RECIPE);
				}
			}
			foreach (JObject item in spent)
				TakeStack(req, EQUIP_RECIPE, (int)item["ID"], (int)item["Cnt"]);
			ulong isn = Inven(req).Max(e => (ulong)e["ISN"]) + 1;
			JArray removed = new JArray();
			if (baseEquip != null)
			{
				RemoveEquipment(req, baseEquip);
				removed.Add(baseEquip["ISN"]);
			}
			JObject made = new JObject { { "ISN", isn }, { "Type", EQUIPMENT }, { "ID", equipID }, { "Cnt", 1 }, { "ReinforceLv", 0 }, { "EnchantID", -1 }, { "OwnerCSN", 0 } };
			Inven(req).Add(made);
			req.State.Chat.SendSystem(req.State.User, ChatServer.Equipment, ChatServer.EquipCreate, Array.IndexOf(Grades, row["Grade"]), equipID);
			return Managed(0, spent, removed, null, new JArray(made));
		}

		/// <summary>
		/// What managing equipment did: {DeltaGold, Spent, Removed, Changed, Items}.
		/// </summary>
		private static JObject Managed(int deltaGold, JArray spent, JArray removed, JObject changed, JArray items)
		{
			return new JObject { { "DeltaGold", deltaGold }, { "Spent", spent }, { "Removed", removed }, { "Changed", changed }, { "Items", items } };
		}

		private static JObject Spent(int type, int id, int count)
		{
			return new JObject { { "Type", type }, { "ID", id }, { "Cnt", count } };
		}

		private static JArray Inven(GameRequest req)
		{
			return (JArray)Owned(req)["Data"]["ITEM_INVEN"];
		}

		private static JObject Equipment(GameRequest req, ulong isn)
		{
			JObject equip = Inven(req).OfType<JObject>().FirstOrDefault(e => (int)e["Type"] == EQUIPMENT && (ulong)e["ISN"] == isn);
			if (equip == null)
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			return equip;
		}

		/// <summary>
		/// The stack of that type and id, refused with code when it holds fewer than count.
		/// </summary>
		private static JObject Stack(GameRequest req, int type, int id, int count, MELNERIOError.CODE code)
		{
			JObject stack = Inven(req).OfType<JObject>().FirstOrDefault(e => (int)e["Type"] == type && (int)e["ID"] == id);
			if (stack == null || (int)stack["Cnt"] < count || count <= 0)
				throw new GameError((int)code);
			return stack;
		}

		private static void TakeStack(GameRequest req, int type, int id, int count)
		{
			JObject stack = Stack(req, type, id, count, MELNERIOError.CODE.UNHANDLED);
			stack["Cnt"] = (int)stack["Cnt"] - count;
			if ((int)stack["Cnt"] == 0)
				stack.Remove();
		}

		/// <summary>
		/// Adds to the stack (made when there is none); the answer is what was added.
		/// </summary>
		private static JObject AddStack(GameRequest req, int type, int id, int count)
		{
			JObject stack = Inven(req).OfType<JObject>().FirstOrDefault(e => (int)e["Type"] == type && (int)e["ID"] == id);
			if (stack == null)
				Inven(req).Add(new JObject { { "ISN", 0 }, { "Type", type }, { "ID", id }, { "Cnt", count }, { "ReinforceLv", 0 }, { "EnchantID", -1 }, { "OwnerCSN", 0 } });
			else
				stack["Cnt"] = (int)stack["Cnt"] + count;
			return new JObject { { "ISN", 0 }, { "Type", type }, { "ID", id }, { "Cnt", count } };
		}

		private static void RemoveEquipment(GameRequest req, JObject equip)
		{
			Unequip(req, equip);
			equip.Remove();
		}

		/// <summary>
		/// Takes the equipment off the hero that wears it.
		/// </summary>
		private static void Unequip(GameRequest req, JObject equip)
		{
			ulong owner = (ulong)equip["OwnerCSN"];
			if (owner != 0)
			{
				JArray worn = HeroEquip(req, owner);
				for (int i = 0; i < worn.Count; i++)
				{
					if ((ulong)worn[i] == (ulong)equip["ISN"])
						worn[i] = 0;
				}
			}
			equip["OwnerCSN"] = 0;
		}

		/// <summary>
		/// The hero's ISN by part in CHAR_EQUIP (made when the hero wears nothing yet).
		/// </summary>
		private static JArray HeroEquip(GameRequest req, ulong csn)
		{
			JArray heroes = (JArray)Owned(req)["Data"]["CHAR_EQUIP"];
			JObject hero = heroes.OfType<JObject>().FirstOrDefault(h => (ulong)h["CSN"] == csn);
			if (hero == null)
			{
				hero = new JObject { { "CSN", csn }, { "Equip", new JArray(0, 0, 0, 0) } };
				heroes.Add(hero);
			}
			return (JArray)hero["Equip"];
		}

		private static int Price(int type, int id)
		{
			return int.Parse(Row(ItemTables[type], id)["Price"]);
		}

		private static int[] Ints(string cell)
		{
			return cell.Split('|').Select(int.Parse).ToArray();
		}

		private static Dictionary<string, string> Row(string table, int id)
		{
			Dictionary<string, string> row = Tables.Rows(table).FirstOrDefault(r => r["ID"] == id.ToString());
			if (row == null)
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			return row;
		}
	}
}
