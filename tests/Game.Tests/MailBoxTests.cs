/*
 * Drives the mailbox's gift tab through Commands and checks each action three ways: the UI tree
 * text, the client's SelfInfo and the test server's Gifts array. OpenGiftTab signs in as a guest,
 * opens the tab and returns its tree dump. ServerGifts reads back the GSN of every gift the server
 * still holds.
 */
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The mailbox from the lobby's main screen: its gifts as the server stand-in's seed gives them
	/// (5005: 5,000 gold, 5004: 2 arena tickets, 5001: 100 diamonds, 5002: expired, 5003: a special
	/// gift), taken one at a time and all at once.
	/// </summary>
	public class MailBoxTests
	{
		private const string GiftList = "UIParentTrans/MailBox/10_GiftList";

		private static string OpenGiftTab()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/MailBox");
			Commands.Run("wait 0.5");
			Commands.Run("click MailBox/01_GiftTab");
			return Commands.Run("tree " + GiftList);
		}

		private static IEnumerable<ulong> ServerGifts()
		{
			// Each gift's GSN is cast to ulong, so the tests compare against ulong literals such
			// as 5005UL.
			return TestServer.Server.State.Player["Gifts"].Select(g => (ulong)g["GSN"]);
		}

		[Fact]
		public void TheMailboxListsTheGiftsStillToTakeNewestFirstWithTheirTimeLeft()
		{
			string list = OpenGiftTab();

			// Splitting on the button name gives one more piece than there are occurrences, so
			// three receive buttons give four pieces.
			Assert.Equal(3, list.Split("05_Receive").Length - 1);
			Assert.True(list.IndexOf("\"5,000 Gold x 5,000\"") < list.IndexOf("\"Pile of Diamonds x 100\""));
			Assert.Contains("03_Message \"GM: Welcome to the game!\"", list);
			Assert.Matches("04_Expire \"\\d+d \\d+h left\"", list);
			// The expired gift is not listed.
			Assert.DoesNotContain("Some gold for the road.", list);
		}

		[Fact]
		public void ReceivingOneThenAllMovesTheGiftsIntoTheGoodsWithTheReceivePopup()
		{
			OpenGiftTab();
			int arenaTickets = MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(300);

			Commands.Run("click " + GiftList + "/Grid/Gift/05_Receive");
			Commands.Run("wait 0.5");
			Assert.Contains("03_Qty \"x 5,000\"", Commands.Run("tree ItemReceivePopup"));
			// The seeded 15,000 gold plus the 5,000 gift gives 20,000.
			Assert.Equal(20000, SelfInfo.Instance.UserInfo.Gold);
			Assert.DoesNotContain(5005UL, ServerGifts());
			Assert.DoesNotContain("5,000 Gold", Commands.Run("tree " + GiftList));

			Commands.Run("click ItemReceivePopup/Close");
			Commands.Run("click MailBox/13_ReceiveAll");
			Commands.Run("wait 0.5");

			string popup = Commands.Run("tree ItemReceivePopup");
			Assert.Contains("02_Name \"Diamonds\"", popup);
			Assert.Contains("03_Qty \"x 2\"", popup);
			// The seeded 250 diamonds plus the 100 gift give 350.
			Assert.Equal(350, SelfInfo.Instance.UserInfo.Diamond);
			Assert.Equal(arenaTickets + 2, MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(300));
			// Only the expired gift and the special gift are left on the server, in this order.
			Assert.Equal(new ulong[] { 5002, 5003 }, ServerGifts());
			Assert.DoesNotContain("05_Receive", Commands.Run("tree " + GiftList));
		}

		[Fact]
		public void AnEmptyMailboxListsNothingAndHasNothingToReceive()
		{
			SignInTests.SignInAsGuest();
			// The gifts are emptied after sign-in and before the mailbox opens, so the tab is
			// shown for a server holding no gifts.
			TestServer.Server.State.Player["Gifts"] = new JArray();
			Commands.Run("click 06_Screens/MailBox");
			Commands.Run("wait 0.5");
			Commands.Run("click MailBox/01_GiftTab");

			Assert.DoesNotContain("05_Receive", Commands.Run("tree " + GiftList));
			Commands.Run("click MailBox/13_ReceiveAll");
			Assert.Contains(_Lang.Str(1802), Commands.Run("tree MessagePopup"));
			// Receive-all is refused by the client itself: no giftreceiveall request reaches the
			// server.
			Assert.DoesNotContain(TestServer.Server.State.Requests, r => r.Type == "giftreceiveall");
		}
	}
}
