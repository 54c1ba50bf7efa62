/*
 * Drives My Home from the lobby and checks what it shows against the client's SelfInfo and the
 * test server's player object. OpenMyHome signs in as a guest and opens the view. The tests then
 * page decks with the right arrow, unlock the second deck's master, or open a hero's info from a
 * deck slot. ServerPlayer reads the server's player JSON so a test can see what was saved.
 */
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// My Home from the lobby's main screen: the deck's heroes and the player's panel, changing
	/// decks, unlocking a master, a hero's info.
	/// </summary>
	public class MyHomeTests
	{
		/// <summary>
		/// Signed in as the seeded player, with My Home opened from the main screen.
		/// </summary>
		public static void OpenMyHome()
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/MyHomeView");
			Commands.Run("wait 1");
		}

		private static JObject ServerPlayer
		{
			get { return TestServer.Server.State.Player; }
		}

		[Fact]
		public void MyHomeShowsTheChosenDecksHeroesWithTheirEquipmentAndTheFaceHero()
		{
			OpenMyHome();

			string tree = Commands.Run("tree MyHomeView");
			Assert.Contains("05_MasterName \"Aldric\"", tree);
			// Deck 0 holds heroes 1 to 5; hero 1 (Bran +2) wears the sword and the armor.
			string bran = Commands.Run("tree MyHomeView/07_HeroList/0_Slot");
			Assert.Contains("9_ReinforceLevel \"+2\"", bran);
			Assert.Contains("01_Icon [UITexture equip_10001]", bran);
			Assert.Contains("01_Icon [UITexture equip_10101]", bran);
			Assert.Contains("04_Empty [UISprite equip_empty_helmet]", bran);
			Assert.Contains("12_Thumbnail [UITexture hero_vex]", Commands.Run("tree MyHomeView/07_HeroList/4_Slot"));
			// The sixth slot holds no hero, so it has no equipment item.
			Assert.DoesNotContain("HeroItemWithEquipment", Commands.Run("tree MyHomeView/07_HeroList/5_Slot"));
			Assert.Contains("FaceHero [UITexture hero_bran]", Commands.Run("tree MyHomeView/21_UserInfo"));
		}

		[Fact]
		public void TheNextDeckIsChosenOnTheServerAndShowsItsHeroes()
		{
			OpenMyHome();

			Commands.Run("click MyHomeView/13_MasterChangeRight");
			Commands.Run("wait 1");

			// Deck indexes count from zero, so one click right selects index 1 on both the server
			// and the client.
			Assert.Equal(1, (int)ServerPlayer["Login"]["Decks"]["Normal"]["SelIdx"]);
			Assert.Equal(1, SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].SelCharDeckIdx);
			Assert.Contains("12_Thumbnail [UITexture hero_sela]", Commands.Run("tree MyHomeView/07_HeroList/0_Slot"));
			Assert.Contains("05_MasterName \"Mira\"", Commands.Run("tree MyHomeView"));

			// Past the player's decks the deck is only shown, not chosen: a locked master with its
			// unlock text, and no unlock button.
			Commands.Run("click MyHomeView/13_MasterChangeRight");
			Commands.Run("wait 1");
			string tree = Commands.Run("tree MyHomeView");
			Assert.Contains("14_UnlockDescription \"Open the third deck.\"", tree);
			Assert.DoesNotContain("03_MasterBuyButton", tree);
			// The index is still 1, because paging onto the locked deck sends no selection.
			Assert.Equal(1, (int)ServerPlayer["Login"]["Decks"]["Normal"]["SelIdx"]);
		}

		[Fact]
		public void UnlockingTheSecondDecksMasterSpendsItsPriceAndOpensIt()
		{
			OpenMyHome();
			Commands.Run("click MyHomeView/13_MasterChangeRight");
			Commands.Run("wait 1");

			Commands.Run("click MyHomeView/03_MasterBuyButton");
			Assert.Contains("0_Price \"200\"", Commands.Run("tree MasterUnlockPopup"));
			Commands.Run("click MasterUnlockPopup/97_Yes");
			Commands.Run("wait 2");

			// The seeded 250 diamonds minus the 200 price leave 50, on the server and the client
			// alike.
			Assert.Equal(50, (int)ServerPlayer["User"]["Diamond"]);
			Assert.Equal(50, SelfInfo.Instance.UserInfo.Diamond);
			// The master data for 200 now carries slot 1, the deck index that was paged to.
			Assert.Equal(1, SelfInfo.Instance.GetMasterDataByMasterId(200).Slot);
			Assert.Contains("02_Diamond \"50\"", Commands.Run("tree FixedUI"));
			string tree = Commands.Run("tree MyHomeView");
			Assert.DoesNotContain("02_MasterLock", tree);
			Assert.DoesNotContain("03_MasterBuyButton", tree);
		}

		[Fact]
		public void AMasterThePlayerCannotAffordIsRefusedBeforeAnyRequest()
		{
			OpenMyHome();
			Commands.Run("click MyHomeView/13_MasterChangeRight");
			Commands.Run("wait 1");
			// Only the client's count drops to 199, one short of the 200 price. The server still
			// holds 250, so the refusal below must come from the client's own check.
			SelfInfo.Instance.UserInfo.Diamond = 199;

			Commands.Run("click MyHomeView/03_MasterBuyButton");
			Commands.Run("click MasterUnlockPopup/97_Yes");
			Commands.Run("wait 1");

			Assert.DoesNotContain(TestServer.Server.State.Requests, r => r.Type == "unlock_master");
			Assert.Contains("Not enough goods. Go to the shop?", Commands.Run("tree MessagePopup"));
			// No master data exists for 200, so nothing was unlocked locally either.
			Assert.Null(SelfInfo.Instance.GetMasterDataByMasterId(200));
		}

		[Fact]
		public void AHeroOfTheDeckOpensItsInfoAndPagesThroughTheDeck()
		{
			OpenMyHome();

			Commands.Run("click MyHomeView/07_HeroList/1_Slot/HeroItemWithEquipment");
			Commands.Run("wait 0.5");
			Assert.Contains("01_Name \"Kaia\"", Commands.Run("tree HeroInfoView"));

			// Prev from slot 1 goes to slot 0, and a second Prev wraps round to slot 4, whose hero
			// is Vex.
			Commands.Run("click HeroInfoView/11_Prev");
			string tree = Commands.Run("tree HeroInfoView");
			Assert.Contains("01_Name \"Bran\"", tree);
			// Attack 190 includes the weapon's +42, matching 148 + 42 in the hero's stats.
			Assert.Contains("09_Stats \"Attack 190 (+42)", tree);
			Assert.Contains("01_Icon [UITexture equip_10001]", tree);
			// Bran is the face hero, so his info carries the face mark.
			Assert.Contains("13_FaceMark", tree);
			Commands.Run("click HeroInfoView/11_Prev");
			Assert.Contains("01_Name \"Vex\"", Commands.Run("tree HeroInfoView"));
		}
	}
}
