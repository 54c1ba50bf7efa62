using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The game options' saved values, kept in PlayerPrefs.
	/// </summary>
	public static class WELRILIOPlayerPrefs
	{
		public static int GetInt(string key, int defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}
	}
}
