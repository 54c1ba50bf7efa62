using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The friend screen (ViewNo.kFriendView): the player's friends (GameFriendListItem rows), the
	/// friend requests the player got (FriendshipListItem rows) and those the player sent, waiting for
	/// an answer (WaitFriendListItem rows), as the screen's scene switch gives them; and the invitation
	/// of the player's SNS friends (PopupFriendList).
	/// </summary>
	public class FriendView : ContentsViewBase
	{
		private enum PART
		{
			FRIEND_COUNT = 1,
			FRIENDS = 2,
			REQUESTS = 3,
			WAITS = 4,
			INVITE = 5,
		}

		protected override void OnInitialize()
		{
			EventDelegate.Add(GetPart<UIButton>(PART.INVITE).onClick, () => PopupFriendList.Open());
		}

		public override void OpenView()
		{
			base.OpenView();
			MonoSingleton<NetHandler>.Instance.SendViewChangeMessage(res => ShowLists(), REQUEST_KEY.FRIEND);
		}

		/// <summary>
		/// An answer to a friend request came (accepted or rejected): the lists are shown again.
		/// </summary>
		private void OnFriendListChanged(ulong usn)
		{
			ShowLists();
		}

		/// <summary>
		/// A friend was removed (the row removes itself).
		/// </summary>
		private void OnEndRelationship(ulong usn)
		{
			GetPart<UILabel>(PART.FRIEND_COUNT).text = SelfInfo.Instance.FriendListInfo.GameFriendsDic.Count.ToString();
		}

		private void ShowLists()
		{
			SelfInfo.FriendList friends = SelfInfo.Instance.FriendListInfo;
			GetPart<UILabel>(PART.FRIEND_COUNT).text = friends.GameFriendsDic.Count.ToString();

			// A friend not seen on this screen before is marked new.
			List<string> seen = DGWPlayerPrefs.GetList(DGWConst.FRIENDS_LIST_PREF_KEY);
			Transform grid = ClearRows(PART.FRIENDS);
			foreach (KeyValuePair<ulong, OtherUserInfo.Friend> pair in friends.GameFriendsDic)
			{
				AddRow<GameFriendListItem>(grid, "Prefab/GameFriendListItem", pair.Value.Nick)
					.SetData(pair.Key, pair.Value, friends.GetDetailInfo(pair.Key), !seen.Contains(pair.Key.ToString()));
			}
			DGWPlayerPrefs.SetList(DGWConst.FRIENDS_LIST_PREF_KEY, new List<ulong>(friends.GameFriendsDic.Keys));

			Transform requests = ClearRows(PART.REQUESTS);
			Transform waits = ClearRows(PART.WAITS);
			foreach (KeyValuePair<ulong, OtherUserInfo.WaitAccept> pair in friends.WaitAcceptUserDic)
			{
				if (pair.Value.Status == 1)
					AddRow<FriendshipListItem>(requests, "Prefab/FriendshipListItem", pair.Value.Nick)
						.WaitAcceptInitialize(pair.Key, pair.Value, friends.GetDetailInfo(pair.Key));
				else
					AddRow<WaitFriendListItem>(waits, "Prefab/WaitFriendListItem", pair.Value.Nick).SetData(pair.Key, pair.Value);
			}
			foreach (PART part in new[] { PART.FRIENDS, PART.REQUESTS, PART.WAITS })
				GetPart<UIGrid>(part).Reposition();
		}

		private Transform ClearRows(PART part)
		{
			Transform grid = GetPart<Transform>(part);
			foreach (Transform row in grid)
			{
				row.gameObject.SetActive(false);
				Destroy(row.gameObject);
			}
			return grid;
		}

		private static T AddRow<T>(Transform grid, string prefab, string name) where T : Component
		{
			GameObject row = ResourceLoader.CreatePrefab(prefab, grid);
			row.name = name;
			return row.GetComponent<T>();
		}
	}
}
