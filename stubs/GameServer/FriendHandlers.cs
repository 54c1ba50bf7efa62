// Stand-in for the game's servers: the friend requests and visits, answered from the other players the seed holds (Player.Users) and the player's friends (Friends: {USN, AP, HonorPoint, IsSNSFriend, Deck as briefuserinfoget gives it}), the requests the player got (FriendRequests: {USN}) and sent (FriendWaits: {USN}).
using System.Linq;
using MELNERIO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	public static partial class GameHandlers
	{
		/// <summary>
		/// The client's REQUEST_KEY.FRIEND, the friend screen's scene switch.
		/// </summary>
		private const int FriendSceneID = 1014;

		private static JArray List(JObject player, string name)
		{
			if (!(player[name] is JArray))
				player[name] = new JArray();
			return (JArray)player[name];
		}

		private static JObject Entry(JArray list, ulong usn)
		{
			return list.OfType<JObject>().FirstOrDefault(e => (ulong)e["USN"] == usn);
		}

		/// <summary>
		/// The other player usn, else FRIEND_NOT_FOUND.
		/// </summary>
		private static JObject OtherUser(JObject player, ulong usn)
		{
			JObject user = Entry(List(player, "Users"), usn);
			if (user == null)
				throw new GameError((int)MELNERIOError.CODE.FRIEND_NOT_FOUND);
			return user;
		}

		/// <summary>
		/// The user's face: {USN, Nick, Lv, FaceCharID, LoginTime, MemberNo}.
		/// </summary>
		private static JObject Face(JObject user)
		{
			JObject face = new JObject();
			foreach (string key in new[] { "USN", "Nick", "Lv", "FaceCharID", "LoginTime", "MemberNo" })
				face[key] = user[key];
			return face;
		}

		/// <summary>
		/// The friend screen's data section: {Friends: [face + AP, HonorPoint, IsSNSFriend], Waits:
		/// [face + Status (1: they asked, 0: the player asked)]}.
		/// </summary>
		private static JObject FriendLists(JObject player)
		{
			JArray friends = new JArray(List(player, "Friends").Select(f =>
			{
				JObject face = Face(OtherUser(player, (ulong)f["USN"]));
				face.Merge(f);
				return face;
			}));
			JArray waits = new JArray();
			foreach (var (name, status) in new[] { ("FriendRequests", 1), ("FriendWaits", 0) })
			{
				foreach (JToken wait in List(player, name))
				{
					JObject face = Face(OtherUser(player, (ulong)wait["USN"]));
					face["Status"] = status;
					waits.Add(face);
				}
			}
			return new JObject { { "Friends", friends }, { "Waits", waits } };
		}

		/// <summary>
		/// {UserNick}: [{USN, Nick, Lv, FaceCharID}] of the players of that nick.
		/// </summary>
		private static JToken UserSearchByNick(GameRequest req)
		{
			string nick = (string)req.Params["UserNick"];
			return new JArray(List(Owned(req), "Users").Where(u => (string)u["Nick"] == nick)
				.Select(u => new JObject { { "USN", u["USN"] }, { "Nick", u["Nick"] }, { "Lv", u["Lv"] }, { "FaceCharID", u["FaceCharID"] } }));
		}

		/// <summary>
		/// {FriendUSN}: the request waits for the other's answer; [achievement points, the user's face].
		/// </summary>
		private static JToken FriendRequest(GameRequest req)
		{
			JObject player = Owned(req);
			ulong usn = (ulong)req.Params["FriendUSN"];
			JObject user = OtherUser(player, usn);
			if (Entry(List(player, "Friends"), usn) != null)
				throw new GameError((int)MELNERIOError.CODE.FRIEND_ALREADY);
			if (Entry(List(player, "FriendWaits"), usn) != null || Entry(List(player, "FriendRequests"), usn) != null)
				throw new GameError((int)MELNERIOError.CODE.FRIEND_ALREADY_ACCEPT_WAITING);
			List(player, "FriendWaits").Add(new JObject { { "USN", usn } });
			return new JArray(new JArray(), Face(user));
		}

		/// <summary>
		/// {FriendUSN}: the user who asked is a friend now.
		/// </summary>
		private static JToken FriendAccept(GameRequest req)
		{
			JObject player = Owned(req);
			ulong usn = (ulong)req.Params["FriendUSN"];
			Take(List(player, "FriendRequests"), usn);
			List(player, "Friends").Add(new JObject { { "USN", usn }, { "AP", 0 }, { "HonorPoint", 0 }, { "IsSNSFriend", 0 } });
			return new JObject();
		}

		/// <summary>
		/// {FriendUSN}: drops the request, got or sent.
		/// </summary>
		private static JToken FriendReject(GameRequest req)
		{
			JObject player = Owned(req);
			ulong usn = (ulong)req.Params["FriendUSN"];
			JArray list = Entry(List(player, "FriendRequests"), usn) != null ? List(player, "FriendRequests") : List(player, "FriendWaits");
			Take(list, usn);
			return new JObject();
		}

		private static JToken FriendDelete(GameRequest req)
		{
			Take(List(Owned(req), "Friends"), (ulong)req.Params["FriendUSN"]);
			return new JObject();
		}

		/// <summary>
		/// {AddedAP}: the action points the friend sent, taken once.
		/// </summary>
		private static JToken FriendApReceive(GameRequest req)
		{
			return TakeFromFriend(req, "AP", "TotalAP", "AddedAP");
		}

		/// <summary>
		/// {DeltaHNP}: the honor points the friend sent, taken once.
		/// </summary>
		private static JToken FriendHnpReceive(GameRequest req)
		{
			return TakeFromFriend(req, "HonorPoint", "HNP", "DeltaHNP");
		}

		private static JToken TakeFromFriend(GameRequest req, string sent, string goods, string delta)
		{
			JObject friend = Entry(List(Owned(req), "Friends"), (ulong)req.Params["FriendUSN"]);
			if (friend == null)
				throw new GameError((int)MELNERIOError.CODE.FRIEND_NOT_FOUND);
			int points = (int)(friend[sent] ?? 0);
			if (points <= 0)
				throw new GameError((int)MELNERIOError.CODE.FRIEND_NOTHING_TO_TAKE);
			friend[sent] = 0;
			req.State.User[goods] = (int)req.State.User[goods] + points;
			return new JObject { { delta, points } };
		}

		/// <summary>
		/// {USN}: the other player's {Nick, Deck: [CSN by slot], Chars: [hero], Items: [item]}.
		/// </summary>
		private static JToken UserVisit(GameRequest req)
		{
			JObject user = OtherUser(Owned(req), (ulong)req.Params["USN"]);
			return new JObject { { "Nick", user["Nick"] }, { "Deck", user["Deck"] ?? new JArray() }, { "Chars", user["Chars"] ?? new JArray() }, { "Items", user["Items"] ?? new JArray() } };
		}

		/// <summary>
		/// Removes usn's entry from the list, else FRIEND_NOT_FOUND.
		/// </summary>
		private static void Take(JArray list, ulong usn)
		{
			JObject entry = Entry(list, usn);
			if (entry == null)
				throw new GameError((int)MELNERIOError.CODE.FRIEND_NOT_FOUND);
			entry.Remove();
		}
	}
}
