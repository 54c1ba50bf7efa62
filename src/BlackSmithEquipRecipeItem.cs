/*
 * Shows one crafting requirement of the equipment selected in the blacksmith popup and sends the
 * player to where it can be obtained. Initialize reads the material key, the needed count and the
 * selected equipment. It fills the icon, tooltip and owned/needed label and sets IsReadyToUsing,
 * then calls SearchRecipeInDungeon to pick dungeonKey and set isExist or hasEnough. OnSearchClick
 * later reads those flags to choose between inventory, shop and dungeon prompts, whose Yes buttons
 * call OnMoveToShop or OnMoveToDungeon by method name. OnDiaUseClick and OnBuyRecipe buy the
 * shortfall with diamonds, and the response re-initializes the whole popup.
 */
using System;
using static MELNERIO.BaseData;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// <para>블랙스미스 장비창 안의  장비 요구 제작재료 보이는 UI 컴포넌트</para>
	/// </summary>
	public class BlackSmithEquipRecipeItem : MonoBehaviour
	{
		/// <summary>
		/// Static, so all instances share it: each Awake resets it to an ETC key with ID 0, and
		/// OnMoveToDungeon and OnMoveToShop overwrite it with an EQUIPMENT key for selEquipID just
		/// before leaving the popup.
		/// </summary>
		public static Item.Key RecipeSearchItemKey = new Item.Key(0, Item.ETYPE.ETC, 0);
		private BaseItem recipeItem;
		private int selEquipID;
		/// <summary>
		/// An ID of -1 marks the equipment slot handled by the first branch of Initialize instead
		/// of a material.
		/// </summary>
		private Item.Key itemKey;
		private int itemQuantity;
		private int needQuantity;
		private int recipeEquipmentID;
		/// <summary>
		/// True for the equipment slot; OnSearchClick then skips the inventory-full check and only
		/// opens the inventory view.
		/// </summary>
		public bool isEquip;
		/// <summary>
		/// Set only by SearchRecipeInDungeon for EQUIPMENT keys when enough copies are already
		/// owned.
		/// </summary>
		private bool hasEnough;
		/// <summary>
		/// True once any dungeon lists the requirement; while false, OnSearchClick offers the shop
		/// instead of a dungeon.
		/// </summary>
		private bool isExist;

		private UITexture recipeTexture;
		private UILabel quantity;
		private Transform searchButtonTransform;
		private Color searchButtonLabelColorOriginal;

		/// <summary>
		/// Dungeon chosen by SearchRecipeInDungeon; it keeps the default key from Awake when
		/// nothing matches.
		/// </summary>
		private PvEDungeon.Key dungeonKey;

		public bool IsReadyToUsing { get; private set; }	// 제작 재료를 완전히 가지고 있는 것입니까..?

		private void Awake()
		{
			RecipeSearchItemKey = new Item.Key(0, Item.ETYPE.ETC, 0);
			dungeonKey = new PvEDungeon.Key();
		}

		/// <param name="itemKey">아이템 번호 (돈 이외)</param>
		/// <param name="selEquipID">선택된 장비 ID(마우스클릭 한장비)</param>
		public void Initialize(Item.Key itemKey, int needQuantity, int selEquipID)
		{
			this.recipeTexture = base.transform.FindChild("Recipe").GetComponent<UITexture>();
			this.quantity = base.transform.FindChild("Quantity").GetComponent<UILabel>();
			this.searchButtonTransform = base.transform.FindChild("Button");
			this.searchButtonLabelColorOriginal = this.searchButtonTransform.FindChild("Label").GetComponent<UILabel>().color;
			// 제작에 필요한 재료 아이템의 Key 와 그 필요수량, 그리고 선택된 장비 ID(마우스클릭한 장비) 세팅.

			this.itemKey = itemKey;
			// The owned count is captured once, and OnDiaUseClick and OnBuyRecipe reuse it for the
			// shortfall, so it reflects the inventory as of the last Initialize.
			itemQuantity = SelfInfo.Instance.ItemInven.GetItemCount(itemKey);
			this.needQuantity = needQuantity;
			this.selEquipID = selEquipID;

			// For ID -1 the real equipment ID comes from the selected equipment's EquipRecipeID
			// entry at CreateRecipeEquipIndex.
			if (itemKey.ID == -1)
			{
				this.recipeEquipmentID = GetEquipID(this.selEquipID);	// EquipRecipeID
				this.SetEnableSearchButton(false);
				// 이제 현재 caller는 장비 상태가 된다.
				if (this.recipeEquipmentID == -1)
				{
					// No equipment is required, so the icon and count are hidden and the slot
					// counts as satisfied.
					SetVisibleItemImage(false);
					this.IsReadyToUsing = true;
				}
				else
				{
					// 마우스클릭한 장비 아이템의 Base를 EquipmentID로 받는다.
					var craftEqCharBase = Singleton<BaseData>.Instance.GetEquipment(this.recipeEquipmentID);
					// RecipeI Data를 Tooltip에 Param에 Set해준다.
					this.recipeTexture.transform.GetComponent<Tooltip>().SetParam(new[] { craftEqCharBase.GetName, craftEqCharBase.GetDesc });
					// Texture 이미지 파일을 Load한다.
					this.recipeTexture.mainTexture = Util.GetEquipmentTexture(Item.ItemImagePrefixes[(int)itemKey.Type] + this.recipeEquipmentID);
					// 강화 제작 재료일 때 "0/1" 로 셋팅하기..
					this.quantity.text = "[FF0000]0[-]/1";

					base.transform.FindChild("Button/Label").GetComponent<UILabel>().text = _Lang.Str(60);
					this.IsReadyToUsing = false;
					NGUITools.SetActive(base.transform.FindChild("EquipReinforceLabel").gameObject, true);
					// Any single owned copy with ReinforceLv 10 or higher turns the 0/1 label into
					// 1/1; the loop stops at the first such copy.
					foreach (var equip in SelfInfo.Instance.ItemInven.GetInven())
					{
						if (equip.Value.Type == Item.ETYPE.EQUIPMENT)
						{
							if (equip.Value.ID == this.recipeEquipmentID)
							{
								Item.Equipment item = (Item.Equipment)SelfInfo.Instance.ItemInven[equip.Key];

								if (item.ReinforceLv >= 10)
								{
									// Only the first qualifying copy is recorded, so an ISN set
									// earlier is kept; OnMoveToInventory resets it to 0.
									if (PopupBlackSmithEquipment.RecipeEquipISN == 0)
									{
										PopupBlackSmithEquipment.RecipeEquipISN = equip.Key.ISN;
									}
									this.quantity.text = "1/1";
									this.IsReadyToUsing = true;
									break;
								}
							}
						}
					}
				}
				NGUITools.SetActive(base.transform.FindChild("BtnDia").gameObject, false);
				this.isEquip = true;
			}
			else
			{
				NGUITools.SetActive(base.transform.FindChild("EquipReinforceLabel").gameObject, false);
				// 재료아이템 일때... 
				this.recipeItem = Singleton<BaseData>.Instance.GetItem(itemKey.Type, itemKey.ID);
				// Uses a fresh inventory count; when enough are owned, the diamond purchase button
				// is hidden.
				if (needQuantity <= SelfInfo.Instance.ItemInven.GetItemCount(itemKey))
				{
					this.IsReadyToUsing = true;
					NGUITools.SetActive(base.transform.FindChild("BtnDia").gameObject, false);
				}
				//일일 제작의 경우엔 다이아 구매 버튼을 표시 X
				if (this.recipeItem is EquipRecipe && (this.recipeItem as EquipRecipe).Type == 1)
				{
					NGUITools.SetActive(base.transform.FindChild("BtnDia").gameObject, false);
				}
				// RecipeI Data를 Tooltip에 Param에 Set해준다.
				var craftMaterialBase = Singleton<BaseData>.Instance.GetItem(itemKey.Type, itemKey.ID);
				this.recipeTexture.transform.GetComponent<Tooltip>().SetParam(new[] { craftMaterialBase.GetName, craftMaterialBase.GetDesc });
				this.recipeTexture.mainTexture = Util.GetMaterialTexture(Item.ItemImagePrefixes[(int)itemKey.Type] + itemKey.ID);
				this.isEquip = false;
				// Red markup wraps the owned count only when it is short, e.g. 3 owned of 5 gives
				// "[FF0000]3[-]/5", while 6 of 5 gives "6/5".
				this.quantity.text = Util.StringFormat(( itemQuantity < needQuantity ) ?	Util.StringFormat("[FF0000]", itemQuantity.ToString(), "[-]") : itemQuantity.ToString(), "/", needQuantity.ToString());
			}
			// Runs last, so dungeonKey, isExist and hasEnough are ready before any click reaches
			// OnSearchClick.
			this.SearchRecipeInDungeon();
		}

		//제작 재료 다이아로 구매
		private void OnDiaUseClick()
		{
			EquipRecipe recipeItem = Singleton<BaseData>.Instance.GetEquipRecipe(this.itemKey.ID);

			// Shortfall priced per unit, e.g. need 5, have 3 and Diamond 20 give buyCount 2 and
			// useDia 40; the Yes button calls OnBuyRecipe by name.
			int buyCount = this.needQuantity - this.itemQuantity;
			int useDia = recipeItem.Diamond * buyCount;

			MessagePopup.YesNo(string.Format(_Lang.Str(1448), recipeItem.GetName, buyCount, useDia), _Lang.Str(55), _Lang.Str(54), base.gameObject, "OnBuyRecipe", null, null, "OnCancelClick", null);
		}

		private void OnBuyRecipe()
		{
			// The request names the recipe by its position in the selected equipment's
			// EquipRecipeID array, so an ID not found there stops with an error popup.
			int recipeIndex = System.Array.IndexOf(Singleton<BaseData>.Instance.GetEquipment(this.selEquipID).EquipRecipeID, this.itemKey.ID);
			if (recipeIndex == -1)
			{
				MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.INVALID_EQUIP_RECIPE), "확인", null, "OnOKClicked", null);
				return;
			}
			EquipRecipe recipeItem = Singleton<BaseData>.Instance.GetEquipRecipe(this.itemKey.ID);

			int buyCount = this.needQuantity - this.itemQuantity;
			int useDia = recipeItem.Diamond * buyCount;

			// With too few diamonds the shop is offered with param false, which OnMoveToShop maps
			// to the non-daily tab.
			if (SelfInfo.Instance.UserInfo.Diamond < useDia)
			{
				MessagePopup.YesNo(DGWMsg.ASK_BUY_DIAMOND, _Lang.Str(55), _Lang.Str(54), base.gameObject, "OnMoveToShop", false, null, "OnCancelClick", null);
				return;
			}
			// A purchase also needs at least one free slot for the player's level.
			if (SelfInfo.Instance.ItemInven.GetItemSlotLeft(SelfInfo.Instance.UserInfo.Lv) <= 0)
			{
				MessagePopup.YesNo(DGWMsg.INVENTORY_FULL, _Lang.Str(330), _Lang.Str(54), base.gameObject, "OnMoveToInventory", null, null, "OnCancelClick", null);
				return;
			}
			var req = new MELNERIO.HTTPRequest("buyEquipRecipe");
			req.EncodeInt("EquipID", this.selEquipID);
			req.EncodeInt("RecipeIndex", recipeIndex);
			req.EncodeInt("BuyCount", buyCount);
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnBuyItemEquipManagementResponse);
		}

		private void OnBuyItemEquipManagementResponse(HTTPResponse res, params object[] param)
		{
			// After the purchase, the open blacksmith popup is rebuilt for the same equipment so
			// every requirement row re-reads the inventory.
			SelfInfo.Instance.UpdateForBuyRecipe(res);

			var popup = FindObjectOfType(typeof(PopupBlackSmithEquipment)) as PopupBlackSmithEquipment;
			if (popup != null)
			{
				popup.Initialize(this.selEquipID, Singleton<BaseData>.Instance.GetEquipment(this.selEquipID));
			}
		}

		private void OnMoveToInventory()
		{
			// Clearing the recorded ISN before leaving lets the next Initialize pick a copy again.
			PopupBlackSmithEquipment.RecipeEquipISN = 0;
			ContentsViewBase.GetView(ViewNo.kInventoryView).OpenView();
			var popup = PopupBase.GetPopup(PopupUINo.kBlackSmithEquipmentPopup);
			popup.ClosePopup();
		}

		private void SearchRecipeInDungeon()
		{
			// EQUIPMENT keys search each dungeon's EquipmentID array for the cubic ID; other keys
			// search EquipRecipeID arrays for the recipe ID. A hit at array index 0 ends the
			// search at once.
			if (this.itemKey.Type == Item.ETYPE.EQUIPMENT)
			{
				if (itemKey.ID == -1)
				{
					return;
				}
				if (this.needQuantity <= SelfInfo.Instance.ItemInven.GetEquipmentCount(this.itemKey.ID))
				{
					this.hasEnough = true;
					return;
				}
				int cubicEquipId = Singleton<BaseData>.Instance.GetCubicEquipID(this.itemKey.ID);
				int grade = (int)Singleton<BaseData>.Instance.GetEquipment(this.itemKey.ID).Grade;
				foreach (var current in Singleton<BaseData>.Instance.GetPvEDungeonDic())
				{
					// num restarts at -1 for each dungeon, so any later dungeon that lists the
					// item at a non-zero index replaces dungeonKey.
					int num = -1;
					PvEDungeon pvEDungeon = Singleton<BaseData>.Instance.GetPvEDungeon(current.Key);
					for (int i = 0; i < pvEDungeon.EquipmentID.Length; i++)
					{
						if (pvEDungeon.EquipmentID[i] == cubicEquipId)
						{
							this.isExist = true;
							if (i == 0)
							{
								this.dungeonKey = current.Key;
								return;
							}
							if (num == -1)
							{
								num = i;
								this.dungeonKey = current.Key;
							}
							else
							{
								if (num > i)
								{
									num = i;
									this.dungeonKey = current.Key;
									if (i == 0)
									{
										this.dungeonKey = current.Key;
										return;
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// num2 spans all dungeons, so the lowest array index wins and ties keep the
				// earlier dungeon; e.g. a hit at index 3 and then one at index 1 ends with the
				// second dungeon.
				int num2 = -1;
				foreach (var current2 in Singleton<BaseData>.Instance.GetPvEDungeonDic())
				{
					// Dungeons with ActID 0 and Difficulty 0 are never chosen for materials.
					if (current2.Key.ActID == 0 && current2.Key.Difficulty == 0)
					{
						continue;
					}
					PvEDungeon pvEDungeon2 = Singleton<BaseData>.Instance.GetPvEDungeon(current2.Key);
					for (int j = 0; j < pvEDungeon2.EquipRecipeID.Length; j++)
					{
						if (pvEDungeon2.EquipRecipeID[j] == this.itemKey.ID)
						{
							this.isExist = true;
							if (j == 0)
							{
								this.dungeonKey = current2.Key;
								return;
							}
							if (num2 == -1)
							{
								num2 = j;
								this.dungeonKey = current2.Key;
								if (j == 0)
								{
									this.dungeonKey = current2.Key;
									return;
								}
							}
							else
							{
								if (num2 > j)
								{
									num2 = j;
									this.dungeonKey = current2.Key;
									if (j == 0)
									{
										this.dungeonKey = current2.Key;
										return;
									}
								}
							}
						}
					}
				}
			}
		}

		private int GetEquipID(int id)
		{
			var id2 = id;
			Equipment equipment = Singleton<BaseData>.Instance.GetEquipment(id2);
			// Returns -1 when that recipe entry is -1, which Initialize treats as no equipment
			// needed.
			return equipment.EquipRecipeID[equipment.CreateRecipeEquipIndex];
		}

		private void SetVisibleItemImage(bool isVisible)
		{
			NGUITools.SetActive(this.recipeTexture.gameObject, isVisible);
			NGUITools.SetActive(this.quantity.gameObject, isVisible);
		}

		private void SetEnableSearchButton(bool isEnable)
		{
			this.searchButtonTransform.GetComponent<UIButton>().UpdateButtonColor(isEnable, null);
			this.searchButtonTransform.GetComponent<BoxCollider>().enabled = isEnable;
		}

		public void OnMoveToDungeon()
		{
			// The chosen dungeon reaches the battle-ready view through SelDungeonKey.
			SelfInfo.Instance.SelDungeonKey = this.dungeonKey;
			Item.Key itemKey = new Item.Key(0, Item.ETYPE.EQUIPMENT, this.selEquipID);
			RecipeSearchItemKey = itemKey;
			PopupBase.current.ClosePopup();
			ContentsViewBase.GetView(ViewNo.kBattleReadyView).OpenView();
		}

		public void OnCancelClick()
		{
			Debug.Log(_Lang.Str(54));
		}

		public void OnMoveToShop(object param)
		{
			bool isDaily = (bool)param;

			RecipeSearchItemKey = new Item.Key(0, Item.ETYPE.EQUIPMENT, this.selEquipID);
			ContentsViewBase.GetView<ShopView>(ViewNo.kShopView).OpenView();
			// Category 6 for the not-found prompt from OnSearchClick (param true), 2 for the
			// diamond-shortage prompt (param false).
			ContentsViewBase.GetView<ShopView>(ViewNo.kShopView).ChangeTab((ShopData.CATEGORY)(isDaily ? 6 : 2));
			PopupBase.current.ClosePopup();
		}

		public void OnHasEnoughClick()
		{
			Debug.Log("충분히 지녔음");
		}

		public void OnSearchClick()
		{
			// The inventory-full check applies to materials only. The branches below are tried in
			// order, so a daily recipe gets the dungeon prompt regardless of isExist, and the
			// not-open check comes before hasEnough.
			if (SelfInfo.Instance.ItemInven.GetItemSlotLeft(SelfInfo.Instance.UserInfo.Lv) <= 0 && !this.isEquip)
			{
				MessagePopup.YesNo(DGWMsg.INVENTORY_FULL, _Lang.Str(330), _Lang.Str(54), base.gameObject, "OnMoveToInventory", null, null, "OnCancelClick", null);
			}
			else
			{
				if (!this.isEquip && this.recipeItem is EquipRecipe && (this.recipeItem as EquipRecipe).Type == 1)
				{
					MessagePopup.YesNoMaterial(
						this.itemKey.Type,
						this.itemKey.ID,
						base.gameObject,
						"OnMoveToDungeon",		//YesMethod
						null,						//YesParam
						base.gameObject,				//NoTarget
						null,						//NoMethod
						null,						//NoParam
						SetDungeonInfo() + DGWMsg.ASK_MOVETODUNGEON
					);
				}
				else if (this.isEquip)
				{
					ContentsViewBase.GetView(ViewNo.kInventoryView).OpenView();
				}
				else if (!this.isExist)
				{
					//던전에서 찾을수 없을때 상점을 찾는 기능.
					MessagePopup.YesNoMaterial(
						this.itemKey.Type,
						this.itemKey.ID,
						base.gameObject,
						"OnMoveToShop",				//YesMethod
						true,						//YesParam
						base.gameObject,					//NoTarget
						null,						//NoMethod
						null,						//NoParam
						DGWMsg.ASK_BUY_OR_DAILY_RECIPE
					);
				}
				else if (!SelfInfo.Instance.HasPvEDungeon(this.dungeonKey.ActID, this.dungeonKey.DungeonID, this.dungeonKey.Difficulty))
				{
					MessagePopup.OKMaterial(this.itemKey.Type,
						this.itemKey.ID,
						base.gameObject,
						"OnCancelClick",		//OkMethod
						null,					//OkParam
						SetDungeonInfo() + DGWMsg.NOTOPEN_DUNGEON
					);	// 해당 아이템을 얻을 수 있지만 던전이 오픈이 되지 않았을 때..
				}
				else if (this.hasEnough)
				{
					MessagePopup.OKMaterial(this.itemKey.Type,
						this.itemKey.ID,
						base.gameObject,
						"OnHasEnoughClick",	//OkMethod
						null,
						DGWMsg.HASENOUGHRECIPE
					);
				}
				else
				{
					MessagePopup.YesNoMaterial(this.itemKey.Type,
						this.itemKey.ID,
						base.gameObject,
						"OnMoveToDungeon", //YesMethod
						null,				// YesParam
						base.gameObject,		// NoTarget
						null,				// NoMethod
						null,				// NoParam
						SetDungeonInfo() + DGWMsg.ASK_MOVETODUNGEON
					);
				}
			}
		}

		private string SetDungeonInfo()
		{
			string difficultyDicKey = string.Empty;
			string difficulty = string.Empty;
			// Daily recipes get a fixed line. Otherwise the text combines difficulty, then act
			// name, each left empty for values outside the cases below, and is wrapped in NGUI
			// colour markup and ended with a newline that precedes the message.
			if (this.recipeItem is EquipRecipe && (this.recipeItem as EquipRecipe).Type == 1)
			{
				return Util.StringFormat("[2E7BFA]", _Lang.Str(619), "- ", _Lang.Str(617), "[-]\n");
			}
			switch (this.dungeonKey.ActID)
			{
			case 0:
				difficultyDicKey = _Lang.Str(193);
				break;
			case 1:
				difficultyDicKey = _Lang.Str(194);
				break;
			case 2:
				difficultyDicKey = _Lang.Str(195);
				break;
			case 3:
				difficultyDicKey = _Lang.Str(322);
				break;
			}
			switch ((int)this.dungeonKey.Difficulty)
			{
			case 0:
				difficulty = Util.StringFormat(_Lang.Str(34), " ");
				break;
			case 1:
				difficulty = Util.StringFormat(_Lang.Str(35), " ");
				break;
			case 2:
				difficulty = Util.StringFormat(_Lang.Str(184), " ");
				break;
			case 3:
				difficulty = Util.StringFormat(_Lang.Str(36), " ");
				break;
			case 4:
				difficulty = Util.StringFormat(_Lang.Str(37), " ");
				break;
			}
			return Util.StringFormat("[2E7BFA]", _Lang.Str(619), "- ", difficulty, difficultyDicKey, "[-]\n");
		}
	}
}
