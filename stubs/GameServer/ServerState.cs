// Stand-in for the game's servers: the one player's state they keep in memory, seeded from a data file.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// What the servers know: the seeded player (its "User" basics and data sections), the guest
	/// device that owns it, the login tickets and sessions handed out, the coupons, and a log of
	/// what the client asked.
	/// </summary>
	public partial class ServerState
	{
		public class Session
		{
			public string Udid;
			public ulong LastSeq = ulong.MaxValue;
			public string LastType;
			public string LastAnswer;
		}

		/// <summary>
		/// A game or coupon request as the server decoded it.
		/// </summary>
		public class Received
		{
			public string Type;
			public JObject Params;
			public bool Gzip;
		}

		public JObject Player;
		/// <summary>
		/// The guest udid that owns the seeded player; null until the first guest signs in.
		/// </summary>
		public string PlayerUdid;
		public JArray Coupons;
		/// <summary>
		/// The sections a new account starts with (pjcharadd).
		/// </summary>
		public JObject NewPlayer;
		public readonly ChatServer Chat = new ChatServer();
		public readonly Dictionary<string, string> Tickets = new Dictionary<string, string>();
		public readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
		public readonly List<string> SeenUdids = new List<string>();
		public readonly List<Received> Requests = new List<Received>();

		public ServerState(string seedFile)
		{
			JObject seed = JObject.Parse(File.ReadAllText(seedFile));
			Player = (JObject)seed["Player"];
			PlayerUdid = (string)seed["PlayerUdid"];
			Coupons = (JArray)seed["Coupons"] ?? new JArray();
			NewPlayer = (JObject)seed["NewPlayer"];
		}

		public JObject User
		{
			get { return (JObject)Player["User"]; }
		}

		public bool OwnsPlayer(Session session)
		{
			return session.Udid == PlayerUdid;
		}
	}
}
