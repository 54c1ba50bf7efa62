/*
 * Drives the blacksmith popup, opened from the inventory, through Commands and checks the client's
 * SelfInfo and TestServer's stored player data after each action. Every test starts from
 * OpenForge, which signs in through InventoryTests and clicks the forge button, so the forge is on
 * its first recipe, 10001, unless a test picks another from the grid. A half-second wait follows
 * each action that sends a request, so the server's answer is applied before the assertions read
 * it.
 */
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The forge from the inventory: its recipes, crafting, buying what a recipe lacks, and the
	/// shortcuts to the shop and to the dungeon that drops a material.
	/// </summary>
	public class ForgeTests
	{
		private const string Forge = "UIParentTrans/BlackSmithEquipmentPopup";

		/// <summary>
		/// Relies on InventoryTests.OpenInventory having booted the client and opened the
		/// inventory, whose Bottom bar holds the forge button.
		/// </summary>
		private static void OpenForge()
		{
			InventoryTests.OpenInventory();
			Commands.Run("click Bottom/BtnBlackSmith");
		}

		private static JObject ServerEquipment(int id)
		{
			// LastOrDefault picks the newest matching entry, so a freshly crafted piece is found
			// even when a seeded piece has the same ID; null if none matches.
			return InventoryTests.ServerItems().OfType<JObject>().LastOrDefault(item => (int)item["Type"] == 1 && (int)item["ID"] == id);
		}

		[Fact]
		public void TheForgeListsTheRecipesAndCraftsOneWhoseMaterialsAreHeld()
		{
			OpenForge();
			string forge = Commands.Run("tree " + Forge + "/01_List");
			foreach (string id in new[] { "10001", "10002", "10101", "10201", "10301" })
				Assert.Contains(id + "\n", forge);
			Assert.Contains("Name \"Iron Helm\"", forge);

			Commands.Run("click 01_List/Grid/10201");
			// The recipe needs 3 of key 20 and 12 are held; after the craft 12 - 3 leaves 9,
			// checked below in ItemInven and in the slot's label.
			Assert.Contains("Quantity \"12/3\"", Commands.Run("tree " + Forge + "/PopupBlackSmithEquipment/Recipe"));
			Commands.Run("click PopupBlackSmithEquipment/BtnCraft");
			Commands.Run("wait 0.5");

			Assert.Contains("Craft: Iron Helm", Commands.Run("tree MessagePopup"));
			// The seeded equipment goes up to ISN 105, so the crafted helm takes 106.
			Assert.Equal(106UL, (ulong)ServerEquipment(10201)["ISN"]);
			Assert.Equal(10201, SelfInfo.Instance.ItemInven.GetEquipment(106).ID);
			Assert.Equal(9, SelfInfo.Instance.ItemInven.GetItemCount(new Item.Key(0, Item.ETYPE.EQUIP_RECIPE, 20)));
			Assert.Contains("Quantity \"9/3\"", Commands.Run("tree " + Forge + "/PopupBlackSmithEquipment/Recipe"));
		}

		[Fact]
		public void AMissingMaterialIsBoughtForDiamondsAndThenTheRecipeCrafts()
		{
			OpenForge();
			// No recipe is clicked, so this tries the first recipe; the refusal happens in the
			// client, as the absence of any craftEquipment request shows.
			Commands.Run("click PopupBlackSmithEquipment/BtnCraft");
			Assert.Contains("Not enough materials to reinforce this equipment.", Commands.Run("tree MessagePopup"));
			Assert.DoesNotContain(TestServer.Server.State.Requests, r => r.Type == "craftEquipment");
			Commands.Run("click MessagePopup/02_OK");

			Commands.Run("click Slot1/BtnDia");
			// Two straps at one diamond each, so 250 diamonds drop to 248 in both the server's and
			// the client's records.
			Assert.Contains("Buy 2 x Leather Strap for 2 diamonds?", Commands.Run("tree MessagePopup"));
			Commands.Run("click MessagePopup/03_Yes");
			Commands.Run("wait 0.5");

			Assert.Equal(248, (int)TestServer.Server.State.User["Diamond"]);
			Assert.Equal(248, SelfInfo.Instance.UserInfo.Diamond);
			Assert.Contains("Quantity \"2/2\"", Commands.Run("tree " + Forge + "/PopupBlackSmithEquipment/Recipe/Slot1"));
			Commands.Run("click PopupBlackSmithEquipment/BtnCraft");
			Commands.Run("wait 0.5");

			Assert.Equal(106UL, (ulong)ServerEquipment(10001)["ISN"]);
			// The craft uses up both straps bought, leaving 0.
			Assert.Equal(0, SelfInfo.Instance.ItemInven.GetItemCount(new Item.Key(0, Item.ETYPE.EQUIP_RECIPE, 21)));
		}

		[Fact]
		public void ARecipesSlotsStartAnewAfterAnotherRecipes()
		{
			OpenForge();
			Commands.Run("click 01_List/Grid/10201");
			// 10201 holds enough of its first material, so its slot has no diamond button;
			// switching to 10101 must rebuild the slot instead of keeping that state.
			Assert.DoesNotContain("BtnDia", Commands.Run("tree " + Forge + "/PopupBlackSmithEquipment/Recipe/Slot0"));

			Commands.Run("click 01_List/Grid/10101");
			string slot = Commands.Run("tree " + Forge + "/PopupBlackSmithEquipment/Recipe/Slot0");
			// [FF0000]...[-] is NGUI colour markup, so the lacking count 0 shows in red.
			Assert.Contains("Quantity \"[FF0000]0[-]/3\"", slot);
			Assert.Contains("BtnDia", slot);
			Commands.Run("click PopupBlackSmithEquipment/BtnCraft");
			Assert.Contains("Not enough materials to reinforce this equipment.", Commands.Run("tree MessagePopup"));
			Assert.DoesNotContain(TestServer.Server.State.Requests, r => r.Type == "craftEquipment");
		}

		[Fact]
		public void FindingAMaterialNoDungeonDropsLeadsToTheShop()
		{
			OpenForge();

			Commands.Run("click Slot1/Button");
			Assert.Contains("08_Items \"Leather Strap\"", Commands.Run("tree MessagePopup"));
			Commands.Run("click MessagePopup/03_Yes");

			Assert.Contains("12_TicketCheck", Commands.Run("tree UIParentTrans/ShopView"));
			// The closed forge answers the tree command with an inactive error; TrimEnd strips
			// trailing dots and newlines so the whole string can be compared.
			Assert.Equal("error: inactive " + Forge, Commands.Run("tree " + Forge).TrimEnd('.', '\n'));
		}
	

		[Fact]
		public void FindingAMaterialADungeonDropsLeadsToThatDungeonsBattle()
		{
			OpenForge();

			Commands.Run("click Slot0/Button");
			Assert.Contains("Go to the dungeon where it drops?", Commands.Run("tree MessagePopup"));
			Commands.Run("click MessagePopup/03_Yes");

			Assert.Contains("03_DungeonTitle \"[Easy] Forest Edge\"", Commands.Run("tree UIParentTrans/BattleReadyView"));
			// The dungeon search leaves the key of the recipe's equipment, 10001, in
			// RecipeSearchItemKey.
			Assert.Equal(new Item.Key(0, Item.ETYPE.EQUIPMENT, 10001), BlackSmithEquipRecipeItem.RecipeSearchItemKey);
		}
	}
}
