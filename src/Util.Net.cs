using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MELNERIO
{
	/// <summary>
	/// Util's network and start-up members (and the music loader BGMControlCenter needs), and the
	/// members that the sign-in flow's UIManager and its popups call.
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
		/// The music track of that name (Resources/Sound/BGM/name).
		/// </summary>
		public static AudioClip GetBGMAudio(string name)
		{
			return Resources.Load<AudioClip>("Sound/BGM/" + name);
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

		/// <summary>
		/// Where the battle's effect prefabs are.
		/// </summary>
		public const string INGAME_EFFECT_POS = "InGamePrefab/Effect/";

		/// <summary>
		/// The effects the main bar can play when the goods change.
		/// </summary>
		public enum MainBar
		{
			EFFECT_NONE,
		}

		/// <summary>
		/// The name colour of a grade by its star count (1: white ... 6 and more: red); not
		/// isBright gives a darker tone of it.
		/// </summary>
		public static Color GetGradeColor(int gradeStar, bool isBright = true)
		{
			Color[] colors = { Color.white, new Color(0.3f, 0.9f, 0.3f, 1f), new Color(0.3f, 0.6f, 1f, 1f), new Color(0.75f, 0.4f, 1f, 1f), new Color(1f, 0.6f, 0.1f, 1f), new Color(1f, 0.25f, 0.25f, 1f) };
			Color color = colors[Mathf.Clamp(gradeStar - 1, 0, colors.Length - 1)];
			return isBright ? color : Color.Lerp(color, Color.black, 0.3f);
		}

		/// <summary>
		/// The hero's picture (Resources/Texture/Character/imageName).
		/// </summary>
		public static Texture GetCharacterTexture(string imageName)
		{
			return Resources.Load<Texture>("Texture/Character/" + imageName);
		}

		/// <summary>
		/// The grade's stars on starTrans's sprite (see UI.SetGradeStarSpriteTempFunc).
		/// </summary>
		public static void SetGradeStarSprite(Transform starTrans, Vector3 originPos, BaseData.Character.EGRADE grade, int starSize,
			bool isEquipment, bool isCenter, bool isAwakenEquip, BaseData.Character.EAWAKEN_TYPE awakenType = BaseData.Character.EAWAKEN_TYPE.NORMAL)
		{
			UI.SetGradeStarSpriteTempFunc(starTrans.GetComponent<UISprite>(), originPos, grade, starSize, isEquipment, isCenter, isAwakenEquip, awakenType);
		}

		/// <summary>
		/// Plays the sound Resources/folder/clipName once at volume.
		/// </summary>
		public static void PlayAudio(string folder, string clipName, float volume)
		{
			if (_audio == null)
			{
				_audio = new GameObject("Audio").AddComponent<AudioSource>();
			}
			_audio.PlayOneShot(Resources.Load<AudioClip>(folder + "/" + clipName), volume);
		}

		private static AudioSource _audio;

		/// <summary>
		/// Runs action after seconds (a coroutine for StartCoroutine).
		/// </summary>
		public static IEnumerator Delaying(float seconds, System.Action action)
		{
			yield return new WaitForSeconds(seconds);
			action();
		}

		/// <summary>
		/// Shows the player's goods again on the lobby's main screen, where they are shown.
		/// </summary>
		public static void UpdateMainBar(MainBar effect = MainBar.EFFECT_NONE)
		{
			ContentsMainView mainView = Object.FindObjectOfType<ContentsMainView>();
			if (mainView != null)
			{
				mainView.ShowUserInfo();
			}
		}
	}
}
