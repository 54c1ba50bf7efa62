namespace MELNERIO
{
	/// <summary>Where the operators' advertising popups show (an event's PopupLoc).</summary>
	public static class PopupController
	{
		public enum PopupLocType { MAIN_SCENE = 0, SHOP = 1 }
	}
}
