using UnityEngine;

/// <summary>
/// Access point for a network handler component T (GameHTTPHandler, BillingHTTPHandler,
/// CouponHTTPHandler derive from it): instance returns the one handler, made on first use on its own
/// GameObject and kept across scene loads, since requests and their retries outlive the screens.
/// </summary>
public class NetSingleton<T> where T : MonoBehaviour
{
	private static T _instance;

	protected NetSingleton()
	{
	}

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Object.FindObjectOfType<T>(true);
				if (_instance == null)
				{
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				Object.DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
}
