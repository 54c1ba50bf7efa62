/*
 * Drives the shop screens with Commands and checks each purchase on both sides: the client's
 * SelfInfo and UI, and the test server's user and player JSON. ClickBuy signs in, opens a shop tab
 * and clicks its first row's buy button, which leaves the confirmation popup open. Sent counts the
 * server's received requests of one type, so a test can show that a refusal happened in the client
 * before any request was sent. The arithmetic starts from the seeded player's 15,000 gold and 250
 * diamonds.
 */
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The shop, the time-sale shop, the VIP screen and the coupon, from the lobby's main screen with
	/// the player's commands against the server stand-in.
	/// </summary>
	public class ShopTests
	{
		/// <summary>
		/// These paths point to the first row of each list. A "#n" suffix, as used further down,
		/// picks the nth row instead.
		/// </summary>
		private const string FirstRow = "UIParentTrans/ShopView/13_GoodsList/Grid/Item";
		private const string FirstTimeSaleRow = "UIParentTrans/RandomShopView/01_ItemList/Grid/Item";

		private static JObject ServerUser
		{
			get { return TestServer.Server.State.User; }
		}

		/// <summary>
		/// Signed in, the shop opened on a tab, and its first row's buy button clicked.
		/// </summary>
		private static void ClickBuy(string tab)
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/ShopView");
			Commands.Run("click ShopView/" + tab);
			Commands.Run("click " + FirstRow + "/06_Buy");
		}

		private static int Sent(string type)
		{
			return TestServer.Server.State.Requests.Count(r => r.Type == type);
		}

		[Fact]
		public void TheShopShowsItsTabsRowsAndBuyingWithGoldLowersGoldAndGrantsTheItem()
		{
			ClickBuy("05_Gold");
			Assert.Contains("11_GoldCheck", Commands.Run("tree ShopView"));
			Assert.Contains("05_Price \"5,000\"", Commands.Run("tree ShopMessagePopup"));

			Commands.Run("click ShopMessagePopup/06_Yes");
			Commands.Run("wait 0.5");

			// The 5,000 price takes 15,000 down to 10,000, and the master orb count goes from 3 to
			// 4.
			Assert.Equal(10000, SelfInfo.Instance.UserInfo.Gold);
			Assert.Equal(4, SelfInfo.Instance.UserInfo.MasterOrb);
			Assert.Equal(10000L, (long)ServerUser["Gold"]);
			Assert.Contains("01_Gold \"10,000\"", Commands.Run("tree UIParentTrans/FixedUI"));
			Assert.Contains("\"You got Master Orb.\"", Commands.Run("tree Item_Get_No_Effect"));

			// Another tab lists its own rows from the table.
			Commands.Run("key Escape");
			Commands.Run("click ShopView/04_Honor");
			Assert.Contains("01_Name \"Whetstone Bundle\"", Commands.Run("tree ShopView/13_GoodsList"));
		}

		[Fact]
		public void TooLittleGoodsAreRefusedByTheClientWhichOffersTheirTabAndByTheServer()
		{
			SignInTests.SignInAsGuest();
			// The diamonds are lowered only in the client, so the summon row cannot be paid and
			// the client asks to buy diamonds instead.
			SelfInfo.Instance.UserInfo.Diamond = 99;
			Commands.Run("click 06_Screens/ShopView");
			Commands.Run("click ShopView/03_Summon");
			Commands.Run("click " + FirstRow + "/06_Buy");
			Assert.Contains(DGWMsg.ASK_BUY_DIAMOND, Commands.Run("tree MessagePopup"));
			Commands.Run("click MessagePopup/03_Yes");
			Assert.Contains("08_DiamondCheck", Commands.Run("tree ShopView"));
			Assert.Equal(0, Sent("shopitembuy"));

			// The client thinks it can pay for the gold item; the server knows better.
			ServerUser["Gold"] = 100;
			// The server's gold was cut to 100 while the client still shows 15,000, so the client
			// lets the purchase through.
			Commands.Run("click ShopView/05_Gold");
			Commands.Run("click " + FirstRow + "/06_Buy");
			Commands.Run("click ShopMessagePopup/06_Yes");
			Commands.Run("wait 0.5");

			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), Commands.Run("tree MessagePopup"));
			// The refused answer changes nothing: gold stays at 15,000 and the orbs stay at 3.
			Assert.Equal(15000, SelfInfo.Instance.UserInfo.Gold);
			Assert.Equal(3, SelfInfo.Instance.UserInfo.MasterOrb);
		}

		[Fact]
		public void ARealMoneyItemIsRefusedAsUnpaidAndNothingIsGranted()
		{
			ClickBuy("02_Diamond");
			Commands.Run("click ShopMessagePopup/06_Yes");
			Commands.Run("wait 0.5");

			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.PURCHASE_NOT_PAID), Commands.Run("tree MessagePopup"));
			// The unpaid refusal comes without any shopitembuy request, and neither side's
			// diamonds move from 250.
			Assert.Equal(0, Sent("shopitembuy"));
			Assert.Equal(250, SelfInfo.Instance.UserInfo.Diamond);
			Assert.Equal(250L, (long)ServerUser["Diamond"]);
		}

		[Fact]
		public void TheTimeSaleShopListsBuysOnceAndResetsForItsCost()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/RandomShopView");
			Commands.Run("wait 0.5");
			string shop = Commands.Run("tree RandomShopView");
			Assert.Contains("Title \"Arena Shop\"", shop);
			Assert.Contains("03_Name \"Gold Chest\"", shop);
			// The countdown may tick before the tree is read, so either the full day or up to ten
			// seconds less is accepted.
			Assert.Matches("02_ResetTime \"(1d 00:00:00|23:59:5\\d)\"", shop);

			Commands.Run("click " + FirstTimeSaleRow + "/07_Buy");
			Commands.Run("click ShopMessagePopup/06_Yes");
			Commands.Run("wait 0.5");
			Assert.Equal(30, SelfInfo.Instance.UserInfo.HNP);
			// The chest takes gold from 15,000 to 18,000. The row is marked sold out, and its
			// server entry's Sale flag turns false.
			Assert.Equal(18000, SelfInfo.Instance.UserInfo.Gold);
			Assert.Contains("06_SoldOut", Commands.Run("tree " + FirstTimeSaleRow));
			Assert.False((bool)TestServer.Server.State.Player["TimeSaleShops"][0]["List"]["ItemList"][0]["Sale"]);

			Commands.Run("key Escape");
			Commands.Run("click RandomShopView/03_Reset");
			Assert.Contains("07_Amount \"20\"", Commands.Run("tree MessagePopup"));
			Commands.Run("click MessagePopup/03_Yes");
			Commands.Run("wait 0.5");
			// The reset costs the 20 shown in the popup, so 30 minus 20 leaves 10.
			Assert.Equal(10, SelfInfo.Instance.UserInfo.HNP);
			Assert.Equal(10L, (long)ServerUser["HNP"]);
			// The reset redraws the list, so the first row now holds a different item.
			Assert.Contains("03_Name \"Gold Sack\"", Commands.Run("tree RandomShopView"));

			// Ten honour points do not pay another reset.
			Commands.Run("click RandomShopView/03_Reset");
			Commands.Run("click MessagePopup/03_Yes");
			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_HNP), Commands.Run("tree MessagePopup"));
			// Only the first reset reached the server. The second was refused by the client,
			// because 10 is below the cost of 20.
			Assert.Equal(1, Sent("resetTimeSale"));
		}

		[Fact]
		public void TheVipScreenOpensFromTheShopAndItsButtonOpensTheShop()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/ShopView");
			Commands.Run("click ShopView/16_Vip");
			Assert.Contains("01_Vip1", Commands.Run("tree VipView"));
			// Opening VIP hides the shop, and the VIP button swaps them back, landing on the
			// featured tab.
			Assert.Contains("error: inactive", Commands.Run("tree ShopView"));

			Commands.Run("click VipView/01_ShopOpen");

			Assert.Contains("07_FeaturedCheck", Commands.Run("tree ShopView"));
			Assert.Contains("error: inactive", Commands.Run("tree VipView"));
		}

		[Fact]
		public void ASeededCouponGivesItsRewardOnceAndAnEmptyCodeCannotBeSent()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/Settings");
			Commands.Run("click SettingPopup/09_Coupon");
			// With no code typed, the OK button is disabled, so the click returns an error instead
			// of sending anything.
			Assert.StartsWith("error: disabled", Commands.Run("click CouponInputPopup/02_OK"));

			Commands.Run("type CouponInputPopup/01_Code WELCOME-2024");
			Commands.Run("click CouponInputPopup/02_OK");
			Commands.Run("wait 0.5");
			Assert.Contains(_Lang.Str(1983), Commands.Run("tree MessagePopup"));
			// The reward takes gold from 15,000 to 16,000 and diamonds from 250 to 300.
			Assert.Equal(16000, SelfInfo.Instance.UserInfo.Gold);
			Assert.Equal(300, SelfInfo.Instance.UserInfo.Diamond);

			Commands.Run("click MessagePopup/02_OK");
			// The same code typed without the hyphen is refused. Gold stays at 16,000, and only
			// one rewardcoupon request is ever sent.
			Commands.Run("type CouponInputPopup/01_Code WELCOME2024");
			Commands.Run("click CouponInputPopup/02_OK");
			Commands.Run("wait 0.5");
			Assert.Contains(MELNERIOCouponError.Msg(MELNERIOCouponError.CODE.INVALID_COUPON), Commands.Run("tree MessagePopup"));
			Assert.Equal(16000, SelfInfo.Instance.UserInfo.Gold);
			Assert.Equal(1, Sent("rewardcoupon"));
		}

		[Fact]
		public void EachTimeSaleRowBuysItsOwnItemAndTheRealMoneyOneIsRefusedAsUnpaid()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/RandomShopView");
			Commands.Run("wait 0.5");

			// The second row's Diamond Pouch adds 20 diamonds, taking 250 to 270, and marks only
			// its own row sold out.
			Commands.Run("click " + FirstTimeSaleRow + "#2/07_Buy");
			Assert.Contains("01_Name \"Diamond Pouch\"", Commands.Run("tree ShopMessagePopup"));
			Commands.Run("click ShopMessagePopup/06_Yes");
			Commands.Run("wait 0.5");
			Assert.Equal(270, SelfInfo.Instance.UserInfo.Diamond);
			Assert.Contains("06_SoldOut", Commands.Run("tree " + FirstTimeSaleRow + "#2"));
			Assert.DoesNotContain("06_SoldOut", Commands.Run("tree " + FirstTimeSaleRow));

			// The fourth row is refused as unpaid without a second shopitembuy request, and the
			// server's diamonds stay at 270.
			Commands.Run("click " + FirstTimeSaleRow + "#4/07_Buy");
			Commands.Run("click ShopMessagePopup/06_Yes");
			Commands.Run("wait 0.5");
			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.PURCHASE_NOT_PAID), Commands.Run("tree MessagePopup"));
			Assert.Equal(1, Sent("shopitembuy"));
			Assert.Equal(270L, (long)ServerUser["Diamond"]);
		}
	}
}
