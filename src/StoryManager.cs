using System;

namespace MELNERIO
{
	/// <summary>
	/// The story told at points of the game (a battle's start, a round's start, its end). The
	/// battle asks for the story of a point and goes on when it has been told; this build's data
	/// tells none, so it goes on at once.
	/// </summary>
	public static class StoryManager
	{
		public enum EventEntry
		{
			Battle_BeforeStart,
			Battle_RoundStart,
			Battle_Ended,
		}

		/// <summary>Tells the story of entry, then runs onEnd.</summary>
		public static void OnEventEntry(EventEntry entry, Action onEnd)
		{
			onEnd();
		}

		/// <summary>Stops the story being told, if any.</summary>
		public static void CancelCurrentStory()
		{
		}
	}
}
