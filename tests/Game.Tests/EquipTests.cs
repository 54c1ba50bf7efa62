/*
 * Tests go from an item's info to the owner hero's info, open a slot's popup, pick a piece, and
 * press Equip or Unequip. Each result is checked in three places: the test server's CHAR_EQUIP and
 * item owners, the client's character inventory, and the hero info UI. ServerHeroEquip reads a
 * hero's equip array from the server data by CSN.
 */
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Equipping from a hero's info (reached from the owner card of an item it wears): its slot's
	/// popup, the stats a piece would change, Equip and Unequip on both sides.
	/// </summary>
	public class EquipTests
	{
		private static JArray ServerHeroEquip(ulong csn)
		{
			// The array holds one ISN per slot, with 0 for an empty slot. The tests use index 2
			// for the helmet and 3 for the accessory.
			return (JArray)TestServer.Server.State.Player["Data"]["CHAR_EQUIP"].First(h => (ulong)h["CSN"] == csn)["Equip"];
		}

		[Fact]
		public void AHeroPutsOnAPieceForAnEmptySlotAndTakesItOffAgain()
		{
			InventoryTests.OpenInventory();
			Commands.Run("click 1/101");
			Commands.Run("click InventoryItemInfo/Char");
			Commands.Run("click 10_Equipment/2_Helmet");
			Commands.Run("click ItemInvenEquipList/Grid/103");
			// Before equipping, the preview shows the change in green: defence 247 with +20.
			Assert.Contains("Defense [FFFFC8]247[-][00FF00]   (+20)[-]", Commands.Run("tree UIParentTrans/PopupCharEquipManagement/Character/Info"));

			Commands.Run("click ItemInvenEquipList/BtnEquip");
			Commands.Run("wait 0.5");

			// Helmet 103 fills slot 2 and the accessory slot stays 0. The server also records hero
			// 1 as the piece's owner.
			Assert.Equal(new ulong[] { 101, 102, 103, 0 }, ServerHeroEquip(1).Select(isn => (ulong)isn));
			Assert.Equal(1UL, (ulong)InventoryTests.ServerItems().First(item => (ulong)item["ISN"] == 103)["OwnerCSN"]);
			Assert.Equal(103UL, SelfInfo.Instance.GetCharFromCharInven(1).GetEquipISN(Item.EPART.HELMET));
			Assert.Contains("01_Icon [UITexture equip_10201]", Commands.Run("tree UIParentTrans/HeroInfoView/10_Equipment/2_Helmet"));
			Assert.Contains("Equiped [UISprite icon_equiped]", Commands.Run("tree UIParentTrans/PopupCharEquipManagement/ItemInvenEquipList/Grid/103"));

			Commands.Run("click ItemInvenEquipList/BtnUnequip");
			Commands.Run("wait 0.5");

			// Unequipping sets the slot back to 0 and clears the owner CSN on the client.
			Assert.Equal(0UL, (ulong)ServerHeroEquip(1)[2]);
			Assert.Equal(0UL, SelfInfo.Instance.ItemInven.GetEquipment(103).OwnerCSN);
			Assert.Contains("04_Empty [UISprite equip_empty_helmet]", Commands.Run("tree UIParentTrans/HeroInfoView/10_Equipment/2_Helmet"));
		}

		[Fact]
		public void APieceAnotherHeroWearsComesOffThatHeroWhenPutOn()
		{
			InventoryTests.OpenInventory();
			Commands.Run("click 1/101");
			Commands.Run("click InventoryItemInfo/Char");
			Commands.Run("click 10_Equipment/3_Accessory");
			Commands.Run("click ItemInvenEquipList/Grid/104");
			Commands.Run("click ItemInvenEquipList/BtnEquip");
			Commands.Run("wait 0.5");

			Assert.Equal(104UL, (ulong)ServerHeroEquip(1)[3]);
			// Piece 104 came from hero 4, and both sides clear that hero's accessory slot when
			// hero 1 puts it on.
			Assert.Equal(0UL, (ulong)ServerHeroEquip(4)[3]);
			Assert.Equal(0UL, SelfInfo.Instance.GetCharFromCharInven(4).GetEquipISN(Item.EPART.ACCESSORY));
			Assert.Equal(1UL, SelfInfo.Instance.ItemInven.GetEquipment(104).OwnerCSN);
		}
	}
}
