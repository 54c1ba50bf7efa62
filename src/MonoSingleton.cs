using UnityEngine;

/// <summary>
/// One component of type T in the running scene: Instance returns the one already there, or puts
/// a new one on its own GameObject (named after T). It goes with its scene like any other object;
/// a component that must outlive the scene calls DontDestroyOnLoad itself.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>(true);
				if (_instance == null)
				{
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return _instance;
		}
	}
}
