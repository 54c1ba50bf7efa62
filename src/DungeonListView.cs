using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The list of the dungeons of one kind, by the ViewNo it is opened as: kAdventureMapView the
	/// adventure stages, kInfiniteDungeonView the floors of the tower of Hades, kDailyDungeon today's
	/// daily dungeons, kHonorDungeonView the honor floors (rows HonorDungeonSelectItem; those past
	/// the next floor to play are disabled). A row makes its dungeon SelfInfo.SelDungeonKey and opens
	/// the battle-ready screen.
	/// </summary>
	public class DungeonListView : ContentsViewBase
	{
		private enum Parts
		{
			kList = 1,
		}

		private UIDynamicDragPanel _list;

		protected override void OnInitialize()
		{
			_list = GetPart<UIDynamicDragPanel>(Parts.kList);
			_list.SetFunc(SetRow);
			List<BaseData.PvEDungeon.Key> keys = Singleton<BaseData>.Instance.GetDungeonKeyList(IsListedAct);
			for (int i = 0; i < keys.Count; i++)
			{
				_list.SetValue(i, keys[i]);
			}
			_list.Initialize();
		}

		private bool IsListedAct(int actID)
		{
			switch (ViewNo)
			{
			case ViewNo.kAdventureMapView: return BaseData.Act.IsAdventure(actID);
			case ViewNo.kInfiniteDungeonView: return BaseData.Act.IsHades(actID);
			case ViewNo.kDailyDungeon: return actID == SelfInfo.Instance.ChallengeInfo.DailyDungeonInfo.DungeonKey.ActID;
			case ViewNo.kHonorDungeonView: return BaseData.Act.IsHonor(actID);
			default: return false;
			}
		}

		private void SetRow(int index, object[] param)
		{
			BaseData.PvEDungeon.Key key = (BaseData.PvEDungeon.Key)param[0];
			Transform row = _list.transform.FindChild("Grid").GetChild(index);
			// Named after its dungeon ("Act_Dungeon_Difficulty"), so that each row has a path of its own.
			row.name = key.ToString();
			HonorDungeonSelectItem honorItem = row.GetComponent<HonorDungeonSelectItem>();
			if (honorItem != null)
			{
				honorItem.Initialize(key, OnSelect);
				BaseData.PvEDungeon.Key next = SelfInfo.Instance.ChallengeInfo.HonorDungeonInfo.HonorDungeonNextKey;
				if (next != null && key.DungeonID > next.DungeonID)
					honorItem.SetDisable();
				return;
			}
			UI.GetUIChildList<UILabel>(row.gameObject)[1].text = RowName(key);
			EventDelegate.Set(row.GetComponent<UIButton>().onClick, () => OnSelect(row, key));
		}

		private static string RowName(BaseData.PvEDungeon.Key key)
		{
			BaseData data = Singleton<BaseData>.Instance;
			if (BaseData.Act.IsHades(key.ActID))
				return data.GetHadesDungeon(key).GetDesc;
			if (BaseData.Act.IsDaily(key.ActID))
				return data.GetDailyDungeon(key).GetDesc;
			return Util.StringFormat("[", key.DifficultyName, "] ", data.GetPvEDungeon(key).GetName);
		}

		private void OnSelect(Transform row, BaseData.PvEDungeon.Key key)
		{
			SelfInfo.Instance.SelDungeonKey = key;
			GetView(ViewNo.kBattleReadyView).OpenView();
		}
	}
}
