using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The equipment of one part that a hero may wear, in PopupCharEquipManagement (rows: its
	/// picture, name, level, and whether someone wears it). A row's click shows what it would
	/// change on the hero, Info shows it in the equipment popup, Equip puts the chosen piece on
	/// the hero (charequipupdate) and Unequip takes the part's off; the menu's tabs change the part.
	/// </summary>
	public class ItemInvenEquipList : MonoBehaviour
	{
		/// <summary>The parts of which the player holds new equipment.</summary>
		public Dictionary<Item.EPART, bool> NewItemDic = new Dictionary<Item.EPART, bool>();

		private PopupCharEquipManagement _popup;
		private UIDynamicDragPanel _list;
		private ulong _selISN;

		private void Awake()
		{
			_popup = transform.parent.GetComponent<PopupCharEquipManagement>();
			_list = GetComponent<UIDynamicDragPanel>();
			_list.SetFunc(SetItem);
			Transform menu = transform.parent.Find("Menu");
			for (int i = 0; i < menu.childCount; i++)
			{
				Item.EPART part = (Item.EPART)i;
				EventDelegate.Add(menu.GetChild(i).GetComponent<UIButton>().onClick,
					() => _popup.Initialize(_popup.CSN, SelfInfo.Instance.GetCharFromCharInven(_popup.CSN).GetEquipISN(part), part, _popup.EquipAction));
			}
		}

		public void Initialize(Item.EPART part)
		{
			_selISN = SelfInfo.Instance.GetCharFromCharInven(_popup.CSN).GetEquipISN(part);
			NewItemDic.Clear();
			_list.ClearValue();
			int index = 0;
			foreach (KeyValuePair<Item.Key, Item> item in SelfInfo.Instance.ItemInven.GetInven())
			{
				Item.Equipment equip = item.Value as Item.Equipment;
				if (equip == null)
				{
					continue;
				}
				BaseData.Equipment baseEquip = Singleton<BaseData>.Instance.GetEquipment(equip.ID);
				if (SelfInfo.Instance.IsNewItem(item.Key))
				{
					NewItemDic[baseEquip.Part] = true;
				}
				if (baseEquip.Part == part)
				{
					_list.SetValue(index++, equip.ItemKey.ISN, (int)baseEquip.Grade, equip.ReinforceLv);
				}
			}
			// The best first: by grade, then by reinforce level.
			_list.Sort(0f, -1, -2);
		}

		/// <summary>
		/// Marks the tab of the part shown.
		/// </summary>
		public void SetBtnMenu(Item.EPART part)
		{
			Transform menu = transform.parent.Find("Menu");
			for (int i = 0; i < menu.childCount; i++)
			{
				menu.GetChild(i).Find("Check").gameObject.SetActive(i == (int)part);
			}
		}

		private void UpdateItemEquipList()
		{
			Initialize(_popup.SelPart);
		}

		private void SetItem(int index, object[] param)
		{
			Transform row = transform.Find("Grid").GetChild(index);
			ulong isn = (ulong)param[0];
			Item.Equipment equip = SelfInfo.Instance.ItemInven.GetEquipment(isn);
			BaseData.Equipment baseEquip = Singleton<BaseData>.Instance.GetEquipment(equip.ID);
			row.name = isn.ToString();
			row.Find("Icon").GetComponent<UITexture>().mainTexture = Util.GetEquipmentTexture(baseEquip.ImageName);
			row.Find("Name").GetComponent<UILabel>().text = baseEquip.GetName;
			row.Find("ReinforceLv").GetComponent<UILabel>().text = equip.ReinforceLv > 0 ? "+" + equip.ReinforceLv : string.Empty;
			row.Find("Equiped").gameObject.SetActive(equip.IsEquipped());
			row.Find("Select").gameObject.SetActive(isn == _selISN);
		}

		private void OnItemClick(GameObject row)
		{
			_selISN = System.Convert.ToUInt64(row.name);
			_list.Refresh(-2f);
			_popup.UpdateCharAbility(_selISN);
		}

		private void OnInfoClick(GameObject button)
		{
			ulong isn = System.Convert.ToUInt64(button.transform.parent.name);
			EquipPopup.BtnOne(SelfInfo.Instance.ItemInven.GetEquipment(isn).ID, EquipPopup.EPHASE.MANAGEMENT, gameObject, _Lang.Str(55), string.Empty, isn, "OnEquipPopupClose");
		}

		private void OnEquipPopupClose()
		{
			PopupBase.GetPopup(PopupUINo.kEquipmentPopup).ClosePopup();
		}

		private void OnEquipClick()
		{
			SendEquip(_selISN);
		}

		private void OnUnequipClick()
		{
			SendEquip(0);
		}

		private void SendEquip(ulong isn)
		{
			HTTPRequest req = new HTTPRequest("charequipupdate");
			req.EncodeUInt64("CSN", _popup.CSN);
			req.EncodeInt("Part", (int)_popup.SelPart);
			req.EncodeUInt64("ISN", isn);
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnCharEquipUpdateResponse);
		}

		private void OnCharEquipUpdateResponse(HTTPResponse res, params object[] param)
		{
			SelfInfo.Instance.UpdateCharacterEquipment(res);
			_popup.UpdateEquipment();
			// The hero's info under the popup shows what it wears now.
			HeroInfoView view = ContentsViewBase.CurrentView as HeroInfoView;
			if (view != null)
			{
				view.SetViewData(SelfInfo.Instance.GetCharFromCharInven(_popup.CSN), view.GetLastHeroList(), false);
			}
		}
	}
}
