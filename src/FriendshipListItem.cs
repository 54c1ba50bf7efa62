/*
 * Fills one friend-list row from server user data and forwards its button actions to
 * SelfInfo.Instance.FriendListInfo. Initialize and WaitAcceptInitialize store the row index and
 * the recommend flag, fill the row through SetInfo or WaitAcceptSetInfo, then remove the row's
 * UIPanel. Both fill methods find widgets by path under the "Anchor" child and write the nickname,
 * level, battle point and face thumbnail. The wait-accept variant also toggles the accept and
 * request markers and shows the time since last login. USN and Nick, set while filling, are what
 * OnAccept, OnCancel and OnVisit send later.
 */
using UnityEngine;
using System;
using _Lang = DGW.DGWDataStorage;
namespace MELNERIO
{
	public class FriendshipListItem : MonoBehaviour
	{
		#region Variable
		public ulong USN{ get; private set;}
		public string Nick {get; private set;}
		#endregion
	
		private Transform anchor;
		/// <summary>
		/// Starts true, but both initializers overwrite it and default to false when the caller
		/// omits it; OnAccept uses it to choose between sending a request and accepting a waiting
		/// one.
		/// </summary>
		private bool recommend = true;
		
		public int Index;
		
		/// <summary>
		/// Index stays -1 when the caller gives none.
		/// </summary>
		public void Initialize(ulong USN, OtherUserInfo.Base friend, OtherUserInfo.DetailInfo detailInfo, bool recommend = false, int index = -1)
		{
			Index = index;
			this.recommend = recommend;
	
			this.SetInfo(USN, friend, detailInfo);
			
			// Removes the UIPanel component from this row once its data is set; Unity carries out
			// Destroy at the end of the current frame, not immediately.
			Destroy(transform.GetComponent<UIPanel>());
		}
	
		// 소환 대기 초기화
		public void WaitAcceptInitialize(ulong USN, OtherUserInfo.WaitAccept friend, OtherUserInfo.DetailInfo detailInfo, bool recommend = false, int index = -1)
		{
			Index = index;
			this.recommend = recommend;
			
			this.WaitAcceptSetInfo(USN, friend, detailInfo);
			
			Destroy(transform.GetComponent<UIPanel>());
		}
		
		public void SetInfo(ulong USN, OtherUserInfo.Base friend, OtherUserInfo.DetailInfo detailInfo)
		{
			this.USN = USN;
			
			// Found again on every fill; every label and texture path below is relative to it, so
			// the prefab needs an "Anchor" child.
			this.anchor = this.transform.FindChild("Anchor");
				
			// 닉네임
			((anchor.FindChild("UserName")).GetComponent<UILabel>()).text = this.Nick = friend.Nick;
			
			// Level
			((anchor.FindChild("RankValue")).GetComponent<UILabel>()).text = friend.Lv.ToString();
			
			// Battle Point
			if(detailInfo != null)
				((anchor.FindChild("BattlePointValue")).GetComponent<UILabel>()).text = Util.GetUserStatPoint(detailInfo.CharDeck).ToString();
			else
				((anchor.FindChild("BattlePointValue")).GetComponent<UILabel>()).text = "-";

			// Thumbnail
			UITexture texture = (anchor.FindChild("CharBookListItem/Character/Face")).GetComponent<UITexture>();
			// The character table entry for FaceCharID supplies the image name that
			// Util.GetThumbnailTexture loads.
			texture.mainTexture = Util.GetThumbnailTexture((Singleton<BaseData>.Instance.GetCharacter(friend.FaceCharID).ImageName as string));
			
		}
		
		public void WaitAcceptSetInfo(ulong USN, OtherUserInfo.WaitAccept friend, OtherUserInfo.DetailInfo detailInfo)
		{
			this.USN = USN;
			
			this.anchor = this.transform.FindChild("Anchor");
				
			// 닉네임
			((anchor.FindChild("UserName")).GetComponent<UILabel>()).text = this.Nick = friend.Nick;
			
			// Level
			((anchor.FindChild("RankValue")).GetComponent<UILabel>()).text = friend.Lv.ToString();
			
			// Battle Point
			if(detailInfo != null)
				((anchor.FindChild("BattlePointValue")).GetComponent<UILabel>()).text = Util.GetUserStatPoint(detailInfo.CharDeck).ToString();
			else
				((anchor.FindChild("BattlePointValue")).GetComponent<UILabel>()).text = "-";
			
			((anchor.FindChild("AcceptBtn")).gameObject).SetActive(friend.Status == 1 );
			((anchor.FindChild("Request")).gameObject).SetActive(!(friend.Status == 1) );
			// Thumbnail
			UITexture texture = (anchor.FindChild("CharBookListItem/Character/Face")).GetComponent<UITexture>();
			texture.mainTexture = Util.GetThumbnailTexture((Singleton<BaseData>.Instance.GetCharacter(friend.FaceCharID).ImageName as string));
			
			// Measured against the server clock; a login time later than ServerTime.Now gives a
			// negative span.
			TimeSpan offlineTime = ServerTime.Now - friend.LastLoggedInTime;
			UILabel TimerLabel = (anchor.FindChild("TimerLabel")).GetComponent<UILabel>();
			UISprite TimerIcon = (anchor.FindChild("TimerIcon")).GetComponent<UISprite>();
			
			// 10일 이상 접속이 없었으면 빨갛게 표시
			var tsRed = TimeSpan.FromTicks(offlineTime.Ticks);
			// Days is the whole-day part, so 9 days 23 hours stays white and 10 days 1 hour turns
			// red; both branches write the same text and differ only in color.
			if(tsRed.Days >= 10)
			{
				TimerIcon.color = new Color32(0xff,0x00,0x00,0xff);
				TimerLabel.color = new Color32(0xff,0x00,0x00,0xff);
				// Up to 300 seconds (five minutes) shows localized string 1780 instead of an
				// elapsed time; a negative span also lands here.
				TimerLabel.text = offlineTime.TotalSeconds <= 300 ? _Lang.Str(1780) : Util.GetTimeString( offlineTime.Ticks, false, 2 );
			}
			else
			{
				TimerIcon.color = new Color32(0xff,0xff,0xff,0xff);
				TimerLabel.color = new Color32(0xff,0xff,0xff,0xff);
				TimerLabel.text = offlineTime.TotalSeconds <= 300 ? _Lang.Str(1780) : Util.GetTimeString( offlineTime.Ticks, false, 2 );
			}
		}
		
		private void OnAccept()
		{
			// True sends a friend request to USN with the stored Nick; false accepts the waiting
			// entry for USN.
			if(recommend)
				SelfInfo.Instance.FriendListInfo.SendRequest(this.USN, this.Nick);
			else
				SelfInfo.Instance.FriendListInfo.AcceptWait(this.USN);
		}
		
		/// <summary>
		/// Rejects the waiting entry for USN whatever recommend holds.
		/// </summary>
		private void OnCancel()
		{
			SelfInfo.Instance.FriendListInfo.RejectWait(this.USN);
		}
		
		private void OnVisit()
		{
			SelfInfo.Instance.FriendListInfo.Visit(this.USN);
		}
	}
}
