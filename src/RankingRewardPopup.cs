using System;

namespace MELNERIO
{
	/// <summary>
	/// Last season's ranking reward (PopupUINo.kRankingRewardPopup): the title the screen gives, the
	/// grade reached, the season and the reward's icon and amount. OK closes it and goes on with what
	/// the screen passed.
	/// </summary>
	public class RankingRewardPopup : PopupBase
	{
		private enum Parts
		{
			Title = 1,
			Grade = 2,
			Season = 3,
			RewardIcon = 4,
			RewardQuantity = 5,
			OK = 6,
		}

		private Action _onClose;

		protected override void OnInitialize()
		{
			EventDelegate.Add(GetPart<UIButton>(Parts.OK).onClick, ClosePopup);
		}

		public void OpenRankingRewardPopup(UserRankingReward reward, string title, string rewardTextureName, string rewardQuantity, Action onClose)
		{
			_onClose = onClose;
			GetPart<UILabel>(Parts.Title).text = title;
			GetPart<UISprite>(Parts.Grade).spriteName = reward.Rating;
			GetPart<UILabel>(Parts.Season).text = string.Format(_Lang.Str(9), reward.seasonNum);
			GetPart<UITexture>(Parts.RewardIcon).mainTexture = Util.GetMaterialTexture(rewardTextureName);
			GetPart<UILabel>(Parts.RewardQuantity).text = rewardQuantity;
			OpenDefaultPopup();
		}

		public override void ClosePopup()
		{
			base.ClosePopup();
			Action onClose = _onClose;
			_onClose = null;
			if (onClose != null)
			{
				onClose();
			}
		}
	}
}
