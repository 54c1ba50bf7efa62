using System;

namespace MELNERIO
{
	/// <summary>
	/// The asset-bundle loader. This build ships no asset bundles (everything it loads is under
	/// Resources), so there is no bundle version to check.
	/// </summary>
	public class DGWABLoader : Singleton<DGWABLoader>
	{
		/// <summary>
		/// Checks the bundles' versions against the server's, then calls onValid; with no bundles
		/// every version is current, so onValid runs at once.
		/// </summary>
		public void ValidateVersionInfo(Action onValid)
		{
			onValid();
		}

		/// <summary>
		/// The asset name of type from the bundle at path; with no bundles it comes from
		/// Resources/path/name.
		/// </summary>
		public UnityEngine.Object GetResource(string path, string name, Type type)
		{
			return UnityEngine.Resources.Load(path + "/" + name, type);
		}
	}
}
