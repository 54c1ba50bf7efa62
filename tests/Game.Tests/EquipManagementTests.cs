/*
 * Tests open the inventory, choose an equipment row, and reach the management popup through the
 * item info's Enhance or Disassemble button. They then press the popup's action. Each result is
 * checked in three places: the test server's stored items and gold, the client's SelfInfo
 * inventory, and the rendered UI. ServerItem and ServerCount read the server's item list by ISN,
 * or by type and ID. Two refusal tests cover the client's own check, where no request goes out,
 * and the server's check, where nothing changes.
 */
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The equipment management popup from the inventory's item info: each phase's cost spent and
	/// the equipment changed on both sides, and a phase the player cannot afford refused.
	/// </summary>
	public class EquipManagementTests
	{
		private const string Popup = "UIParentTrans/EquipManagementPopup/EquipManagementPopup";

		private static JObject ServerItem(ulong isn)
		{
			// Returns null when no item has that ISN. BreakingRemoves relies on this after the
			// piece is gone.
			return InventoryTests.ServerItems().OfType<JObject>().FirstOrDefault(item => (ulong)item["ISN"] == isn);
		}

		private static int ServerCount(int type, int id)
		{
			JObject stack = InventoryTests.ServerItems().OfType<JObject>().FirstOrDefault(item => (int)item["Type"] == type && (int)item["ID"] == id);
			// A missing stack counts as 0, so a fully spent material reads 0 rather than failing.
			return stack == null ? 0 : (int)stack["Cnt"];
		}

		private static void Manage(string row, string button)
		{
			// Reopens the inventory on each call, then selects the row and presses the named
			// button under the item info's Btns.
			InventoryTests.OpenInventory();
			Commands.Run("click " + row);
			Commands.Run("click InventoryItemInfo/Btns/" + button);
		}

		[Fact]
		public void ReinforcingSpendsTheGradesGoldAndRaisesTheLevel()
		{
			Manage("1/101", "Enhance");
			string popup = Commands.Run("tree " + Popup);
			Assert.Contains("Title \"Reinforce\"", popup);
			// 150 is the price and 15,000 the gold held. After the reinforcement, 15,000 − 150 =
			// 14,850 on the server, on the client and in the fixed UI.
			Assert.Contains("Cost \"Gold 150 (15,000)\"", popup);
			Assert.Contains("Result \"+2 > +3\"", popup);

			Commands.Run("click EquipManagementPopup/BtnAction");
			Commands.Run("wait 0.5");

			Assert.Equal(3, (int)ServerItem(101)["ReinforceLv"]);
			Assert.Equal(14850, InventoryTests.ServerGold());
			Assert.Equal(3, SelfInfo.Instance.ItemInven.GetEquipment(101).ReinforceLv);
			Assert.Equal(14850, SelfInfo.Instance.UserInfo.Gold);
			Assert.Contains("ReinforceLv \"+3\"", Commands.Run("tree " + Popup + "/Item"));
			Assert.Contains("01_Gold \"14,850\"", Commands.Run("tree UIParentTrans/FixedUI"));
		}

		[Fact]
		public void EnchantingSpendsTheScrollAndItsStonesAndGivesTheScrollsEnchant()
		{
			Manage("1/103", "Enhance");
			Commands.Run("click Tabs/ENCHANT");
			// One scroll is needed out of 2 owned, and two whetstones out of 5. Afterwards 2 − 1 =
			// 1 and 5 − 2 = 3 remain.
			Assert.Contains("Cost \"Scroll of Might x1 (2)\\nWhetstone x2 (5)\"", Commands.Run("tree " + Popup));

			Commands.Run("click EquipManagementPopup/BtnAction");
			Commands.Run("wait 0.5");

			Assert.Equal(1, (int)ServerItem(103)["EnchantID"]);
			Assert.Equal(1, ServerCount(2, 301));
			Assert.Equal(3, ServerCount(3, 510));
			Assert.Equal(1, SelfInfo.Instance.ItemInven.GetEquipment(103).EnchantID);
			Assert.Equal(3, SelfInfo.Instance.ItemInven.GetItemCount(new Item.Key(0, Item.ETYPE.ENCHANT_STONE, 510)));
			Assert.Contains("Enchant \"Attack +5%\"", Commands.Run("tree " + Popup + "/Item"));
		}

		[Fact]
		public void BreakingRemovesTheEquipmentAndGivesBackHalfItsMaterials()
		{
			Manage("1/103", "Disassemble");
			Assert.Contains("Result \"Iron Ore x2\"", Commands.Run("tree " + Popup));

			Commands.Run("click EquipManagementPopup/BtnAction");
			Commands.Run("wait 0.5");

			Assert.Null(ServerItem(103));
			// Breaking leaves 14 of type 4, ID 20 on the server. The client counts the same stack
			// as EQUIP_RECIPE 20, and the list shows it as 20_14.
			Assert.Equal(14, ServerCount(4, 20));
			Assert.Null(SelfInfo.Instance.ItemInven.GetEquipment(103));
			Assert.Equal(14, SelfInfo.Instance.ItemInven.GetItemCount(new Item.Key(0, Item.ETYPE.EQUIP_RECIPE, 20)));
			// The action button turns inactive once the piece is gone, so the command returns an
			// error string.
			Assert.Equal("error: inactive EquipManagementPopup/BtnAction", Commands.Run("click EquipManagementPopup/BtnAction"));
			Assert.Contains("20_14", Commands.Run("tree " + InventoryTests.List));
		}

		[Fact]
		public void EquipmentAtPlusTenCraftsIntoItsUpgradeFromItsRecipe()
		{
			// For this piece, Enhance opens a Craft popup instead of Reinforce.
			Manage("1/105", "Enhance");
			string popup = Commands.Run("tree " + Popup);
			Assert.Contains("Title \"Craft\"", popup);
			Assert.Contains("Name \"Steel Sword\"", popup);

			Commands.Run("click PopupBlackSmithEquipment/BtnCraft");
			Commands.Run("wait 0.5");

			Assert.Null(ServerItem(105));
			Assert.Equal(10002, (int)ServerItem(106)["ID"]);
			// Crafting spends the recipes: 7 of ID 20 remain and none of ID 22. Piece 105 is
			// replaced by 106 with ID 10002.
			Assert.Equal(7, ServerCount(4, 20));
			Assert.Equal(0, ServerCount(4, 22));
			Assert.Null(SelfInfo.Instance.ItemInven.GetEquipment(105));
			Assert.Equal(10002, SelfInfo.Instance.ItemInven.GetEquipment(106).ID);
			Assert.Equal(0UL, PopupBlackSmithEquipment.RecipeEquipISN);
			Assert.Equal("error: inactive PopupBlackSmithEquipment/BtnCraft", Commands.Run("click PopupBlackSmithEquipment/BtnCraft"));
		}

		[Fact]
		public void APhaseWithoutItsGoldOrMaterialsIsRefusedBeforeItIsSent()
		{
			Manage("1/101", "Enhance");
			// 149 gold is one below the 150 cost, so the client refuses before sending.
			SelfInfo.Instance.UserInfo.Gold = 149;
			Commands.Run("click EquipManagementPopup/BtnAction");
			Assert.Contains("Not enough gold.", Commands.Run("tree MessagePopup"));
			Commands.Run("click MessagePopup/02_OK");

			// Removes 4 of the 5 whetstones, leaving 1 of the 2 that enchanting needs.
			SelfInfo.Instance.ItemInven.RemoveItem(Item.ETYPE.ENCHANT_STONE, 510, 4);
			Commands.Run("click Tabs/ENCHANT");
			Commands.Run("click EquipManagementPopup/BtnAction");
			Assert.Contains("Not enough materials to reinforce this equipment.", Commands.Run("tree MessagePopup"));

			// No request of either kind is recorded, and the level stays at +2.
			Assert.DoesNotContain(TestServer.Server.State.Requests, r => r.Type == "reinforceEquipment" || r.Type == "enchantEquipment");
			Assert.Equal(2, (int)ServerItem(101)["ReinforceLv"]);
		}

		[Fact]
		public void TheServerRefusesAReinforcementThePlayerCannotPayFor()
		{
			Manage("1/101", "Enhance");
			// Only the server's gold drops to 100, so the client's check passes and the server's
			// answer brings up the refusal.
			TestServer.Server.State.User["Gold"] = 100L;

			Commands.Run("click EquipManagementPopup/BtnAction");
			Commands.Run("wait 0.5");

			Assert.Contains("Not enough gold.", Commands.Run("tree MessagePopup"));
			Assert.Equal(2, (int)ServerItem(101)["ReinforceLv"]);
			Assert.Equal(100L, InventoryTests.ServerGold());
			Assert.Equal(2, SelfInfo.Instance.ItemInven.GetEquipment(101).ReinforceLv);
		}
	}
}
