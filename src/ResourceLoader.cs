using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Loads from Resources: CreatePrefab puts a copy of a prefab under a parent.
	/// </summary>
	public static class ResourceLoader
	{
		/// <summary>
		/// A copy of the prefab at path under parent, at the parent's origin and named as the
		/// prefab; null (with an error logged) when there is no such prefab.
		/// </summary>
		public static GameObject CreatePrefab(string path, Transform parent)
		{
			GameObject prefab = Resources.Load<GameObject>(path);
			if (prefab == null)
			{
				Debug.LogError("ResourceLoader: no prefab at " + path);
				return null;
			}
			GameObject go = Object.Instantiate(prefab, parent);
			go.name = prefab.name;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			return go;
		}

		public static Object LoadResource(string path)
		{
			return Resources.Load(path);
		}
	}
}
