using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A hero's actions: reinforce, rebirth and the face hero from its info (opened in My Home),
	/// and transcendence from the main screen.
	/// </summary>
	public class HeroActionTests
	{
		private const string Materials = "HeroInfoView/15_MaterialWindow/3_Inventory/HeroInventory/01_HeroList/Grid/";
		private const string TranscendenceHeroes = "Transcendence/20_HeroInventory/HeroInventory/01_HeroList/Grid/";

		/// <summary>
		/// Scans the server's Login Chars list for the entry whose CSN matches and returns it. It
		/// returns null when none matches, which the tests use to prove that a spent hero is gone
		/// from the server.
		/// </summary>
		private static JObject ServerHero(ulong csn)
		{
			foreach (JToken hero in TestServer.Server.State.Player["Login"]["Chars"])
			{
				if ((ulong)hero["CSN"] == csn)
					return (JObject)hero;
			}
			return null;
		}

		/// <summary>My Home's hero of the first deck in that slot, its info open.</summary>
		private static void OpenHeroInfo(int slot)
		{
			MyHomeTests.OpenMyHome();
			// The slot index forms the name, so slot 0 clicks "0_Slot" and slot 1 clicks "1_Slot".
			Commands.Run("click MyHomeView/07_HeroList/" + slot + "_Slot/HeroItemWithEquipment");
			Commands.Run("wait 0.5");
		}

		[Fact]
		public void ReinforcingSpendsAFreeHeroAndShowsTheStatsBeforeAndAfter()
		{
			OpenHeroInfo(0);

			Commands.Run("click HeroInfoView/14_Actions/1_Reinforce");
			// Only the heroes in no deck (7 and 8) may be spent; the face hero and the deck's may not.
			string materials = Commands.Run("tree " + Materials);
			Assert.Contains("Hero_7", materials);
			Assert.Contains("Hero_8", materials);
			Assert.DoesNotContain("Hero_2", materials);
			// Before any material is picked, Confirm is disabled, and the command returns the
			// "error: disabled" text instead of clicking.
			Assert.StartsWith("error: disabled", Commands.Run("click HeroInfoView/15_MaterialWindow/4_Confirm"));
			Commands.Run("click " + Materials + "Hero_8");
			Commands.Run("click HeroInfoView/15_MaterialWindow/4_Confirm");
			Commands.Run("wait 1");

			// Bran +2 to +3: attack without equipment 148 to 153.
			string result = Commands.Run("tree ReinforceDirectionPopup");
			Assert.Contains("CharName \"[FC9313]Bran[-][FEDA01] +3\"", result);
			Assert.Contains("ATPrevAbility \"148\"", result);
			Assert.Contains("ATNewAbility \"153\"", result);
			Assert.Contains("Char [UITexture hero_kaia]", result);
			// The reinforce level on the server rises from 2 to 3.
			Assert.Equal(3, (int)ServerHero(1)["ReinforceLv"]);
			Assert.Null(ServerHero(8));
			// The spent hero 8 must be removed from the client's inventory as well as from the
			// server.
			Assert.Null(SelfInfo.Instance.GetCharFromCharInven(8));
			// The info view behind the popup is refreshed to show the new level.
			Assert.Contains("03_ReinforceLv \"+3\"", Commands.Run("tree HeroInfoView"));
		}

		[Fact]
		public void ARebirthGivesAnotherSubClassAndShowsTheOldAndNewStats()
		{
			OpenHeroInfo(0);

			Commands.Run("click HeroInfoView/14_Actions/2_Rebirth");
			Commands.Run("click " + Materials + "Hero_7");
			Commands.Run("click HeroInfoView/15_MaterialWindow/4_Confirm");
			Commands.Run("wait 1");

			int geniiID = (int)ServerHero(1)["GeniiID"];
			SelfInfo.Character bran = SelfInfo.Instance.GetCharFromCharInven(1);
			// The hero was in sub class 102 before, so the rebirth must have given it a different
			// one.
			Assert.NotEqual(102, geniiID);
			Assert.Equal(geniiID, bran.GeniiID);
			Assert.Null(ServerHero(7));
			string result = Commands.Run("tree UIParentTrans/RebirthResultPopup/RebirthResultPopup/Get/Info");
			Assert.Contains("Tendency [UISprite genii_" + geniiID + "]", result);
			// Sub class 102 gave defense x1.1: 217 before (equipment left out), the new sub class's after.
			Assert.Contains("PrevDefenceStat \"217\"", result);
			// The popup's new defence leaves equipment out, so the Leather Armor's 30 DEF is taken
			// off the client's total.
			Assert.Contains("]" + (bran.Defense - 30) + "[-]\"", result);
		}

		[Fact]
		public void MakingAHeroTheFaceHeroShowsItInMyHome()
		{
			OpenHeroInfo(1);

			Commands.Run("click HeroInfoView/14_Actions/3_FaceHero");
			Assert.Contains("Text \"10\"", Commands.Run("tree PopupChangeFaceChar/Main/Leader/CardRight"));
			Commands.Run("click PopupChangeFaceChar/Main/BtnYes");
			Commands.Run("wait 1");
			Commands.Run("click MessagePopup/02_OK");
			Commands.Run("click BackButton");
			Commands.Run("wait 1");

			// The new face hero, CSN 2, must be recorded on both the server and the client.
			Assert.Equal(2UL, (ulong)TestServer.Server.State.User["FaceCSN"]);
			Assert.Equal(2UL, SelfInfo.Instance.UserInfo.FaceCSN);
			Assert.Contains("FaceHero [UITexture hero_kaia]", Commands.Run("tree MyHomeView/21_UserInfo"));
			// The leader symbol moves from slot 0 to slot 1.
			Assert.Contains("10_LeaderSymbol", Commands.Run("tree MyHomeView/07_HeroList/1_Slot"));
			Assert.DoesNotContain("10_LeaderSymbol", Commands.Run("tree MyHomeView/07_HeroList/0_Slot"));
		}

		/// <summary>Transcendence opened from the main screen with hero 7 (Kaia, at max level 30) picked.</summary>
		private static void PickKaiaToTranscend()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/Transcendence");
			Commands.Run("wait 1");
			Commands.Run("click " + TranscendenceHeroes + "Hero_7");
		}

		[Fact]
		public void TranscendenceSpendsACopyOfTheHeroAndItsPriceAndRaisesTheMaxLevel()
		{
			PickKaiaToTranscend();

			// Of the other Kaias only the one in no deck (8) may be spent.
			string materials = Commands.Run("tree " + TranscendenceHeroes);
			Assert.Contains("Hero_8", materials);
			Assert.DoesNotContain("Hero_2", materials);
			// The price shown, 10,000, is what is charged on Decide.
			Assert.Contains("11_CostValue \"10,000\"", Commands.Run("tree Transcendence"));
			Commands.Run("click " + TranscendenceHeroes + "Hero_8");
			Commands.Run("click Transcendence/12_Decide");
			Commands.Run("wait 1");

			Assert.Contains("Level \"35\"", Commands.Run("tree TranscendenceDirectionPopup"));
			Assert.Equal(1, (int)ServerHero(7)["Transcendence"]);
			Assert.Null(ServerHero(8));
			// The seeded 15,000 gold less the 10,000 price leaves 5,000.
			Assert.Equal(5000, (long)TestServer.Server.State.User["Gold"]);
			Assert.Equal(5000, SelfInfo.Instance.UserInfo.Gold);
			// After one transcendence, the max level rises from 30 to 35.
			Assert.Equal(35, SelfInfo.Instance.GetCharFromCharInven(7).MAX_LEVEL);
		}

		[Fact]
		public void TranscendenceIsRefusedByTheScreenWithoutItsMaterialsOrItsPrice()
		{
			PickKaiaToTranscend();

			Assert.StartsWith("error: disabled", Commands.Run("click Transcendence/12_Decide"));
			// Gold is lowered only on the client, to one below the 10,000 price, so the screen
			// itself must refuse the purchase.
			SelfInfo.Instance.UserInfo.Gold = 9999;
			Commands.Run("click " + TranscendenceHeroes + "Hero_8");
			Commands.Run("click Transcendence/12_Decide");
			Commands.Run("wait 1");

			// No charTranscendence request reaches the server, and hero 8 is kept.
			Assert.DoesNotContain(TestServer.Server.State.Requests, r => r.Type == "charTranscendence");
			Assert.Contains("Not enough goods. Go to the shop?", Commands.Run("tree MessagePopup"));
			Assert.NotNull(SelfInfo.Instance.GetCharFromCharInven(8));

			// A hero below its max level cannot transcend, nor can a C-grade hero; another hero can
			// still be chosen.
			Commands.Run("click MessagePopup/04_No");
			// Hero 7's level drops below its max of 30; reopening the screen then shows the
			// max-level notice.
			SelfInfo.Instance.GetCharFromCharInven(7).Lv = 29;
			Commands.Run("click BackButton");
			Commands.Run("click 06_Screens/Transcendence");
			Assert.Contains("31_Info \"The hero must reach its max level first.\"", Commands.Run("tree Transcendence"));
			Commands.Run("click " + TranscendenceHeroes + "Hero_3");
			string screen = Commands.Run("tree Transcendence");
			Assert.Contains("hero_rook", Commands.Run("tree Transcendence/01_TargetHero"));
			Assert.Contains("31_Info \"This hero cannot transcend any further.\"", screen);
			// After Hero_3 is picked as the target, Hero_7 is still listed and can be chosen
			// instead.
			Assert.Contains("Hero_7", screen);
		}
	}
}
