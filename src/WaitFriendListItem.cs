using UnityEngine;

/// <summary>
/// Wait friend list item
/// </summary>
namespace MELNERIO
{
	public class WaitFriendListItem : MonoBehaviour
	{
		/// <summary>
		/// Values are the keys looked up in the map from UI.GetUIChildList. A missing entry throws
		/// during initialization.
		/// </summary>
		enum Parts
		{
			RejectButton = 1,
			VisitButton = 2,
			UserRankLabel = 3,
			FaceChar = 4,
			RequestIcon = 5,
			AcceptButton = 6,
			UserNickLabel = 7,
			LastLoginTimeLabel = 8,
			LastLoginTimeIcon = 9,
		}

		private UIButton	_rejectBtn;
		private UIButton	_visitBtn;
		private UILabel		_userRank;
		private UITexture	_faceChar;
		private GameObject	_requestIcon;
		private UIButton	_acceptBtn;
		private UILabel		_userNick;
		private UILabel		_lastLoginTime;
		private UISprite	_lastLoginTimeIcon;

		private ulong		_usn;

		private bool		_isInitialize;
		
		/// <summary>
		/// Raises the initialize event.
		/// </summary>
		private void OnInitialize()
		{
			var dic = UI.GetUIChildList<GameObject>(gameObject);
			
			_rejectBtn		= dic[(int)Parts.RejectButton].GetComponent<UIButton>();
			EventDelegate.Add(_rejectBtn.onClick, OnReject);

			_visitBtn		= dic[(int)Parts.VisitButton].GetComponent<UIButton>();
			EventDelegate.Add(_visitBtn.onClick, OnVisit);

			_userRank		= dic[(int)Parts.UserRankLabel].GetComponent<UILabel>();

			_faceChar		= dic[(int)Parts.FaceChar].GetComponent<UITexture>();

			_requestIcon	= dic[(int)Parts.RequestIcon];

			_acceptBtn		= dic[(int)Parts.AcceptButton].GetComponent<UIButton>();
			EventDelegate.Add(_acceptBtn.onClick, OnAccept);

			_userNick			= dic[(int)Parts.UserNickLabel].GetComponent<UILabel>();
			_lastLoginTime		= dic[(int)Parts.LastLoginTimeLabel].GetComponent<UILabel>();
			_lastLoginTimeIcon	= dic[(int)Parts.LastLoginTimeIcon].GetComponent<UISprite>();
		}
		
		/// <summary>
		/// Sets the data: a friend request the player sent (Status 0: waits for the other's answer,
		/// which Reject takes back) or got (Status 1: Accept takes it).
		/// </summary>
		public void SetData(ulong usn, OtherUserInfo.WaitAccept wait)
		{
			// Lookups and click handler registration run once per instance, however often the row
			// is refilled.
			if(!_isInitialize)
			{
				OnInitialize();
				_isInitialize = true;
			}

			_usn = usn;
			_userNick.text = wait.Nick;
			_userRank.text = wait.Lv.ToString();
			_faceChar.mainTexture = Util.GetThumbnailTexture(Singleton<BaseData>.Instance.GetCharacter(wait.FaceCharID).ImageName);
			_requestIcon.SetActive(wait.Status != 1);
			_acceptBtn.gameObject.SetActive(wait.Status == 1);
			_lastLoginTime.text = Util.GetTimeString((ServerTime.Now - wait.LastLoggedInTime).Ticks, false, 2);
		}
		
		/// <summary>
		/// Raises the reject event.
		/// </summary>
		private void OnReject()
		{
			SelfInfo.Instance.FriendListInfo.RejectWait(_usn);
		}

		/// <summary>
		/// Raises the visit event.
		/// </summary>
		private void OnVisit()
		{
			SelfInfo.Instance.FriendListInfo.Visit(_usn);
		}

		/// <summary>
		/// Raises the accept event.
		/// </summary>
		private void OnAccept()
		{
			SelfInfo.Instance.FriendListInfo.AcceptWait(_usn);
		}
	}
}
