// Stand-in for the game's servers: the guild's requests, answered from the player's guild (the Login section Guild: [the player's membership, the guild, its other members]) and the other guilds the seed holds (Player.Guilds).
using System;
using System.Linq;
using MELNERIO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	public static partial class GameHandlers
	{
		private const int LeaderStatus = 0;
		private const int HelperStatus = 1;
		private const int NormalStatus = 2;
		private const int MaxHelpers = 5;
		private const int MaxGreetingLength = 40;
		private const int MaxIntroLength = 50;

		/// <summary>
		/// The player's guild section, or GUILD_NOT_JOINED.
		/// </summary>
		private static JArray OwnGuild(GameRequest req)
		{
			JArray guild = Owned(req)["Login"]?["Guild"] as JArray;
			if (guild == null || guild.Count < 2 || !guild[1].HasValues)
				throw new GameError((int)MELNERIOError.CODE.GUILD_NOT_JOINED);
			return guild;
		}

		/// <summary>
		/// The player's guild when the player leads it, else GUILD_LEADER_ONLY.
		/// </summary>
		private static JArray LedGuild(GameRequest req)
		{
			JArray guild = OwnGuild(req);
			if ((int)guild[0]["Status"] != LeaderStatus)
				throw new GameError((int)MELNERIOError.CODE.GUILD_LEADER_ONLY);
			return guild;
		}

		/// <summary>
		/// The member MemberUSN names in the guild, else FRIEND_NOT_FOUND.
		/// </summary>
		private static JObject GuildMember(GameRequest req, JArray guild)
		{
			ulong usn = (ulong)req.Params["MemberUSN"];
			JObject member = (guild.Count > 2 ? (JArray)guild[2] : new JArray()).OfType<JObject>().FirstOrDefault(m => (ulong)m["USN"] == usn);
			if (member == null)
				throw new GameError((int)MELNERIOError.CODE.FRIEND_NOT_FOUND);
			return member;
		}

		private static int HelperCount(JArray guild)
		{
			return guild.Count > 2 ? guild[2].Count(m => (int)m["Status"] == HelperStatus) : 0;
		}

		/// <summary>
		/// {Message}: the line goes to the chat clients that joined the player's guild.
		/// </summary>
		private static JToken GuildChat(GameRequest req)
		{
			JArray guild = OwnGuild(req);
			req.State.Chat.SendGuild((ulong)guild[1]["GSN"], (string)req.State.User["Nick"], (string)req.Params["Message"]);
			return new JObject();
		}

		private static JToken DeportFromGuild(GameRequest req)
		{
			JArray guild = LedGuild(req);
			GuildMember(req, guild).Remove();
			return new JObject();
		}

		/// <summary>
		/// The member leads the guild; the player becomes a plain member.
		/// </summary>
		private static JToken TransferLeaderOfGuild(GameRequest req)
		{
			JArray guild = LedGuild(req);
			GuildMember(req, guild)["Status"] = LeaderStatus;
			guild[0]["Status"] = NormalStatus;
			return new JObject();
		}

		/// <summary>
		/// {USN}: the member is a helper now (GUILD_HELPER_FULL at five helpers).
		/// </summary>
		private static JToken SetHelper(GameRequest req)
		{
			JArray guild = LedGuild(req);
			JObject member = GuildMember(req, guild);
			if (HelperCount(guild) >= MaxHelpers)
				throw new GameError((int)MELNERIOError.CODE.GUILD_HELPER_FULL);
			member["Status"] = HelperStatus;
			return new JObject { { "USN", member["USN"] } };
		}

		/// <summary>
		/// {USN}: the helper is a plain member again (NEED_ONE_HELPER when it is the last helper).
		/// </summary>
		private static JToken UnsetHelper(GameRequest req)
		{
			JArray guild = LedGuild(req);
			JObject member = GuildMember(req, guild);
			if (HelperCount(guild) <= 1)
				throw new GameError((int)MELNERIOError.CODE.NEED_ONE_HELPER);
			member["Status"] = NormalStatus;
			return new JObject { { "USN", member["USN"] } };
		}

		/// <summary>
		/// {GreetingTime}: the player's own greeting of the day, which any member writes.
		/// </summary>
		private static JToken GuildGreeting(GameRequest req)
		{
			JArray guild = OwnGuild(req);
			string greeting = (string)req.Params["Greeting"] ?? string.Empty;
			if (greeting.Length < 1 || greeting.Length > MaxGreetingLength)
				throw new GameError((int)MELNERIOError.CODE.INVALID_GUILD_GREETING_LENGTH);
			string now = DateTime.UtcNow.ToString("o");
			guild[0]["Greeting"] = greeting;
			guild[0]["AttendanceTime"] = now;
			return new JObject { { "GreetingTime", now } };
		}

		private static JToken ModifyGuildIntro(GameRequest req)
		{
			JArray guild = LedGuild(req);
			string intro = (string)req.Params["Intro"] ?? string.Empty;
			if (intro.Length > MaxIntroLength)
				throw new GameError((int)MELNERIOError.CODE.INVALID_GUILD_INTRO_LENGTH);
			guild[1]["Intro"] = intro;
			return new JObject();
		}

		/// <summary>
		/// {GSN}: another guild, [{GSN, Name, Intro, AutoJoin}, its members {USN, Nick, Lv, Greeting,
		/// AttendanceTime, Status}] ([] for none).
		/// </summary>
		private static JToken VisitGuild(GameRequest req)
		{
			ulong gsn = (ulong)req.Params["GSN"];
			JObject other = (Owned(req)["Guilds"] ?? new JArray()).OfType<JObject>().FirstOrDefault(g => (ulong)g["GSN"] == gsn);
			if (other == null)
				return new JArray();
			JObject info = new JObject(other);
			info.Remove("Members");
			return new JArray(info, other["Members"] ?? new JArray());
		}
	}
}
