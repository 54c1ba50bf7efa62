using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The settings popup (RenewalPrefab/SettingPopup, UIManager.OpenSetupPopup): its toggles show and
	/// change GameOptionController's settings (music, screen on, FPS), and its buttons sign out, link
	/// a guest to another sign-in kind, and close it.
	/// </summary>
	public class SettingPopup : MonoBehaviour
	{
		private enum Parts
		{
			Music = 1,
			ScreenOn,
			Fps15,
			Fps30,
			Fps60,
			Logout,
			LinkFacebook,
			LinkGoogle,
			Coupon,
			Close,
		}

		private void Awake()
		{
			Dictionary<int, GameObject> parts = UI.GetUIChildList<GameObject>(gameObject);
			GameOptionController options = MonoSingleton<GameOptionController>.Instance;
			LoginHTTPBridge bridge = MonoSingleton<LoginHTTPBridge>.Instance;

			BindSetting(parts[(int)Parts.Music], GameOptionController.STATUS.BGM_SOUND);
			BindSetting(parts[(int)Parts.ScreenOn], GameOptionController.STATUS.SCREEN_ON);
			// FPS setting 0, 1 and 2 are 15, 30 and 60 frames a second.
			for (int fps = 0; fps < 3; fps++)
			{
				int value = fps;
				UIToggle toggle = parts[(int)Parts.Fps15 + fps].GetComponent<UIToggle>();
				toggle.value = options.GetSettingInt(GameOptionController.STATUS.FPS) == value;
				EventDelegate.Add(toggle.onChange, () =>
				{
					if (UIToggle.current.value)
						options.SetSettingInt(GameOptionController.STATUS.FPS, value);
				});
			}

			EventDelegate.Add(parts[(int)Parts.Logout].GetComponent<UIButton>().onClick, bridge.SendLogoutRequest);
			// Only a guest is linked to another kind; the link restarts the game.
			bool isGuest = bridge.GetOAuthTypeUsedClient() == LoginHTTPBridge.OAUTH_TYPE.GUEST;
			parts[(int)Parts.LinkFacebook].SetActive(isGuest);
			parts[(int)Parts.LinkGoogle].SetActive(isGuest);
			EventDelegate.Add(parts[(int)Parts.LinkFacebook].GetComponent<UIButton>().onClick, () => bridge.SendOAuthRequest(LoginHTTPBridge.OAUTH_TYPE.FACEBOOK, true));
			EventDelegate.Add(parts[(int)Parts.LinkGoogle].GetComponent<UIButton>().onClick, () => bridge.SendOAuthRequest(LoginHTTPBridge.OAUTH_TYPE.GOOGLE, true));
			EventDelegate.Add(parts[(int)Parts.Coupon].GetComponent<UIButton>().onClick, () => PopupBase.GetPopup(PopupUINo.kCouponInputPopup).OpenDefaultPopup());
			EventDelegate.Add(parts[(int)Parts.Close].GetComponent<UIButton>().onClick, () => PopupManager.Instance.ClosePopup(gameObject));
		}

		private static void BindSetting(GameObject part, GameOptionController.STATUS stat)
		{
			GameOptionController options = MonoSingleton<GameOptionController>.Instance;
			UIToggle toggle = part.GetComponent<UIToggle>();
			toggle.value = options.GetSettingBoolean(stat);
			EventDelegate.Add(toggle.onChange, () => options.SetSettingBoolean(stat, UIToggle.current.value));
		}
	}
}
