using UnityEngine;
using UnityEngine.SceneManagement;

namespace MELNERIO
{
	/// <summary>
	/// Util's network and start-up members: the device platform, chat link text and the restart.
	/// </summary>
	public static partial class Util
	{
		/// <summary>
		/// The platform number sent in every request's Platform header.
		/// </summary>
		public enum DEVICE_PLATFORM
		{
			NONE = 0,
			ANDROID = 1,
			IOS = 2,
		}

		/// <summary>
		/// The link kinds in chat lines; each is the url that Chat's click on a link reads.
		/// </summary>
		public enum CHAT_LINK_TYPE
		{
			NICK,
			ITEM,
			HERO,
		}

		public static DEVICE_PLATFORM GetDevicePlatform()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer ? DEVICE_PLATFORM.IOS : DEVICE_PLATFORM.ANDROID;
		}

		/// <summary>
		/// Wraps text in an NGUI link whose url names the link kind ("NickLink", "ItemLink",
		/// "HeroLink").
		/// </summary>
		public static string GetURLStr(string text, CHAT_LINK_TYPE linkType)
		{
			string url = linkType == CHAT_LINK_TYPE.NICK ? "NickLink" : linkType == CHAT_LINK_TYPE.ITEM ? "ItemLink" : "HeroLink";
			return "[url=" + url + "]" + text + "[/url]";
		}

		/// <summary>
		/// Starts the game over as a restart of the app would: every object, also those kept across
		/// scenes (the singletons, the handlers, the player's state), is destroyed, this run's
		/// values are dropped, and scene 0 loads.
		/// </summary>
		public static void RestartGame()
		{
			DGWPlayerPrefs.FlammableDic.Clear();
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>(true))
			{
				if (go.transform.parent == null)
				{
					Object.Destroy(go);
				}
			}
			SceneManager.LoadScene(0);
		}
	}
}
