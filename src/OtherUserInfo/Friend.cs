using System;

namespace OtherUserInfo
{
	/// <summary>
	/// A game friend, with when they last logged in and whether they are also an SNS friend.
	/// </summary>
	public class Friend : Base
	{
		public ESNS_FRIEND_TYPE IsSNSFriend;
		public DateTime LastLoggedInTime;
	}
}
