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

		/// <summary>
		/// Shows the player's face hero (UserInfo.FaceCSN) in the panel's picture, when the panel
		/// has one.
		/// </summary>
		public void UpdateThumbnail()
		{
			UITexture thumbnail = GetComponentInChildren<UITexture>();
			if (thumbnail != null)
			{
				SelfInfo.Character face = SelfInfo.Instance.GetFaceCharacter();
				thumbnail.mainTexture = Util.GetThumbnailTexture(Singleton<BaseData>.Instance.GetCharacter(face.ID).ImageName);
			}
		}
	}
}
