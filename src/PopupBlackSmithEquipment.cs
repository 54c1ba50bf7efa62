using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A piece of equipment's recipe (the prefab RenewalPrefab/PopupBlackSmithEquipment, in the
	/// forge and in the craft phase of the equipment management): the equipment, a slot a material
	/// (BlackSmithEquipRecipeItem) and the Craft button, which sends craftEquipment once every
	/// material is there, and then tells the popup above it (OnEquipmentCrafted).
	/// </summary>
	public class PopupBlackSmithEquipment : MonoBehaviour
	{
		/// <summary>
		/// The equipment reinforced to +10 that a craft uses up where the recipe needs one; 0 while
		/// none is chosen.
		/// </summary>
		public static ulong RecipeEquipISN;

		private int _equipID;
		private bool _isReady;

		public void Initialize(int equipID, BaseData.Equipment baseEquip)
		{
			_equipID = equipID;
			transform.Find("Equip/Icon").GetComponent<UITexture>().mainTexture = Util.GetEquipmentTexture(baseEquip.ImageName);
			transform.Find("Equip/Name").GetComponent<UILabel>().text = baseEquip.GetName;
			transform.Find("Equip/Owned").GetComponent<UILabel>().text = _Lang.Str(340) + " : " + SelfInfo.Instance.ItemInven.GetEquipmentCount(equipID) + _Lang.Str(7);

			_isReady = true;
			Transform slots = transform.Find("Recipe");
			Transform newSlots = Resources.Load<GameObject>("RenewalPrefab/PopupBlackSmithEquipment").transform.Find("Recipe");
			for (int i = 0; i < slots.childCount; i++)
			{
				bool isBase = i == baseEquip.CreateRecipeEquipIndex;
				GameObject slot = Renew(slots.GetChild(i), newSlots.GetChild(i));
				slot.SetActive(i < baseEquip.EquipRecipeID.Length && (isBase || baseEquip.EquipRecipeID[i] != -1));
				if (!slot.activeSelf)
				{
					continue;
				}
				// The base equipment's slot is told by the ID -1; it finds the equipment itself.
				Item.Key key = isBase ? new Item.Key(0, Item.ETYPE.EQUIPMENT, -1) : new Item.Key(0, Item.ETYPE.EQUIP_RECIPE, baseEquip.EquipRecipeID[i]);
				BlackSmithEquipRecipeItem recipeItem = slot.GetComponent<BlackSmithEquipRecipeItem>();
				recipeItem.Initialize(key, baseEquip.RecipeQuantity[i], equipID);
				_isReady &= recipeItem.IsReadyToUsing;
			}
			slots.GetComponent<UIGrid>().Reposition();
		}

		/// <summary>
		/// A new slot, as the prefab has it, in the old one's place: a slot keeps what an earlier
		/// recipe showed on it (its Buy button hidden, its readiness).
		/// </summary>
		private static GameObject Renew(Transform old, Transform prefabSlot)
		{
			GameObject slot = Instantiate(prefabSlot.gameObject, old.parent);
			slot.name = old.name;
			slot.transform.SetSiblingIndex(old.GetSiblingIndex());
			old.SetParent(null);
			Destroy(old.gameObject);
			return slot;
		}

		public void SetRecipeEquipISNToZero()
		{
			RecipeEquipISN = 0;
		}

		private void OnCraftClick()
		{
			if (!_isReady)
			{
				MessagePopup.OK(DGWMsg.NOT_ENOUGH_EQUIP_REINFORCE, _Lang.Str(55));
				return;
			}
			BaseData.Equipment baseEquip = Singleton<BaseData>.Instance.GetEquipment(_equipID);
			bool needsBase = baseEquip.CreateRecipeEquipIndex != -1 && baseEquip.EquipRecipeID[baseEquip.CreateRecipeEquipIndex] != -1;
			HTTPRequest req = new HTTPRequest("craftEquipment");
			req.EncodeInt("EquipID", _equipID);
			req.EncodeUInt64("ISN", needsBase ? RecipeEquipISN : 0);
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnCraftResponse);
		}

		private void OnCraftResponse(HTTPResponse res, params object[] param)
		{
			SelfInfo.Instance.UpdateForEquipManagement(res);
			SetRecipeEquipISNToZero();
			BaseData.Equipment baseEquip = Singleton<BaseData>.Instance.GetEquipment(_equipID);
			Initialize(_equipID, baseEquip);
			Util.UpdateMainBar();
			PopupEquipManagement.UpdateInventory();
			MessagePopup.OK(Util.StringFormat(_Lang.Str(60), ": ", baseEquip.GetName), _Lang.Str(55));
			SendMessageUpwards("OnEquipmentCrafted", SendMessageOptions.DontRequireReceiver);
		}
	}
}
