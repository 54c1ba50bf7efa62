using MELNERIO;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The intro that a new player sees before the sign-in menu.
	/// </summary>
	public class IntroTests
	{
		[Fact]
		public void ANewPlayerSeesTheIntroSkipsItAndSignsIn()
		{
			TestServer.BootClient();
			PlayerPrefs.DeleteKey("AppVersion");
			Commands.Run("wait 1");
			string tree = Commands.Run("tree");
			Assert.Contains("BTNSkip [UIButton]", tree);
			Assert.DoesNotContain("GuestLogin", tree);

			Commands.Run("click Game_Start_Intro/BTNSkip");
			Assert.DoesNotContain("DownloadCutScene", Commands.Run("tree"));
			Commands.Run("click LoginMenu/GuestLogin");
			Commands.Run("wait 1");
			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);

			// Seen once: the next start goes straight to the sign-in menu.
			EngineHost.Reset();
			Commands.Boot();
			Commands.Run("wait 1");
			Assert.Contains("GuestLogin", Commands.Run("tree"));
		}
	}
}
