using MELNERIO;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The guest sign-in from the program's start to the lobby's main screen, driven with the
	/// player's commands against the server stand-in.
	/// </summary>
	public class SignInTests
	{
		/// <summary>
		/// The game started as the player starts it and, on its Login scene, the guest button
		/// clicked; playerUdid: the device that owns the seeded player (null: the first to sign in).
		/// </summary>
		public static void SignInAsGuest(string playerUdid = null)
		{
			TestServer.BootClient();
			TestServer.Server.State.PlayerUdid = playerUdid;
			Commands.Run("wait 1");
			Commands.Run("click UIParentTrans/LoginMenu/GuestLogin");
			Commands.Run("wait 1");
		}

		[Fact]
		public void TheGuestButtonSignsInAndReachesTheLobbysMainScreen()
		{
			SignInAsGuest();

			string tree = Commands.Run("tree");
			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);
			Assert.Contains("01_Nick \"Aria\"", tree);
			Assert.Contains("02_Level \"Lv.12\"", tree);
			Assert.Contains("03_Gold \"15,000\"", tree);
			Assert.Contains("MyHomeView [UIButton]", tree);
			Assert.Contains("GarrisonView [UIButton]", tree);
			// The login server saw this device first, so its udid owns the seeded player.
			Assert.Equal(TestServer.Server.State.PlayerUdid, Assert.Single(TestServer.Server.State.SeenUdids));
			Assert.Equal(new[] { "pjcharget", "sceneswitch" }, TestServer.Server.State.Requests.Select(r => r.Type));
			Assert.True(TestServer.Server.State.Requests[0].Gzip);
		}

		/// <summary>
		/// A device with no player signed in (the seeded one is another device's), and the opening
		/// battle played to its end: back on the sign-in scene, asked for a name.
		/// </summary>
		public static DGWGameRule_Cinematic PlayTheOpeningAsANewPlayer()
		{
			SignInAsGuest("another-device");

			// The opening's scripted battle (CinematicBattleCharData's heroes) plays by itself.
			Assert.Equal(SceneList.Battle, SceneChanger.curScene);
			DGWGameRule_Cinematic cinematic = Assert.IsType<DGWGameRule_Cinematic>(DGWGameRule.Instance);
			Assert.Contains("5 [UIButton]\n    Label \"Sela\"", Commands.Run("tree InGameUI/Heroes"));
			// It lasts some 800 to 900 seconds of game time, by the dice; the bound leaves room.
			for (int second = 0; second < 3000 && SceneChanger.curScene == SceneList.Battle; second += 10)
			{
				Commands.Run("wait 10");
			}

			return cinematic;
		}

		/// <summary>A new player's run to the lobby: the opening, then the name (typed, OK).</summary>
		public static void StartAsANewPlayer(string nick)
		{
			PlayTheOpeningAsANewPlayer();
			Commands.Run("type PopupGetUserName/03_Name " + nick);
			Commands.Run("click PopupGetUserName/04_OK");
			Commands.Run("wait 1");
		}

		[Fact]
		public void ADeviceWithNoPlayerPlaysTheOpeningBattleThenNamesItsNewPlayer()
		{
			DGWGameRule_Cinematic cinematic = PlayTheOpeningAsANewPlayer();

			// Both enemy teams were fought; then back to the sign-in scene, asked for a name.
			Assert.Same(cinematic.antagonistTeam[1], cinematic.LeftTeam);
			Assert.Equal(SceneList.Login, SceneChanger.curScene);
			Assert.Contains("03_Name [UIInput \"\"]", Commands.Run("tree PopupGetUserName"));

			// An empty name is refused by the prompt itself.
			Commands.Run("click PopupGetUserName/04_OK");
			Assert.Contains("\"Enter a name.\"", Commands.Run("tree MessagePopup"));
			Assert.DoesNotContain(TestServer.Server.State.Requests, r => r.Type == "pjcharadd");
			Commands.Run("click MessagePopup/02_OK");

			Commands.Run("type PopupGetUserName/03_Name Tamsin");
			Commands.Run("click PopupGetUserName/04_OK");
			Commands.Run("wait 1");

			// The server made the account, now this device's: level 1, the seed's starting deck,
			// no garrison, no stage cleared; the lobby shows it.
			string tree = Commands.Run("tree");
			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);
			Assert.Contains("01_Nick \"Tamsin\"", tree);
			Assert.Contains("02_Level \"Lv.1\"", tree);
			Assert.Equal(TestServer.Server.State.PlayerUdid, TestServer.Server.State.Sessions.Values.Last().Udid);
			Assert.Equal("Tamsin", (string)TestServer.Server.State.User["Nick"]);
			Assert.Equal(new ulong[] { 1, 2, 3, 4, 5, 0 }, SelfInfo.Instance.GetNormalSelCharDeck().CharInvenCSNs);
			Assert.Null(TestServer.Server.State.Player["Garrison"]);
			Assert.Empty(TestServer.Server.State.Player["Login"]["PvEDungeons"]);
		}
	}
}
