/*
 * Shows one entry of the player's friend list and turns its buttons into FriendListInfo calls
 * keyed by the friend's USN. SetData is the entry point: on its first call it runs OnInitialize,
 * which resolves the child widgets by Parts key and registers the click handlers. Every call then
 * fills the thumbnail, new marker, nick, level, SNS marker, battle point and last-login time. The
 * honor and action point buttons read their counts back from FriendListInfo.GetFriend, both when
 * data is set and through the refresh method named in each receive request.
 */
using UnityEngine;
using _Lang = DGW.DGWDataStorage;

namespace MELNERIO
{
	public class GameFriendListItem : MonoBehaviour
	{
	    /// <summary>
	    /// Values are keys into the dictionary from UI.GetUIChildList, starting at 1; UserRankLabel
	    /// continues at 6 and SNSIcon is 12, so inserting or reordering a member shifts every key
	    /// after it.
	    /// </summary>
	    private enum Parts
	    {
	        VisitButton = 1,
	        LastLoginTimeLabel,
	        LastLoginTimeIcon,
	        FaceChar,
	        NewIcon,
			
	        UserRankLabel,
	        UserNickLabel,
	        BattlePointLabel,
	        RemoveButton,
	        HonorButton,
	        APButton,

	        SNSIcon,
	    }
	
		private UIButton _visitBtn;
		private UILabel _lastLoginTime;
		private UISprite _lastLoginTimeIcon;
		private UITexture _faceChar;
		private GameObject _newIcon;
			
		private UILabel _userRank;
		private UILabel _userNick;
		private UILabel _battlePoint;
	
		private UIButton _removeBtn;
		private UIButton _honorBtn;
		private UIButton _apBtn;
		private GameObject _snsIcon;
		
		private UILabel _apValue;
		private UILabel _honorValue;
	
		private ulong _usn;
		
		/// <summary>
		/// Set by SetData after OnInitialize, so the widget lookups and click handler registration
		/// happen once per component rather than on each refresh.
		/// </summary>
		private bool _isInitialize;
	
		void OnInitialize()
		{
			// Every Parts key must be present in this dictionary; indexing a missing one throws.
			var parts = UI.GetUIChildList<GameObject>(this.gameObject);
			
			_visitBtn = parts[(int)Parts.VisitButton].GetComponent<UIButton>();
			EventDelegate.Add(_visitBtn.onClick, OnVisit);
			
			_lastLoginTime = parts[(int)Parts.LastLoginTimeLabel].GetComponent<UILabel>();
	        _lastLoginTimeIcon = parts[(int)Parts.LastLoginTimeIcon].GetComponent<UISprite>();
			_faceChar = parts[(int)Parts.FaceChar].GetComponent<UITexture>();
	
	        _newIcon = parts[(int)Parts.NewIcon];
	
			_userRank = parts[(int)Parts.UserRankLabel].GetComponent<UILabel>();
			_userNick = parts[(int)Parts.UserNickLabel].GetComponent<UILabel>();
			_battlePoint = parts[(int)Parts.BattlePointLabel].GetComponent<UILabel>();
			
			_removeBtn = parts[(int)Parts.RemoveButton].GetComponent<UIButton>();
			EventDelegate.Add(_removeBtn.onClick, OnRemove);
			
			_honorBtn = parts[(int)Parts.HonorButton].GetComponent<UIButton>();
			EventDelegate.Add(_honorBtn.onClick, OnHonorPointReceive);
			
	        // The count label is the "Point" child of each receive button, not a Parts entry.
	        _honorValue = _honorBtn.transform.FindChild("Point").GetComponent<UILabel>();
			
			_apBtn = parts[(int)Parts.APButton].GetComponent<UIButton>();
			EventDelegate.Add(_apBtn.onClick, OnActionPointReceive);
			
	        _apValue = _apBtn.transform.FindChild("Point").GetComponent<UILabel>();
			
	        _snsIcon = parts[(int)Parts.SNSIcon];
	    }
	
