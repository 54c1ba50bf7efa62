using System;

namespace MELNERIO
{
	/// <summary>
	/// The server's clock (UTC) as the last answer that carried ServerTime set it, moved on by the
	/// time passed on this device since. Before the first answer it is this device's UTC clock.
	/// </summary>
	public static class ServerTime
	{
		private static TimeSpan offset = TimeSpan.Zero;

		public static void Initialize(DateTime serverUtcNow)
		{
			offset = serverUtcNow - DateTime.UtcNow;
		}

		public static DateTime Now
		{
			get { return DateTime.UtcNow + offset; }
		}
	}
}
