// Stand-in for the game's servers: what the login server keeps of the account kinds tied to accounts.
using System.Collections.Generic;

namespace ServerStandIn
{
	public partial class ServerState
	{
		/// <summary>
		/// The account (the udid of the device that made it) each sign-in kind ("facebook",
		/// "google") is tied to.
		/// </summary>
		public readonly Dictionary<string, string> Linked = new Dictionary<string, string>();
		/// <summary>
		/// The Google passports handed out and not yet ended, with the device each was given to.
		/// </summary>
		public readonly Dictionary<string, string> Passports = new Dictionary<string, string>();
	}
}
