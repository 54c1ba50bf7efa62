using System;
using UnityEngine;

namespace MELNERIO
{
	public partial class SelfInfo
	{
		public partial class FriendList
		{
			/// <summary>
			/// The friend screen's lists as its scene switch gives them ({Friends: [{USN, Nick, Lv,
			/// FaceCharID, LoginTime, AP, HonorPoint, IsSNSFriend}], Waits: [{USN, Nick, Lv, FaceCharID,
			/// LoginTime, MemberNo, Status}]}): they replace the ones held.
			/// </summary>
			public void UpdateFriendList(HTTPResponse res)
			{
				GameFriendsDic.Clear();
				foreach (HTTPResponse data in res.DecodeArr("Friends"))
				{
					OtherUserInfo.Friend friend = new OtherUserInfo.Friend();
					friend.Nick = data.DecodeStr("Nick");
					friend.Lv = data.DecodeInt("Lv");
					friend.FaceCharID = data.DecodeInt("FaceCharID");
					friend.LastLoggedInTime = DateTime.Parse(data.DecodeStr("LoginTime")).ToUniversalTime();
					friend.AP = data.DecodeInt("AP");
					friend.HonorPoint = data.DecodeInt("HonorPoint");
					friend.IsSNSFriend = (OtherUserInfo.ESNS_FRIEND_TYPE)data.DecodeInt("IsSNSFriend");
					GameFriendsDic[data.DecodeUInt64("USN")] = friend;
				}
				WaitAcceptUserDic.Clear();
				foreach (HTTPResponse data in res.DecodeArr("Waits"))
				{
					WaitAcceptUserDic[data.DecodeUInt64("USN")] = new OtherUserInfo.WaitAccept(data.DecodeStr("Nick"), data.DecodeInt("Lv"),
						data.DecodeInt("FaceCharID"), data.DecodeStr("LoginTime"), data.DecodeInt64("MemberNo"), data.DecodeInt("Status"));
				}
			}

			/// <summary>
			/// Tells the open screen and its rows (the friend screen) that a friend's answer came.
			/// </summary>
			private static void Notify(string method, object usn)
			{
				ContentsViewBase view = ContentsViewBase.CurrentView;
				if (view != null)
					view.BroadcastMessage(method, usn, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
