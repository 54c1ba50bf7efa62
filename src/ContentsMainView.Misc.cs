namespace MELNERIO
{
	/// <summary>
	/// The main screen's buttons for popups (the settings, the achievements, the guide book, the ads), which their layout binds
	/// to these methods by name.
	/// </summary>
	public partial class ContentsMainView
	{
		private void OpenSetupPopup()
		{
			MonoSingleton<UIManager>.Instance.OpenSetupPopup();
		}

		private void OpenAchievement()
		{
			PopupManager.Instance.OpenPopup(Util.CreatePopup("Prefab/PopupAchievement", MonoSingleton<UIManager>.Instance.UIParentTrans.transform, UnityEngine.Vector3.zero));
		}

		private void OpenAdvertisingPopup()
		{
			PopupBase.GetPopup(PopupUINo.kAdvertisingPopup).OpenDefaultPopup();
		}

		private void OpenGuideBook()
		{
			PopupBase.GetPopup(PopupUINo.kGuideBookPopup).OpenDefaultPopup();
		}
	}
}
