/*
 * Walks through the equipment book from the lobby. It opens the book on the weapons tab, switches
 * to armor, selects the first listed piece, and opens its detail popup, checking the rendered tree
 * at each step.
 */
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The equipment book from the lobby's main screen.
	/// </summary>
	public class EquipBookTests
	{
		[Fact]
		public void TheBookListsAPartsEquipmentShowsTheChosenOneAndOpensItsDetail()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/EquipBookView");
			string book = Commands.Run("tree UIParentTrans/EquipBookView");
			Assert.Contains("11_Title \"Weapons\"", book);
			Assert.Contains("Name \"Iron Sword\"", book);
			// Leather Armor is missing from the list while weapons are shown, so the list holds
			// one part's pieces at a time.
			Assert.DoesNotContain("Name \"Leather Armor\"", Commands.Run("tree UIParentTrans/EquipBookView/09_EquipList"));

			Commands.Run("click EquipBookView/02_ArmorTab");
			Commands.Run("click EquipBookView/09_EquipList/Grid/Item");
			string data = Commands.Run("tree UIParentTrans/EquipBookView/12_ItemData");
			Assert.Contains("03_Name \"Leather Armor\"", data);
			Assert.Contains("05_Desc \"Found in the Armor Vault.\"", data);
			Assert.Contains("Text \"[BDB76B]HP [FFA500]+100\"", data);
			// The clicked row carries the list_select marker.
			Assert.Contains("Select [UISprite list_select]", Commands.Run("tree UIParentTrans/EquipBookView/09_EquipList"));

			Commands.Run("click 09_EquipList/Grid/Item/Detail");
			string detail = Commands.Run("tree UIParentTrans/EquipBookDetailPopup");
			Assert.Contains("04_Name \"Leather Armor\"", detail);
			Assert.Contains("05_StatDesc \"Found in the Armor Vault.\"", detail);
		}
	}
}
