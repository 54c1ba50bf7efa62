using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The popup for what was bought or received: one item (its message and icon), or a package's
	/// hero, gold and equipment. The Item_Get prefabs carry it.
	/// </summary>
	public class PopupItemGet : MonoBehaviour
	{
		[SerializeField] UILabel msgLabel;
		[SerializeField] UISprite itemIcon;

		/// <summary>
		/// isEffect: the prefab with the receiving effect was used (nothing is drawn, so it changes nothing here).
		/// </summary>
		public void Initialize(string msg, Item.ETYPE type, int ID, bool isEffect)
		{
			msgLabel.text = msg;
			itemIcon.spriteName = Item.ItemImagePrefixes[(int)type] + ID;
		}

		/// <summary>
		/// A package: the hero of charCSN, the gold, and the equipment of equipISN when it is not 0.
		/// </summary>
		public void InitializePackage(bool isPremium, ulong charCSN, int gold, ulong equipISN)
		{
			List<string> lines = new List<string>();
			lines.Add(Singleton<BaseData>.Instance.GetCharacter(SelfInfo.Instance.CharInven[charCSN].ID).Name);
			lines.Add(Util.GetNumberStr(gold) + " Gold");
			if (equipISN != 0)
			{
				lines.Add(Singleton<BaseData>.Instance.GetEquipment(SelfInfo.Instance.ItemInven.GetEquipment(equipISN).ID).Name);
			}
			msgLabel.text = string.Join("\n", lines);
		}
	}
}
