using System;

namespace MELNERIO
{
	public partial class TutorialProcessInfo
	{
		/// <summary>
		/// Whether a speech is playing and waits for the player's taps.
		/// </summary>
		public bool isPlayTutorial
		{
			get { return _isSpeaking; }
		}

		/// <summary>
		/// Takes the tutorials the player has cleared, as the sign-in gave them.
		/// </summary>
		private void Awake()
		{
			foreach (string name in SelfInfo.Instance.ClearedTutorials)
			{
				_clearedTutorials.Add((TutorialFlag)Enum.Parse(typeof(TutorialFlag), name));
			}
		}
	}
}
