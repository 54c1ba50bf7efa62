using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The battle scene's panel. Its static part is the setup the screens leave for the next
	/// battle: the game mode, the battle mode, what the mode needs (initialEtcInfo) and the repeated
	/// auto play.
	/// </summary>
	public class PanelBattle : MonoBehaviour
	{
		public enum GameMode
		{
			Adventure,
			Daily,
			Hades,
			Honor,
			Equip,
			PvPArena,
			SandbagBoss,
			FriendHelpingTeaching,
			/// <summary>
			/// A battle computed without factors (DGWCharacter.GetFactor gives 0).
			/// </summary>
			AUTO,
		}

		/// <summary>
		/// Saved per dungeon kind as an int (SelfInfo's battle modes), Manual being 0.
		/// </summary>
		public enum BattleMode
		{
			Manual = 0,
			SemiAuto = 1,
			FullAuto = 2,
		}

		public static GameMode initialGameMode = GameMode.Adventure;
		public static BattleMode initialBattleMode = BattleMode.Manual;
		public static Dictionary<string, object> initialEtcInfo = new Dictionary<string, object>();
		public static bool AutoPlayRepeat;
		public static int TotalAutoPlayCount;
	}
}
