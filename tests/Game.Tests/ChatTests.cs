/*
 * Drives the lobby's chat box and chat popup through UI commands, while a separate Socket.IO
 * client connected to the test server's chat endpoint plays a second player. The helpers sign in,
 * open the popup, type and send lines, and start listener clients that record the payload of every
 * "event" packet they receive. Tests then compare the rendered UI tree and the recorded payloads.
 * Notices and announcements are pushed through the test server's chat state instead of a listener.
 * Tests close their listener clients before they end.
 */
using BestHTTP.SocketIO;
using MELNERIO;
using Newtonsoft.Json;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The chat from the lobby's chat box, against the chat server stand-in; a second player is a
	/// Socket.IO client of its own.
	/// </summary>
	public class ChatTests
	{
		/// <summary>
		/// Prefix for the chat popup's children in click, type and tree commands.
		/// </summary>
		private const string Popup = "ChattingPopup/ChattingPopup/";

		/// <summary>
		/// Signed in, with the chat popup open; the waiting lets the popup forget the lines an
		/// earlier test sent (its spam count is kept across popups).
		/// </summary>
		internal static void OpenChat()
		{
			SignInTests.SignInAsGuest();
			// Clicking the lobby's chat box opens the chat popup.
			Commands.Run("click ChattingBox");
			Commands.Run("wait 6");
		}

		internal static void Say(string text)
		{
			// Types into the input sprite and presses Enter. The half-second wait lets the line
			// reach the chat server and come back before the caller reads the tree or the
			// listener's events.
			Commands.Run("type " + Popup + "ChatBox/bg " + text);
			Commands.Run("click " + Popup + "ChatBox/Enter");
			Commands.Run("wait 0.5");
		}

		/// <summary>
		/// Another player's chat client: the events it gets, as [name, data].
		/// </summary>
		internal static List<string> Listen(out SocketManager manager, ulong guild = 0)
		{
			// The handler appends to this same list after it is returned, so callers see events
			// that arrive later.
			List<string> events = new List<string>();
			// Each call makes its own SocketManager on the test server's port, so two calls act as
			// two separate players.
			manager = new SocketManager(new Uri("http://127.0.0.1:" + TestServer.Server.Port + "/socket.io/"), new SocketOptions());
			// Stores the raw packet payload, a JSON array led by the channel name, such as
			// ["chat", ...]. The tests match it with StartsWith.
			manager.Socket.On("event", (socket, packet, args) => events.Add(packet.Payload));
			EngineHost.Run(0.1f);
			// Acknowledged after the server's greeting ("ok") came.
			manager.Socket.Emit("joinGuild", guild);
			EngineHost.Run(0.1f);
			// Drops the greeting and the join reply so the list starts empty. AnEmptyLineIsNotSent
			// depends on this.
			events.Clear();
			return events;
		}

		private static void Emit(SocketManager manager, string channel, string nick, string msg)
		{
			// The body is a JSON string with Nick and Msg. The channel name picks the room, such
			// as "chat" or "korean".
			manager.Socket.Emit(channel, JsonConvert.SerializeObject(new { Nick = nick, Msg = msg }));
			EngineHost.Run(0.5f);
		}

		[Fact]
		public void AnotherPlayersLineComesThroughTheChatServerToTheLobbysChatBox()
		{
			SignInTests.SignInAsGuest();
			Listen(out SocketManager other);

			Emit(other, "chat", "Borin", "hi all");

			// In the lobby box, the nick is white inside brackets and the message is in FFDC8C.
			Assert.Contains("ChattingBox [UIButton] [UISprite chat_box]\n      Label \"[FFFFFF][Borin] [FFDC8C]hi all\"", Commands.Run("tree"));
			other.Close();
		}
		[Fact]
		public void ALineTypedInChannelAllComesBackToTheChatBoxAndToASecondPlayer()
		{
			OpenChat();
			List<string> heard = Listen(out SocketManager other);

			Say("Hello there");

			string tree = Commands.Run("tree");
			Assert.Contains("ChattingBox [UIButton] [UISprite chat_box]\n      Label \"[FFFFFF][Aria] [FFDC8C]Hello there\"", tree);
			// The popup's list wraps the nick in a NickLink url, which ANickInChatOpensTheUserInfo
			// clicks. The lobby box above shows the nick plainly.
			Assert.Contains("label \"[FFFFFF][[url=NickLink]Aria[/url]] [FFDC8C]Hello there\"", tree);
			Assert.Contains(heard, e => e.StartsWith("[\"chat\"") && e.Contains("Hello there"));
			other.Close();
		}

		[Fact]
		public void AnEmptyLineIsNotSent()
		{
			OpenChat();
			List<string> heard = Listen(out SocketManager other);

			// Enter is pressed with nothing typed.
			Commands.Run("click " + Popup + "ChatBox/Enter");
			Commands.Run("wait 0.5");

			Assert.Empty(heard);
			other.Close();
		}

		[Fact]
		public void AnotherChannelShowsOnlyItsOwnLines()
		{
			OpenChat();
			List<string> heard = Listen(out SocketManager other);

			Commands.Run("click " + Popup + "BtnChannelChange");
			// Button 002 is the channel whose label then reads "Korean".
			Commands.Run("click " + Popup + "ChannelButtons/ButtonList/002");
			// One line arrives on "chat" and one on "korean". The popup should keep only the
			// Korean one, and the player's own line should go out on "korean".
			Emit(other, "chat", "Borin", "a line for all");
			Emit(other, "korean", "Borin", "a line in Korean");
			Say("my line");

			string tree = Commands.Run("tree " + Popup);
			Assert.Contains("BtnChannelChange [UIButton] [UISprite btn_channel]\n    Label \"Korean\"", tree);
			Assert.Contains("a line in Korean", tree);
			Assert.DoesNotContain("a line for all", tree);
			Assert.Contains(heard, e => e.StartsWith("[\"korean\"") && e.Contains("my line"));
			other.Close();
		}

		[Fact]
		public void AGuildLineGoesToTheGuildsMembersOnly()
		{
			OpenChat();
			List<string> member = Listen(out SocketManager memberClient, 77);
			List<string> stranger = Listen(out SocketManager strangerClient, 88);

			// Switches the popup to the guild tab, so the next line is sent on "guild".
			Commands.Run("click " + Popup + "BtnGuild");
			Say("to the guild");

			Assert.Contains("to the guild", Commands.Run("tree " + Popup + "GuildList"));
			Assert.Contains(member, e => e.StartsWith("[\"guild\"") && e.Contains("to the guild") && e.Contains("Aria"));
			Assert.Empty(stranger);
			memberClient.Close();
			strangerClient.Close();
		}

		[Fact]
		public void TheFifthLineInAFewSecondsIsBlockedAndNotSent()
		{
			OpenChat();
			List<string> heard = Listen(out SocketManager other);

			// Six lines half a second apart span about three seconds. The listener gets only the
			// first four, and the fifth brings up the block message instead of being sent.
			for (int i = 1; i <= 6; i++)
				Say("line " + i);

			Assert.Equal(4, heard.Count);
			string tree = Commands.Run("tree " + Popup + "List");
			Assert.Contains("You can chat again in 10 seconds.", tree);
			Assert.DoesNotContain("line 5", tree);
			Assert.DoesNotContain("line 6", tree);
			// The block ends after its time, for the tests after this one.
			Commands.Run("wait 11");
			Say("line 7");
			Assert.Contains(heard, e => e.Contains("line 7"));
			other.Close();
		}

		[Fact]
		public void TheServersNoticeShowsInTheChatBoxUnderTheNoticeName()
		{
			SignInTests.SignInAsGuest();

			// The "admin" channel carries only Msg, with no Nick. The client shows it under the
			// name Notice.
			TestServer.Server.State.Chat.Send("admin", JsonConvert.SerializeObject(new { Msg = "Maintenance at noon" }));
			Commands.Run("wait 0.5");

			Assert.Contains("Label \"[FFFFFF][Notice] [FFDC8C]Maintenance at noon\"", Commands.Run("tree ChattingBox"));
		}

		[Fact]
		public void TheServersAnnouncementOfAnotherPlayersHeroShowsWithItsLinks()
		{
			OpenChat();

			TestServer.Server.State.Chat.Send("system", JsonConvert.SerializeObject(new { Nick = "Borin", ObjectType = 0, LocationType = 1, Grade = 3, ID = 1003 }));
			Commands.Run("wait 0.5");

			string line = "\"[url=NickLink]Borin[/url] got [FFFFFF][url=HeroLink]Rook[/url][-] (1 stars) from Hero Ticket.\"";
			// The same announcement shows in the popup's list (lowercase label) and in the lobby
			// box (Label).
			Assert.Contains("label " + line, Commands.Run("tree " + Popup + "List"));
			Assert.Contains("Label " + line, Commands.Run("tree ChattingBox"));
		}

		/// <summary>The chat popup opened after the player's own action (the player's commands) got something.</summary>
		private static string ChatAfter(params string[] commands)
		{
			SignInTests.SignInAsGuest();
			foreach (string command in commands)
			{
				Commands.Run(command);
				Commands.Run("wait 1");
			}
			Commands.Run("click ChattingBox");
			Commands.Run("wait 0.5");
			return Commands.Run("tree " + Popup + "List");
		}

		[Fact]
		public void AHeroDrawnInTheCubicRoomIsAnnouncedInThePopupNotTheBoxAndItsLinkOpensItsBookPage()
		{
			// Summons one hero from the bronze cubic, then closes the reveal screen.
			string list = ChatAfter("click 06_Screens/CubicUseView", "click CubicUseView/01_CubicUseList/Grid/1_Bronze/3_SummonOne",
				"click Character_Get/Get/Btn/BtnClose");

			Assert.Contains("label \"[url=NickLink]Aria[/url] got [FFFFFF][url=HeroLink]Rook[/url][-] (1 stars) from Bronze Cubic.\"", list);
			// The player's own draw goes only to the popup's list, not to the lobby box.
			Assert.DoesNotContain("Rook", Commands.Run("tree ChattingBox"));
			// Chat#2 is the second line in the list, and Rook is its hero link.
			Commands.Run("click " + Popup + "List/Chat#2 Rook");
			Assert.Contains("01_Name \"Rook\"", Commands.Run("tree CharacterBookInfo"));
		}

		[Fact]
		public void EquipmentCraftedAtTheForgeIsAnnouncedAndItsLinkOpensItsPopup()
		{
			string list = ChatAfter("click 06_Screens/InventoryView", "click Bottom/BtnBlackSmith", "click 01_List/Grid/10201",
				"click PopupBlackSmithEquipment/BtnCraft", "click MessagePopup/02_OK", "key Escape", "key Escape");

			Assert.Contains("label \"[url=NickLink]Aria[/url] crafted [4CE64C][url=ItemLink]Iron Helm[/url][-] (2 stars).\"", list);
			Commands.Run("click " + Popup + "List/Chat#2 \"Iron Helm\"");
			Assert.Contains("Name \"Iron Helm\"", Commands.Run("tree EquipmentPopup"));
		}

		[Fact]
		public void ANickInChatOpensTheUserInfoAndItsFriendRequestReachesTheServer()
		{
			OpenChat();
			Listen(out SocketManager other);
			Emit(other, "chat", "Borin", "hi Aria");

			// The second line (the first is the server's greeting) and its nick link.
			Commands.Run("click " + Popup + "List/Chat#2 Borin");
			Commands.Run("wait 0.5");
			Assert.Contains("Nick \"Borin\"", Commands.Run("tree ChatUserInfoPopup"));

			Commands.Run("click ChatUserInfoPopup/BtnRequest");
			Commands.Run("click MessagePopup/03_Yes");
			Commands.Run("wait 0.5");

			// The server records the request under USN 2002, and the client's waiting list holds
			// the same key with the nick Borin.
			Assert.Equal(2002UL, (ulong)TestServer.Server.State.Player["FriendWaits"].Last["USN"]);
			Assert.Equal("Borin", SelfInfo.Instance.FriendListInfo.WaitAcceptUserDic[2002].Nick);
			other.Close();
		}
	}
}
