/*
 * Wraps Facebook SDK calls for a single persistent instance. A Graph request fills SelfInfo's SNS
 * friend dictionary with the invitable friends and refreshes the friend list popup if it is open.
 * Invitations go out as app requests, and the result is reported through message popups or an
 * OnInviteSuccess message to the object that started the invite. _callObj carries that object from
 * InviteSendMessage to the later callbacks, and _isInvitableFriendRequested blocks repeat
 * friend-list requests until Logout.
 */
using UnityEngine;
using Facebook.Unity;
using Facebook.MiniJSON;
using System.Collections.Generic;

namespace MELNERIO
{
	public class FBManager : MonoBehaviour
	{
		public const string InviteMessage = "Yoddha : Deva Sangram Invitation\nDownload the game in the both stores at,\nAppstore : https://appstore.example/app \nGoogle Play : https://play.example/app";

		/// <summary>
		/// FB 에 추가적인 초대를 할 경우 호출되는 object
		/// </summary>
		private GameObject _callObj;

		/// <summary>
		/// 친구요청 중복 호출을 막기 위한 체크 변수.
		/// </summary>
		private bool _isInvitableFriendRequested = false;

		private static FBManager _instance = null;

		/// <summary>
		/// Lazily finds an instance in the scene if Awake has not registered one yet, and marks it
		/// DontDestroyOnLoad.
		/// </summary>
		public static FBManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof (FBManager)) as FBManager;

					if (_instance)
						DontDestroyOnLoad(_instance.gameObject);
				}

				return _instance;
			}
		}

		void Awake()
		{
			_callObj = null;
			// Only the first instance to wake registers itself; later instances stay alive but are
			// never returned by Instance.
			if (_instance == null)
			{
				_instance = this;
				DontDestroyOnLoad(gameObject);
			}
		}

		void OnDestroy()
		{
			_instance = null;
		}

		public void GetFriendList()
		{
			// The flag is cleared only by Logout, not by the callback, so the friend list is
			// fetched at most once per login.
			if (!_isInvitableFriendRequested)
			{
				_isInvitableFriendRequested = true;
				FB.API("/me/invitable_friends", HttpMethod.GET, FriendListCallback);
			}
		}

		void GameFriendsCallback(IGraphResult fbResult)
		{
			if (string.IsNullOrEmpty(fbResult.Error))
			{
				Dictionary<string, object> dic = Json.Deserialize(fbResult.RawResult) as Dictionary<string, object>;
				List<object> friendlist = dic["data"] as List<object>;

				SelfInfo.Instance.FriendListInfo.SNSFriendsDic.Clear();
				for (int i = 0; i < friendlist.Count; i++)
				{
					Dictionary<string, object> friend = (Dictionary<string, object>)friendlist[i];
					// INFO
					string id = (string)friend["id"];
					string name = (string)friend["name"];

					OtherUserInfo.Friend f = new OtherUserInfo.Friend();
				}
			}
			else
			{
				Debug.LogError(fbResult.Error);
			}
		}

		/// <summary>
		/// Expects a "data" array whose entries carry id, name and picture.data with is_silhouette
		/// and url. Each entry becomes an SNSFriend keyed by id.
		/// </summary>
		void FriendListCallback(IGraphResult fbResult)
		{
			if (string.IsNullOrEmpty(fbResult.Error))
			{
				Dictionary<string, object> dic = Json.Deserialize(fbResult.RawResult) as Dictionary<string, object>;
				List<object> friendlist = dic["data"] as List<object>;

				// Clearing first makes each response replace the previous list; Dictionary.Add
				// would throw if one response repeated an id.
				SelfInfo.Instance.FriendListInfo.SNSFriendsDic.Clear();
				for (int i = 0; i < friendlist.Count; i++)
				{
					Dictionary<string, object> friend = (Dictionary<string, object>)friendlist[i];
					// INFO
					string id = (string)friend["id"];
					string name = (string)friend["name"];

					Dictionary<string, object> picture = (Dictionary<string, object>)friend["picture"];
					Dictionary<string, object> data = (Dictionary<string, object>)picture["data"];
					bool silhouette = (bool)data["is_silhouette"];
					string url = (string)data["url"];

					OtherUserInfo.SNSFriend f = new OtherUserInfo.SNSFriend(name, silhouette, url);
					SelfInfo.Instance.FriendListInfo.SNSFriendsDic.Add(id, f);
				}

				// The popup is refreshed only if it currently exists.
				if (PopupFriendList.Instance != null)
					PopupFriendList.Instance.CreateSNSFriends();
			}
			else
			{
				Debug.LogError(fbResult.Error);
			}
		}

		/// <summary>
		/// Remembers obj so that InviteCallback and requestSNSFriendResponse can send it
		/// OnInviteSuccess; each call replaces the previous object.
		/// </summary>
		public void InviteSendMessage(string id, GameObject obj = null)
		{
			_callObj = obj;
			FB.AppRequest(InviteMessage, new string[] { id }, null
				, null, 0, "Dummy", "Yoddha : Deva Sangram Invitation", InviteCallback);
		}

		public void Logout()
		{
			_isInvitableFriendRequested = false;
			FB.LogOut();
		}

		void InviteCallback(IAppRequestResult fbResult)
		{
			if (string.IsNullOrEmpty(fbResult.Error))
			{
				Dictionary<string, object> dic =
					Json.Deserialize(fbResult.RawResult) as Dictionary<string, object>;

				// A "cancelled" key means the user closed the dialog, and only a notice is shown.
				if (dic.ContainsKey("cancelled"))
				{
					MessagePopup.OK(_Lang.Str(1816), "확인", null, "OnOKClicked");
					return;
				}
				else
				{
					// Success is signalled only when the result lists recipients under "to" and a
					// caller object was given.
					if (dic.ContainsKey("to") && _callObj != null)
					{
						Debug.LogError("REMOVE");
						_callObj.SendMessage("OnInviteSuccess");
					}
				}
			}
			else
			{
				Debug.LogError("InviteCallback failed " + fbResult.Error);

				MessagePopup.OK(_Lang.Str(1815), "확인", null, "OnOKClicked");
			}
		}

		/// <summary>
		/// Server response handler: stores the invited count, and if gifts came back it passes only
		/// the first entry to the gift list, flags new gifts and shows a notice.
		/// </summary>
		void requestSNSFriendResponse(HTTPResponse res, params object[] param)
		{

			SelfInfo.Instance.UserInfo.KakaoInvitedCnt = res.DecodeInt("invitedCount");
			// fb에서 온 아이템이 있다면
			HTTPResponse[] gifts = res.DecodeArr("gifts");
			if (gifts.Length > 0)
			{
				SelfInfo.Instance.Gifts.OnResponse(gifts[0], "Gifts");
				SelfInfo.Instance.Gifts.HasGiftNew = true;
				Util.UpdateMainBar(0);
				MessagePopup.OK(_Lang.Str(1814), "확인", null, "OnOKClicked");
			}

			// 현재 popup invite 만 OnInviteSuccess 를 받는다. 나중에 확장시 달라질 수 있음
			if (_callObj != null)
			{
				// This runs whether or not gifts were returned.
				_callObj.SendMessage("OnInviteSuccess");
			}
		}
	}
}
