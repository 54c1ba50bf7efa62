using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The game's saved values over PlayerPrefs; lists are kept as one comma-separated string.
	/// FlammableDic holds values for this run only: nothing saves it, and a restart empties it.
	/// </summary>
	public static class DGWPlayerPrefs
	{
		public static readonly Dictionary<string, string> FlammableDic = new Dictionary<string, string>();

		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		public static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
		}

		public static string GetString(string key, string defaultValue)
		{
			return PlayerPrefs.GetString(key, defaultValue);
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static List<string> GetList(string key)
		{
			string joined = PlayerPrefs.GetString(key, string.Empty);
			return joined.Length == 0 ? new List<string>() : new List<string>(joined.Split(','));
		}

		public static void SetList<T>(string key, List<T> values)
		{
			SetString(key, string.Join(",", values));
		}
	}
}
