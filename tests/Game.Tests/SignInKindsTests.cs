using MELNERIO;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The other sign-in kinds of the login menu, linking a guest to one of them, and logout, driven
	/// with the player's commands against the login server stand-in.
	/// </summary>
	public class SignInKindsTests
	{
		private static void ClickAndWait(string path)
		{
			Commands.Run("click " + path);
			Commands.Run("wait 1");
		}

		[Fact]
		public void FacebookSignsInToTheAccountTiedToItFromAnotherDevice()
		{
			TestServer.BootClient();
			TestServer.Server.State.PlayerUdid = "first-device";
			TestServer.Server.State.Linked["facebook"] = "first-device";
			Commands.Run("wait 1");
			ClickAndWait("LoginMenu/FacebookLogin");

			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);
			Assert.Contains("01_Nick \"Aria\"", Commands.Run("tree"));
			Assert.Equal("facebook", DGWPlayerPrefs.GetString("SNSLogin", string.Empty));
		}

		[Fact]
		public void GoogleHandsAPassportThatEndsInTheTicketForTheLobby()
		{
			TestServer.BootClient();
			Commands.Run("wait 1");
			ClickAndWait("LoginMenu/GoogleLogin");

			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);
			// The first to sign in owns the seeded player; Google is now tied to that account.
			Assert.Equal(TestServer.Server.State.PlayerUdid, TestServer.Server.State.Linked["google"]);
			Assert.StartsWith("GooglePassport:", (string)TestServer.Server.State.Requests[0].Params["LoginTicket"]);
			Assert.Empty(TestServer.Server.State.Passports);
		}

		[Fact]
		public void ALinkedGuestRestartsAndItsGuestSignInGoesThroughTheLinkedKind()
		{
			SignInTests.SignInAsGuest();
			ClickAndWait("06_Screens/Settings");
			ClickAndWait("SettingPopup/07_LinkFacebook");

			// The link restarts the game, which comes back to the sign-in menu.
			Assert.Equal(TestServer.Server.State.PlayerUdid, TestServer.Server.State.Linked["facebook"]);
			Commands.Run("wait 1");
			Assert.Equal(SceneList.Login, SceneChanger.curScene);

			// The guest sign-in of a linked account is answered NEED_FACEBOOK_AUTH: Facebook signs in.
			ClickAndWait("LoginMenu/GuestLogin");
			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);
			Assert.Equal("facebook", DGWPlayerPrefs.GetString("SNSLogin", string.Empty));
		}

		[Fact]
		public void ASignInPagesErrorIsShownByItsMessage()
		{
			TestServer.BootClient();
			TestServer.Server.FailNext("auth/facebook", (int)MELNERIOError.CODE.USER_BANNED);
			Commands.Run("wait 1");
			ClickAndWait("LoginMenu/FacebookLogin");

			Assert.Equal(SceneList.Login, SceneChanger.curScene);
			Assert.Contains("01_Message \"" + MELNERIOError.Msg(MELNERIOError.CODE.USER_BANNED) + "\"", Commands.Run("tree MessagePopup"));
			Assert.Empty(TestServer.Server.State.Requests);
		}

		[Fact]
		public void LogoutFromTheSettingsReturnsToTheStart()
		{
			SignInTests.SignInAsGuest();
			ClickAndWait("06_Screens/Settings");
			ClickAndWait("SettingPopup/06_Logout");
			Commands.Run("wait 1");

			Assert.Equal(SceneList.Login, SceneChanger.curScene);
			Assert.Contains("GuestLogin", Commands.Run("tree"));
			Assert.Empty(TestServer.Server.State.Sessions);
			Assert.False(DGWPlayerPrefs.HasKey("SNSLogin"));
		}
	}
}
