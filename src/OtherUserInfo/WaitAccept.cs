using System;

namespace OtherUserInfo
{
	/// <summary>
	/// A pending friend request. Status 1: they asked and may be accepted; otherwise we asked.
	/// </summary>
	public class WaitAccept : Base
	{
		public DateTime LastLoggedInTime;
		public long MemberNo;
		public int Status;

		public WaitAccept(string nick, int lv, int faceCharID, string loginTime, long memberNo, int status)
			: base(nick, lv, faceCharID)
		{
			DateTime time;
			if (DateTime.TryParse(loginTime, out time))
				LastLoggedInTime = time.ToUniversalTime();
			MemberNo = memberNo;
			Status = status;
		}
	}
}
