using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The inventory's panel around its list (ItemInvenList): the tabs of the parts (toggles named
	/// after Item.EPART, told to the list as OnActivate) with their marks of new items, the forge's
	/// button and the break button for the equipment shown.
	/// </summary>
	public class PopupItemInven : MonoBehaviour
	{
		/// <summary>The object of each Item.EPART's tab whose NewIcon marks its new items.</summary>
		private static readonly string[] NewIconTabs = { "Weapon", "Armor", "Helmet", "Accessory", "Num", "None" };

		private ItemInvenList _list;

		private void Awake()
		{
			_list = transform.Find("ItemInvenList").GetComponent<ItemInvenList>();
			foreach (UIToggle tab in transform.Find("Menu").GetComponentsInChildren<UIToggle>(true))
			{
				EventDelegate.Add(tab.onChange, () => _list.SendMessage("OnActivate", UIToggle.current.value));
			}
		}

		public void UpdateNewIcon()
		{
			bool[] isNew = new bool[NewIconTabs.Length];
			foreach (KeyValuePair<Item.Key, Item> item in SelfInfo.Instance.ItemInven.GetInven())
			{
				if (SelfInfo.Instance.IsNewItem(item.Key))
				{
					Item.EPART part = item.Value.Type == Item.ETYPE.EQUIPMENT ? Singleton<BaseData>.Instance.GetEquipment(item.Value.ID).Part : Item.EPART.MATERIAL;
					isNew[(int)part] = isNew[(int)Item.EPART.NONE] = true;
				}
			}
			for (int i = 0; i < NewIconTabs.Length; i++)
			{
				transform.Find("Menu/" + NewIconTabs[i] + "/NewIcon").gameObject.SetActive(isNew[i]);
			}
		}

		/// <summary>
		/// Choosing the equipment a craft uses up, only the chosen part's copies show under the
		/// menu's label, marked when one of them is new.
		/// </summary>
		public void TurnOnEquipmentTap(bool isTurnOn)
		{
			transform.Find("Menu/Label/NewIcon").gameObject.SetActive(isTurnOn);
		}

		private void OnBlackSmithClick()
		{
			PopupBase.GetPopup(PopupUINo.kBlackSmithEquipmentPopup).OpenDefaultPopup();
		}

		/// <summary>
		/// Breaks the equipment whose info is shown (the row whose cursor is named by its ISN).
		/// </summary>
		private void OnDisassembleClick()
		{
			foreach (ItemInvenListItem row in _list.GetComponentsInChildren<ItemInvenListItem>())
			{
				if (row.IsInfoSelected && row.name == ((int)Item.ETYPE.EQUIPMENT).ToString())
				{
					_list.SendMessage("OnBreakClick", Convert.ToUInt64(row.transform.GetChild(0).name));
				}
			}
		}
	}
}
