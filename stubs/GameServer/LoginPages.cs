// Stand-in for the game's login server: the sign-in page of each account kind and the logout page (the sign-in services themselves are not rebuilt).
using System;
using System.Collections.Specialized;
using System.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// Each page's body is what its script hands the client's web view. The person at a kind's
	/// page is the one at the device (its udid); an account is the device that made it, and the
	/// first device to sign in owns the seeded player. A kind tied to an account signs in to it from
	/// any device, and a guest sign-in to that account is sent to the kind (NEED_&lt;KIND&gt;_AUTH); a
	/// kind tied to none is tied to the device's own account, which links a guest to it.
	/// </summary>
	public static class LoginPages
	{
		private const string GooglePassportPrefix = "GooglePassport:";

		public static string Answer(ServerState state, string name, NameValueCollection query)
		{
			string udid = query["udid"];
			switch (name)
			{
				case "logout":
					state.Tickets.Clear();
					state.Sessions.Clear();
					return "Logout";
				case "auth/guest":
					Register(state, udid);
					string kind = state.Linked.Where(link => link.Value == udid).Select(link => link.Key).FirstOrDefault();
					if (kind != null)
						return "Error: NEED_" + kind.ToUpperInvariant() + "_AUTH";
					return Ticket(state, udid);
				case "auth/facebook":
					Register(state, udid);
					return Ticket(state, Tie(state, "facebook", udid));
				case "auth/google":
					// Google's sign-in hands over a passport, which the client ends at endoauth.
					string passport = Guid.NewGuid().ToString("N");
					state.Passports[passport] = udid;
					return "GoogleLoginSuccess: " + passport;
				case "auth/google/endoauth":
					string key = query["key"] ?? string.Empty;
					string given;
					if (!state.Passports.TryGetValue(key, out given) || given != udid)
						return "Error: This Google sign-in has expired. Please sign in again.";
					state.Passports.Remove(key);
					Register(state, udid);
					// The client keeps the passport as its ticket ("GoogleEnd") and sends it prefixed.
					state.Tickets[GooglePassportPrefix + key] = Tie(state, "google", udid);
					return "GoogleEnd";
				default:
					return "Error: Sign-in with this service is not available here.";
			}
		}

		private static void Register(ServerState state, string udid)
		{
			state.SeenUdids.Add(udid);
			if (state.PlayerUdid == null)
				state.PlayerUdid = udid;
		}

		/// <summary>
		/// The account the kind is tied to; a kind tied to none is tied to this device's account.
		/// </summary>
		private static string Tie(ServerState state, string kind, string udid)
		{
			string account;
			if (!state.Linked.TryGetValue(kind, out account))
				state.Linked[kind] = account = udid;
			return account;
		}

		private static string Ticket(ServerState state, string account)
		{
			string ticket = Guid.NewGuid().ToString("N");
			state.Tickets[ticket] = account;
			return ticket;
		}
	}
}
