namespace MELNERIO
{
	/// <summary>
	/// The ad popup (PopupUINo.kAdvertisingPopup): its watch button plays a rewarded ad through
	/// VungleHelper, or says that no ad is ready. A finished ad's reward request closes it.
	/// </summary>
	public class AdvertisingPopup : PopupBase
	{
		private enum Parts
		{
			Watch = 1,
			NoAd = 2,
		}

		protected override void OnInitialize()
		{
			EventDelegate.Add(GetPart<UIButton>(Parts.Watch).onClick, OnWatch);
		}

		public override void OpenPopup(bool isIndependent)
		{
			base.OpenPopup(isIndependent);
			GetPart<UnityEngine.GameObject>(Parts.NoAd).SetActive(false);
		}

		private void OnWatch()
		{
			if (!VungleHelper.Instance.VungleAdvertiseReady())
			{
				GetPart<UnityEngine.GameObject>(Parts.NoAd).SetActive(true);
				return;
			}
			VungleHelper.Instance.VungleAdvertisePaly();
		}
	}
}
