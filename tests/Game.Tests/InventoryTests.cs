/*
 * Tests the inventory reached from the lobby's main screen: the order and filtering of the item
 * list, the chosen item's info, and selling one piece, part of a stack or several items at once.
 * OpenInventory and ServerItems are also used by the forge tests, and OpenInventory can add items
 * to TestServer's player data before sign-in. ShownRows reads the grid directly to report the
 * visible rows in order. Each sale is checked in the client's SelfInfo, in TestServer's stored
 * gold and items, and in the list; the player starts with 15000 gold, as each sale's total shows.
 */
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The inventory from the lobby's main screen: its list (sorted and filtered by
	/// UIDynamicDragPanel), the chosen item's info, and selling one item or several.
	/// </summary>
	public class InventoryTests
	{
		/// <summary>
		/// Full paths under the inventory view, used by tree and click commands here and in other
		/// tests.
		/// </summary>
		public const string List = "UIParentTrans/InventoryView/PopupItemInven/ItemInvenList";
		public const string Info = "UIParentTrans/InventoryView/PopupItemInven/InventoryItemInfo";
		public const string Bottom = "UIParentTrans/InventoryView/PopupItemInven/Bottom";

		/// <summary>
		/// Signed in as the seeded player, with what addItems adds to its seeded items, in the
		/// inventory.
		/// </summary>
		public static void OpenInventory(Action<JArray> addItems = null)
		{
			TestServer.BootClient();
			// addItems gets the server's item array after BootClient and before the guest sign-in,
			// so the client loads the added items with the login data.
			if (addItems != null)
				addItems(ServerItems());
			Commands.Run("wait 1");
			Commands.Run("click UIParentTrans/LoginMenu/GuestLogin");
			Commands.Run("wait 1");
			Commands.Run("click 06_Screens/InventoryView");
		}

		/// <summary>
		/// The server's state of the player's items.
		/// </summary>
		public static JArray ServerItems()
		{
			// The live array, so changes made to it reach what the server sends.
			return (JArray)TestServer.Server.State.Player["Data"]["ITEM_INVEN"];
		}

		public static long ServerGold()
		{
			return (long)TestServer.Server.State.User["Gold"];
		}

		/// <summary>
		/// The names of the shown rows' cursors: an equipment's ISN, a stack's "ID_count".
		/// </summary>
		private static List<string> ShownRows()
		{
			List<string> rows = new List<string>();
			// Rows are numbered children of the list's Grid, and each row's first child is named
			// after its item.
			Transform grid = GameObject.Find("ItemInvenList").transform.Find("Grid");
			for (int i = 0; i < grid.childCount; i++)
			{
				Transform row = grid.GetChild(i);
				// Hidden rows and the free slots named "empty" are left out, so only items count.
				if (row.gameObject.activeSelf && row.name != "empty")
					rows.Add(row.GetChild(0).name);
			}
			return rows;
		}

		[Fact]
		public void TheInventoryListsTheSeededItemsAndShowsTheFirstOnesInfo()
		{
			OpenInventory();

			// Equipment first, the best grade first (the Amber Ring is A, the Leather Armor C), then
			// the materials by kind; the free slots after them.
			Assert.Equal(new[] { "104", "103", "101", "105", "102", "301_2", "510_5", "22_2", "20_12" }, ShownRows());
			string info = Commands.Run("tree " + Info);
			Assert.Contains("Name \"Amber Ring\"", info);
			Assert.Contains("Text \"[BDB76B]Attack [FFA500]+10\"", info);
			Assert.Contains("Desc \"Critical +3\"", info);
			// 9 items held out of 120 slots.
			Assert.Contains("ItemCount \"9/120\"", Commands.Run("tree " + Bottom));

			// A reinforced sword's attack counts its reinforcement (40, +5 % at +2).
			Commands.Run("click 1/101");
			info = Commands.Run("tree " + Info);
			Assert.Contains("Name \"Iron Sword\"", info);
			// 40 attack plus 5 % at +2 gives 42.
			Assert.Contains("Text \"[BDB76B]Attack [FFA500]+42\"", info);
			Assert.Contains("[UISprite light_2]", info);

			// A material's info (ore, which only dungeons drop): its count and description.
			Commands.Run("click 4/20_12");
			info = Commands.Run("tree " + Info);
			Assert.Contains("Name \"Iron Ore\"", info);
			Assert.Contains("Quantity \"X12\"", info);
			Assert.Contains("Desc1 \"Raw ore from the mines.\"", info);
		}

		[Fact]
		public void APartsTabShowsOnlyThatPartAndAllShowsEverythingAgain()
		{
			OpenInventory();

			Commands.Run("click PopupItemInven/Menu/Weapon");
			Assert.Equal(new[] { "101", "105" }, ShownRows());
			Assert.Contains("Name \"Iron Sword\"", Commands.Run("tree " + Info));

			Commands.Run("click PopupItemInven/Menu/Material");
			Assert.Equal(new[] { "301_2", "510_5", "22_2", "20_12" }, ShownRows());

			Commands.Run("click PopupItemInven/Menu/None");
			// None removes the filter, so all 9 items show again.
			Assert.Equal(9, ShownRows().Count);
		}

		[Fact]
		public void ANewItemIsListedFirst()
		{
			OpenInventory();
			Commands.Run("click Bottom/BtnBlackSmith");
			Commands.Run("click 01_List/Grid/10201");
			Commands.Run("click PopupBlackSmithEquipment/BtnCraft");
			Commands.Run("click MessagePopup/02_OK");
			Commands.Run("click BlackSmithEquipmentPopup/Close");

			// The crafted helm, ISN 106, goes before all the seeded equipment and shows its new
			// icon.
			Assert.Equal(new[] { "106", "104", "103", "101", "105", "102" }, ShownRows().Take(6));
			Assert.True(GameObject.Find("ItemInvenList").transform.Find("Grid").GetChild(0).Find("Image/NewIcon").gameObject.activeSelf);
		}

		[Fact]
		public void SellingOnePieceOfEquipmentRaisesGoldByItsPriceAndRemovesIt()
		{
			OpenInventory();

			// The Iron Helm, ISN 103, sells for 80, taking gold from 15000 to 15080.
			Commands.Run("click 1/103");
			Commands.Run("click InventoryItemInfo/Btns/Sell");
			Assert.Contains("Sell this item for 80 gold?", Commands.Run("tree MessagePopup"));
			Commands.Run("click MessagePopup/03_Yes");
			Commands.Run("wait 0.5");

			Assert.Contains("The items have been sold.", Commands.Run("tree MessagePopup"));
			Assert.Equal(15080, SelfInfo.Instance.UserInfo.Gold);
			Assert.Equal(15080, ServerGold());
			Assert.Null(SelfInfo.Instance.ItemInven.GetEquipment(103));
			Assert.DoesNotContain(ServerItems(), item => (ulong)item["ISN"] == 103);
			Assert.DoesNotContain("103", ShownRows());
			// The fixed top bar shows gold with a thousands separator.
			Assert.Contains("01_Gold \"15,080\"", Commands.Run("tree UIParentTrans/FixedUI"));
		}

		[Fact]
		public void SellingAPieceAHeroWearsTakesItOffTheHeroFirst()
		{
			OpenInventory();

			Commands.Run("click 1/104");
			Commands.Run("click InventoryItemInfo/Btns/Sell");
			Commands.Run("click MessagePopup/03_Yes");
			// A worn piece asks a second time before selling.
			Assert.Contains("This item is equipped. Sell it anyway?", Commands.Run("tree MessagePopup"));
			Commands.Run("click MessagePopup/03_Yes");
			Commands.Run("wait 0.5");

			// The first two requests come from sign-in; after them the hero's equipment is updated
			// before the sale, so the hero no longer wears the piece.
			Assert.Equal(new[] { "charequipupdate", "sellEquipment" }, TestServer.Server.State.Requests.Select(r => r.Type).Skip(2));
			Assert.Equal(0UL, SelfInfo.Instance.GetCharFromCharInven(4).GetEquipISN(Item.EPART.ACCESSORY));
			Assert.Null(SelfInfo.Instance.ItemInven.GetEquipment(104));
			// The ring sold for 150, giving 15150.
			Assert.Equal(15150, ServerGold());
		}

		[Fact]
		public void SellingPartOfAStackSellsTheCountPickedAtItsPriceEach()
		{
			OpenInventory();

			Commands.Run("click 2/301_2");
			Commands.Run("click InventoryItemInfo/Btns/Sell");
			Commands.Run("click MessagePopup/11_Plus");
			// Plus raises the count to 2, the whole stack; Minus brings it back to 1, so one
			// scroll sells for 50.
			Assert.Contains("09_Count \"2\"", Commands.Run("tree MessagePopup"));
			Commands.Run("click MessagePopup/10_Minus");
			Commands.Run("click MessagePopup/03_Yes");
			Assert.Contains("Sell this item for 50 gold?", Commands.Run("tree MessagePopup"));
			Commands.Run("click MessagePopup/03_Yes");
			Commands.Run("wait 0.5");

			Assert.Equal(15050, SelfInfo.Instance.UserInfo.Gold);
			Assert.Equal(15050, ServerGold());
			Assert.Equal(1, SelfInfo.Instance.ItemInven.GetItemCount(new Item.Key(0, Item.ETYPE.ENCHANT_SCROLL, 301)));
			// The row's name follows the count, now 301_1.
			Assert.Contains("301_1", ShownRows());
		}

		[Fact]
		public void SellingSeveralSellsTheChosenEquipmentAndStacksForTheirTotal()
		{
			OpenInventory();
			Commands.Run("click Bottom/BtnAllSell");
			// In multi-sell mode the single Sell button is inactive, so clicking it returns an
			// error.
			Assert.Equal("error: inactive InventoryItemInfo/Btns/Sell", Commands.Run("click InventoryItemInfo/Btns/Sell"));

			Commands.Run("click PopupItemInven/Menu/Helmet");
			// The filter decides what each row number holds: row 1 under Helmet is the helm 103,
			// row 2 under Material is the scroll stack.
			Commands.Run("click " + List + "/Grid/1/Checkbox");
			Commands.Run("click PopupItemInven/Menu/Material");
			Commands.Run("click " + List + "/Grid/2/Checkbox");
			Assert.Contains("ItemCount \"2/10\"", Commands.Run("tree " + Bottom));
			Commands.Run("click Bottom/AllSales");

			// The helm's 80 and two scrolls at 50.
			string ask = Commands.Run("tree MessagePopup");
			// 80 for the helm plus 2 × 50 for the scrolls makes 180, so gold becomes 15180.
			Assert.Contains("Sell all for 180 gold?", ask);
			Assert.Contains("Iron Helm x1\\nScroll of Might x2", ask);
			Commands.Run("click MessagePopup/03_Yes");
			Commands.Run("wait 0.5");

			Assert.Equal(15180, SelfInfo.Instance.UserInfo.Gold);
			Assert.Equal(15180, ServerGold());
			Assert.DoesNotContain(ServerItems(), item => (ulong)item["ISN"] == 103 || (int)item["ID"] == 301);
			Commands.Run("click MessagePopup/02_OK");
			Commands.Run("click PopupItemInven/Menu/None");
			// The helm and the whole scroll stack are gone from the list.
			Assert.Equal(new[] { "104", "101", "105", "102", "510_5", "22_2", "20_12" }, ShownRows());
		}

		[Fact]
		public void NoMoreThanTenItemsAreChosenToSellAtOnce()
		{
			OpenInventory(items =>
			{
				// Ten more helmets, ISNs 200 to 209, join the seeded helm, so the Helmet tab shows
				// 11 rows.
				for (int i = 0; i < 10; i++)
					items.Add(new JObject { { "ISN", 200 + i }, { "Type", 1 }, { "ID", 10201 }, { "Cnt", 1 }, { "ReinforceLv", 0 }, { "EnchantID", -1 }, { "OwnerCSN", 0 } });
			});
			Commands.Run("click Bottom/BtnAllSell");
			Commands.Run("click PopupItemInven/Menu/Helmet");
			Transform grid = GameObject.Find("ItemInvenList").transform.Find("Grid");

			// The eleventh checkbox click goes past the limit of 10.
			for (int i = 0; i < 11; i++)
				UICameraClick(grid.GetChild(i).Find("Checkbox").gameObject);

			Assert.Contains("Up to 10 items can be sold at once.", Commands.Run("tree MessagePopup"));
			Assert.Contains("ItemCount \"10/10\"", Commands.Run("tree " + Bottom));
			// The refused eleventh row stays unchecked.
			Assert.False(grid.GetChild(10).Find("CheckMark").gameObject.activeSelf);
		}

		/// <summary>
		/// A click on one of several like-named rows, as the player's click sends it.
		/// </summary>
		private static void UICameraClick(GameObject go)
		{
			// Rows share names, so a path cannot single one out; OnClick is sent straight to the
			// object and the engine runs for 0.1 s so the click is handled.
			UICamera.Notify(go, "OnClick", null);
			EngineHost.Run(0.1f);
		}
	}
}
