using System;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Friend-help battle presentation; only background and music are set, and the game-end
	/// overrides do nothing.
	/// </summary>
	public class DGWGameRule_FriendVisual : DGWGameRule_Visual
	{
		#region Private Value
		DGWVisualTeam playerTeamVisual;
		DGWVisualTeam monsterTeamVisual;
		DGWVisualTeam friendTeamVisual;

		WaitForSeconds WaitForSeconds_1 = new WaitForSeconds(0.1f);
		WaitForSeconds WaitForSeconds_30 = new WaitForSeconds(Util.FrameToTime(30));
		#endregion Private Value

		#region Public Init/Override Function
		/// <summary>
		/// Static, so the flag persists across battle scenes until something resets it.
		/// </summary>
		public static bool shouldShowFriendHelpingScene = false;
		public void InitFriendHelp(DGWGameRule_FriendHelp GameRule)
		{
		}
		protected override void SetBackground()
		{
			SetStageMap("Volcano_New");
		}

		protected override void SetMusic()
		{
			// NOTES: 이 곳에 던전에서 사용되는 음악 이름을 집어 넣어줍니다.
			BGMControlCenter.Instance.SetMusic(BGMControlCenter.HARD_BATTLE_GROUND, true);
		}

		protected override void OnGameFinished()
		{
		}

		protected override void SendGameResultToServer(Action endAction)
		{
		}
		
		protected override void ResultReceiver(ResultInfoBase receivedData)
		{
		}
		#endregion Public Init/Override Function
	}
}
