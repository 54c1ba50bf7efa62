using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A promotion's picture (PopupUINo.kPromotionPopup); what was set to run after it runs once it
	/// is closed.
	/// </summary>
	public class PromotionPopup : PopupBase
	{
		private enum PART
		{
			IMAGE = 1,
		}

		private EventDelegate.Callback _closeAfter;

		public void SetCloseAfterFunc(EventDelegate.Callback closeAfter)
		{
			_closeAfter = closeAfter;
		}

		public void SetData(BaseData.PromotionData data)
		{
			GetPart<UITexture>(PART.IMAGE).mainTexture = Util.GetLocalizingImage(data.ImageName);
		}

		public override void ClosePopup()
		{
			base.ClosePopup();
			EventDelegate.Callback closeAfter = _closeAfter;
			_closeAfter = null;
			if (closeAfter != null)
			{
				closeAfter();
			}
		}
	}
}
