using MELNERIO;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The settings popup from the lobby: music, FPS and screen on, kept after a restart.
	/// </summary>
	public class SettingsTests
	{
		private static AudioSource Music
		{
			get { return BGMControlCenter.Instance.GetComponent<AudioSource>(); }
		}

		[Fact]
		public void TheSettingsTurnMusicOffAndOnAndChangeFpsKeptAfterARestart()
		{
			SignInTests.SignInAsGuest();
			// The sign-in's music fades out for a second before the lobby's starts.
			Commands.Run("wait 1");
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
			Assert.Equal("lobbyBgm", Music.clip.name);
			Assert.True(Music.isPlaying);
			Assert.Equal(1f, Music.volume);

			Commands.Run("click 06_Screens/Settings");
			Commands.Run("click SettingPopup/01_Music");
			Assert.Equal(0f, Music.volume);
			Commands.Run("click SettingPopup/01_Music");
			Assert.Equal(1f, Music.volume);
			Commands.Run("click SettingPopup/01_Music");
			Commands.Run("click SettingPopup/05_Fps60");
			Commands.Run("click SettingPopup/02_ScreenOn");
			Assert.Equal(60, Application.targetFrameRate);
			Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);

			// The player started again on the same device's data.
			EngineHost.Reset();
			Commands.Boot();
			Commands.Run("wait 1");
			Assert.Equal(60, Application.targetFrameRate);
			Commands.Run("click LoginMenu/GuestLogin");
			Commands.Run("wait 1");
			Assert.Equal(0f, Music.volume);
			Commands.Run("click 06_Screens/Settings");
			string popup = Commands.Run("tree SettingPopup");
			Assert.Contains("01_Music [UIToggle off]", popup);
			Assert.Contains("02_ScreenOn [UIToggle off]", popup);
			Assert.Contains("05_Fps60 [UIToggle on]", popup);
			Assert.Contains("04_Fps30 [UIToggle off]", popup);
		}
	}
}
