namespace MELNERIO
{
	/// <summary>
	/// The lobby's main part: its main screen (ViewNo.kContentsMainView).
	/// </summary>
	public class LobbyMain : MonoSingleton<LobbyMain>
	{
		/// <summary>
		/// Shows the player's state again on the main screen, when the scene has it.
		/// </summary>
		public void UpdateLobbyMain()
		{
			ContentsMainView mainView = FindObjectOfType<ContentsMainView>();
			if (mainView != null)
			{
				mainView.ShowUserInfo();
			}
		}
	}
}
