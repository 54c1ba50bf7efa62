using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The screen of a friend's expedition while the player visits it; the equipment popup looks
	/// for it to show the visited friend's items instead of the player's.
	/// </summary>
	public class FriendExpedition : MonoBehaviour
	{
	}
}
