using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Marks an effect that is drawn facing one side: the battle mirrors it for the other side.
	/// </summary>
	public class EffectCameraFlip : MonoBehaviour
	{
	}
}
