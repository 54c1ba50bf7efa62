using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The garrison and its buildings, from the lobby's main screen with the player's commands against
	/// the server stand-in. The seeded player's garrison has location 1 (a grade-1 mine whose work,
	/// with Rook placed, is due) and location 2 (open, empty); locations 3 and 4 are locked.
	/// </summary>
	public class GarrisonTests
	{
		private const string Minimap = "GarrisonView/01_Garrisons/1_Garrison/1_Locations/";
		private const string Building = "GarrisonBuildingView/";
		/// <summary>
		/// Client-side key of the reward item; ServerIronOre reads the server's count of it, the
		/// inventory entry with Type 4 and ID 20.
		/// </summary>
		private static readonly Item.Key IronOre = new Item.Key(0, Item.ETYPE.EQUIP_RECIPE, 20);

		private static JObject ServerUser
		{
			get { return TestServer.Server.State.User; }
		}

		private static JObject ServerGarrison
		{
			// The server keeps the garrison, its location list and its hero list each wrapped in a
			// one-element array, hence the [0] indexing here and below.
			get { return (JObject)TestServer.Server.State.Player["Garrison"][0]; }
		}

		private static JObject ServerLocation(int lsn)
		{
			// Returns null for a location missing from the server's list, which is how location 4
			// reads while it is locked.
			return ServerGarrison["LocationInfo"][0].OfType<JObject>().FirstOrDefault(l => (int)l["lsn"] == lsn);
		}

		private static int[] ServerHeroes(int lsn)
		{
			// Each hero entry pairs a csn with the lsn it works at; a hero taken off drops out of
			// the list.
			return ServerGarrison["HeroList"][0].Where(h => (int)h["lsn"] == lsn).Select(h => (int)h["csn"]).ToArray();
		}

		private static int Sent(string type)
		{
			// Counts the server's received requests of one type, so a refusal the client makes on
			// its own shows as an unchanged count.
			return TestServer.Server.State.Requests.Count(r => r.Type == type);
		}

		private static string Tree(string path)
		{
			return Commands.Run("tree " + path);
		}

		private static void OpenGarrison()
		{
			Commands.Run("click 06_Screens/GarrisonView");
			Commands.Run("wait 0.5");
		}

		/// <summary>
		/// A location of the minimap clicked (by its SceneObjectIndex, the location's lsn less one).
		/// </summary>
		private static void ClickLocation(int sceneObjectIndex)
		{
			// SceneObjectIndex is the lsn minus one: ClickLocation(1) opens location 2 and
			// ClickLocation(3) opens location 4.
			Commands.Run("click " + Minimap + sceneObjectIndex + "_Location/01_LocationParts");
			Commands.Run("wait 0.5");
		}

		private static void Answer(string button)
		{
			Commands.Run("click MessagePopup/" + button);
			Commands.Run("wait 0.5");
		}

		/// <summary>
		/// Signed in, the garrison opened and a forge built on its open location 2.
		/// </summary>
		private static void BuildForge()
		{
			SignInTests.SignInAsGuest();
			OpenGarrison();
			ClickLocation(1);
			// Item #2 of the selection grid builds the forge, which the server records as bsn 2.
			Commands.Run("click GarrisonBuildingSelectPopup/01_BuildingList/0_Grid/GarrisonBuildingSelectItem#2");
			Answer("03_Yes");
		}

		/// <summary>
		/// Signed in, and the seeded mine on location 1 opened.
		/// </summary>
		private static void OpenSeededMine()
		{
			SignInTests.SignInAsGuest();
			OpenGarrison();
			ClickLocation(0);
		}

		/// <summary>
		/// Back to the garrison and into a building again, as the player sees it after time passed.
		/// </summary>
		private static void ReopenBuilding(int sceneObjectIndex)
		{
			// Escape goes back to the garrison, then clicking the location opens the building view
			// anew.
			Commands.Run("key Escape");
			Commands.Run("wait 0.5");
			ClickLocation(sceneObjectIndex);
		}

		/// <summary>
		/// Each Hero_&lt;csn&gt; click toggles a hero: one already placed is taken off, one not
		/// placed is put on, and Done with Yes sends the new placement.
		/// </summary>
		private static void PickHeroes(params int[] csns)
		{
			Commands.Run("click " + Building + "04_HeroPlacement");
			foreach (int csn in csns)
				Commands.Run("click Hero_" + csn);
			Commands.Run("click " + Building + "100_HeroSelect/02_Done");
			Answer("03_Yes");
		}

		private static int ServerIronOre()
		{
			// First throws when the server holds no such entry, so callers rely on the seeded ore
			// being there.
			return (int)TestServer.Server.State.Player["Data"]["ITEM_INVEN"].First(i => (int)i["Type"] == 4 && (int)i["ID"] == 20)["Cnt"];
		}

		[Fact]
		public void ANewPlayersFirstGarrisonIsNamedAndItsTutorialUnlocksBuildsAndStartsWork()
		{
			SignInTests.StartAsANewPlayer("Tamsin");
			OpenGarrison();
			Assert.Contains("\"This is your garrison, where heroes work to gather goods. First, give it a name.\"", Tree("SpeechPanel"));
			TutorialTests.TapThrough(1);

			// An empty name is refused by the popup itself.
			Assert.Contains("03_Name [UIInput \"\"]", Tree("GarrisonNameInputPopup"));
			Commands.Run("click GarrisonNameInputPopup/04_OK");
			Assert.Contains("\"Enter a name.\"", Tree("MessagePopup"));
			Assert.Equal(0, Sent("create_garrison"));
			Answer("02_OK");

			Commands.Run("type GarrisonNameInputPopup/03_Name Dawnhold");
			Commands.Run("click GarrisonNameInputPopup/04_OK");
			Commands.Run("wait 1");

			// The name is stored on both the garrison and the user record.
			Assert.Equal("Dawnhold", (string)ServerGarrison["Name"]);
			Assert.Equal("Dawnhold", (string)ServerUser["GarrisonName"]);
			// The tutorial's nine speeches, tapped through, unlocked the free location, built its
			// building there, started its work and went back to the main screen.
			Assert.Contains("\"A building needs an open location. Let us unlock the first one.\"", Tree("SpeechPanel"));
			TutorialTests.TapThrough(9);
			// Location 1 ends with building bsn 100 and a due time for its work; back in the
			// garrison, the second location (index 1) is still locked for a new player.
			Assert.Equal(100, (int)ServerLocation(1)["bsn"]);
			Assert.NotEqual("", (string)ServerLocation(1)["next_acquire_time"]);
			Assert.Equal(ViewNo.kContentsMainView, ContentsViewBase.CurrentView.ViewNo);

			OpenGarrison();
			Assert.Contains("00_Name \"Dawnhold\"", Tree("GarrisonView"));
			Assert.Contains("03_Working [UISprite building_3_1]", Tree(Minimap + "0_Location"));
			Assert.Contains("01_Lock", Tree(Minimap + "1_Location"));
			Assert.Null(PopupBase.current);
		}

		[Fact]
		public void TheMinimapShowsLockedAndOpenLocationsAndUnlockingOneSpendsItsCost()
		{
			SignInTests.SignInAsGuest();
			OpenGarrison();

			Assert.Contains("00_Name \"Aria's Keep\"", Tree("GarrisonView"));
			Assert.Contains("01_Image [UISprite building_1_1]", Tree(Minimap + "0_Location"));
			Assert.DoesNotContain("01_Lock", Tree(Minimap + "1_Location"));
			Assert.Contains("01_Lock", Tree(Minimap + "2_Location"));
			Assert.Contains("01_Lock", Tree(Minimap + "3_Location"));

			ClickLocation(2);
			string ask = Tree("MessagePopup");
			Assert.Contains("\"Unlock this location?\"", ask);
			Assert.Contains("05_Icon [UISprite diamond_S]", ask);
			Assert.Contains("07_Amount \"50\"", ask);
			Answer("03_Yes");

			Assert.Contains("\"Location unlocked.\"", Tree("MessagePopup"));
			Assert.DoesNotContain("01_Lock", Tree(Minimap + "2_Location"));
			// 50 diamonds are paid, leaving 200 on both client and server, and the newly unlocked
			// location 3 has no building yet (bsn 0).
			Assert.Equal(200, SelfInfo.Instance.UserInfo.Diamond);
			Assert.Equal(200L, (long)ServerUser["Diamond"]);
			Assert.Equal(0, (int)ServerLocation(3)["bsn"]);

			// Location 4 costs 100 honor points, more than the player's 40: refused before the server is asked.
			Answer("02_OK");
			ClickLocation(3);
			Answer("03_Yes");
			Assert.Contains("\"Not enough goods.\"", Tree("MessagePopup"));
			// The only unlock_location sent is location 3's: location 4 was refused on the client
			// and stays absent on the server.
			Assert.Equal(1, Sent("unlock_location"));
			Assert.Null(ServerLocation(4));
		}

		[Fact]
		public void ABuildingIsChosenForAnOpenLocationAndBuiltWithinItsKindsLimit()
		{
			SignInTests.SignInAsGuest();
			OpenGarrison();
			ClickLocation(1);

			string choice = Tree("GarrisonBuildingSelectPopup");
			Assert.Contains("01_Name \"Mine\"", choice);
			Assert.Contains("01_Name \"Forge\"", choice);
			Assert.Contains("01_Name \"Treasury\"", choice);
			Commands.Run("click GarrisonBuildingSelectPopup/01_BuildingList/0_Grid/GarrisonBuildingSelectItem#2");
			Assert.Contains("\"Build this building?\"", Tree("MessagePopup"));
			Answer("03_Yes");

			// The forge shows as built at grade 1 on the minimap and on the server (bsn 2, grade
			// 1).
			Assert.Contains("01_Image [UISprite building_2_1]", Tree(Minimap + "1_Location"));
			Assert.Equal(2, (int)ServerLocation(2)["bsn"]);
			Assert.Equal(1, (int)ServerLocation(2)["current_building_grade"]);

			// The garrison allows one forge: a second one on a newly opened location is refused.
			ClickLocation(2);
			Answer("03_Yes");
			Answer("02_OK");
			ClickLocation(2);
			Commands.Run("click GarrisonBuildingSelectPopup/01_BuildingList/0_Grid/GarrisonBuildingSelectItem#2");
			Answer("03_Yes");
			Assert.Contains("\"No more buildings of this kind can be built.\"", Tree("MessagePopup"));
			// Building sends upgrade_building, and the one sent is the first forge's: the second
			// forge was refused on the client.
			Assert.Equal(1, Sent("upgrade_building"));
			Assert.Equal(0, (int)ServerLocation(3)["bsn"]);
		}

		[Fact]
		public void HeroesArePlacedAndRemovedAndWorkIsStartedAndCancelled()
		{
			BuildForge();
			ClickLocation(1);
			Assert.Contains("01_Name \"Forge\"", Tree(Building + "02_Building"));

			// Lume may work; Vex stands in the deck and is not picked.
			PickHeroes(5, 6);
			Assert.Equal(new[] { 6 }, ServerHeroes(2));
			Assert.Contains("01_Thumbnail [UITexture hero_lume]", Tree(Building + "02_Building/07_HeroSlots"));
			Assert.True(SelfInfo.Instance.GetCharFromCharInven(6).IsSameLocationWorkingHero(2));

			PickHeroes(6);
			Assert.Empty(ServerHeroes(2));
			Assert.DoesNotContain("hero_lume", Tree(Building + "02_Building/07_HeroSlots"));
			Assert.False(SelfInfo.Instance.GetCharFromCharInven(6).IsWorkingHero());

			Commands.Run("click " + Building + "03_Actions/00_StartWorking");
			Assert.Contains("\"Start working?\"", Tree("MessagePopup"));
			Answer("03_Yes");
			// Starting work sets a due time on the server, and while the work runs the placement
			// and upgrade buttons are disabled.
			Assert.NotEqual("", (string)ServerLocation(2)["next_acquire_time"]);
			string working = Tree(Building);
			Assert.Contains("01_StopWorking [UIButton]", working);
			Assert.Contains("04_HeroPlacement [UIButton disabled]", working);
			Assert.Contains("05_Upgrade [UIButton disabled]", working);

			Commands.Run("click " + Building + "03_Actions/01_StopWorking");
			Answer("03_Yes");
			// Stopping clears the due time back to an empty string.
			Assert.Equal("", (string)ServerLocation(2)["next_acquire_time"]);
			Assert.Contains("00_StartWorking [UIButton]", Tree(Building + "03_Actions"));
		}

		[Fact]
		public void CollectingDueWorkShowsTheRewardPopupAndAddsTheReward()
		{
			OpenSeededMine();
			int ore = SelfInfo.Instance.ItemInven.GetItemCount(IronOre);
			Assert.Contains("02_Collect [UIButton]", Tree(Building + "03_Actions"));

			Commands.Run("click " + Building + "03_Actions/02_Collect");
			Commands.Run("wait 0.5");

			string reward = Tree("GarrisonBuildingRewardPopup");
			// The seeded grade-1 mine with one hero yields 5 iron ore, which is also the total
			// because no hero adds an extra.
			Assert.Contains("01_Work\n    1_Icon [UITexture iron_ore]\n    2_Value \"5\"", reward);
			Assert.Contains("04_Total\n    1_Icon [UITexture iron_ore]\n    2_Value \"5\"", reward);
			Assert.Contains("05_BuildingGrade \"Lv.1\"", reward);
			Assert.Contains("06_HeroCount \"1\"", reward);
			Assert.Equal(ore + 5, SelfInfo.Instance.ItemInven.GetItemCount(IronOre));
			// The server's count goes from the seeded 12 to 17, and collecting clears the due time
			// so work can start again.
			Assert.Equal(17, ServerIronOre());
			Assert.Equal("", (string)ServerLocation(1)["next_acquire_time"]);
			Assert.Contains("00_StartWorking [UIButton]", Tree(Building + "03_Actions"));
		}

		[Fact]
		public void WorkGivesTheRewardOfTheShareOfItsTimePassedAndRefusesAHeroWhoMayNotWork()
		{
			OpenSeededMine();
			Commands.Run("click " + Building + "03_Actions/02_Collect");
			Commands.Run("click GarrisonBuildingRewardPopup/07_OK");

			// Rook, placed here, now stands in the deck: the work does not start until he is taken off.
			Assert.Contains("99_Error", Tree(Building + "02_Building/07_HeroSlots"));
			Commands.Run("click " + Building + "03_Actions/00_StartWorking");
			Answer("03_Yes");
			Assert.Contains("\"A hero here may not work in this building.\"", Tree("MessagePopup"));
			// The refusal happens on the client: no start_working request reaches the server.
			Assert.Equal(0, Sent("start_working"));
			Answer("02_OK");
			// Toggles Rook (csn 3) off the mine.
			PickHeroes(3);
			Commands.Run("click " + Building + "03_Actions/00_StartWorking");
			Answer("03_Yes");

			// Half of the mine's hour gives its 50 % reward, after the player agrees to stop early.
			TestServer.Server.State.ClockAhead = TimeSpan.FromMinutes(31);
			ReopenBuilding(0);
			Commands.Run("click " + Building + "03_Actions/02_Collect");
			Assert.Contains("\"Collect the reward now?\"", Tree("MessagePopup"));
			Answer("03_Yes");
			// Stopping early pays the share of time passed: half of 5 with its fraction dropped is
			// the shown 2, and the server goes from 17 to 19.
			Assert.Contains("01_Work\n    1_Icon [UITexture iron_ore]\n    2_Value \"2\"", Tree("GarrisonBuildingRewardPopup"));
			Assert.Equal(19, ServerIronOre());
		}

		[Fact]
		public void UpgradingShowsBothGradesAndItsCostAndIsRefusedWithoutTheGoods()
		{
			BuildForge();
			ClickLocation(1);
			Commands.Run("click " + Building + "05_Upgrade");

			string upgrade = Tree("GarrisonBuildingUpgradePopup");
			Assert.Contains("01_BuildingImage [UISprite building_2_2]", upgrade);
			Assert.Contains("02_CostType [UISprite coin]", upgrade);
			// The cost is shown with a thousands separator; paying it takes the gold from 15,000
			// to 13,000 on both client and server.
			Assert.Contains("03_CostValue \"2,000\"", upgrade);
			Assert.Contains("04_Grades \"Lv.1 >> Lv.2\"", upgrade);
			Assert.Contains("05_Adds \"Yield +1, Hero slots +1\"", upgrade);
			Commands.Run("click GarrisonBuildingUpgradePopup/07_OK");
			Commands.Run("wait 0.5");

			Assert.Equal(13000, SelfInfo.Instance.UserInfo.Gold);
			Assert.Equal(13000L, (long)ServerUser["Gold"]);
			Assert.Equal(2, (int)ServerLocation(2)["current_building_grade"]);
			Assert.Contains("02_Level \"Lv 2/3\"", Tree(Building + "02_Building"));

			// Grade 3 costs 5,000 gold: too much for 1,000, so the popup offers the shop instead.
			SelfInfo.Instance.UserInfo.Gold = 1000;
			Commands.Run("click " + Building + "05_Upgrade");
			Assert.Contains("03_CostValue \"5,000\"", Tree("GarrisonBuildingUpgradePopup"));
			Commands.Run("click GarrisonBuildingUpgradePopup/07_OK");
			Assert.Contains("\"Not enough goods. Go to the shop?\"", Tree("MessagePopup"));
			Assert.Equal(2, Sent("upgrade_building"));
			// Answering No leaves the upgrade popup open, so OK can be clicked again below without
			// reopening it.
			Answer("04_No");

			// The client thinks it can pay; the server knows better.
			SelfInfo.Instance.UserInfo.Gold = 20000;
			ServerUser["Gold"] = 100;
			Commands.Run("click GarrisonBuildingUpgradePopup/07_OK");
			Commands.Run("wait 0.5");
			// The server's refusal leaves grade 2 and its 100 gold unchanged, and the building
			// view still shows Lv 2/3.
			Assert.Contains("\"The building could not be built or upgraded.\"", Tree("MessagePopup"));
			Assert.Equal(2, (int)ServerLocation(2)["current_building_grade"]);
			Assert.Equal(100L, (long)ServerUser["Gold"]);
			Assert.Contains("02_Level \"Lv 2/3\"", Tree(Building + "02_Building"));
		}

		[Fact]
		public void AHeroOfTheGradeABuildingRewardsAddsItsExtraToTheWorksReward()
		{
			OpenSeededMine();
			Commands.Run("click " + Building + "03_Actions/02_Collect");
			Commands.Run("click GarrisonBuildingRewardPopup/07_OK");

			// A free Kaia (grade S, a tanker) takes Rook's place: one hero of that grade adds an iron ore.
			PickHeroes(3, 7);
			Assert.Contains("05_PlusReward \"(+1)\"", Tree(Building + "02_Building"));
			Commands.Run("click " + Building + "03_Actions/00_StartWorking");
			Answer("03_Yes");
			TestServer.Server.State.ClockAhead = TimeSpan.FromMinutes(61);
			ReopenBuilding(0);
			Commands.Run("click " + Building + "03_Actions/02_Collect");
			Commands.Run("wait 0.5");

			string reward = Tree("GarrisonBuildingRewardPopup");
			// After the full hour (61 minutes), the work gives 5 and the hero adds 1, a total of
			// 6; the server's ore becomes 12 seeded + 5 from the first collect + 6 = 23.
			Assert.Contains("03_Heroes\n    1_Icon [UITexture iron_ore]\n    2_Value \"1\"", reward);
			Assert.Contains("04_Total\n    1_Icon [UITexture iron_ore]\n    2_Value \"6\"", reward);
			Assert.Equal(12 + 5 + 6, ServerIronOre());
		}
	}
}
