namespace MELNERIO
{
	/// <summary>
	/// The player's expedition (ViewNo.kMyExpeditionView).
	/// </summary>
	public class MyExpedition
	{
		/// <summary>
		/// Set when a deck changed, so the expedition takes the new heroes the next time it is shown.
		/// </summary>
		public static bool DeckUpdated;
	}
}
