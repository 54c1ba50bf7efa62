namespace MELNERIO
{
	/// <summary>
	/// The player's panel in the lobby.
	/// </summary>
	public class LobbyUserInfo : MonoSingleton<LobbyUserInfo>
	{
		/// <summary>
		/// Set when a deck changed, so the panel takes the new heroes the next time it is shown.
		/// </summary>
		public static bool DeckUpdated;
	}
}
