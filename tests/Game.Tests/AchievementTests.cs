using MELNERIO;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The achievements popup from the lobby: each achievement's points against its level's goal, and
	/// the reward of a reached goal taken through the server stand-in.
	/// </summary>
	public class AchievementTests
	{
		[Fact]
		public void AReachedGoalsRewardIsTakenAndTheNextLevelShows()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/Achievement");
			string popup = Commands.Run("tree PopupAchievement");
			// Achievement 1: 12 points, its goals 1, 10, 50: working on 50, nothing to take.
			Assert.Contains("1\n    Name \"Adventurer\"\n    Point \"12\"\n    Goal \"/ 50\"", popup);
			Assert.Contains("3\n    Name \"Summoner\"\n    Point \"25\"\n    Goal \"/ 20\"\n    RewardIcon [UISprite diamond]\n    RewardQty \"30\"\n    Reward [UIButton]", popup);
			Assert.Contains("Reward [UIButton disabled]", popup);

			Commands.Run("click PopupAchievement/3/Reward");
			Commands.Run("wait 0.5");

			Assert.Equal(280, SelfInfo.Instance.UserInfo.Diamond);
			Assert.Equal(280, (int)TestServer.Server.State.User["Diamond"]);
			Assert.Equal(2, SelfInfo.Instance.Achievements.GetAchievement(3).Lv);
			Assert.Contains("3\n    Name \"Summoner\"\n    Point \"25\"\n    Goal \"\"", Commands.Run("tree PopupAchievement"));
			Assert.Contains("04_Diamond \"280\"", Commands.Run("tree ContentsMainView"));
		}
	}
}
