using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The achievements popup while it is open (Instance is null otherwise). Each row is a child
	/// named after its achievement id with a "Point" label.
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

		/// <summary>Shows the achievement's current points on its row.</summary>
		public void UpdateTargetItem(int id)
		{
			Transform row = transform.Find(id.ToString());
			UserAchievementData data = SelfInfo.Instance.Achievements.GetAchievement(id);
			if (row == null || data == null)
				return;
			Transform point = row.Find("Point");
			if (point != null && point.GetComponent<UILabel>() != null)
				point.GetComponent<UILabel>().text = data.Point.ToString();
		}
	}
}
