using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A fighter as the battle scene shows it; the buffs shown on it are kept by VBuffManager.
	/// </summary>
	public class DGWVisualChar : MonoBehaviour
	{
		public DGWVisualBuffManager VBuffManager = new DGWVisualBuffManager();
	}
}
