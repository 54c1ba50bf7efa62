// Stand-in for the device's local notifications (the phone's scheduled reminders are not rebuilt):
// it keeps the reminders that are scheduled, by id, and shows nothing.
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Reminders scheduled on the device: a title, a message and when (milliseconds from now),
	/// under an id that cancels them.
	/// </summary>
	public class LocalPushManager : MonoSingleton<LocalPushManager>
	{
		public class PushAlarm
		{
			public string Title;
			public string Message;
			public System.DateTime FireTime;
		}

		/// <summary>The device's, so they outlive the scene.</summary>
		private static readonly Dictionary<int, PushAlarm> _alarms = new Dictionary<int, PushAlarm>();

		private static int _lastPushID;

		/// <summary>Schedules (or reschedules) the reminder of this id and returns the id; id 0 asks for a new one.</summary>
		public int AddPushAlarm(string title, string message, int delayMilliseconds, int pushID)
		{
			if (pushID == 0)
				pushID = ++_lastPushID;
			_alarms[pushID] = new PushAlarm { Title = title, Message = message, FireTime = System.DateTime.UtcNow.AddMilliseconds(delayMilliseconds) };
			Debug.Log("LocalPushManager: reminder " + pushID + " in " + delayMilliseconds + " ms: " + title);
			return pushID;
		}

		public void RemovePushAlarm(int pushID)
		{
			_alarms.Remove(pushID);
		}
	}
}
