// Stand-in for the game's wrapper of the Tapjoy service (the service can't be had): events go to the Tapjoy stand-in, which sends nothing.
namespace MELNERIO
{
	/// <summary>
	/// The game's events for Tapjoy's tracking, by category and name.
	/// </summary>
	public class TapjoyHelper : Singleton<TapjoyHelper>
	{
		public enum CATEGORY
		{
			STARTUP,
		}

		public enum EVENT_NAME
		{
			PJ_CHAR_GET,
		}

		public void SendEvent(CATEGORY category, EVENT_NAME eventName)
		{
			TapjoyUnity.Tapjoy.TrackEvent(category.ToString(), eventName.ToString(), 0L);
		}

		/// <summary>
		/// Whether a placement's content (an offer or an ad) is on screen.
		/// </summary>
		public bool IsShowPlacement { get; private set; }

		/// <summary>
		/// Asks for the placement's content; the service can't be had, so there is none to show.
		/// </summary>
		public void StartPlacement(string placementName)
		{
			IsShowPlacement = false;
		}
	}
}
