using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The inventory (ViewNo.kInventoryView): each opening makes the inventory afresh
	/// (RenewalPrefab/PopupItemInven) and fills its list from the player's items.
	/// </summary>
	public class InventoryView : ContentsViewBase
	{
		private PopupItemInven _inven;

		public override void OpenView()
		{
			base.OpenView();
			if (_inven != null)
			{
				_inven.gameObject.SetActive(false);
				Destroy(_inven.gameObject);
			}
			_inven = ResourceLoader.CreatePrefab("RenewalPrefab/PopupItemInven", transform).GetComponent<PopupItemInven>();
			_inven.GetComponentInChildren<ItemInvenList>().Initialize();
		}
	}
}
