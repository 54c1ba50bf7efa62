/*
 * Shows a popup that lists received items with their icon, localized name and quantity.
 * OnInitialize takes the scroll view and the dynamic drag panel from the same part, finds the
 * "Grid" child under the scroll view and registers SetReceiveItem as the panel's row fill
 * function. SetData then pushes one row per dictionary entry into the panel, initializes it and
 * repositions the grid. SetData depends on the references cached in OnInitialize.
 */
using UnityEngine;
using MELNERIO;
using System.Collections.Generic;

namespace MELNERIO
{
	public class ItemReceivePopup : PopupBase {
		private enum Parts
		{
			ItemListTrans = 1,
		}
		private enum ReceiveListItemParts
		{
			Icon = 1,
			Name,
			Qty,
		}


		UIGrid _itemListGrid;
		UIScrollView _itemListView;
		UIDynamicDragPanel _itemDynamicList;
		Dictionary<ShopData.ITEM_ID, int> _receiveItemList = null;

		protected override void OnInitialize()
		{
			_itemListView = GetPart<UIScrollView>(Parts.ItemListTrans);
			_itemDynamicList = GetPart<UIDynamicDragPanel>(Parts.ItemListTrans);
			// SetReceiveItem reads param[0] as the item id and param[1] as the quantity, the same
			// order SetData passes them to SetValue; the second argument here is null.
			_itemDynamicList.SetFunc(SetReceiveItem, null);
			_itemListGrid = _itemListView.transform.FindChild("Grid").GetComponent<UIGrid>();
			_receiveItemList = new Dictionary<ShopData.ITEM_ID, int>();
		}
		public void SetData(Dictionary<ShopData.ITEM_ID, int> receiveList)
		{
			// The caller's dictionary is kept by reference and replaces the empty one made in
			// OnInitialize.
			_receiveItemList = receiveList;

			_itemDynamicList.ClearValue();
			int count = 0;
			// Rows are numbered from 0 in the dictionary's enumeration order, so two entries
			// become rows 0 and 1.
			foreach (var item in _receiveItemList)
			{
				_itemDynamicList.SetValue(count++, item.Key, item.Value);
			}
			_itemDynamicList.Initialize(0f);
			_itemListGrid.Reposition();
		}
		private void SetReceiveItem(int idx, object[] param)
		{
			string iconName = string.Empty;
			string text = string.Empty;

			// An id with no case leaves iconName and text empty, so the row gets no name but still
			// shows its quantity.
			switch ((ShopData.ITEM_ID)param[0])
			{
				case ShopData.ITEM_ID.GOLD:
					iconName = "gold";
					text = _Lang.Str(51);
					break;
				case ShopData.ITEM_ID.DIAMOND:
					iconName = "diamond";
					text = _Lang.Str(198);
					break;
				case ShopData.ITEM_ID.HNP:
					iconName = "medal";
					text = _Lang.Str(487);
					break;
				case ShopData.ITEM_ID.AP:
					iconName = "ap";
					text = _Lang.Str(53);
					break;
				case ShopData.ITEM_ID.MASTER_ORB:
					iconName = "MasterOrb";
					text = _Lang.Str(2453);
					break;
				case ShopData.ITEM_ID.ARENA_TICKET:
					iconName = "ArenaTicket";
					text = _Lang.Str(2484);
					break;
				case ShopData.ITEM_ID.EQUIP_DUNGEON_TICKET:
					iconName = "ProtectorStone";
					text = _Lang.Str(2483);
					break;
				case ShopData.ITEM_ID.DAILY_DUNGEON_TICKET:
					iconName = "DailyDungeonTicket";
					text = _Lang.Str(2481);
					break;
				case ShopData.ITEM_ID.INFINITY_DUNGEON_TICKET:
					iconName = "InfiniteDungeonticket";
					text = _Lang.Str(2482);
					break;
			}

			// The grid's child at idx is taken as the row for idx, and its parts are looked up by
			// the ReceiveListItemParts values.
			Dictionary<int, GameObject> objList = UI.GetUIChildList<GameObject>(_itemListGrid.transform.GetChild(idx).gameObject);

			objList[(int)ReceiveListItemParts.Icon].GetComponent<UITexture>().mainTexture = Util.GetMaterialTexture(iconName);
			objList[(int)ReceiveListItemParts.Name].GetComponent<UILabel>().text = text;
			objList[(int)ReceiveListItemParts.Qty].GetComponent<UILabel>().text = Util.StringFormat("x ", Util.GetNumberStr((int)param[1]));
		}
		public override void OpenPopup(bool isIndependent)
		{
			base.OpenPopup(isIndependent);
		}
		public override void ClosePopup()
		{
			base.ClosePopup();
		}
	}
}
