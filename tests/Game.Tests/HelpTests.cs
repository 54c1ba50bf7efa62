/*
 * Covers the lobby's guide book, its help pictures and the image help screen, each after a guest
 * sign-in. The guide book's first opening plays a one-time tutorial speech that closes the book
 * once tapped through. Every test that needs the book open therefore taps through it and opens the
 * book again.
 */
using MELNERIO;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The guide book with its tips and help pictures, and the image help, from the lobby.
	/// </summary>
	public class HelpTests
	{
		[Fact]
		public void TheGuideBookOpensOnItsFirstTipAfterItsTutorialAndKeepsTheChosenTip()
		{
			SignInTests.SignInAsGuest();
			// The first time, the book's tutorial speech plays, and its end closes the book.
			Commands.Run("click 06_Screens/GuideBook");
			Assert.Contains("\"The guide book holds a tip for every part of the game. Open it whenever you need.\"", Commands.Run("tree SpeechPanel"));
			TutorialTests.TapThrough(1);
			Assert.Contains("inactive", Commands.Run("tree GuideBookPopup"));
			// Finishing the speech sets kGuideBookComplete, so later openings skip it.
			Assert.True(TutorialProcessInfo.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kGuideBookComplete));

			Commands.Run("click 06_Screens/GuideBook");
			Commands.Run("click GuideBookPopup/07_TipTab");
			string tips = Commands.Run("tree GuideBookPopup/14_TipPage");
			// The tip list starts with 10001 toggled on and its text shown.
			Assert.Contains("10001\n        01_Button [UIToggle on]", tips);
			Assert.Contains("Text \"Heroes act by speed. Use skills when they are ready.\"", tips);

			Commands.Run("click Grid/10003/01_Button");
			Assert.Contains("Text \"Put heroes to work in buildings to gather goods.\"", Commands.Run("tree RightPanel"));
			Commands.Run("click GuideBookPopup/15_Close");
			Commands.Run("click 06_Screens/GuideBook");
			// Reopening keeps 10003 chosen instead of going back to the first tip.
			Assert.Contains("10003\n        01_Button [UIToggle on]", Commands.Run("tree GuideBookPopup/14_TipPage"));
		}

		[Fact]
		public void AGuideBookPagesHelpButtonShowsItsHelpPicture()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/GuideBook");
			TutorialTests.TapThrough(1);
			Commands.Run("click 06_Screens/GuideBook");
			Commands.Run("click GuideBookPopup/02_HeroTab");
			Commands.Run("click 09_HeroPage/Rebirth");

			Assert.Contains("01_HelpImage [UITexture tutor04]", Commands.Run("tree HelpPopup"));
			// The help popup opens over the hero page, which stays active beneath it.
			Assert.DoesNotContain("inactive", Commands.Run("tree GuideBookPopup/09_HeroPage"));
		}

		[Fact]
		public void TheImageHelpButtonOpensTheImageHelpScreenWithItsPicture()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/Help");

			Assert.Contains("01_Image [UITexture help_lobby]", Commands.Run("tree ImageHelpView"));
			// Escape closes the image help and returns to the main view.
			Commands.Run("key Escape");
			Assert.Contains("ContentsMainView", Commands.Run("tree"));
		}
	}
}
