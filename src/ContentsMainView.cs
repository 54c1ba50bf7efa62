using System;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The lobby's main screen (ViewNo.kContentsMainView): the player's name, level and goods from
	/// SelfInfo, and a button for each screen, named after the screen's ViewNo without the leading
	/// k (as its prefab is), that opens it.
	/// </summary>
	public partial class ContentsMainView : ContentsViewBase
	{
		private enum PART
		{
			NICK = 1,
			LEVEL = 2,
			GOLD = 3,
			DIAMOND = 4,
			HONOR_POINT = 5,
			SCREENS = 6,
		}

		protected override void OnInitialize()
		{
			foreach (Transform button in GetPart<Transform>(PART.SCREENS))
			{
				// A button named after no screen opens what its own layout binds it to.
				ViewNo viewNo;
				if (!Enum.TryParse("k" + button.name, out viewNo))
					continue;
				EventDelegate.Add(button.GetComponent<UIButton>().onClick, () => OpenScreen(viewNo));
			}
		}

		public override void OpenView()
		{
			base.OpenView();
			ShowUserInfo();
		}

		public void ShowUserInfo()
		{
			SelfInfo.User user = SelfInfo.Instance.UserInfo;
			GetPart<UILabel>(PART.NICK).text = user.Nick;
			GetPart<UILabel>(PART.LEVEL).text = "Lv." + user.Lv;
			GetPart<UILabel>(PART.GOLD).text = Util.GetNumberStr(user.Gold);
			GetPart<UILabel>(PART.DIAMOND).text = Util.GetNumberStr(user.Diamond);
			GetPart<UILabel>(PART.HONOR_POINT).text = Util.GetNumberStr(user.HNP);
		}

		private void OpenScreen(ViewNo viewNo)
		{
			// The time-sale shop opens on its shop type's list.
			if (viewNo == ViewNo.kRandomShopView)
			{
				ContentsViewBase.GetView<RandomShopView>(viewNo).OpenRandomShopView(RandomShopManager.TYPE.ARENA);
				return;
			}
			// The ranking screen shows the arena's ranking (id 2), fetched before it opens.
			if (viewNo == ViewNo.kRankingInfoView)
			{
				ContentsViewBase.GetView<RankingInfoView>(viewNo).OpenRankingView(2);
				return;
			}
			ContentsViewBase.GetView(viewNo).OpenView();
		}
	}
}
