// Stand-in for the game's servers: the game server's answers, one handler a request name.
using System;
using System.Collections.Generic;
using System.Linq;
using MELNERIO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// Each handler computes the "Res" of its request from the request and the server's state, or
	/// throws GameError. To serve another request, add its name and handler to All; the handlers
	/// of one area may stand in their own file of this partial class.
	/// </summary>
	public static partial class GameHandlers
	{
		public static readonly Dictionary<string, Func<GameRequest, JToken>> All = new Dictionary<string, Func<GameRequest, JToken>>
		{
			{ "pjcharget", PjCharGet },
			{ "pjcharadd", PjCharAdd },
			{ "sceneswitch", SceneSwitch },
			{ "pvestart", PvEStart },
			{ "missiondailydungeonstart", DailyDungeonStart },
			{ "missionhadesdungeonstart", HadesDungeonStart },
			{ "startPvEHonor", HonorStart },
			{ "startPvEEquip", EquipStart },
			{ "startSandbagBoss", SandbagBossStart },
			{ "pvepass", PvEPass },
			{ "battleitembuy", BattleItemBuy },
			{ "briefuserinfoget", BriefUserInfoGet },
			{ "chardeckupdate", CharDeckUpdate },
			{ "shopitembuy", ShopItemBuy },
			{ "timeSaleList", TimeSaleList },
			{ "resetTimeSale", ResetTimeSale },
			{ "giftreceive", GiftReceive },
			{ "giftreceiveall", GiftReceiveAll },
			{ "rewardcoupon", RewardCoupon },
			{ "usersearchbynick", UserSearchByNick },
			{ "friendrequest", FriendRequest },
			{ "friendaccept", FriendAccept },
			{ "friendreject", FriendReject },
			{ "frienddelete", FriendDelete },
			{ "friendapreceive", FriendApReceive },
			{ "friendhnpreceive", FriendHnpReceive },
			{ "uservisit", UserVisit },
			{ "guild/chat", GuildChat },
			{ "guild/deportFromGuild", DeportFromGuild },
			{ "guild/transferLeaderOfGuild", TransferLeaderOfGuild },
			{ "guild/setHelper", SetHelper },
			{ "guild/unsetHelper", UnsetHelper },
			{ "guild/greeting", GuildGreeting },
			{ "guild/modifyIntro", ModifyGuildIntro },
			{ "guild/visitGuild", VisitGuild },
			{ "getRanking", GetRanking },
			{ "questClearReward", QuestClearReward },
			{ "pvpstart", PvPStart },
			{ "pvparenagetNext", PvPArenaGetNext },
			{ "arena/reward/list", ArenaRewardList },
			{ "arena/reward/get", ArenaRewardGet },
			{ "event/list", EventList },
			{ "event/halloween/info", StepEventInfo },
			{ "event/halloween/run", StepEventDraw },
			{ "event/halloween/receiveReward", StepEventReward },
			{ "currentShopSaleList", ShopSaleList },
			{ "achievementReward", AchievementReward },
			{ "endPPV", EndPPV },
			{ "sellEquipment", SellEquipment },
			{ "sellItem", SellItem },
			{ "charequipupdate", CharEquipUpdate },
			{ "buyEquipRecipe", BuyEquipRecipe },
			{ "reinforceEquipment", ReinforceEquipment },
			{ "enchantEquipment", EnchantEquipment },
			{ "breakEquipment", BreakEquipment },
			{ "craftEquipment", CraftEquipment },
			{ "pveend", PvEEnd },
			{ "endPvEHonor", HonorEnd },
			{ "endPvEEquip", EquipEnd },
			{ "endSandbagBoss", SandbagBossEnd },
			{ "pvpend", PvPEnd },
			{ "unlock_master", UnlockMaster },
			{ "charReinforce", CharReinforce },
			{ "charRebirth", CharRebirth },
			{ "facecharupdate", FaceCharUpdate },
			{ "charTranscendence", CharTranscendence },
			{ "cubicuse", CubicUse },
			{ "buyCharReset", BuyCharReset },
			{ "resetCharPiece", ResetCharPiece },
			{ "resetAllCharPieces", ResetAllCharPieces },
			{ "create_garrison", CreateGarrison },
			{ "garrison_detail_info", GarrisonDetailInfo },
			{ "unlock_location", UnlockLocation },
			{ "upgrade_building", UpgradeBuilding },
			{ "set_working_hero", SetWorkingHero },
			{ "start_working", StartWorking },
			{ "cancel_working", CancelWorking },
			{ "request_acquire", RequestAcquire },
		};

		/// <summary>
		/// Requests answered without a session (they start one).
		/// </summary>
		public static readonly HashSet<string> SignIn = new HashSet<string> { "pjcharget", "pjcharadd" };

		/// <summary>
		/// The client's REQUEST_KEY.NEWS, the mailbox's scene switch.
		/// </summary>
		private const int NewsSceneID = 1026;

		/// <summary>
		/// Trades a login ticket for the player: [User, Login sections, the chat servers {Host, Port}
		/// (this server's own address)] for the seeded player's owner, {BlockInfo} when the seed
		/// blocks it, [{MemberNo: -1}] for a device with no player.
		/// </summary>
		private static JToken PjCharGet(GameRequest req)
		{
			string udid;
			if (!req.State.Tickets.TryGetValue((string)req.Params["LoginTicket"] ?? string.Empty, out udid))
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);

			req.StartSession(udid);
			if (!req.State.OwnsPlayer(req.Session))
				return new JArray(new JObject { { "MemberNo", -1 } });
			if (req.State.Player["BlockInfo"] != null)
				return new JObject { { "BlockInfo", req.State.Player["BlockInfo"] } };
			return new JArray(req.State.User, req.State.Player["Login"] ?? new JObject(), new JArray(new JObject { { "Host", req.Url.Host }, { "Port", req.Url.Port } }));
		}

		/// <summary>
		/// Makes the player of a device that has none, named by the Nick sent: a new account as the
		/// seed's NewPlayer starts (its User, Login and Data; no garrison), which the device then
		/// owns. The answer is pjcharget's.
		/// </summary>
		private static JToken PjCharAdd(GameRequest req)
		{
			string udid;
			if (!req.State.Tickets.TryGetValue((string)req.Params["LoginTicket"] ?? string.Empty, out udid) || udid == req.State.PlayerUdid)
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);

			foreach (JProperty section in req.State.NewPlayer.DeepClone().Children<JProperty>())
				req.State.Player[section.Name] = section.Value;
			req.State.User["Nick"] = (string)req.Params["Nick"];
			req.State.Player.Remove("Garrison");
			req.State.PlayerUdid = udid;
			return PjCharGet(req);
		}

		/// <summary>
		/// [the asked-for data sections by name (and Gifts for the mailbox, Friends for the friend screen), {Cnt: friend requests}, {HasNewSimpleGift,
		/// HasNewSpecialGift} when GSN is sent, the operators' popups].
		/// </summary>
		private static JToken SceneSwitch(GameRequest req)
		{
			JObject player = Owned(req);
			JObject data = new JObject();
			foreach (JToken name in (JArray)req.Params["GetDataList"] ?? new JArray())
			{
				JToken section = player["Data"]?[(string)name];
				if (section != null)
					data[(string)name] = section;
			}
			// The mailbox (SceneID NEWS) gets the gifts themselves.
			if ((int?)req.Params["SceneID"] == NewsSceneID)
				data["Gifts"] = player["Gifts"] ?? new JArray();
			if ((int?)req.Params["SceneID"] == FriendSceneID)
				data["Friends"] = FriendLists(player);

			JObject gifts = new JObject();
			if (req.Params["GSN"] != null)
			{
				ulong seen = (ulong)req.Params["GSN"];
				IEnumerable<JToken> newGifts = (player["Gifts"] ?? new JArray()).Where(g => (ulong)g["GSN"] > seen);
				gifts["HasNewSimpleGift"] = newGifts.Any(g => !(bool)(g["Special"] ?? false));
				gifts["HasNewSpecialGift"] = newGifts.Any(g => (bool)(g["Special"] ?? false));
			}

			JObject friends = new JObject { { "Cnt", (player["FriendRequests"] ?? new JArray()).Count() } };
			return new JArray(data, friends, gifts, player["AdminPopups"] ?? new JArray());
		}

		/// <summary>
		/// The seeded player, for a session of the device that owns it.
		/// </summary>
		private static JObject Owned(GameRequest req)
		{
			if (!req.State.OwnsPlayer(req.Session))
				throw new GameError((int)MELNERIOError.CODE.UNHANDLED);
			return req.State.Player;
		}
	}
}
