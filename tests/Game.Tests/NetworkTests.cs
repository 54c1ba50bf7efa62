/*
 * Sends coupon requests through CouponHTTPHandler to the test server and checks both what the
 * server received and what the callback got.
 */
using MELNERIO;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The client's protocol (HTTPHandlerBase's send, the coupon handler's receive) against the
	/// server stand-in.
	/// </summary>
	public class NetworkTests
	{
		private static List<HTTPResponse> VerifyCoupon(string code)
		{
			HTTPRequest req = new HTTPRequest("verifyCouponCode");
			req.EncodeStr("GameName", "MELNERIO");
			req.EncodeStr("CouponCode", code);
			List<HTTPResponse> answers = new List<HTTPResponse>();
			// The callback only appends, so an empty list means it was never called.
			// EngineHost.Run gives the answer half a second to arrive.
			CouponHTTPHandler.instance.SendRequest(req, (res, param) => answers.Add(res));
			EngineHost.Run(0.5f);
			return answers;
		}

		[Fact]
		public void RequestAndAnswerRoundTripThroughAesAndGzip()
		{
			TestServer.BootClient("Login");

			HTTPResponse res = Assert.Single(VerifyCoupon("WELCOME2024"));

			var received = Assert.Single(TestServer.Server.State.Requests);
			Assert.Equal("WELCOME2024", (string)received.Params["CouponCode"]);
			// VerifyCoupon never encodes GameVersion, so the send path adds it.
			Assert.Equal(DeviceController.GetAppVersion(), (string)received.Params["GameVersion"]);
			Assert.True(received.Gzip);
			// The decoded token must equal the one seeded for the first coupon.
			Assert.Equal((string)TestServer.Server.State.Coupons[0]["Token"], res.DecodeStr("CouponToken"));
		}

		[Fact]
		public void AnErrorCodeShowsItsMessageAndSkipsTheCallback()
		{
			TestServer.BootClient("Login");

			Assert.Empty(VerifyCoupon("NO-SUCH-CODE"));
			Assert.Contains(MELNERIOCouponError.Msg(MELNERIOCouponError.CODE.INVALID_COUPON), Commands.Run("tree"));
		}
	}
}
