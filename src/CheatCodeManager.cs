namespace MELNERIO
{
	/// <summary>
	/// The test builds' chat commands ("/name values..."), run by ChattingManager instead of being
	/// sent; it asks only while the settings' devMode is not 5 (the shipped builds' mode). No code is
	/// built into this client, so the manager is never enabled and knows none.
	/// </summary>
	public class CheatCodeManager : Singleton<CheatCodeManager>
	{
		public const string INVALID_FORMAT_MSG = "Unknown cheat code.";

		public bool IsEnabled()
		{
			return false;
		}

		public string Process(string[] text)
		{
			return INVALID_FORMAT_MSG;
		}
	}
}
