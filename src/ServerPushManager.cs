// Stand-in for the game's push-notification registration (no push service can be had): the device is never registered.
namespace MELNERIO
{
	/// <summary>
	/// The device's registration with the push service, sent with pjcharget.
	/// </summary>
	public class ServerPushManager : MonoSingleton<ServerPushManager>
	{
		/// <summary>
		/// The push registration id; empty, as the device is not registered.
		/// </summary>
		public string GetRegistID()
		{
			return string.Empty;
		}
	}
}
