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
		private const string Popup = "ChattingPopup/ChattingPopup/";

		/// <summary>
		/// Signed in, with the chat popup open; the waiting lets the popup forget the lines an
		/// earlier test sent (its spam count is kept across popups).
		/// </summary>
		internal static void OpenChat()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click ChattingBox");
			Commands.Run("wait 6");
		}

		internal static void Say(string text)
		{
			Commands.Run("type " + Popup + "ChatBox/bg " + text);
			Commands.Run("click " + Popup + "ChatBox/Enter");
			Commands.Run("wait 0.5");
		}

		/// <summary>
		/// Another player's chat client: the events it gets, as [name, data].
		/// </summary>
		internal static List<string> Listen(out SocketManager manager, ulong guild = 0)
		{
			List<string> events = new List<string>();
			manager = new SocketManager(new Uri("http://127.0.0.1:" + TestServer.Server.Port + "/socket.io/"), new SocketOptions());
			manager.Socket.On("event", (socket, packet, args) => events.Add(packet.Payload));
			EngineHost.Run(0.1f);
			// Acknowledged after the server's greeting ("ok") came.
			manager.Socket.Emit("joinGuild", guild);
			EngineHost.Run(0.1f);
			events.Clear();
			return events;
		}

		private static void Emit(SocketManager manager, string channel, string nick, string msg)
		{
			manager.Socket.Emit(channel, JsonConvert.SerializeObject(new { Nick = nick, Msg = msg }));
			EngineHost.Run(0.5f);
		}

		[Fact]
		public void AnotherPlayersLineComesThroughTheChatServerToTheLobbysChatBox()
		{
			SignInTests.SignInAsGuest();
			Listen(out SocketManager other);

			Emit(other, "chat", "Borin", "hi all");

			Assert.Contains("ChattingBox [UIButton] [UISprite chat_box]\n      Label \"[FFFFFF][Borin] [FFDC8C]hi all\"", Commands.Run("tree"));
			other.Close();
		}
	}
}
