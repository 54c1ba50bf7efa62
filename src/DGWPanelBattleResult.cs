using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The battle's result panel (its Defeat form the same). CubicDic: the cubics got in the
	/// dungeon and not yet used, by cubic id (id: count).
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
			kTitle,
			kPlayAgainButton,
			kShopButton,
			kHeroInvenButton,
			kItemInvenButton,
			kHonorShopButton,
			kDiamondShopButton,
		}

		public Dictionary<int, int> CubicDic = new Dictionary<int, int>();

		/// <summary>Runs when the panel's OK button is clicked.</summary>
		public EventDelegate.Callback onOkClickedDelegate;

		/// <summary>Where the panel's other buttons lead; a button shows only when it leads somewhere.</summary>
		public EventDelegate.Callback onPlayAgainClickedDelegate;
		public EventDelegate.Callback onShopMoveClickedDelegate;
		public EventDelegate.Callback onHeroInvenMoveClickedDelegate;
		public EventDelegate.Callback onItemInvenMoveClickedDelegate;
		public EventDelegate.Callback onHonorShopMoveClickedDelegate;
		public EventDelegate.Callback onDiamondShopMoveClickedDelegate;

		private Dictionary<int, GameObject> _parts;

		/// <summary>
		/// Shows what the master orb's runs of the stage brought, each as before > now: the
		/// player's level, EXP and gold, the level of each hero that went (prevCharInven, by CSN),
		/// and the rewards got (name x amount, a line each). OK runs onOkClickedDelegate.
		/// </summary>
		public void InitializeMasterOrb(int prevUserLv, long prevUserEXP, long prevGold,
			Dictionary<ulong, SelfInfo.Character> prevCharInven, List<DGWGameRewardManager.Item> rewardList)
		{
			_parts = gameObject.GetUIChildList<GameObject>();
			SelfInfo.User user = SelfInfo.Instance.UserInfo;
			_parts[(int)Parts.kLevel].GetComponent<UILabel>().text = Util.StringFormat(prevUserLv.ToString(), " > ", user.Lv.ToString());
			_parts[(int)Parts.kExp].GetComponent<UILabel>().text = Util.StringFormat(Util.GetNumberStr(prevUserEXP), " > ", Util.GetNumberStr(user.EXP));
			_parts[(int)Parts.kGold].GetComponent<UILabel>().text = Util.StringFormat(Util.GetNumberStr(prevGold), " > ", Util.GetNumberStr(user.Gold));

			List<string> lines = new List<string>();
			foreach (KeyValuePair<ulong, SelfInfo.Character> prev in prevCharInven)
			{
				SelfInfo.Character now = SelfInfo.Instance.GetCharFromCharInven(prev.Key);
				if (now != null)
				{
					lines.Add(Util.StringFormat(now.tableData.Name, " Lv ", prev.Value.Lv.ToString(), " > ", now.Lv.ToString()));
				}
			}
			_parts[(int)Parts.kHeroes].GetComponent<UILabel>().text = string.Join("\n", lines);

			lines.Clear();
			foreach (DGWGameRewardManager.Item reward in rewardList)
			{
				lines.Add(Util.StringFormat(BaseData.PvEDungeon.RewardName[(int)reward.Type], " x", reward.Amount.ToString()));
			}
			_parts[(int)Parts.kRewards].GetComponent<UILabel>().text = string.Join("\n", lines);

			EventDelegate.Set(_parts[(int)Parts.kOkButton].GetComponent<UIButton>().onClick, () => onOkClickedDelegate());
		}

		/// <summary>
		/// Shows a battle's result: won or lost (a guild battle: its score), and as InitializeMasterOrb what the server's
		/// answer changed (result holds the player as before it) and what the battle dropped. The
		/// other buttons run their delegates.
		/// </summary>
		public void InitializeBattle(ResultInfoBase result, List<DGWGameRewardManager.Item> rewardList)
		{
			InitializeMasterOrb(result.PrevUserLevel, result.PrevUserEXP, result.PrevGold, result.PrevCharInven, rewardList);
			SandbagResultInfo score = result as SandbagResultInfo;
			_parts[(int)Parts.kTitle].GetComponent<UILabel>().text = score != null ? "Score " + Util.GetNumberStr(score.Score) : result.IsWin ? "Victory" : "Defeat";
			SetButton(Parts.kPlayAgainButton, () => onPlayAgainClickedDelegate());
			SetButton(Parts.kShopButton, () => onShopMoveClickedDelegate());
			SetButton(Parts.kHeroInvenButton, () => onHeroInvenMoveClickedDelegate());
			SetButton(Parts.kItemInvenButton, () => onItemInvenMoveClickedDelegate());
			SetButton(Parts.kHonorShopButton, () => onHonorShopMoveClickedDelegate());
			SetButton(Parts.kDiamondShopButton, () => onDiamondShopMoveClickedDelegate());
		}

		private void SetButton(Parts part, EventDelegate.Callback onClick)
		{
			EventDelegate.Set(_parts[(int)part].GetComponent<UIButton>().onClick, onClick);
		}

		void Update()
		{
			if (_parts == null || !_parts.ContainsKey((int)Parts.kTitle))
			{
				return;
			}
			_parts[(int)Parts.kPlayAgainButton].SetActive(onPlayAgainClickedDelegate != null);
			_parts[(int)Parts.kShopButton].SetActive(onShopMoveClickedDelegate != null);
			_parts[(int)Parts.kHeroInvenButton].SetActive(onHeroInvenMoveClickedDelegate != null);
			_parts[(int)Parts.kItemInvenButton].SetActive(onItemInvenMoveClickedDelegate != null);
			_parts[(int)Parts.kHonorShopButton].SetActive(onHonorShopMoveClickedDelegate != null);
			_parts[(int)Parts.kDiamondShopButton].SetActive(onDiamondShopMoveClickedDelegate != null);
		}
	}
}
