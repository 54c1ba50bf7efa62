using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A row of the mailbox's news tab (MailBoxView): one news item's icon, title and detail.
	/// </summary>
	public class NewsSingleData : MonoBehaviour
	{
		private enum PART
		{
			ICON = 1,
			LABEL = 2,
			DETAIL = 3,
		}

		public void SetData(PopUpNewsData.SingleNews news)
		{
			Dictionary<int, GameObject> parts = UI.GetUIChildList<GameObject>(gameObject);
			UI.GetAs<UISprite>(parts[(int)PART.ICON]).spriteName = news.icon;
			UI.GetAs<UILabel>(parts[(int)PART.LABEL]).text = news.label;
			UI.GetAs<UILabel>(parts[(int)PART.DETAIL]).text = news.detail;
		}
	}
}
