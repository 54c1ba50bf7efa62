using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The battle's result panel. CubicDic: the cubics got in the dungeon and not yet used, by
	/// cubic id (id: count).
	/// </summary>
	public class DGWPanelBattleResult : MonoBehaviour
	{
		/// <summary>The panel's numbered parts (see UI.GetUIChildList).</summary>
		private enum Parts
		{
			kLevel = 1,
			kExp,
			kGold,
			kHeroes,
			kRewards,
			kOkButton,
		}

		public Dictionary<int, int> CubicDic = new Dictionary<int, int>();

		/// <summary>Runs when the panel's OK button is clicked.</summary>
		public EventDelegate.Callback onOkClickedDelegate;

		/// <summary>
		/// Shows what the master orb's runs of the stage brought, each as before > now: the
		/// player's level, EXP and gold, the level of each hero that went (prevCharInven, by CSN),
		/// and the rewards got (name x amount, a line each). OK runs onOkClickedDelegate.
		/// </summary>
		public void InitializeMasterOrb(int prevUserLv, long prevUserEXP, long prevGold,
			Dictionary<ulong, SelfInfo.Character> prevCharInven, List<DGWGameRewardManager.Item> rewardList)
		{
			Dictionary<int, GameObject> parts = gameObject.GetUIChildList<GameObject>();
			SelfInfo.User user = SelfInfo.Instance.UserInfo;
			parts[(int)Parts.kLevel].GetComponent<UILabel>().text = Util.StringFormat(prevUserLv.ToString(), " > ", user.Lv.ToString());
			parts[(int)Parts.kExp].GetComponent<UILabel>().text = Util.StringFormat(Util.GetNumberStr(prevUserEXP), " > ", Util.GetNumberStr(user.EXP));
			parts[(int)Parts.kGold].GetComponent<UILabel>().text = Util.StringFormat(Util.GetNumberStr(prevGold), " > ", Util.GetNumberStr(user.Gold));

			List<string> lines = new List<string>();
			foreach (KeyValuePair<ulong, SelfInfo.Character> prev in prevCharInven)
			{
				SelfInfo.Character now = SelfInfo.Instance.GetCharFromCharInven(prev.Key);
				if (now != null)
				{
					lines.Add(Util.StringFormat(now.tableData.Name, " Lv ", prev.Value.Lv.ToString(), " > ", now.Lv.ToString()));
				}
			}
			parts[(int)Parts.kHeroes].GetComponent<UILabel>().text = string.Join("\n", lines);

			lines.Clear();
			foreach (DGWGameRewardManager.Item reward in rewardList)
			{
				lines.Add(Util.StringFormat(BaseData.PvEDungeon.RewardName[(int)reward.Type], " x", reward.Amount.ToString()));
			}
			parts[(int)Parts.kRewards].GetComponent<UILabel>().text = string.Join("\n", lines);

			EventDelegate.Set(parts[(int)Parts.kOkButton].GetComponent<UIButton>().onClick, () => onOkClickedDelegate());
		}
	}
}
