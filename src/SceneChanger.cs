using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MELNERIO
{
	/// <summary>
	/// Scene changes and the game's start. Scenes hold nothing of their own: when one has loaded,
	/// OnSceneLoaded builds what it holds, the UI root "UI Root (2D)" with "UIParentTrans" and
	/// the scene's first scripts, then opens the view that ChangeScene asked for.
	/// </summary>
	public static class SceneChanger
	{
		private const float LOGO_TIME = 1f;
		private const float LOADING_TIME = 1f;

		private static ViewNo _nextView = ViewNo.kNone;

		public static SceneList curScene { get; private set; } = SceneList.None;

		/// <summary>
		/// Loads scene; view (unless kNone) opens once it has loaded.
		/// </summary>
		public static void ChangeScene(SceneList scene, ViewNo view)
		{
			_nextView = view;
			// The loading screen covers the scene being left and stays a moment over the next one.
			GameObject loading = ResourceLoader.CreatePrefab("Prefab/LoadingPopup", null);
			UnityEngine.Object.DontDestroyOnLoad(loading);
			UnityEngine.Object.Destroy(loading, LOADING_TIME);
			SceneManager.LoadScene(scene.ToString());
		}

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		private static void StartGame()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			SceneList previous = curScene;
			curScene = (SceneList)Enum.Parse(typeof(SceneList), scene.name);
			GameObject uiRoot = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UIPrefab/UIRoot"));
			uiRoot.name = "UI Root (2D)";

			switch (curScene)
			{
			case SceneList.Logo:
				new GameCenterManager().InitializeGameCenter();
				// The ad helper outlives the scenes (its own Awake keeps it).
				new GameObject("VungleHelper").AddComponent<VungleHelper>().VungleInit();
				Util.RunCoroutine(ChangeSceneAfter(LOGO_TIME, SceneList.Login));
				break;
			case SceneList.Login:
				// The bridge outlives the scene: a relogin from the lobby sends its ticket again.
				LoginHTTPBridge bridge = MonoSingleton<LoginHTTPBridge>.Instance;
				UnityEngine.Object.DontDestroyOnLoad(bridge.gameObject);
				GameObject loginMenu = Util.CreatePrefabOnUI("UIPrefab/LoginMenu", true);
				BGMControlCenter.Instance.SetMusic(BGMControlCenter.INTRO);
				// A button for each sign-in kind, named after it: GuestLogin, FacebookLogin, ParanoidjoyLogin, GoogleLogin.
				foreach (LoginHTTPBridge.OAUTH_TYPE kind in Enum.GetValues(typeof(LoginHTTPBridge.OAUTH_TYPE)))
				{
					Transform button = loginMenu.transform.Find(kind.ToString().Substring(0, 1) + kind.ToString().Substring(1).ToLower() + "Login");
					if (button != null)
						EventDelegate.Add(button.GetComponent<UIButton>().onClick, () => bridge.SendOAuthRequest(kind));
				}
				// A new player (or a new version) first sees the intro while the game's data loads;
				// its skip and back buttons go on to the sign-in menu.
				if (DGWPlayerPrefs.GetString("AppVersion", string.Empty) != DeviceController.GetAppVersion())
				{
					loginMenu.SetActive(false);
					DownloadCutScene intro = Util.CreatePrefabOnUI("UIPrefab/DownloadCutScene", true).GetComponent<DownloadCutScene>();
					intro.Initialize(() =>
					{
						UnityEngine.Object.Destroy(intro.gameObject);
						loginMenu.SetActive(true);
					});
					Util.RunCoroutine(LoadDuringIntro(intro));
				}
				// A new player back from the opening's battle (PanelBattle) is asked for a name.
				if (previous == SceneList.Battle)
				{
					MonoSingleton<UIManager>.Instance.OpenGetUserName();
				}
				break;
			case SceneList.StartUp:
				// The lobby's data comes with its scene switch, then the lobby opens. NetHandler keeps
				// what it was sent for the switches after.
				UnityEngine.Object.DontDestroyOnLoad(MonoSingleton<NetHandler>.Instance.gameObject);
				// The tickets the switch gives are kept for the lobby and the battles.
				UnityEngine.Object.DontDestroyOnLoad(MonoSingleton<DungeonTicketManager>.Instance.gameObject);
				MonoSingleton<NetHandler>.Instance.SendViewChangeMessage(res => ChangeScene(SceneList.Lobby, ViewNo.kNone), REQUEST_KEY.LOBBY);
				break;
			case SceneList.Lobby:
				Util.CreatePrefabOnUI("UIPrefab/BackButton", true);
				Util.CreatePrefabOnUI("UIPrefab/FixedUI", true).GetComponent<FixedUI>().UpdateUIData();
				MonoSingleton<UIManager>.Instance.Init_UI(UIManager.eSCENE_UI_FLAG.CHATTING);
				Util.CreatePrefabOnUI("UIPrefab/ChattingBox", true);
				BGMControlCenter.Instance.SetMusic(BGMControlCenter.LOBBY_DAYTIME);
				// The news kept on the device, shown as banners while the lobby is open.
				MonoSingleton<PopUpNewsData>.Instance.Load();
				MonoSingleton<PopUpNewsData>.Instance.OnShowNewsRoutine();
				// The main screen opens when no view is asked for.
				if (_nextView == ViewNo.kNone)
				{
					_nextView = ViewNo.kContentsMainView;
				}
				break;
			case SceneList.Battle:
				PanelBattle.CreateBattleScene();
				break;
			}

			if (_nextView != ViewNo.kNone)
			{
				ViewNo view = _nextView;
				_nextView = ViewNo.kNone;
				ContentsViewBase.GetView(view).OpenView();
			}
		}

		private static IEnumerator LoadDuringIntro(DownloadCutScene intro)
		{
			yield return null;
			BaseData tables = Singleton<BaseData>.Instance;
			ShopData shop = Singleton<ShopData>.Instance;
			yield return null;
			intro.LoadEnd();
		}

		private static IEnumerator ChangeSceneAfter(float seconds, SceneList scene)
		{
			yield return new WaitForSeconds(seconds);
			ChangeScene(scene, ViewNo.kNone);
		}
	}
}
