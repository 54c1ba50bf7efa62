using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The popup of one piece of equipment (PopupUINo.kEquipmentPopup): PrefabRoot is its box, with
	/// the EquipPopup that EquipPopup's static calls fill in; a box's button closes it.
	/// </summary>
	public class EquipmentPopup : PopupBase
	{
		public GameObject PrefabRoot;
	}
}
