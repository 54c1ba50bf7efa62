using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// How deep the battle's objects are drawn: a higher depth is drawn over a lower one. A depth
	/// is kept as the object's z, nearer the camera the higher it is.
	/// </summary>
	public static class DGWInGameDepth
	{
		/// <summary>The depths the battle uses by name.</summary>
		public static class DEPTH
		{
			public const int CHARACTER = 50;
			public const int EFFECT = 70;
		}

		public static void SetDepth(GameObject go, int depth)
		{
			Util.SetZLayer(go, -depth);
		}
	}
}
