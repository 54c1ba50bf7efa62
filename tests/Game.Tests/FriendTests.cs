/*
 * Tests the friend screen reached after a guest sign-in: the lists of friends and of requests
 * received and sent, accepting, rejecting, removing, taking a friend's points, visiting a friend's
 * expedition and the SNS invite popup. Each UI action is followed by a short wait so the request
 * to TestServer and its answer finish. Then both the rendered tree and TestServer's stored player
 * sections (Friends, FriendRequests, FriendWaits) are checked. One test also sends a request
 * straight through GameHTTPHandler with a callback that fails the test, to show the server itself
 * refuses a repeat.
 */
using MELNERIO;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The friend screen from the lobby's main screen, against the server stand-in's friends
	/// (Cyra), requests got (Dain) and sent (Elna).
	/// </summary>
	public class FriendTests
	{
		/// <summary>
		/// Returns the tree only after the half-second wait, so the lists are already filled.
		/// </summary>
		private static string OpenFriends()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/FriendView");
			Commands.Run("wait 0.5");
			return Commands.Run("tree FriendView");
		}

		private static Newtonsoft.Json.Linq.JToken Player(string section)
		{
			// Reads a section of TestServer's live player data, so the changes the requests made
			// show up here.
			return TestServer.Server.State.Player[section];
		}

		[Fact]
		public void TheFriendScreenListsFriendsRequestsAndWaitingPlayers()
		{
			string tree = OpenFriends();

			Assert.Contains("01_FriendCount \"1\"", tree);
			Assert.Contains("02_Friends\n    Cyra\n", tree);
			// The AP button starts enabled with 5 points to take.
			Assert.Contains("11_APButton [UIButton] [UISprite btn_ap]\n        Point \"5\"", tree);
			Assert.Contains("03_Requests\n    Dain\n", tree);
			Assert.Contains("04_Waits\n    Elna\n", tree);
			// The newest request is still the scene switch, so the friend screen shows these lists
			// without sending a request of its own after it.
			Assert.Contains("sceneswitch", TestServer.Server.State.Requests.Last().Type);
		}

		[Fact]
		public void AcceptingARequestMakesAFriendOnce()
		{
			OpenFriends();

			Commands.Run("click 03_Requests/Dain/Anchor/AcceptBtn");
			Commands.Run("wait 0.5");

			string tree = Commands.Run("tree FriendView");
			Assert.Contains("01_FriendCount \"2\"", tree);
			// The accepted player now has a friend row with its visit button, and the server's
			// friend list grows to 2.
			Assert.Contains("    Dain\n      01_VisitButton", tree);
			Assert.DoesNotContain("03_Requests\n    Dain", tree);
			Assert.Empty(Player("FriendRequests"));
			Assert.Equal(2, Player("Friends").Count());
		}

		[Fact]
		public void RejectingARequestAndTakingBackOneSentDropsThem()
		{
			OpenFriends();

			Commands.Run("click 03_Requests/Dain/Anchor/CancelBtn");
			Commands.Run("click 04_Waits/Elna/01_RejectButton");
			Commands.Run("wait 0.5");

			string tree = Commands.Run("tree FriendView");
			// Both lists are now empty headers, each followed directly by the next section.
			Assert.Contains("03_Requests\n  04_Waits\n  05_Invite", tree);
			Assert.Empty(Player("FriendRequests"));
			Assert.Empty(Player("FriendWaits"));
			// The client's own record of sent requests is emptied too, not just the view.
			Assert.Empty(SelfInfo.Instance.FriendListInfo.WaitAcceptUserDic);
		}

		[Fact]
		public void RemovingAFriendDropsTheRow()
		{
			OpenFriends();

			Commands.Run("click 02_Friends/Cyra/09_RemoveButton");
			Commands.Run("wait 0.5");

			// With the only friend gone, the count reads 0 and the friends list is empty.
			Assert.Contains("01_FriendCount \"0\"\n  02_Friends\n  03_Requests", Commands.Run("tree FriendView"));
			Assert.Empty(Player("Friends"));
		}

		[Fact]
		public void AFriendsActionAndHonorPointsAreTakenOnce()
		{
			OpenFriends();

			Commands.Run("click 02_Friends/Cyra/11_APButton");
			Commands.Run("click 02_Friends/Cyra/10_HonorButton");
			Commands.Run("wait 0.5");

			Assert.Equal(65, SelfInfo.Instance.UserInfo.TotalAP);
			Assert.Equal(50, SelfInfo.Instance.UserInfo.HNP);
			string tree = Commands.Run("tree FriendView");
			// Once taken, both buttons are disabled and show 0 points; the honour total also
			// reaches the fixed top bar.
			Assert.Contains("10_HonorButton [UIButton disabled] [UISprite btn_honor]\n        Point \"0\"", tree);
			Assert.Contains("11_APButton [UIButton disabled] [UISprite btn_ap]\n        Point \"0\"", tree);
			Assert.Contains("03_HonorPoint \"50\"", Commands.Run("tree FixedUI"));

			// The server gives the points once.
			GameHTTPHandler.instance.SendRequest(FriendRequest("friendapreceive", 3003), (res, param) => Assert.Fail("taken twice"));
			Commands.Run("wait 0.5");
			// The refusal shows as FRIEND_NOTHING_TO_TAKE in a message, and the server's TotalAP
			// stays 65.
			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.FRIEND_NOTHING_TO_TAKE), Commands.Run("tree MessagePopup"));
			Assert.Equal(65, (int)TestServer.Server.State.User["TotalAP"]);
		}

		[Fact]
		public void VisitingAFriendShowsTheirDeckHeroesWithTheirEquipmentAndTheHeroesInfo()
		{
			VisitCyra();

			Assert.Contains("01_Name \"Cyra\"", Commands.Run("tree FriendExpeditionView/01_Name"));
			// Rook wears Cyra's Iron Sword +3 (the player holds no item of that ISN).
			string rook = Commands.Run("tree FriendExpeditionView/02_HeroList/0_Slot");
			Assert.Contains("12_Thumbnail [UITexture hero_rook]", rook);
			Assert.Contains("0_Weapon\n        EquipItem\n          01_Icon [UITexture equip_10001]\n          02_Frame [UISprite equip_frame_2]\n          03_ReinforceLv \"+3\"", rook);
			Assert.Contains("12_Thumbnail [UITexture hero_vex]", Commands.Run("tree FriendExpeditionView/02_HeroList/1_Slot"));

			Commands.Run("click FriendExpeditionView/02_HeroList/0_Slot/HeroItemWithEquipment");
			string info = Commands.Run("tree HeroInfoView");
			Assert.Contains("01_Name \"Rook\"", info);
			Assert.Contains("01_Icon [UITexture equip_10001]", info);
			// A visited hero's info has no action buttons, and its equipment slots open no
			// management popup.
			Assert.DoesNotContain("14_Actions", info);
			Commands.Run("click HeroInfoView/10_Equipment/0_Weapon");
			Assert.StartsWith("error: no object", Commands.Run("tree PopupCharEquipManagement"));

			// Escape steps back one screen at a time: first to the expedition, then to the friend
			// list.
			Commands.Run("key Escape");
			Assert.Contains("01_Name \"Cyra\"", Commands.Run("tree FriendExpeditionView/01_Name"));
			Commands.Run("key Escape");
			Assert.Contains("02_Friends\n    Cyra\n", Commands.Run("tree FriendView"));
		}

		[Fact]
		public void TheEquipmentPopupShowsTheVisitedPlayersPieceOnlyWhileTheirExpeditionIsOpen()
		{
			VisitCyra();

			Commands.Run("click FriendExpeditionView/02_HeroList/0_Slot/HeroItemWithEquipment/41_Equipment/0_Weapon");
			Assert.Contains("ReinforceLv \"+3\"", Commands.Run("tree EquipmentPopup/Box/Main/Equip/Image"));
			// While the visit is open, the popup shows the visited piece with equipISN left at 0,
			// so it points at no item of the player's.
			Assert.Equal(0UL, EquipPopup.equipISN);
			Commands.Run("click EquipmentPopup/Box/Main/Menu/0");
			Assert.StartsWith("error: inactive", Commands.Run("tree EquipmentPopup"));

			// Left, the visit is still the last one, and the player's own piece shows.
			Commands.Run("key Escape");
			// Opening the popup for ISN 101 after leaving must show the player's own piece, +2,
			// and set equipISN to 101.
			EquipPopup.BtnOne(10001, EquipPopup.EPHASE.SHOW, null, "OK", string.Empty, 101);
			Assert.Contains("ReinforceLv \"+2\"", Commands.Run("tree EquipmentPopup/Box/Main/Equip/Image"));
			Assert.Equal(101UL, EquipPopup.equipISN);
		}

		private static void VisitCyra()
		{
			OpenFriends();
			Commands.Run("click 02_Friends/Cyra/01_VisitButton");
			Commands.Run("wait 0.5");
		}

		[Fact]
		public void TheSNSInvitationListsNoFriendWhileFacebookIsNotSignedIn()
		{
			OpenFriends();

			Commands.Run("click 05_Invite");
			Commands.Run("wait 0.5");

			// Without a Facebook sign-in the list stays empty and the empty notice shows.
			Assert.Contains("PopupFriendList\n  List\n  Empty \"No SNS friends to invite.\"", Commands.Run("tree PopupFriendList"));
		}

		private static HTTPRequest FriendRequest(string type, ulong usn)
		{
			// Builds a request of the given type whose only field is FriendUSN.
			HTTPRequest req = new HTTPRequest(type);
			req.EncodeUInt64("FriendUSN", usn);
			return req;
		}
	}
}
