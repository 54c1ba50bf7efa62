using System.Collections;
using System.Globalization;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Framework part of Util: prefabs put on the UI, text formatting, coroutines.
	/// </summary>
	public static partial class Util
	{
		/// <summary>
		/// A copy of the prefab at path under the scene's UIParentTrans, shown or hidden.
		/// </summary>
		public static GameObject CreatePrefabOnUI(string path, bool isActive)
		{
			GameObject uiParent = GameObject.Find("UIParentTrans");
			GameObject go = ResourceLoader.CreatePrefab(path, uiParent != null ? uiParent.transform : null);
			if (go != null)
			{
				go.SetActive(isActive);
			}
			return go;
		}

		/// <summary>
		/// A copy of the popup prefab at path under parent, at localPos.
		/// </summary>
		public static GameObject CreatePopup(string path, Transform parent, Vector3 localPos)
		{
			GameObject go = ResourceLoader.CreatePrefab(path, parent);
			if (go != null)
			{
				go.transform.localPosition = localPos;
			}
			return go;
		}

		/// <summary>
		/// A copy of the prefab at path with no parent; the caller places it.
		/// </summary>
		public static GameObject InstantiatePrefab(string path)
		{
			return ResourceLoader.CreatePrefab(path, null);
		}

		/// <summary>
		/// The parts joined into one string.
		/// </summary>
		public static string StringFormat(params string[] strs)
		{
			return string.Concat(strs);
		}

		/// <summary>
		/// A number with thousands separators, 1234567 gives "1,234,567".
		/// </summary>
		public static string GetNumberStr(long value)
		{
			return value.ToString("N0", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Seconds that a number of animation frames last at 30 frames a second.
		/// </summary>
		public static float FrameToTime(int frame)
		{
			return frame / 30f;
		}

		public static void SetXY(GameObject go, float x, float y)
		{
			Vector3 pos = go.transform.localPosition;
			go.transform.localPosition = new Vector3(x, y, pos.z);
		}

		/// <summary>
		/// Runs routine on a runner object of the current scene, for code that is not a
		/// MonoBehaviour itself; it stops with the scene.
		/// </summary>
		public static Coroutine RunCoroutine(IEnumerator routine)
		{
			if (_runner == null)
			{
				_runner = new GameObject("CoroutineRunner").AddComponent<CoroutineRunner>();
			}
			return _runner.StartCoroutine(routine);
		}

		private static CoroutineRunner _runner;

		private class CoroutineRunner : MonoBehaviour
		{
		}
	}
}
