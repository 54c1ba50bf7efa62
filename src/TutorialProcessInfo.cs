using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The tutorials: which the player has cleared, and their speeches.
	/// </summary>
	public class TutorialProcessInfo : MonoSingleton<TutorialProcessInfo>
	{
		public enum TutorialFlag
		{
			kSoulBeadComplete,
		}

		public enum SpeechFlag
		{
			kSummonResult,
		}

		private HashSet<TutorialFlag> _clearedTutorials = new HashSet<TutorialFlag>();

		public bool IsClearTutorial(TutorialFlag flag)
		{
			return _clearedTutorials.Contains(flag);
		}

		/// <summary>
		/// Plays the speech, then runs onEnd. This build's data has no speech lines, so the speech
		/// ends at once.
		/// </summary>
		public void StartTutorial(SpeechFlag speech, EventDelegate onEnd)
		{
			onEnd.Execute();
		}
	}
}
