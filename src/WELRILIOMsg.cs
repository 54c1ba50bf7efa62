namespace MELNERIO
{
	/// <summary>
	/// Texts of the network handlers' popups.
	/// </summary>
	public static class WELRILIOMsg
	{
		public const string CANNOT_CONNECT_TO_SERVER2 = "Cannot connect to the server. The game will restart.";
		public const string ADMIN_CONTENTS = "This content is closed by the operators for now.";
	}
}
