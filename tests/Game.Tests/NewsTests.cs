using System;
using System.Linq;
using MELNERIO;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The news kept on the device: shown once as a banner in the lobby, listed latest first, the
	/// earliest dropped when the list is full.
	/// </summary>
	public class NewsTests
	{
		private static void AddNewsAt(string index, DateTime showTime)
		{
			MonoSingleton<PopUpNewsData>.Instance.AddNewsAt(PopUpNewsData.Type.Gift, index, "icon", index, "detail", "desc", "OK", "Cancel", showTime, showTime.AddDays(30));
		}

		[Fact]
		public void ANewsShowsOnceAsABannerInTheLobbyAndIsKeptShown()
		{
			SignInTests.SignInAsGuest();
			MonoSingleton<PopUpNewsData>.Instance.AddNews(PopUpNewsData.Type.Gift, "GIFT_1", "icon", "A gift has arrived", "detail", "desc", "OK", "Cancel");
			Commands.Run("wait 4");
			Assert.Contains("Label \"A gift has arrived\"", Commands.Run("tree UIParentTrans/Impartation"));

			// The banner goes after three seconds, and the notice is not shown again, even once loaded anew.
			Commands.Run("wait 4");
			Assert.DoesNotContain("Impartation", Commands.Run("tree"));
			MonoSingleton<PopUpNewsData>.Instance.Load();
			Assert.True(MonoSingleton<PopUpNewsData>.Instance.GetNewsList()["GIFT_1"].isShown);
		}

		[Fact]
		public void NewsAreListedLatestFirstAndAFullListDropsTheEarliest()
		{
			TestServer.BootClient();
			PopUpNewsData news = MonoSingleton<PopUpNewsData>.Instance;
			AddNewsAt("march", new DateTime(2026, 3, 1));
			AddNewsAt("january", new DateTime(2027, 1, 5));
			AddNewsAt("december", new DateTime(2026, 12, 24));
			Assert.Equal(new[] { "january", "december", "march" }, news.GetSortedNewsList().Select(n => n.idx));

			for (int i = 0; i < news.MaxMessageNum - 3; i++)
				AddNewsAt("day" + i, new DateTime(2026, 6, 1).AddDays(i));
			AddNewsAt("last", new DateTime(2027, 2, 1));
			Assert.Equal(news.MaxMessageNum, news.GetNewsList().Count);
			Assert.False(news.GetNewsList().ContainsKey("march"));
			Assert.True(news.GetNewsList().ContainsKey("day0"));
		}
	}
}
