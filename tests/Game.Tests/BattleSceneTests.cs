using JsonFx.Json;
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The battle scene: each mode's battle from the Battle scene's load to its result window and
	/// back to the lobby, against the server stand-in.
	/// </summary>
	public class BattleSceneTests
	{
		/// <summary>
		/// Signed in, the client and the server as a battle's start answer leaves them (the dungeon
		/// chosen, the drops got, the mode set), then the Battle scene loaded as the battle-ready
		/// screen loads it.
		/// </summary>
		private static void EnterBattle(PanelBattle.GameMode mode, int actID, int dungeonID, PanelBattle.BattleMode battleMode, string drops = "{}")
		{
			SignInTests.SignInAsGuest();
			TestServer.Server.State.Player["Battle"] = JObject.Parse("{ActID: " + actID + ", DungeonID: " + dungeonID + ", Difficulty: 0, Drops: " + drops + "}");
			SelfInfo.Instance.SelDungeonKey = new BaseData.PvEDungeon.Key(actID, dungeonID, BaseData.PvEDungeon.EDIFFICULTY.EASY);
			SelfInfo.Instance.StartPvE(new HTTPResponse(JsonReader.Deserialize("[{\"DeltaGold\": 0, \"GainedPvERoundRewards\": " + drops + "}]")));
			PanelBattle.initialGameMode = mode;
			PanelBattle.initialBattleMode = battleMode;
			SceneChanger.ChangeScene(SceneList.Battle, ViewNo.kNone);
			Commands.Run("wait 1");
		}

		/// <summary>Game time runs until the result window shows (at most limit seconds); the UI tree then.</summary>
		private static string PlayToResult(int limit = 600)
		{
			string tree = string.Empty;
			for (int second = 0; second < limit && !tree.Contains("07_Title"); second += 10)
			{
				Commands.Run("wait 10");
				tree = Commands.Run("tree");
			}
			return tree;
		}

		[Fact]
		public void AnAdventureBattleIsWonAndItsResultReturnsToTheLobbyWithTheServersRewards()
		{
			// The start dropped a recipe (id 21) on round 0's goblin (slot 1).
			EnterBattle(PanelBattle.GameMode.Adventure, 0, 0, PanelBattle.BattleMode.FullAuto, "{\"0\": {\"1\": [7, 21]}}");
			Item.Key recipe = new Item.Key(0, Item.ETYPE.EQUIP_RECIPE, 21);
			int recipes = SelfInfo.Instance.ItemInven.GetItemCount(recipe);

			// Three rounds of the stage's monsters (levels 1 and 2) pay 179 gold and 230 EXP.
			string tree = PlayToResult();
			Assert.Contains("07_Title \"Victory\"", tree);
			Assert.Contains("02_Exp \"340 > 570\"", tree);
			Assert.Contains("03_Gold \"15,000 > 15,179\"", tree);
			Assert.Contains("05_Rewards \"Equipment Recipe x1\"", tree);
			Assert.Equal(4, SelfInfo.Instance.GetPvEDungeon(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY).ClrCnt);
			Assert.Equal(recipes + 1, SelfInfo.Instance.ItemInven.GetItemCount(recipe));
			Assert.True((bool)TestServer.Server.State.Requests.Last(r => r.Type == "pveend").Params["IsWin"]);

			Commands.Run("click DGWPanelBattleResult/06_OK");
			Commands.Run("wait 1");
			Assert.Equal(SceneList.Lobby, SceneChanger.curScene);
			Assert.Contains("03_Gold \"15,179\"", Commands.Run("tree"));
		}
	}
}
