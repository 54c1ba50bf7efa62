using System;
using System.Collections;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Runs a callback after a delay for code that has no coroutine of its own to wait in.
	/// </summary>
	public class CoroutineHelper : MonoSingleton<CoroutineHelper>
	{
		/// <summary>
		/// Runs callback once seconds have passed (real time when isRealTime, else game time), unless
		/// owner is gone by then.
		/// </summary>
		public void WaitForSomeSeconds(GameObject owner, float seconds, bool isRealTime, Action callback)
		{
			StartCoroutine(Wait(owner, seconds, isRealTime, callback));
		}

		private IEnumerator Wait(GameObject owner, float seconds, bool isRealTime, Action callback)
		{
			if (isRealTime)
			{
				float end = Time.realtimeSinceStartup + seconds;
				while (Time.realtimeSinceStartup < end)
				{
					yield return null;
				}
			}
			else
			{
				yield return new WaitForSeconds(seconds);
			}
			if (owner != null)
			{
				callback();
			}
		}
	}
}
