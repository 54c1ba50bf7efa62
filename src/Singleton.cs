/// <summary>
/// Plain (non-MonoBehaviour) singleton: the first read of Instance creates the one object, and
/// every later read returns it.
/// </summary>
public class Singleton<T> where T : class, new()
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new T();
			}
			return _instance;
		}
	}
}
