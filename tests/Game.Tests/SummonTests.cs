using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Summoning heroes with cubics in the cubic room, and unlocking sealed hero pieces.
	/// </summary>
	public class SummonTests
	{
		/// <summary>
		/// Path prefix of the cubic list's rows; a row name such as "1_Bronze" and then a button
		/// name are appended to it.
		/// </summary>
		private const string Cubics = "CubicUseView/01_CubicUseList/Grid/";

		/// <summary>
		/// Read afresh on each use, so it reflects every change the server made after a request,
		/// and writes through it (as in the silver test) change the server's own state.
		/// </summary>
		private static JObject ServerPlayer
		{
			get { return TestServer.Server.State.Player; }
		}

		/// <summary>
		/// Scans Login.CubicEnergy for the entry whose CubicID matches and returns its Cnt; with no
		/// such entry it returns 0, the same as an empty count.
		/// </summary>
		private static int ServerCubics(int cubicID)
		{
			foreach (JToken cubic in ServerPlayer["Login"]["CubicEnergy"])
			{
				if ((int)cubic["CubicID"] == cubicID)
					return (int)cubic["Cnt"];
			}
			return 0;
		}

		private static void Open(string screen)
		{
			SignInTests.SignInAsGuest();
			Commands.Run("click 06_Screens/" + screen);
			Commands.Run("wait 1");
		}

		[Fact]
		public void ACubicSummonsAHeroAndContinuingSpendsAnother()
		{
			Open("CubicUseView");
			Assert.Contains("2_Count \"2 pcs\"", Commands.Run("tree " + Cubics + "1_Bronze"));

			Commands.Run("click " + Cubics + "1_Bronze/3_SummonOne");
			Commands.Run("wait 1");
			// The bronze cubic draws the one-star heroes: Rook only.
			string result = Commands.Run("tree Character_Get");
			Assert.Contains("Label_0 \"Rook\"", result);
			Assert.Contains("Label \"1 pcs\"", result);
			Assert.Equal(1, ServerCubics(1));
			// The inventory goes from the seeded eight heroes to nine.
			Assert.Equal(9, SelfInfo.Instance.CharInven.Count);

			// Continue summons again with the last bronze cubic: the count goes from 1 to 0 and
			// the server holds 10 heroes.
			Commands.Run("click Character_Get/Get/Btn/BtnContinue");
			Commands.Run("wait 1");
			Assert.Contains("Label \"0 pcs\"", Commands.Run("tree Character_Get/Get/Btn"));
			Assert.Contains("2_Count \"0 pcs\"", Commands.Run("tree " + Cubics + "1_Bronze"));
			Assert.Equal(0, ServerCubics(1));
			Assert.Equal(10, ((JArray)ServerPlayer["Login"]["Chars"]).Count);

			Commands.Run("click Character_Get/Get/Btn/BtnClose");
			Commands.Run("wait 1");
			Assert.DoesNotContain("Character_Get", Commands.Run("tree UIParentTrans"));
		}

		[Fact]
		public void SummoningWithAllOfACubicShowsEveryHeroOfItsGrade()
		{
			Open("CubicUseView");
			// The server's entry at index 1 and the client's key 2 both stand for silver
			// (ServerCubics(2) reads it later), and both are set to 3 so the client's check and
			// the server agree.
			ServerPlayer["Login"]["CubicEnergy"][1]["Cnt"] = 3;
			SelfInfo.Instance.CubicEnergy[2] = 3;

			Commands.Run("click " + Cubics + "2_Silver/4_SummonAll");
			Commands.Run("wait 1");

			Assert.Equal(0, ServerCubics(2));
			JArray chars = (JArray)ServerPlayer["Login"]["Chars"];
			Assert.Equal(11, chars.Count);
			string names = Commands.Run("tree Character_many_Get/PopupResultGetCharList/Names");
			// The seeded heroes fill indices 0 to 7, so the three summoned ones are at 8, 9 and
			// 10.
			for (int i = 8; i < 11; i++)
			{
				// The silver cubic draws the two-star heroes: Bran and Vex.
				SelfInfo.Character hero = SelfInfo.Instance.GetCharFromCharInven((ulong)chars[i]["CSN"]);
				Assert.Equal(2, hero.tableData.GradeStar);
				Assert.Contains(hero.tableData.Name, names);
			}
		}

		[Fact]
		public void WithoutACubicTheScreenRefusesTheSummon()
		{
			Open("CubicUseView");

			Commands.Run("click " + Cubics + "3_Gold/3_SummonOne");
			Commands.Run("wait 1");

			// The client refuses on its own: no cubicuse request reached the server.
			Assert.DoesNotContain(TestServer.Server.State.Requests, r => r.Type == "cubicuse");
			Assert.Contains(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_CUBIC_ENERGY), Commands.Run("tree MessagePopup"));
		}

		[Fact]
		public void UnlockingAHerosSealedPiecesAndThenAllSpendsTheirGradesGold()
		{
			Open("PieceOfHeroView");

			// Nyra (SS) costs 1600 gold.
			Commands.Run("click PieceOfHeroView/01_PieceList/Grid/Piece_1006/5_Unlock");
			Assert.Contains("cost \"1600\"", Commands.Run("tree PopupSealUnlock"));
			Commands.Run("click PopupSealUnlock/BtnOK");
			Commands.Run("wait 1");
			Assert.Equal(0, (int)ServerPlayer["Data"]["CHAR_PIECE"]["1006"]);
			// The starting gold less the 1600 cost leaves 13400.
			Assert.Equal(13400, SelfInfo.Instance.UserInfo.Gold);
			string row = Commands.Run("tree PieceOfHeroView/01_PieceList/Grid/Piece_1006");
			Assert.Contains("4_Remaining \"50\"", row);
			Assert.DoesNotContain("5_Unlock", row);

			// Then all that are left: Bran (B) for 200.
			Commands.Run("click MessagePopup/02_OK");
			Commands.Run("click PieceOfHeroView/02_UnlockAll");
			Assert.Contains("cost \"200\"", Commands.Run("tree PopupSealUnlock"));
			Commands.Run("click PopupSealUnlock/BtnOK");
			Commands.Run("wait 1");
			Assert.Equal(0, (int)ServerPlayer["Data"]["CHAR_PIECE"]["1001"]);
			// The second unlock takes 200 more: 13400 - 200 = 13200.
			Assert.Equal(13200, (long)ServerPlayer["User"]["Gold"]);
			Assert.Equal(0, SelfInfo.Instance.GetNumberPieceOfHero(1001));
		}

		[Fact]
		public void WithoutTheGoldTheSealUnlockOffersTheShopInstead()
		{
			Open("PieceOfHeroView");
			// One below the 1600 unlock cost, so the popup offers the shop and the 12 pieces stay
			// sealed.
			SelfInfo.Instance.UserInfo.Gold = 1599;

			Commands.Run("click PieceOfHeroView/01_PieceList/Grid/Piece_1006/5_Unlock");
			Commands.Run("click PopupSealUnlock/BtnOK");
			Commands.Run("wait 1");

			Assert.DoesNotContain(TestServer.Server.State.Requests, r => r.Type == "resetCharPiece");
			Assert.Contains(DGWMsg.ASK_GO_SHOP, Commands.Run("tree MessagePopup"));
			Assert.Equal(12, (int)ServerPlayer["Data"]["CHAR_PIECE"]["1006"]);
		}

		[Fact]
		public void AHeroBoughtInTheShopShowsInTheSummonDirectionWhichBuysItAgain()
		{
			const string Direction = "UIParentTrans/CharacterGetDirectionPopup/CharacterGetDirectionPopup/";
			Open("ShopView");
			Commands.Run("click ShopView/03_Summon");
			Commands.Run("click UIParentTrans/ShopView/13_GoodsList/Grid/Item/06_Buy");
			Commands.Run("click ShopMessagePopup/06_Yes");
			Commands.Run("wait 3");

			// Index 8 is the first hero after the seeded eight, which is the one just bought.
			SelfInfo.Character hero = SelfInfo.Instance.GetCharFromCharInven(SelfInfo.Instance.CharCSNList[8]);
			Assert.Contains("1_Name \"" + hero.tableData.Name + "\"", Commands.Run("tree " + Direction + "2_Directions/0_Single"));
			Assert.Contains("Price \"100\"", Commands.Run("tree " + Direction + "1_Buttons/2_Repeat"));

			Commands.Run("click " + Direction + "1_Buttons/2_Repeat/Button");
			Commands.Run("wait 3");
			Assert.Equal(10, SelfInfo.Instance.CharInven.Count);
			Assert.Equal(50, (long)ServerPlayer["User"]["Diamond"]);
			Assert.Contains("02_Diamond \"50\"", Commands.Run("tree FixedUI"));
		}
	}
}
