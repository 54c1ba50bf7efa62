using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// One equipment slot of a hero card or the hero's info (RenewalPrefab/EquipItem): the worn
	/// piece's icon, grade frame and reinforce level, or the part's empty mark when nothing is worn.
	/// </summary>
	public class EquipItem : MonoBehaviour
	{
		private enum PART
		{
			ICON = 1,
			FRAME = 2,
			REINFORCE_LV = 3,
			EMPTY = 4,
		}

		private Dictionary<int, GameObject> _parts;

		public void SetData(Item.Equipment item, Item.EPART part)
		{
			if (_parts == null)
			{
				_parts = UI.GetUIChildList<GameObject>(gameObject);
			}
			bool isEmpty = item == null;
			_parts[(int)PART.ICON].SetActive(!isEmpty);
			_parts[(int)PART.FRAME].SetActive(!isEmpty);
			_parts[(int)PART.REINFORCE_LV].SetActive(!isEmpty);
			_parts[(int)PART.EMPTY].SetActive(isEmpty);
			_parts[(int)PART.EMPTY].GetComponent<UISprite>().spriteName = "equip_empty_" + part.ToString().ToLower();
			if (isEmpty)
			{
				return;
			}
			BaseData.Equipment baseEquip = Singleton<BaseData>.Instance.GetEquipment(item.ID);
			_parts[(int)PART.ICON].GetComponent<UITexture>().mainTexture = Util.GetEquipmentTexture(baseEquip.ImageName);
			_parts[(int)PART.FRAME].GetComponent<UISprite>().spriteName = "equip_frame_" + baseEquip.GradeStar;
			_parts[(int)PART.REINFORCE_LV].GetComponent<UILabel>().text = item.ReinforceLv > 0 ? "+" + item.ReinforceLv : string.Empty;
		}
	}
}
