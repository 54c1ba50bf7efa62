/*
 * Each test drives the client through Commands text commands, then checks both the printed UI tree
 * and the requests that TestServer recorded; the first two tests sign in as a guest, and the last
 * only boots to the sign-in menu.
 */
using System.Linq;
using MELNERIO;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The ad popup and the platform's parts of the start: no ad is ever ready, and the ad's reward is
	/// asked for only after an ad watched to its end.
	/// </summary>
	public class AdTests
	{
		[Fact]
		public void TheAdButtonReportsNoAdAndNothingIsAskedFor()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/Advertising");
			Commands.Run("click AdvertisingPopup/01_Watch");

			// With the Vungle stub no ad is ever available, and this is the message the popup
			// shows for that.
			Assert.Contains("02_NoAd \"No ad is available now. Please try again later.\"", Commands.Run("tree AdvertisingPopup"));
			Assert.DoesNotContain(TestServer.Server.State.Requests, r => r.Type == "endPPV");
		}

		[Fact]
		public void OnlyAnAdWatchedToItsEndSendsItsRewardToTheMailbox()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/Advertising");
			VungleHelper ads = VungleHelper.Instance;
			// The ShopID of the mailbox gift checked below must match this value.
			ads.PPVShopID = 1301;
			// The Vungle stub never raises its events, so the test sends the finish message to
			// VungleHelper itself; a view that was not completed must leave no endPPV request.
			ads.SendMessage("onAdFinishedEvent", new AdFinishedEventArgs { IsCompletedView = false });
			Commands.Run("wait 0.5");
			Assert.DoesNotContain(TestServer.Server.State.Requests, r => r.Type == "endPPV");

			ads.SendMessage("onAdFinishedEvent", new AdFinishedEventArgs { IsCompletedView = true });
			Commands.Run("wait 0.5");
			Assert.Equal(1301, (int)TestServer.Server.State.Player["Gifts"].Last()["ShopID"]);
			Assert.Equal(1, ads.PPVCount);
			Assert.Contains("01_Message \"" + _Lang.Str(1989) + "\"", Commands.Run("tree MessagePopup"));
			Assert.DoesNotContain("AdvertisingPopup", Commands.Run("tree UIParentTrans"));
		}

		[Fact]
		public void TheGooglePlayMenuOnTheSignInMenuOpensAndCloses()
		{
			// This test boots without signing in, so the menu is tried on the sign-in screen.
			TestServer.BootClient();
			Commands.Run("wait 1");
			Assert.DoesNotContain("0_Achievements", Commands.Run("tree LoginMenu/GooglePlayGame"));
			Commands.Run("click LoginMenu/GooglePlayGame");
			Commands.Run("wait 0.5");
			Assert.Contains("2_SignOut", Commands.Run("tree LoginMenu/GooglePlayGame"));
			Commands.Run("click LoginMenu/GooglePlayGame");
			Commands.Run("wait 0.5");
			Assert.DoesNotContain("0_Achievements", Commands.Run("tree LoginMenu/GooglePlayGame"));
		}
	}
}
