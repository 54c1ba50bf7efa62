using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The tutorials: which the player has cleared, and their speeches.
	/// </summary>
	public partial class TutorialProcessInfo : MonoSingleton<TutorialProcessInfo>
	{
		public enum TutorialFlag
		{
			kSoulBeadComplete,
			kDungeonClear,
			kEquipDungeonComplete,
			kGarrisonBuildingWorkStartComplete,
			kGarrisonCreateComplete,
			kGarrisonLocationBuildComplete,
			kGarrisonLocationUnlockComplete,
			kGuideBookComplete,
			kGuideBookTutorialComplete,
			kHeroReinforceComplete,
			kMasterTutorialComplete,
		}

		public enum SpeechFlag
		{
			kSummonResult,
			kBattleReady,
			kEquipDungeonArmor,
			kEquipDungeonComplete,
			kEquipDungeonHelmet,
			kEquipDungeonTicket,
			kEquipDungeonWepone,
			kFirstBattle,
			kGarrisonBuildingWorkEndExplain,
			kGarrisonBuildingWorkStart,
			kGarrisonBuildingWorkStartExplain,
			kGarrisonCreateExplain,
			kGarrisonLocationBuild,
			kGarrisonLocationBuildExplain,
			kGarrisonLocationBuildStart,
			kGarrisonLocationUnlock,
			kGarrisonLocationUnlockExplain,
			kGarrisonLocationUnlockStart,
			kGuideBookComplete,
			kHeroReinforceClick,
			kHeroReinforceComplete,
			kMasterChangeMasterDeck_01,
			kMasterChangeMasterDeck_02,
			kMasterChangeMasterDeck_03,
			kMasterCloseDescription,
			kMasterContractComplete,
			kMasterDescription,
			kMasterUnlock,
			kMasterUnlockStart,
			kResult,
			kUseAutoSkill,
		}

		private HashSet<TutorialFlag> _clearedTutorials = new HashSet<TutorialFlag>();
		private HashSet<SpeechFlag> _playedSpeeches = new HashSet<SpeechFlag>();

		public bool IsClearTutorial(TutorialFlag flag)
		{
			// The dungeon-clear tutorial ends with the first stage's first clear.
			if (flag == TutorialFlag.kDungeonClear && Util.DidClearDungeon(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY))
				return true;
			if (IsGarrisonTutorialClear(flag))
				return true;
			return _clearedTutorials.Contains(flag) || DGWPlayerPrefs.GetInt("Tutorial_" + flag, 0) == 1;
		}

		/// <summary>
		/// Whether a step of the tutorial is done: the tutorial is cleared, or the step's speech
		/// has already been played.
		/// </summary>
		public bool IsTutorialComplete(TutorialFlag flag, SpeechFlag speech)
		{
			return IsClearTutorial(flag) || _playedSpeeches.Contains(speech);
		}

		/// <summary>
		/// Plays the speech, then runs onEnd. This build's data has no speech lines, so the speech
		/// ends as soon as the player could tap it away: at once, or once the answer the game waits
		/// for has come (the event blocker holds taps until then).
		/// </summary>
		public void StartTutorial(SpeechFlag speech, EventDelegate onEnd)
		{
			_playedSpeeches.Add(speech);
			// A speech named after a tutorial (kGuideBookComplete ...) completes it, kept on the device.
			TutorialFlag flag;
			if (System.Enum.TryParse(speech.ToString(), out flag))
			{
				DGWPlayerPrefs.SetInt("Tutorial_" + flag, 1);
			}
			if (IsEventBlocked())
			{
				StartCoroutine(EndSpeechAfterAnswer(onEnd));
				return;
			}
			onEnd.Execute();
		}
	}
}
