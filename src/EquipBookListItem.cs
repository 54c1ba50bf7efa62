using System;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A row of the equipment book: one entry's picture and name. A click on the row chooses it
	/// (the click action the book gives); its Detail button opens the entry's detail popup.
	/// </summary>
	public class EquipBookListItem : MonoBehaviour
	{
		private Action<EquipBookListItem> _clickAction;

		public int EquipBookKey { get; private set; }

		private void Awake()
		{
			UIEventListener.Get(transform.Find("Detail").gameObject).onClick = go => OpenDetail();
		}

		public void SetClickAction(Action<EquipBookListItem> clickAction)
		{
			_clickAction = clickAction;
		}

		public void SetData(int equipBookKey)
		{
			EquipBookKey = equipBookKey;
			BaseData.Equipment equipment = Singleton<BaseData>.Instance.GetEquipment(Singleton<BaseData>.Instance.GetEquipDictionaryItem(equipBookKey).EquipmentID);
			transform.Find("Icon").GetComponent<UITexture>().mainTexture = Util.GetEquipmentTexture(equipment.ImageName);
			transform.Find("Name").GetComponent<UILabel>().text = equipment.GetName;
		}

		public void SetSelectIconAction(bool isSelected)
		{
			transform.Find("Select").gameObject.SetActive(isSelected);
		}

		private void OnClick()
		{
			if (_clickAction != null)
			{
				_clickAction(this);
			}
		}

		private void OpenDetail()
		{
			EquipBookDetailPopup popup = PopupBase.GetPopup<EquipBookDetailPopup>(PopupUINo.kEquipBookDetailPopup);
			popup.OpenSeparatePopup();
			popup.SetData(Singleton<BaseData>.Instance.GetEquipDictionaryItem(EquipBookKey));
		}
	}
}
