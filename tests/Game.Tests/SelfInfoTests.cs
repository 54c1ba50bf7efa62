using MELNERIO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The player's state as the server stand-in's seed gives it: pjcharget, then the lobby's
	/// scene switch, through the client's own handlers.
	/// </summary>
	public class SelfInfoTests
	{
		[Fact]
		public void SignInAndTheLobbySwitchFillSelfInfoFromTheSeed()
		{
			TestServer.BootClient("Login");
			TestServer.Server.State.PlayerUdid = "self-device";
			TestServer.Server.State.Tickets["ticket-self"] = "self-device";
			HTTPRequest req = new HTTPRequest("pjcharget");
			req.EncodeStr("LoginTicket", "ticket-self");
			GameHTTPHandler.instance.SendRequest(req, (res, param) => SelfInfo.Instance.CopyLoginResponseData(res));
			EngineHost.Run(0.5f);
			bool switched = false;
			MonoSingleton<NetHandler>.Instance.SendViewChangeMessage(res => switched = true, REQUEST_KEY.LOBBY);
			EngineHost.Run(0.5f);

			SelfInfo self = SelfInfo.Instance;
			Assert.True(switched);
			Assert.True(self.IsLoggedIn());
			Assert.Equal("Aria", self.UserInfo.Nick);
			Assert.Equal(12, self.UserInfo.Lv);
			Assert.Equal(15000, self.UserInfo.Gold);
			Assert.Equal(250, self.UserInfo.Diamond);
			Assert.Equal(8, self.CharInven.Count);
			Assert.Equal(1001, self.GetFaceCharacter().ID);

			// Decks, and the team effects their heroes fulfil.
			Assert.Equal(2, self.HeroDeckInfoList[SelfInfo.DeckName.Normal].CharDeckList.Count);
			Assert.Equal(new[] { 1001, 1002, 1003, 1004, 1005, -1 }, self.GetNormalSelCharDeck().GetDeckIDArray());
			Assert.Null(self.GetNormalSelCharDeck().GetCharacter(5));
			Assert.Equal(new[] { 10001, 10002, 20001 }, self.UserInfo.MyTeamEffectInfoList[SelfInfo.DeckName.Normal][0]);
			Assert.Empty(self.UserInfo.MyTeamEffectInfoList[SelfInfo.DeckName.Normal][1]);

			// Hero 1001 at level 12 (5 % more a level: x1.55) and reinforce 2 (x1.06) in sub class
			// 102 (DEF x1.1, HP x1.05) wears the Iron Sword +2 (40 x1.05) and Leather Armor (30 DEF,
			// 100 HP).
			SelfInfo.Character hero = self.GetCharFromCharInven(1);
			Assert.Equal(101UL, hero.GetEquipISN(Item.EPART.WEAPON));
			Assert.Equal(1UL, self.ItemInven.GetEquipment(101).OwnerCSN);
			Assert.Equal(148 + 42, hero.Attack);
			Assert.Equal(217 + 30, hero.Defense);
			Assert.Equal(2415 + 100, hero.MaxHP);

			// The other holders: tickets regenerated up to their cap since the seed's time,
			// achievement levels from their goals, the guild with its leader.
			Assert.Equal(5, MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(300));
			Assert.Equal(2, self.Achievements.GetAchievement(1).Lv);
			Assert.Equal(12, self.ItemInven.GetItemCount(new Item.Key(0, Item.ETYPE.EQUIP_RECIPE, 20)));
			Assert.True(self.GuildInfo.HasGuild);
			Assert.Equal("Aria", self.GuildInfo.Info.LeaderName);
		}
	}
}
