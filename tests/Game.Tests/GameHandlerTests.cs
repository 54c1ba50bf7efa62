using MELNERIO;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game server handler's (GameHTTPHandler_Clone) error paths against the server stand-in.
	/// </summary>
	public class GameHandlerTests
	{
		private const string UDID = "test-device";

		private static List<HTTPResponse> Send(string type)
		{
			List<HTTPResponse> answers = new List<HTTPResponse>();
			GameHTTPHandler.instance.SendRequest(new HTTPRequest(type), (res, param) => answers.Add(res));
			return answers;
		}

		/// <summary>
		/// The game in its Login scene, signed in as the seeded player with a ticket the login
		/// server gave this device.
		/// </summary>
		private static void SignIn()
		{
			TestServer.BootClient("Login");
			TestServer.Server.State.PlayerUdid = UDID;
			TestServer.Server.State.Tickets["ticket-1"] = UDID;
			HTTPRequest req = new HTTPRequest("pjcharget");
			req.EncodeStr("LoginTicket", "ticket-1");
			List<HTTPResponse> answers = new List<HTTPResponse>();
			GameHTTPHandler.instance.SendRequest(req, (res, param) => answers.Add(res));
			EngineHost.Run(0.5f);
			Assert.Single(answers);
		}

		[Fact]
		public void AGameErrorCodeShowsItsMessageAndSkipsTheCallback()
		{
			SignIn();
			// Only the next sceneswitch fails; the callback is expected never to run, while the
			// error's message appears in the UI tree.
			TestServer.Server.FailNext("sceneswitch", (int)MELNERIOError.CODE.NOT_ENOUGH_GOLD);

			List<HTTPResponse> answers = Send("sceneswitch");
			EngineHost.Run(0.5f);

			Assert.Empty(answers);
			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), Commands.Run("tree"));
		}

		[Fact]
		public void ResultNotReadyYetIsSentAgainUntilTheResultComes()
		{
			SignIn();
			TestServer.Server.FailNext("sceneswitch", (int)MELNERIOError.CODE.RESULT_NOT_READY_YET, 2);

			List<HTTPResponse> answers = Send("sceneswitch");
			EngineHost.Run(0.5f);

			Assert.Single(answers);
			var sent = TestServer.Server.State.Requests.Where(r => r.Type == "sceneswitch").ToList();
			// Two not-ready replies plus the real answer make three sends, and all three carry one
			// SeqNum, so a resend reuses the request's sequence number.
			Assert.Equal(3, sent.Count);
			Assert.Single(sent.Select(r => (ulong)r.Params["SeqNum"]).Distinct());

			// The run's timer ends with its answer: a not-ready reply long after is sent again too.
			EngineHost.Run(21f);
			TestServer.Server.FailNext("sceneswitch", (int)MELNERIOError.CODE.RESULT_NOT_READY_YET);
			List<HTTPResponse> later = Send("sceneswitch");
			EngineHost.Run(0.5f);
			Assert.Single(later);
			Assert.DoesNotContain("ReConnectPopup", Commands.Run("tree"));
		}

		[Fact]
		public void AnEndedSessionSignsInAgainWithTheLoginTicketThenSendsTheRequestAgain()
		{
			SignInTests.SignInAsGuest();
			string ticket = (string)TestServer.Server.State.Requests[0].Params["LoginTicket"];
			TestServer.Server.State.Requests.Clear();
			// With the server's sessions cleared, the next request meets an ended session and
			// triggers the sign-in with the earlier ticket.
			TestServer.Server.State.Sessions.Clear();

			List<HTTPResponse> answers = Send("sceneswitch");
			EngineHost.Run(0.5f);

			Assert.Single(answers);
			Assert.Equal(new[] { "sceneswitch", "pjcharget", "sceneswitch" }, TestServer.Server.State.Requests.Select(r => r.Type));
			Assert.Equal(ticket, (string)TestServer.Server.State.Requests[1].Params["LoginTicket"]);
		}

		[Fact]
		public void AServerThatDoesNotAnswerLeadsToTheRetryOrRestartPopup()
		{
			SignIn();
			TestServer.Server.Stalled = true;

			List<HTTPResponse> answers = Send("sceneswitch");
			// The timeout falls between 19 and 21 seconds: no popup at 19 s, a popup by 21 s.
			EngineHost.Run(19f);
			Assert.DoesNotContain("ReConnectPopup", Commands.Run("tree"));
			EngineHost.Run(2f);
			Assert.Contains("ReConnectPopup", Commands.Run("tree"));

			TestServer.Server.Stalled = false;
			// Yes on the popup sends the request again, and with the server answering it gets its
			// one answer.
			Commands.Run("click UIParentTrans/ReConnectPopup/03_Yes");
			EngineHost.Run(0.5f);
			Assert.Single(answers);
		}
	}
}