		public void SetData(ulong usn, OtherUserInfo.Friend friend, OtherUserInfo.DetailInfo detailInfo, bool isNew)
		{
			if (!_isInitialize)
			{
				OnInitialize();
				_isInitialize = true;
			}
	
			_usn = usn;
			
			// 썸네일
			_faceChar.mainTexture = Util.GetThumbnailTexture(Singleton<BaseData>.Instance.GetCharacter(friend.FaceCharID).ImageName as string);
	
	        _newIcon.SetActive(isNew);
	
			// 닉네임
			_userNick.text = friend.Nick;
			
			// Level
			_userRank.text = friend.Lv.ToString();
			
			// SNS 친구 아이콘
	        _snsIcon.SetActive(friend.IsSNSFriend == OtherUserInfo.ESNS_FRIEND_TYPE.SNS_FRIEND);
	
			// Battle Point
			_battlePoint.text = detailInfo != null ? Util.GetUserStatPoint(detailInfo.CharDeck).ToString() : "-";

			// last login time
			System.TimeSpan offlineTime = ServerTime.Now - friend.LastLoggedInTime;
			// The whole-day part of the offline span picks the branch; at 10 or more days the
			// elapsed time is always shown, because such a span is far above the 300-second check.
			var ts = System.TimeSpan.FromTicks(offlineTime.Ticks);
			if (ts.Days >= 10)
			{
				_lastLoginTime.text = Util.GetTimeString( offlineTime.Ticks, false, 2 );
				_lastLoginTime.color = Color.red;
				_lastLoginTimeIcon.color = Color.red;
			}
			else
			{
			 	// Within 300 seconds of the last login, localized string 1780 replaces the elapsed
			 	// time.
			 	_lastLoginTime.text = offlineTime.TotalSeconds <= 300 ? _Lang.Str(1780) : Util.GetTimeString( offlineTime.Ticks, false, 2 );
				_lastLoginTime.color = Color.white;
				_lastLoginTimeIcon.color = Color.white;
			}
	
	        // Button state comes from FriendListInfo, not from the friend argument, so it reflects
	        // the stored counts.
	        OnHonorPointButtonSetting();
	        OnActionPointButtonSetting();
		}
	    
	
	    // 방문 버튼을 선택했을 때
	    private void OnVisit()
	    {
	        SelfInfo.Instance.FriendListInfo.Visit(this._usn);
	    }
	    
	    // 삭제 버튼을 선택했을 때
	    private void OnRemove()
	    {
	        SelfInfo.Instance.FriendListInfo.EndRelationship(this._usn);
	    }
	
	    // 관계를 종료했을 때
	    private void OnEndRelationship(ulong usn)
	    {
	        // Rows whose USN differs are left in place; only the row for the ended relationship
	        // destroys itself.
	        if (_usn == usn)
				Destroy(this.gameObject);
	    }
		
	
		// 명예 받기를 요청했을 때
		private void OnHonorPointReceive()
		{
			// Sends the USN together with this row and the name OnHonorPointButtonSetting, the
			// method that re-reads HonorPoint from FriendListInfo.
			SelfInfo.Instance.FriendListInfo.ReceiveHNP(_usn, this.gameObject, "OnHonorPointButtonSetting");
		}
		
		// 우정Point 버튼
		public void OnHonorPointButtonSetting()
		{
			// GetFriend(_usn) is looked up twice. Example: HonorPoint 0 writes "0" and disables
			// the button; 3 writes "3" and enables it, with UpdateButtonColor given the same flag.
			_honorValue.text = SelfInfo.Instance.FriendListInfo.GetFriend(_usn).HonorPoint.ToString();
			var friendBool = SelfInfo.Instance.FriendListInfo.GetFriend(_usn).HonorPoint > 0;
			_honorBtn.isEnabled = friendBool;
			_honorBtn.UpdateButtonColor(friendBool);
		}
	
		// 스태미나 받기를 요청했을 때
		private void OnActionPointReceive()
		{
	        SelfInfo.Instance.FriendListInfo.ReceiveAP(_usn, this.gameObject, "OnActionPointButtonSetting");
	    }
	
		// 협력Point 버튼
		public void OnActionPointButtonSetting()
		{
			// Same pattern for AP: a count above zero enables the button, zero disables it.
			_apValue.text = SelfInfo.Instance.FriendListInfo.GetFriend(_usn).AP.ToString();
			var bossFriendBool = SelfInfo.Instance.FriendListInfo.GetFriend(_usn).AP > 0;
			_apBtn.isEnabled = bossFriendBool;
			_apBtn.UpdateButtonColor(bossFriendBool);
		}
	}
}
