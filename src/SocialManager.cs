// Stand-in for the platform's games service (achievements, sign-in): the player is never signed
// in, so nothing is sent.
using UnityEngine;

namespace MELNERIO
{
	public class SocialManager : MonoSingleton<SocialManager>
	{
		public bool isLogin;

		public void SendAchievement(string achievementID)
		{
			if (!isLogin)
				return;
			Debug.Log("SocialManager: achievement " + achievementID);
		}
	}
}
