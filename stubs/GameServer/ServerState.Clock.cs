// Stand-in for the game's servers: the servers' clock, which a test may move on.
using System;

namespace ServerStandIn
{
	public partial class ServerState
	{
		/// <summary>
		/// How far the servers' clock runs ahead of this machine's; a test moves it on to let time pass.
		/// </summary>
		public TimeSpan ClockAhead;

		/// <summary>
		/// The servers' time (UTC), which each answer hands the client as its ServerTime.
		/// </summary>
		public DateTime Now
		{
			get { return DateTime.UtcNow + ClockAhead; }
		}
	}
}
