using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Facts about the device the game runs on.
	/// </summary>
	public static class DeviceController
	{
		/// <summary>
		/// The build's version, sent with every request as GameVersion.
		/// </summary>
		public static string GetAppVersion()
		{
			return Application.version;
		}
	}
}
