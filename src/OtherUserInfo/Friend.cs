using System;

namespace OtherUserInfo
{
	/// <summary>
	/// A game friend, with when they last logged in, whether they are also an SNS friend, and the
	/// action points and honor points they sent that the player has not taken yet.
	/// </summary>
	public class Friend : Base
	{
		public ESNS_FRIEND_TYPE IsSNSFriend;
		public DateTime LastLoggedInTime;
		public int AP;
		public int HonorPoint;
	}
}
