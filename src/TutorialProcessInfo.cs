using System.Collections.Generic;
using UnityEngine;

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

		/// <summary>
		/// One line of a speech, as Table/TutorialSpeech holds them in order: who says it (the
		/// name, the picture, on the left or the right) and what.
		/// </summary>
		public class SpeechLine
		{
			public SpeechFlag Speech;
			public string Name;
			public string Texture;
			public bool IsLeft;
			public string Text;
		}

		private HashSet<TutorialFlag> _clearedTutorials = new HashSet<TutorialFlag>();
		private HashSet<SpeechFlag> _playedSpeeches = new HashSet<SpeechFlag>();
		private List<SpeechLine> _speechLines;
		private bool _isSpeaking;

		public bool IsClearTutorial(TutorialFlag flag)
		{
			// The dungeon-clear tutorial ends with the first stage's first clear; in a battle, as it
			// stood at the battle's start (PanelBattle), so that the first win's result speech plays.
			if (flag == TutorialFlag.kDungeonClear && PanelBattle.Instance == null && Util.DidClearDungeon(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY))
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
		/// Plays the speech: its lines (Table/TutorialSpeech) in the speech box, one a tap. When the
		/// player has tapped through the last, the object that asked for it hears OnTutorialEnd, and
		/// onEnd runs: at once, or once the answer the game waits for has come (the event blocker
		/// holds taps until then).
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
			if (_speechLines == null)
			{
				_speechLines = BaseData.ReadTable<SpeechLine>("TutorialSpeech");
			}
			List<SpeechLine> lines = _speechLines.FindAll(line => line.Speech == speech);
			_isSpeaking = true;
			SpeechPanel.Instance.SetSpeech(SpeechPanel.Type.Normal, lines.ConvertAll(line => line.Text).ToArray(), () => EndSpeech(onEnd),
				lines.ConvertAll(line => line.Texture).ToArray(), lines.ConvertAll(line => line.Name).ToArray(),
				lines.ConvertAll(line => line.IsLeft).ToArray(), lines.ConvertAll(line => 1f).ToArray(), lines.ConvertAll(line => false).ToArray());
		}

		private void EndSpeech(EventDelegate onEnd)
		{
			_isSpeaking = false;
			if (onEnd.target != null)
			{
				onEnd.target.SendMessage("OnTutorialEnd", SendMessageOptions.DontRequireReceiver);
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
