/*
 * Drives one cell of the blacksmith equipment list. Initialize must run first to cache the child
 * transforms that Clear, SetFunc and Update use. SetFunc fills the cell from a parameter array of
 * part, ID and base equipment. It hides the possible-background when every recipe is satisfied or
 * crafting is under way, and shows a making or complete badge. Update then polls the crafting
 * state and switches the badge to complete once crafting finishes.
 */
using System;
using static MELNERIO.BaseData;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// <para>장비리스트 하나</para>
	/// </summary>
	public class BlackSmithListItem : MonoBehaviour
	{
		/// <summary>
		/// Stays 0 until SetFunc sets it; Update skips only negative IDs.
		/// </summary>
		private int id;
		public Equipment baseEquip;
		/// <summary>
		/// Set when this equipment is being crafted or has finished crafting; Clear resets it.
		/// </summary>
		public bool isNowSmithing;
		private Transform bottom;
		private Transform itemTrans;
		private GameObject possibleBG;
		private UITexture proceed;

		public int ID
		{
			get
			{
				return this.id;
			}
		}

		public void Clear()
		{
			NGUITools.SetActive(this.bottom.gameObject, true);
			NGUITools.SetActive(this.itemTrans.gameObject, true);
			NGUITools.SetActive(base.transform.FindChild("Grade").gameObject, false);
			this.isNowSmithing = false;
			NGUITools.SetActive(this.proceed.gameObject, false);
		}

		public void Initialize()
		{
			bottom = base.transform.FindChild("Bottom");
			itemTrans = base.transform.FindChild("Item");
			proceed = itemTrans.FindChild("BlackSmithing").GetComponent<UITexture>();
			possibleBG = base.transform.FindChild("Possible").gameObject;
		}

		public void SetFunc(object[] param)
		{
			NGUITools.SetActive(possibleBG, true);
			// param[0] is the part as an int, and NONE leaves an empty cell with only the
			// background; otherwise param[1] is the ID and param[2] the base Equipment.
			Item.EPART epart = (Item.EPART)((int)param[0]);
			if (epart == Item.EPART.NONE)
			{
				NGUITools.SetActive(this.bottom.gameObject, false);
				NGUITools.SetActive(this.itemTrans.gameObject, false);
			}
			else
			{
				this.id = (int)param[1];
				baseEquip = param[2] as Equipment;
				// The arrow shows when a first upgrade craft entry exists.
				NGUITools.SetActive(bottom.FindChild("Arrow").gameObject, baseEquip.UpgradeCraftID[0] != -1);
				if(isBlackSmithPossible())
				{
					NGUITools.SetActive(proceed.gameObject, false);
					NGUITools.SetActive(possibleBG, false);
				}
				ItemInventory.EEQUIP_STATE eEQUIP_STATE = SelfInfo.Instance.ItemInven.CheckEquipCreateCompletion(this.id);
				if (eEQUIP_STATE != ItemInventory.EEQUIP_STATE.NONE)
				{
					NGUITools.SetActive(this.proceed.gameObject, true);
					if (eEQUIP_STATE == ItemInventory.EEQUIP_STATE.COMPLETE)
					{
						this.proceed.mainTexture = Util.GetLocalizingImage("makecomplete");
					}
					else
					{
						this.proceed.mainTexture = Util.GetLocalizingImage("making");
					}
					NGUITools.SetActive(possibleBG, false);
					this.proceed.MakePixelPerfect();
					this.isNowSmithing = true;
				}
				UITexture component = itemTrans.FindChild("FullShot").GetComponent<UITexture>();
				component.mainTexture = Util.GetEquipmentTexture(this.baseEquip.ImageName);
				NGUITools.SetActive(base.transform.FindChild("Grade").gameObject, true);
				Util.SetGradeStarSprite(base.transform.FindChild("Grade"), new Vector3(0f, -45f, 0f), this.baseEquip.Grade, 10, true, true,
										baseEquip.Type == 1,
										Character.EAWAKEN_TYPE.NORMAL);
			}
		}


		/// <summary>
		/// Counts satisfied recipe slots and compares the count with GetEquipRecipeCnt. The slot at
		/// CreateRecipeEquipIndex counts once if any owned copy has ReinforceLv 10 or more. Every
		/// other slot adds one for each EQUIP_RECIPE stack with its ID holding at least
		/// RecipeQuantity, e.g. three slots all met give 3 and return true.
		/// </summary>
		private bool isBlackSmithPossible()
		{
			int needItemCount = 0;
			for (int i = 0; i < baseEquip.EquipRecipeID.Length; i++)
			{
				int recipeQuantity = baseEquip.RecipeQuantity[i];
				int id = baseEquip.EquipRecipeID[i];
				if (i == baseEquip.CreateRecipeEquipIndex)
				{
					if (id != -1)
					{
						if (SelfInfo.Instance.ItemInven.GetEquipmentCount(id) > 0)
						{
							foreach (var equip in SelfInfo.Instance.ItemInven.GetInven())
							{
								if (equip.Value.Type == Item.ETYPE.EQUIPMENT)
								{
									if (equip.Value.ID == id)
									{
										Item.Equipment item = (Item.Equipment)SelfInfo.Instance.ItemInven[equip.Key];

										if (item.ReinforceLv >= 10)
										{
											needItemCount++;
											break;
										}
									}
								}
							}
						}
					}
				}
				else
				{
					foreach (var current in SelfInfo.Instance.ItemInven.GetInven())
					{
						if (current.Key.Type == Item.ETYPE.EQUIP_RECIPE && id == current.Key.ID && recipeQuantity <= current.Value.Count)
						{
							needItemCount++;
						}
					}
				}
			}

			if (needItemCount == baseEquip.GetEquipRecipeCnt())
			{
				return true;
			}

			return false;
		}

		private void OnCancelClick()
		{
			PopupManager.Instance.ClosePopup();
		}

		private void Update()
		{
			if (this.id < 0)
			{
				return;
			}
			// Polled every frame, so the badge turns to complete without reopening the list.
			ItemInventory.EEQUIP_STATE eEQUIP_STATE = SelfInfo.Instance.ItemInven.CheckEquipCreateCompletion(this.id);
			if (eEQUIP_STATE != ItemInventory.EEQUIP_STATE.COMPLETE)
			{
				return;
			}
			this.proceed.mainTexture = Util.GetLocalizingImage("makecomplete");
			NGUITools.SetActive(possibleBG, false);
			this.proceed.MakePixelPerfect();
		}
	}
}
