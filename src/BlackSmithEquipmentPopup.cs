using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The forge (PopupUINo.kBlackSmithEquipmentPopup): the equipment that has a recipe (rows:
	/// BlackSmithListItem) and the chosen one's recipe (PopupBlackSmithEquipment) to craft it from.
	/// </summary>
	public class BlackSmithEquipmentPopup : PopupBase
	{
		private enum Parts
		{
			List = 1,
		}

		private UIDynamicDragPanel _list;
		private PopupBlackSmithEquipment _recipe;

		protected override void OnInitialize()
		{
			_recipe = ResourceLoader.CreatePrefab("RenewalPrefab/PopupBlackSmithEquipment", transform).GetComponent<PopupBlackSmithEquipment>();
			_list = GetPart<UIDynamicDragPanel>(Parts.List);
			_list.SetFunc(SetItem);
			int index = 0;
			foreach (BaseData.Equipment equip in Singleton<BaseData>.Instance.GetEquipmentDic().Values)
			{
				if (equip.GetEquipRecipeCnt() > 0)
				{
					_list.SetValue(index++, (int)equip.Part, equip.ID, equip);
				}
			}
		}

		public override void OpenPopup(bool isIndependent)
		{
			base.OpenPopup(isIndependent);
			_list.Initialize();
			BaseData.Equipment first = (BaseData.Equipment)_list.GetParam(row => true)[2];
			_recipe.Initialize(first.ID, first);
		}

		public override void ClosePopup()
		{
			_recipe.SetRecipeEquipISNToZero();
			base.ClosePopup();
		}

		private void SetItem(int index, object[] param)
		{
			BlackSmithListItem row = _list.transform.Find("Grid").GetChild(index).GetComponent<BlackSmithListItem>();
			// A row is named after its equipment, for the player to tell them apart.
			row.name = param[1].ToString();
			row.Initialize();
			row.Clear();
			row.SetFunc(param);
			row.transform.Find("Bottom/Name").GetComponent<UILabel>().text = ((BaseData.Equipment)param[2]).GetName;
		}

		private void OnListItemClick(GameObject row)
		{
			BlackSmithListItem item = row.GetComponent<BlackSmithListItem>();
			_recipe.Initialize(item.ID, item.baseEquip);
		}

		private void OnEquipmentCrafted()
		{
			_list.Refresh(-2f);
		}
	}
}
