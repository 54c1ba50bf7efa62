using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The monsters of the chosen dungeon (SelfInfo.SelDungeonKey), made afresh each time the list
	/// shows: a row of six cards (CharEnemyListItem) for each round, one under the other. A click on
	/// a card checks the card of that slot and unchecks the others.
	/// </summary>
	public class CharEnemyList : MonoBehaviour
	{
		private const float ROUND_GAP = 400f;

		private void OnEnable()
		{
			Refresh();
		}

		public void Refresh()
		{
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				GameObject old = transform.GetChild(i).gameObject;
				old.transform.SetParent(null, false);
				Destroy(old);
			}

			BaseData.PvEDungeon.Key key = SelfInfo.Instance.SelDungeonKey;
			int roundCount = Singleton<BaseData>.Instance.GetPvERoundCount(key.ActID, key.DungeonID, key.Difficulty);
			for (int round = 0; round < roundCount; round++)
			{
				GameObject row = new GameObject("Round" + round);
				row.transform.SetParent(transform, false);
				row.transform.localPosition = new Vector3(0f, -round * ROUND_GAP, 0f);
				CharEnemyListItem item = row.AddComponent<CharEnemyListItem>();
				item.Initialize(round);
				foreach (CharEnemySlot slot in item.CharEnemySlotArr)
				{
					slot.name = "Slot" + System.Array.IndexOf(item.CharEnemySlotArr, slot);
					EventDelegate.Add(slot.transform.FindChild("Main").GetComponent<UIButton>().onClick, new EventDelegate(slot, "OnCharClick"));
				}
			}
		}

		public void OnCharClick(int idx)
		{
			BroadcastMessage("OnCharClickFinished", idx, SendMessageOptions.DontRequireReceiver);
		}
	}
}
