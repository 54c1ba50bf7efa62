using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The list of the player's cubics to summon with; GridTrans holds one CubicUseListItem a cubic.
	/// </summary>
	public class CubicUseList : MonoBehaviour
	{
		public Transform GridTrans;
	}
}
