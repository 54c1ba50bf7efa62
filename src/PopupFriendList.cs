using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The invitation of the player's SNS friends (from the friend screen): a row a friend FBManager
	/// read (a click invites that friend), and a notice when there is none. Opening it asks FBManager
	/// for the list, which comes back through CreateSNSFriends.
	/// </summary>
	public class PopupFriendList : MonoBehaviour
	{
		/// <summary>
		/// The open popup, or null.
		/// </summary>
		public static PopupFriendList Instance { get; private set; }

		public static void Open()
		{
			GameObject popup = Util.CreatePopup("Prefab/PopupFriendList", MonoSingleton<UIManager>.Instance.UIParentTrans.transform, Vector3.zero);
			MonoSingleton<PopupManager>.Instance.OpenPopup(popup);
		}

		void Awake()
		{
			Instance = this;
		}

		void Start()
		{
			CreateSNSFriends();
			FBManager fb = FBManager.Instance != null ? FBManager.Instance : new GameObject("FBManager").AddComponent<FBManager>();
			fb.GetFriendList();
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		public void CreateSNSFriends()
		{
			Transform list = transform.FindChild("List");
			foreach (Transform row in list)
				Destroy(row.gameObject);
			Dictionary<string, OtherUserInfo.SNSFriend> friends = SelfInfo.Instance.FriendListInfo.SNSFriendsDic;
			foreach (KeyValuePair<string, OtherUserInfo.SNSFriend> pair in friends)
			{
				string id = pair.Key;
				GameObject row = new GameObject(pair.Value.Name);
				row.transform.SetParent(list, false);
				row.AddComponent<UILabel>().text = pair.Value.Name;
				row.AddComponent<BoxCollider>();
				UIEventListener.Get(row).onClick = go => FBManager.Instance.InviteSendMessage(id, gameObject);
			}
			list.GetComponent<UIGrid>().Reposition();
			transform.FindChild("Empty").gameObject.SetActive(friends.Count == 0);
		}

		void OnCloseClick()
		{
			MonoSingleton<PopupManager>.Instance.ClosePopup();
		}
	}
}
