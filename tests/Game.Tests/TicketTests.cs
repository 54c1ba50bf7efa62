using System;
using MELNERIO;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The tickets kept from the lobby's scene switch: the top bar's ticket mode with the time to the
	/// next ticket, and the reminders scheduled while the game is in the background.
	/// </summary>
	public class TicketTests
	{
		[Fact]
		public void TheTopBarShowsTheTimeToTheNextTicketAndTheCountOnceItComes()
		{
			SignInTests.SignInAsGuest();
			// The arena's tickets (3 of 5, one an hour) were last counted at midnight.
			ServerTime.Initialize(new DateTime(2026, 1, 1, 0, 30, 0, DateTimeKind.Utc));
			MonoSingleton<FixedUI>.Instance.ChangeAPMode(true, 300);
			Commands.Run("wait 0.1");
			string bar = Commands.Run("tree FixedUI");
			Assert.Contains("05_AP \"3/5\"", bar);
			Assert.Contains("07_TicketTime \"30m ", bar);

			ServerTime.Initialize(new DateTime(2026, 1, 1, 1, 0, 2, DateTimeKind.Utc));
			Commands.Run("wait 0.1");
			bar = Commands.Run("tree FixedUI");
			Assert.Contains("05_AP \"4/5\"", bar);
			Assert.Contains("07_TicketTime \"59m 5", bar);
		}

		[Fact]
		public void InTheBackgroundRemindersAreScheduledForTicketsAndComingNews()
		{
			SignInTests.SignInAsGuest();
			ServerTime.Initialize(new DateTime(2026, 1, 1, 0, 30, 0, DateTimeKind.Utc));
			MonoSingleton<PopUpNewsData>.Instance.AddNewsAt(PopUpNewsData.Type.Gift, "LATER", "icon", "Later", "detail", "desc", "OK", "Cancel",
				ServerTime.Now.AddHours(1), ServerTime.Now.AddDays(1));

			string logged = Commands.Run("background");

			// The arena's 2 missing tickets at an hour each, and 5 minutes more; the news in an hour.
			Assert.Contains("reminder 100000010 in 7500000 ms", logged);
			Assert.Contains("ms: Later", logged);
			Assert.NotEqual(0, MonoSingleton<PopUpNewsData>.Instance.GetNewsList()["LATER"].pushID);
		}
	}
}
