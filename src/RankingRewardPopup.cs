using System;

namespace MELNERIO
{
	/// <summary>
	/// Last season's ranking reward (PopupUINo.kRankingRewardPopup): the title the screen gives, the
	/// grade reached, the season and the reward's icon and amount. OK takes the arena's reward
	/// (arena/reward/get: the server sends it to the mailbox), closes it and goes on with what the
	/// screen passed.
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

		private const int ArenaRankingID = 2;

		private Action _onClose;
		private UserRankingReward _reward;

		protected override void OnInitialize()
		{
			EventDelegate.Add(GetPart<UIButton>(Parts.OK).onClick, OnOKClick);
		}

		public void OpenRankingRewardPopup(UserRankingReward reward, string title, string rewardTextureName, string rewardQuantity, Action onClose)
		{
			_onClose = onClose;
			_reward = reward;
			GetPart<UILabel>(Parts.Title).text = title;
			GetPart<UISprite>(Parts.Grade).spriteName = reward.Rating;
			GetPart<UILabel>(Parts.Season).text = string.Format(_Lang.Str(9), reward.seasonNum);
			GetPart<UITexture>(Parts.RewardIcon).mainTexture = Util.GetMaterialTexture(rewardTextureName);
			GetPart<UILabel>(Parts.RewardQuantity).text = rewardQuantity;
			OpenDefaultPopup();
		}

		private void OnOKClick()
		{
			Ranking arena = MonoSingleton<RankingManager>.Instance.GetRanking(ArenaRankingID);
			if (arena != null && _reward == arena.MyLastSeasonRankingReward)
			{
				NetworkManager.Instance.RequestArenaRewardGet(MonoSingleton<FixedUI>.Instance.SetNewMail);
			}
			ClosePopup();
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
