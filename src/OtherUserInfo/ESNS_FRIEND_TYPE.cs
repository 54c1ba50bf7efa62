/*
 * Three-state SNS friendship status; the default 0 is NOT_SNS_FRIEND.
 */
using UnityEngine;

namespace OtherUserInfo
{
	public enum ESNS_FRIEND_TYPE
	{
		NOT_SNS_FRIEND = 0 ,
		SNS_FRIEND = 1 ,
		WAS_SNS_FRIEND = 2 ,
	}
}
