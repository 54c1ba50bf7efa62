using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The cubic room's scene part ("CubicEnergyLobby"), as far as the stories use it: its
	/// background character ("NPC") shown or hidden.
	/// </summary>
	public class PanelCubicRoom : MonoBehaviour
	{
		public void SetNPCVisual(bool isVisible)
		{
			Transform npc = transform.Find("NPC");
			if (npc != null)
			{
				npc.gameObject.SetActive(isVisible);
			}
		}
	}
}
