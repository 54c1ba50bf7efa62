using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The achievements popup while it is open (Instance is null otherwise). Each row is a child
	/// named after its achievement id with a "Point" label; its "Reward" button takes the reward of
	/// the level whose goal the points have reached.
	/// </summary>
	public class PopupAchievement : MonoBehaviour
	{
		public static PopupAchievement Instance { get; private set; }

		private void OnEnable()
		{
			Instance = this;
		}

		private void OnDisable()
		{
			if (Instance == this)
				Instance = null;
		}

		/// <summary>A row for each achievement of the table, and the close button.</summary>
		private void Awake()
		{
			foreach (BaseData.Achievement achievement in Singleton<BaseData>.Instance.GetAchievementDic().Values)
			{
				GameObject row = ResourceLoader.CreatePrefab("Prefab/AchievementItem", transform);
				row.name = achievement.ID.ToString();
				row.transform.Find("Name").GetComponent<UILabel>().text = achievement.Name;
				int id = achievement.ID;
				EventDelegate.Add(row.transform.Find("Reward").GetComponent<UIButton>().onClick, () => RequestReward(id));
				UpdateTargetItem(id);
			}
			EventDelegate.Add(transform.Find("Close").GetComponent<UIButton>().onClick, () => PopupManager.Instance.ClosePopup(gameObject));
		}

		/// <summary>Shows the achievement's current points, the goal of its level and its reward on its row.</summary>
		public void UpdateTargetItem(int id)
		{
			Transform row = transform.Find(id.ToString());
			UserAchievementData data = SelfInfo.Instance.Achievements.GetAchievement(id);
			if (row == null || data == null)
				return;
			Transform point = row.Find("Point");
			if (point != null && point.GetComponent<UILabel>() != null)
				point.GetComponent<UILabel>().text = data.Point.ToString();

			BaseData.Achievement achievement = Singleton<BaseData>.Instance.GetAchievement(id);
			bool isLastLevelTaken = data.Lv >= achievement.Goal.Length;
			row.Find("Goal").GetComponent<UILabel>().text = isLastLevelTaken ? string.Empty : "/ " + achievement.Goal[data.Lv];
			row.Find("RewardQty").GetComponent<UILabel>().text = isLastLevelTaken ? string.Empty : achievement.RewardQty[data.Lv].ToString();
			row.Find("RewardIcon").GetComponent<UISprite>().spriteName = BaseData.Achievement.RewardImageName[(int)achievement.RewardType];
			row.Find("Reward").GetComponent<UIButton>().isEnabled = !isLastLevelTaken && data.Point >= (ulong)achievement.Goal[data.Lv];
		}

		/// <summary>achievementReward {BaseID}: the level's reward is taken and the next level's goal shows.</summary>
		private void RequestReward(int id)
		{
			HTTPRequest req = new HTTPRequest("achievementReward");
			req.EncodeInt("BaseID", id);
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, (res, param) =>
			{
				SelfInfo.Instance.ReceiveAchievementReward(res);
				UpdateTargetItem(id);
				Util.UpdateMainBar();
			});
		}
	}
}
