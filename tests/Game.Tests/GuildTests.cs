/*
 * Tests the guild screen after a guest sign-in, checking the tree of GuildView and its popups as
 * well as TestServer's stored guild array after each leader action. That array holds the player's
 * own membership at 0 (Status, Greeting), the guild's info at 1 (Intro) and the member list at 2.
 * The assertions pair Status 0 with LEADER, 1 with HELPER and 2 with NORMAL. OpenGuild writes the
 * player's rank before signing in, so the client receives it with the login data.
 */
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The guild screen from the lobby's main screen, against the server stand-in's guild 77: the
	/// player (Aria, its leader), Borin (a member) and Fenn (its one helper).
	/// </summary>
	public class GuildTests
	{
		/// <summary>
		/// Signed in (with the player's rank in the guild given) and the guild screen open.
		/// </summary>
		private static string OpenGuild(int status = 0)
		{
			// The rank is set after BootClient and before the guest sign-in, so the login answer
			// carries it; the default 0 makes the player leader.
			TestServer.BootClient();
			Guild()[0]["Status"] = status;
			Commands.Run("wait 1");
			Commands.Run("click UIParentTrans/LoginMenu/GuestLogin");
			Commands.Run("wait 1");
			Commands.Run("click 06_Screens/GuildView");
			return Commands.Run("tree GuildView");
		}

		private static JArray Guild()
		{
			return (JArray)TestServer.Server.State.Player["Login"]["Guild"];
		}

		private static JToken Member(ulong usn)
		{
			// Returns null when no member has the USN, which the banish test relies on.
			return Guild()[2].FirstOrDefault(m => (ulong)m["USN"] == usn);
		}

		/// <summary>
		/// Clicks the member's button in the member's popup and says yes.
		/// </summary>
		private static void ActOn(string nick, string button)
		{
			// The member's row is found by nickname, then the popup's button, then the
			// confirmation; the wait lets the request finish.
			Commands.Run("click 05_Members/" + nick);
			Commands.Run("click MemberInfo/" + button);
			Commands.Run("click MessagePopup/03_Yes");
			Commands.Run("wait 0.5");
		}

		[Fact]
		public void TheGuildScreenShowsTheGuildAndItsMembers()
		{
			string tree = OpenGuild();

			Assert.Contains("01_Name \"Dawn Watch\"\n  02_Intro \"We fight at dawn.\"\n  03_Leader \"Aria\"\n  04_MemberCount \"3\"", tree);
			Assert.Contains("Aria [UIButton] [UISprite guild_member]\n      Nick \"Aria\"\n      Level \"12\"\n      Status \"LEADER\"", tree);
			Assert.Contains("Borin [UIButton] [UISprite guild_member]\n      Nick \"Borin\"\n      Level \"9\"\n      Status \"NORMAL\"", tree);
			Assert.Contains("Status \"HELPER\"", tree);
		}

		[Fact]
		public void TheLeaderAppointsAHelperAndDismissesOneWhileAnotherStays()
		{
			OpenGuild();

			ActOn("Fenn", "BtnHelper");
			// Dismissing the only helper is refused with NEED_ONE_HELPER and nothing changes.
			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.NEED_ONE_HELPER), Commands.Run("tree MessagePopup"));
			Commands.Run("click MessagePopup/02_OK");

			// Appointing member 2002 first leaves a second helper, so the other one can then be
			// dismissed; afterwards 2002 has Status 1 and 6006 Status 2.
			ActOn("Borin", "BtnHelper");
			ActOn("Fenn", "BtnHelper");

			string tree = Commands.Run("tree GuildView");
			Assert.Contains("Borin [UIButton] [UISprite guild_member]\n      Nick \"Borin\"\n      Level \"9\"\n      Status \"HELPER\"", tree);
			Assert.Contains("Fenn [UIButton] [UISprite guild_member]\n      Nick \"Fenn\"\n      Level \"14\"\n      Status \"NORMAL\"", tree);
			Assert.Equal(1, (int)Member(2002)["Status"]);
			Assert.Equal(2, (int)Member(6006)["Status"]);
		}

		[Fact]
		public void TheLeaderBanishesAMember()
		{
			OpenGuild();

			ActOn("Borin", "BtnBanish");

			string tree = Commands.Run("tree GuildView");
			// The count drops from 3 to 2 and the member is gone from the server's list.
			Assert.Contains("04_MemberCount \"2\"", tree);
			Assert.DoesNotContain("Borin", tree);
			Assert.Null(Member(2002));
		}

		[Fact]
		public void AfterHandingOverTheLeadThePlayerMayNotChangeTheIntro()
		{
			OpenGuild();

			ActOn("Borin", "BtnGiveBoss");
			string tree = Commands.Run("tree GuildView");
			Assert.Contains("03_Leader \"Borin\"", tree);
			Assert.Contains("Nick \"Aria\"\n      Level \"12\"\n      Status \"NORMAL\"", tree);
			// Handing over makes member 2002 leader, Status 0, and the player a normal member,
			// Status 2.
			Assert.Equal(0, (int)Member(2002)["Status"]);
			Assert.Equal(2, (int)Guild()[0]["Status"]);

			// The intro button is now refused with GUILD_LEADER_ONLY.
			Commands.Run("click 07_ModifyIntro");
			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.GUILD_LEADER_ONLY), Commands.Run("tree MessagePopup"));
		}

		[Fact]
		public void TheLeaderWritesTheIntroAndAnyMemberTheirGreeting()
		{
			OpenGuild();

			Commands.Run("click 07_ModifyIntro");
			Commands.Run("type ModifyIntro/Input Dawn breaks for us");
			Commands.Run("click ModifyIntro/BtnModify");
			Commands.Run("click 06_Greeting");
			Commands.Run("type WriteGreeting/Input Good morning");
			Commands.Run("click WriteGreeting/BtnEnter");
			Commands.Run("wait 0.5");
			// Clicking the player's own row opens WatchGreeting with the greeting just written.
			Commands.Run("click 05_Members/Aria");

			Assert.Contains("02_Intro \"Dawn breaks for us\"", Commands.Run("tree GuildView"));
			Assert.Contains("GreetingMessage \"Good morning\"", Commands.Run("tree WatchGreeting"));
			// The intro is stored in the guild's info entry and the greeting in the player's own
			// entry.
			Assert.Equal("Dawn breaks for us", (string)Guild()[1]["Intro"]);
			Assert.Equal("Good morning", (string)Guild()[0]["Greeting"]);
		}

		[Fact]
		public void AMemberSeesOnlyGreetingsAndTheServerRefusesTheLeadersRequests()
		{
			// Rank 2 makes the player a normal member.
			OpenGuild(2);

			Commands.Run("click 05_Members/Borin");
			string tree = Commands.Run("tree GuildPopup");
			Assert.Contains("WatchGreeting", tree);
			Assert.DoesNotContain("BtnBanish", tree);

			// Each leader-only request is sent directly with both fields any of them reads; the
			// callback fails the test if one succeeds, and the OK click clears the message before
			// the next round looks for it.
			foreach (string type in new[] { "guild/deportFromGuild", "guild/transferLeaderOfGuild", "guild/setHelper", "guild/modifyIntro" })
			{
				HTTPRequest req = new HTTPRequest(type);
				req.EncodeUInt64("MemberUSN", 2002);
				req.EncodeStr("Intro", "mine now");
				GameHTTPHandler.instance.SendRequest(req, (res, param) => Assert.Fail(type + " was done"));
				Commands.Run("wait 0.5");
				Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.GUILD_LEADER_ONLY), Commands.Run("tree MessagePopup"));
				Commands.Run("click MessagePopup/02_OK");
			}
			// The member list keeps its 2 entries and the intro is unchanged.
			Assert.Equal(2, Guild()[2].Count());
			Assert.Equal("We fight at dawn.", (string)Guild()[1]["Intro"]);
		}

		[Fact]
		public void AnotherGuildOpensByItsNumber()
		{
			OpenGuild();

			// Guild 88 loads by number into the same view, and the greeting button is absent for a
			// guild the player does not belong to.
			ContentsViewBase.GetView<GuildView>(ViewNo.kGuildView).OpenOtherGuild(88);
			Commands.Run("wait 0.5");

			string tree = Commands.Run("tree GuildView");
			Assert.Contains("01_Name \"Night Owls\"\n  02_Intro \"We never sleep.\"\n  03_Leader \"Gale\"\n  04_MemberCount \"1\"", tree);
			Assert.DoesNotContain("06_Greeting", tree);
		}
	}
}
