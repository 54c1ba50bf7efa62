namespace MELNERIO
{
	/// <summary>
	/// The name prompt of a player who has no character yet (UIManager.OpenGetUserName): the name
	/// input popup (GarrisonNameInputPopup, made for the character's nick), with its checks; the
	/// name it takes makes the player (pjcharadd).
	/// </summary>
	public class PopupGetUserName : GarrisonNameInputPopup
	{
		private void Start()
		{
			OnInitialize();
			OpenGarrisonNameInputPopup(MonoSingleton<LoginHTTPBridge>.Instance.SendPJCharAdd);
		}
	}
}
