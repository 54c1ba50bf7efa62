using System.Collections;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The garrison's tutorials. A garrison tutorial is done once the garrison is
	/// past it, so that a garrison made on another device is not taught again.
	/// </summary>
	public partial class TutorialProcessInfo
	{
		/// <summary>
		/// Named, a location unlocked, a building built, work started (its end speech played, or a
		/// location that works or has worked).
		/// </summary>
		private bool IsGarrisonTutorialClear(TutorialFlag flag)
		{
			GarrisonManager manager = MonoSingleton<GarrisonManager>.Instance;
			List<GarrisonLocationInfo> locations = new List<GarrisonLocationInfo>();
			Garrison garrison = manager.GetGarrison(manager.GetFirstGsn());
			if (garrison != null)
			{
				locations.AddRange(garrison.LocationInfo.Values);
			}
			switch (flag)
			{
				case TutorialFlag.kGarrisonCreateComplete:
					return !string.IsNullOrEmpty(manager.GarrisonName);
				case TutorialFlag.kGarrisonLocationUnlockComplete:
					return locations.Count > 0;
				case TutorialFlag.kGarrisonLocationBuildComplete:
					return locations.Exists(location => location.Bsn != 0);
				case TutorialFlag.kGarrisonBuildingWorkStartComplete:
					return _playedSpeeches.Contains(SpeechFlag.kGarrisonBuildingWorkEndExplain)
						|| locations.Exists(location => !string.IsNullOrEmpty(location.NextAcquireTime) || !string.IsNullOrEmpty(location.LastAcquireTime));
			}
			return false;
		}

		/// <summary>
		/// Whether the event blocker's collider holds the player's taps (while an answer is awaited).
		/// </summary>
		private static bool IsEventBlocked()
		{
			return MonoSingleton<EventBlocker>.Instance.GetComponent<UnityEngine.BoxCollider>().enabled;
		}

		private IEnumerator EndSpeechAfterAnswer(EventDelegate onEnd)
		{
			while (IsEventBlocked())
			{
				yield return null;
			}
			onEnd.Execute();
		}
	}
}
