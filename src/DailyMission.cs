using System;

namespace MELNERIO
{
	/// <summary>
	/// The player's progress in one daily mission (BaseData.DailyMission has its goal): the points
	/// gained, whether the reward was taken (1) or not (0), and when the mission starts over.
	/// </summary>
	public class DailyMission
	{
		public int ID;
		public int Point;
		public int IsReceived;
		public DateTime NextResetTime;

		/// <summary>The day is over: progress and the taken reward start over.</summary>
		public void Reset()
		{
			Point = 0;
			IsReceived = 0;
		}
	}
}
