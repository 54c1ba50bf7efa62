/*
 * Builds a scrolling inventory list on a UIDynamicDragPanel and lets the player view item info,
 * filter by equipment part and bulk-sell items. Initialize picks one of two builders. The regular
 * builder lists every item. The recipe builder lists only equipment sharing the ID of the item
 * whose ISN was left in PopupBlackSmithEquipment.RecipeEquipISN. Both builders add rows through
 * SetValue and then empty-slot rows. SetItem later hands each row's values to its grid child. In
 * sell mode, selected row strings collect in sellList with a running price. Confirming the sale
 * sends equipment first and chains the other items from the equipment response.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace MELNERIO
{
	public class ItemInvenList : MonoBehaviour
	{
		/// <summary>
		/// Serves two limits: the selection cap shown on the label in sell mode, and the minimum
		/// ReinforceLv an equipment needs to be listed or accepted for the recipe flow.
		/// </summary>
		public const int	MAX_SEll_ITEM_COUNT	= 10;
		
		Vector3				initPos;
		/// <summary>
		/// Set true by both builders so that OnActivate ignores the first toggle callback after a
		/// build.
		/// </summary>
		bool				isFirst;
		/// <summary>
		/// Free slots reported by SelfInfo; one placeholder row is added per free slot.
		/// </summary>
		int					emptyInvenCount;
		/// <summary>
		/// Current part filter; NONE shows every row and clears no new-item marks.
		/// </summary>
		Item.EPART			selPart;
		/// <summary>
		/// Fetched inside each builder, so Initialize must run a builder before it calls Sort.
		/// </summary>
		UIDynamicDragPanel	dynamicList;
		Dictionary<Item.Key, Item>	itemDic;

		/// <summary>
		/// Private copy of the static ISN, because the static is zeroed right after it is read.
		/// </summary>
		ulong	recipeSearchISN		= 0;
		int		itemIDForDump		= 0;
		int		itemCountForDump	= 0;
		/// <summary>
		/// Once set by the recipe builder, OnActivate returns early, so the part tabs no longer
		/// refilter.
		/// </summary>
		bool	isRecipeChoice		= false;
		int		isFairyStone		= 0;

		// 정보 노출 UI(장비, 레시피, 소모품 정보)
		public InventoryItemInfo itemInfo	= null;
		public GameObject TabMenuObj		= null;
		public Transform AllSellBtnTrans	= null;

		// 선택된 아이템 정보
		private string selectedItem			= string.Empty;

		// 일괄 판매
		public GameObject AllSalesBtnObj	= null;
		/// <summary>
		/// Sum of Price × count for the selected rows; zeroed by ResetAllSell and by Initialize.
		/// </summary>
		private int sellListPrice			= 0;
		/// <summary>
		/// Row strings shaped "type_ID_count_ISN", split on '_' when selected and again when the
		/// sale is confirmed.
		/// </summary>
		List<string> sellList				= new List<string>();

		// 가방 칸 수 
		public UILabel ItemCountLabel	= null;

		//판매 모드 On/Off flag
		private bool isOnSellMode				= false;

		public int SellListCount()
		{
			return sellList.Count;
		}

		public bool IsOnSellMode()
		{
			return isOnSellMode;
		}

		// 초기 데이터 셋
		public void Initialize()
		{
			// Every open starts outside sell mode with the bulk-sell button hidden.
			isOnSellMode = false;

			AllSalesBtnObj.SetActive(isOnSellMode);

			// Saves the scroll page each time a drag ends (see OnDragFinished).
			transform.GetComponent<UIScrollView>().onDragFinished 
				= new UIScrollView.OnDragNotification(OnDragFinished);
			

			// 강화 재료 아이템으로 boot되었을 떄는 다른 인벤으로 보여줘야 함.

			if(PopupBlackSmithEquipment.RecipeEquipISN != 0)
			{
				// A nonzero static ISN means the inventory was opened to pick equipment for the
				// blacksmith recipe.
				SetInventoryRecipeEquipment();	
			}
			else
			{
				SetInventoryRegular();
			}
			
			// Runs after the builder because dynamicList is only assigned inside the builders.
			dynamicList.Sort(0, -5, 1, -7, -4);
			sellListPrice = 0;
			
			// Opens the info panel for the first row unless the grid starts with an empty slot.
			SetFirstItemInfo();

		}

		/// <summary>
		/// Walks the inventory twice, with Reset between the passes, so all equipment rows get
		/// lower indices than material rows. Each row passes its index both as the first and the
		/// last SetValue argument.
		/// </summary>
		void SetInventoryRegular()
		{
			dynamicList = transform.GetComponent<UIDynamicDragPanel>();
			dynamicList.SetFunc(SetItem);

			isFirst = true;
			itemIDForDump		= 0;
			itemCountForDump	= 0;

			emptyInvenCount = SelfInfo.Instance.GetItemInvenItemSlotLeft();

			selPart = Item.EPART.NONE;
			bool isNew = false;

			int count = 0;

			Item.Key tempItemKey	= null;
			Item tempItem			= null;
			IDictionaryEnumerator itr = (IDictionaryEnumerator) SelfInfo.Instance.ItemInven.GetInven().GetEnumerator(); 

			while(itr.MoveNext())
			{
				tempItemKey = itr.Key as Item.Key;
				tempItem	= itr.Value as Item;

				// Equipment is never stacked: one row per ISN with count 1 and the part taken from
				// base data.
				if(tempItem.Type == Item.ETYPE.EQUIPMENT)
				{
					isNew = SelfInfo.Instance.IsNewItem(tempItemKey);
					
					BaseData.Equipment baseEquip = Singleton<BaseData>.Instance.GetEquipment(tempItem.ID);
					
					dynamicList.SetValue(count, tempItemKey.ISN, (int)tempItem.Type, 0, 1, baseEquip.Part
					                     , isNew, 0, (int)baseEquip.Grade, count);
					
					count++;
				}
			}
			
			itr.Reset();
			
			while(itr.MoveNext())
			{
				tempItemKey	= itr.Key as Item.Key;
				tempItem	= itr.Value as Item;
				
				if(tempItem.Type == Item.ETYPE.EQUIPMENT)
					continue;
				
				BaseData.BaseItem baseItem = null;
				
				// Only these three types fetch base data; the grade passed to SetValue comes from
				// it.
				switch(tempItem.Type)
				{
				case Item.ETYPE.ENCHANT_SCROLL:
					baseItem = Singleton<BaseData>.Instance.GetEnchantScroll(tempItem.ID);
					break;

				case Item.ETYPE.ENCHANT_STONE:
					baseItem = Singleton<BaseData>.Instance.GetEnchantStone(tempItem.ID);
					break;

				case Item.ETYPE.EQUIP_RECIPE:
					baseItem = Singleton<BaseData>.Instance.GetEquipRecipe(tempItem.ID);
					break;
				}
				
				int size = tempItem.Count;
				
				// Stacks are split into rows of at most 999. For Count 2500 the loop adds 999
				// (size 1501), then 999 (size 502), then 502, leaving size at -497. Only that last
				// row can carry the new flag. Count 999 takes the else branch and yields a single
				// 999 row.
				if(size < 999)
				{
					isNew = SelfInfo.Instance.IsNewItem(tempItemKey);

					dynamicList.SetValue(count, 0, (int)tempItem.Type, tempItem.ID, Mathf.Min(size, 999), Item.EPART.MATERIAL, isNew, false, (int)baseItem.Grade, count);
					count++;
				}
				else
				{
					while(size > 0)
					{
						if(size > 999)
						{
							dynamicList.SetValue(count, 0, (int)tempItem.Type, tempItem.ID, Mathf.Min(size, 999), Item.EPART.MATERIAL, false, false, (int)baseItem.Grade, count);
							size -= 999;
							count++;
						}
						else
						{
							isNew = SelfInfo.Instance.IsNewItem(tempItemKey);
							
							dynamicList.SetValue(count, 0, (int)tempItem.Type, tempItem.ID, Mathf.Min(size, 999), Item.EPART.MATERIAL, isNew, false, (int)baseItem.Grade, count);
							size -= 999;
							count++;
						}
					}
				}
			}
			
			// Placeholder rows for free slots, using the same literal arguments as the recipe
			// builder.
			for(int i = 0; i < emptyInvenCount; ++i)
			{
				dynamicList.SetValue(count, 0, 6, 0, 0, Item.EPART.MATERIAL, false, 0, -1, count);	
				count++;
			}
			
			// Needs a PopupItemInven on the parent to refresh the tab new-icons.
			transform.parent.GetComponent<PopupItemInven>().UpdateNewIcon();

			// Initialize runs only after every SetValue call for this build.
			dynamicList.Initialize();
			
			SetUsedInvenLabel();
			
			// selPart is NONE here, so this shows all rows and ResetIsNewItem does nothing.
			FilterList(selPart);
		}


		
		void SetInventoryRecipeEquipment()
		{
			
			// 변수가 중첩된 이유는 팝업 이동...
			recipeSearchISN = 0;
			recipeSearchISN = PopupBlackSmithEquipment.RecipeEquipISN;			
			// Cleared so that the next Initialize falls back to the regular layout.
			PopupBlackSmithEquipment.RecipeEquipISN = 0;
			
			dynamicList = transform.GetComponent<UIDynamicDragPanel>();
			dynamicList.SetFunc(SetItem);
			
			isFirst             = true;
			isRecipeChoice      = true;
			itemIDForDump		= 0;
			itemCountForDump	= 0;
			
			emptyInvenCount = SelfInfo.Instance.GetItemInvenItemSlotLeft();

			// 여기 재료 아이템 ISN이 들어옴.
			Item.Equipment selEquip = SelfInfo.Instance.ItemInven.GetEquipment(recipeSearchISN);
			// The chosen equipment's part drives both the filter and the single menu label.
			selPart = Singleton<BaseData>.Instance.GetEquipment(selEquip.ID).Part;
			
			bool isNew = false;
			bool isTurnOn = false;
			
			int count = 0;
			
			// Lists same-ID equipment, including the chosen ISN itself, but only when ReinforceLv
			// is at least MAX_SEll_ITEM_COUNT. isTurnOn, however, becomes true if any same-ID
			// piece is new, even one skipped for its level.
			foreach(KeyValuePair<Item.Key, Item> item in SelfInfo.Instance.ItemInven.GetInven())
			{	
				// ID 가 같지만 다른 ISN 아이템
				if(item.Value.Type == Item.ETYPE.EQUIPMENT && item.Value.ID == selEquip.ID)
				{		
					isNew = SelfInfo.Instance.IsNewItem(item.Key);
					
					if(!isTurnOn && isNew)
					{
						isTurnOn = true;
					}
					
					BaseData.Equipment baseEquip = Singleton<BaseData>.Instance.GetEquipment(item.Value.ID);
					Item.Equipment findEquip = SelfInfo.Instance.ItemInven.GetEquipment(item.Key.ISN);
					
					if(findEquip.ReinforceLv >= MAX_SEll_ITEM_COUNT)
					{
						dynamicList.SetValue(count, item.Key.ISN, (int)item.Value.Type, 0, 1, baseEquip.Part, isNew, 0, (int)baseEquip.Grade, count);
						count++;
					}
					
				}
			}
			
			for(int i = 0; i < emptyInvenCount; ++i)
			{
				dynamicList.SetValue(count, 0, 6, 0, 0, Item.EPART.MATERIAL, false, 0, -1, count);	
				count++;
			}
			
			// Tells the parent popup whether to mark the equipment tab as new.
			transform.parent.GetComponent<PopupItemInven>().TurnOnEquipmentTap(isTurnOn);
			
			dynamicList.Initialize();
			
			SetMenuOnlyForRecipe();
			
			// Hides the parent's "Bottom" child while choosing recipe equipment.
			transform.parent.FindChild("Bottom").gameObject.SetActive(false);
			
			FilterList(selPart);
			
		}
		
		void SetMenuOnlyForRecipe()
		{
			// Keeps child 0 and sets Menu/Label to the part name indexed by selPart; every other
			// menu child is deactivated.
			for(int i = 0; i < transform.parent.FindChild("Menu").childCount; ++i)
			{
				if(i == 0)
				{
					transform.parent.FindChild("Menu/Label").GetComponent<UILabel>().text = Item.ItemPartNames[(int)selPart];
				}
				else
				{
					transform.parent.FindChild("Menu").GetChild(i).gameObject.SetActive(false);
				}
			}
		}
		
		void SetItem(int index, object[] param)
		{
			// Row callback given to dynamicList: index picks the Grid child, which receives this
			// list and the row values.
			ItemInvenListItem go = transform.FindChild("Grid").GetChild(index).GetComponent<ItemInvenListItem>();
			go.Initialize(this, param);
		}
		
		void OnDragFinished()
		{
			// Stores CurrPage under "ItemInvenScrollPos"; nothing in this class reads it back.
			DGWPlayerPrefs.SetFloat("ItemInvenScrollPos", dynamicList.CurrPage);
		}

		public void UpdateList(bool isInfoView = false)
		{
			// The rebuild runs as a coroutine because it waits one frame after clearing.
			StartCoroutine(UpdateListCoroutine(isInfoView));
		}

		IEnumerator UpdateListCoroutine(bool isInfoView)
		{
			int index = 0;
			// Clears and reinitializes the panel. New rows are added on the next frame, after the
			// yield.
			dynamicList.ClearValue();
			dynamicList.Initialize();
			yield return null;
			emptyInvenCount = SelfInfo.Instance.GetItemInvenItemSlotLeft();
			

			bool isNew = false;
			
			Item.Key tempItemKey	= null;
			Item tempItem			= null;
			IDictionaryEnumerator itr = (IDictionaryEnumerator) SelfInfo.Instance.ItemInven.GetInven().GetEnumerator(); 
			
			// Same two-pass order and 999-split rules as SetInventoryRegular, so the row layout
			// matches the first build.
			while(itr.MoveNext())
			{
				tempItemKey = itr.Key as Item.Key;
				tempItem	= itr.Value as Item;
				
				if(tempItem.Type == Item.ETYPE.EQUIPMENT)
				{
					isNew = SelfInfo.Instance.IsNewItem(tempItemKey);
					
					BaseData.Equipment baseEquip = Singleton<BaseData>.Instance.GetEquipment(tempItem.ID);
					
					dynamicList.SetValue(index, tempItemKey.ISN, (int)tempItem.Type, 0, 1, baseEquip.Part
					                     , isNew, 0, (int)baseEquip.Grade, index);
					
					index++;
				}
			}
			
			itr.Reset();
			
			while(itr.MoveNext())
			{
				tempItemKey	= itr.Key as Item.Key;
				tempItem	= itr.Value as Item;

				if(tempItem.Type == Item.ETYPE.EQUIPMENT)
				{
					continue;
				}

				BaseData.BaseItem baseItem = null;
				
				switch(tempItem.Type)
				{
				case Item.ETYPE.ENCHANT_SCROLL:
					baseItem = Singleton<BaseData>.Instance.GetEnchantScroll(tempItem.ID);
					break;
					
				case Item.ETYPE.ENCHANT_STONE:
					baseItem = Singleton<BaseData>.Instance.GetEnchantStone(tempItem.ID);
					break;
					
				case Item.ETYPE.EQUIP_RECIPE:
					baseItem = Singleton<BaseData>.Instance.GetEquipRecipe(tempItem.ID);
					break;
				}
				
				int size = tempItem.Count;
				
				if(size < 999)
				{
					isNew = SelfInfo.Instance.IsNewItem(tempItemKey);

					dynamicList.SetValue(index, 0, (int)tempItem.Type, tempItem.ID, Mathf.Min(size, 999), Item.EPART.MATERIAL, isNew, false, (int)baseItem.Grade, index);
					index++;
				}
				else
				{
					while(size > 0)
					{
						if(size > 999)
						{
							dynamicList.SetValue(index, 0, (int)tempItem.Type, tempItem.ID, Mathf.Min(size, 999), Item.EPART.MATERIAL, false, false, (int)baseItem.Grade, index);
							size -= 999;
							index++;
						}
						else
						{
							isNew = SelfInfo.Instance.IsNewItem(tempItemKey);
							
							dynamicList.SetValue(index, 0, (int)tempItem.Type, tempItem.ID, Mathf.Min(size, 999), Item.EPART.MATERIAL, isNew, false, (int)baseItem.Grade, index);
							size -= 999;
							index++;
						}
					}
				}
			}

			for(int i = 0; i < emptyInvenCount; ++i)
			{
				dynamicList.SetValue(index, 0, 6, 0, 0, Item.EPART.MATERIAL, false, 0, -1, index);
				index++;
			}

			// Refilters by the current tab, then sorts with the same literal arguments Initialize
			// uses.
			SetUsedInvenLabel();
			FilterList(selPart);
			dynamicList.Sort(0f, -5, 1, -7, -4);

			// 갱신 이후 이전에 노출되어 있던 정보는 꺼준다.
			itemInfo.gameObject.SetActive(isInfoView);
		}

		public void SetFirstItemInfo()
		{
			// Hides the panel and clears the selection first. OnInfoClick may then show it again
			// through OnListITemInfoSet.
			itemInfo.gameObject.SetActive(false);
			selectedItem = string.Empty;

			// A first grid child named "empty" means there is no item to show.
			if(transform.FindChild("Grid").GetChild(0).name != "empty")
			{
				transform.FindChild("Grid").GetChild(0).GetComponent<ItemInvenListItem>().OnInfoClick();
			}
		}

		// 리스트에서 정보 창을 노출.
		public void OnListITemInfoSet(GameObject go, string item)
		{
			// 판매 모드 on일때는 선택한 표시만 보여준다.
			if(isOnSellMode)
			{
				// In sell mode a click only marks the row; the info panel is left as it is.
				return;
			}
			
			// selectedItem changes only when an info panel exists.
			if(itemInfo != null)
			{
				itemInfo.gameObject.SetActive(true);
				selectedItem = item;
				itemInfo.Initialize(go);
			}
		}

		// 판매 모드 on일때 아이템 선택에 대한 처리
		public void OnListItemSelectedSet(GameObject go, string item, bool isSelected)
		{
			// Uses only the type, ID and count fields; the ISN field is read later in AllSalesOK.
			string[] itemInfo = item.Split('_');
			Item.ETYPE type = (Item.ETYPE)System.Convert.ToInt32(itemInfo[0]);
			int itemID = System.Convert.ToInt32(itemInfo[1]);
			int itemCount = System.Convert.ToInt32(itemInfo[2]); 

			// Recomputed from base data on every toggle. With Price 50 and count 20, selecting
			// adds 1000 and deselecting subtracts 1000.
			int price = Singleton<BaseData>.Instance.GetItem(type, itemID).Price * itemCount;

			if(isSelected)
			{
				sellList.Add(item);
				sellListPrice += price;
			}
			else
			{
				// Removes the first matching string only.
				sellList.Remove(item);
				sellListPrice -= price;
			}

			// In sell mode the label shows the selected count out of MAX_SEll_ITEM_COUNT.
			SetUsedInvenLabel();

			// 선택된 아이템 정보를 보여준다.
			if(this.itemInfo != null)
			{
				// Unlike OnListITemInfoSet, this shows info while in sell mode as well.
				this.itemInfo.gameObject.SetActive(true);
				selectedItem = item;
				this.itemInfo.Initialize(go);
			}
		}

		// 리스트에서 선택된 아이템인지 판단 (정보 노출과 선택 표시 나오는 건 따로이다)
		public bool CheckSelectedInfoItem(string item)
		{
			// Plain string equality against the row string last shown in the info panel.
			return selectedItem.Equals(item);
		}

		// 리스트에서 판매 리스트에 선택된 아이템인지 판단
		public bool CheckSelectedSellItem(string item)
		{
			// Selection in sell mode is tracked separately from the info selection.
			return sellList.Contains(item);
		}
		
		// 버튼 일괄 판매 클릭 이벤트
		void OnBtnAllSellClick()
		{
			// 판매 모드, 판매 불가 모드 change
			isOnSellMode = !isOnSellMode;
			// The button toggles the mode; the confirm-sale button is shown only while sell mode
			// is on.
			AllSalesBtnObj.SetActive(isOnSellMode);
			SetUsedInvenLabel();

			// 판매 관련 데이터 초기화
			ResetAllSell();
			// 리스트 갱신
			UpdateList();
		}

		// 각종 판매 관련 initialize
		void ResetAllSell()
		{
			// Clears the selection before the label refresh, so the label reads 0 in sell mode.
			sellList.Clear();	
			SetUsedInvenLabel();
			sellListPrice = 0;
		}

		// 버튼 선택 판매 클릭
		void OnAllSalesClick()
		{
			// 판매 리스트 갯수가 0개 일 때는 팝업 메시지 노출 후 return
			if(SellListCount() <= 0)
			{
				// With nothing selected, a message is shown and no request is sent.
				MessagePopup.OK(_Lang.Str(1825), "확인");
				return;
			}

			// The popup shows the list and the formatted total. The OK name matches AllSalesOK
			// below.
			MessagePopup.ItemAllSellMsg(sellList, string.Format(_Lang.Str(1824), Util.GetNumberStr(sellListPrice)), _Lang.Str(55), _Lang.Str(54), this.gameObject, "AllSalesOK", null, null, "OnCancelClick");
		}

		// 일괄 판매 OK
		void AllSalesOK()
		{
			// Splits the selection into equipment ISNs and [type, ID, count] triples for the other
			// items.
			List<ulong> equipmentISNList = new List<ulong>();
			List<List<int>> itemList = new List<List<int>>();
			
			// 리스트의 타입에 따라서 장비 리스트와 아이템 리스트로 나눈다 (현재 스펙상 레시피는 자동 판매 불가 하므로 검사 x)
			for(int i = 0; i < SellListCount(); ++i)
			{
				// 장비 아이템
				string[] itemInfo = sellList[i].Split('_');
				Item.ETYPE type = (Item.ETYPE)System.Convert.ToInt32(itemInfo[0]);
				int itemID		= System.Convert.ToInt32(itemInfo[1]);
				int itemCount	= System.Convert.ToInt32(itemInfo[2]);
				ulong isn		= System.Convert.ToUInt64(itemInfo[3]);

				if((int)type == (int)Item.ETYPE.EQUIPMENT)
				{
					equipmentISNList.Add(isn);
				}
				else
				{
					List<int> data = new List<int>();

					data.Add((int)type);
					data.Add(itemID);
					data.Add(itemCount);

					itemList.Add(data);
				}
			}

			// 장비 판매
			if(equipmentISNList.Count > 0)
			{
				// Equipment goes out first, with itemList passed along so that the response can
				// send the item sale.
				HTTPRequest sell = new HTTPRequest("sellEquipment");
				sell.EncodeList<ulong>("ISNs", equipmentISNList);
				NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(sell, OnAllSellEquipmentResponse, itemList);
			}
			// 아이템 판매
			else
			{
				// With no equipment selected, the item sale is sent directly.
				HTTPRequest sell2 = new HTTPRequest("sellItem");
				sell2.EncodeList<List<int>>("Items", itemList);
				NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(sell2, OnAllSellItemResponse);
			}
		}

		// 일괄 판매에 대해 패킷 받은 후 처리 (장비)
		void OnAllSellEquipmentResponse(HTTPResponse res, params object[] param)
		{
			// Each response entry removes one equipment by ISN and adds its DeltaGold.
			HTTPResponse[] resArr = res.DecodeArr();
			
			for (int i = 0; i < resArr.Length; ++i)
			{
				SelfInfo.Instance.ItemInven.RemoveItem(resArr[i].DecodeUInt64("ISN"));
				
				SelfInfo.Instance.GoldUpdateAfterSell(resArr[i].DecodeInt("DeltaGold"));
			}
			
			// This is the itemList handed to SendRequest in AllSalesOK.
			var itemList = (List<List<int>>)param[0];
			
			// 판매 아이템 리스트에서 아이템이 있을 경우 아이템에 대해 처리
			if(itemList.Count > 0)
			{
				// 만약 장비 아이템이 있으면 판매 후에 넘어감 -> 아이템에 대해 다시 패킷을 체크해야함.
				HTTPRequest sell2 = new HTTPRequest("sellItem");
				sell2.EncodeList<List<int>>("Items", itemList);
				// The same item request and handler used by AllSalesOK when no equipment is
				// selected.
				NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(sell2, OnAllSellItemResponse);
			}
			// 판매 아이템 리스트에서 아이템이 없을 경우 이벤트 종료
			else
			{
				// ResetAllSell runs after the first UpdateList call; the second call starts a
				// rebuild after the sell data is cleared.
				UpdateList();
				Util.UpdateMainBar();
				MessagePopup.OK(_Lang.Str(887), "확인");
				
				SetUsedInvenLabel();
				ResetAllSell();
				UpdateList();
			}

		}

		// 일괄 판매에 대해 패킷 받은 후 처리 (장비 외)
		void OnAllSellItemResponse(HTTPResponse res, params object[] param)
		{
			// Each entry removes Cnt of the given type and ID (0 when a field is missing), adds
			// gold and updates achievement points.
			HTTPResponse[] resArr = res.DecodeArr();
			
			for (int i = 0; i < resArr.Length; ++i)
			{
				SelfInfo.Instance.ItemInven.RemoveItem((Item.ETYPE)resArr[i].DecodeInt(0, "Type"), resArr[i].DecodeInt(0, "ID"), resArr[i].DecodeInt(0, "Cnt"));
				SelfInfo.Instance.GoldUpdateAfterSell(resArr[i].DecodeInt(0, "DeltaGold"));
				
				SelfInfo.Instance.Achievements.UpdatePoint(resArr[i]);
			}
			UpdateList();
			Util.UpdateMainBar();
			MessagePopup.OK(_Lang.Str(887), "확인");

			SetUsedInvenLabel();
			ResetAllSell();
			UpdateList();
		}

		// 일단 장비에만 적용 (레시피는 Yes or No)
		void OnRecipeUseOKClicked(object param)
		{
			// param is a boxed ulong ISN, looked up as an equipment key.
			ulong ISN = (ulong)param;

			Item.Equipment equip = (Item.Equipment)SelfInfo.Instance.ItemInven[new Item.Key(ISN, Item.ETYPE.EQUIPMENT)];

			// Equipment below MAX_SEll_ITEM_COUNT reinforce levels is rejected with a message.
			if(equip.ReinforceLv < ItemInvenList.MAX_SEll_ITEM_COUNT)
			{
				MessagePopup.OK(DGWMsg.NOT_ENOUGH_EQUIP_REINFORCE);
				return;
			}
			
			// Stored in the static field that the next Initialize reads to open the recipe layout.
			PopupBlackSmithEquipment.RecipeEquipISN = ISN;
		}		

		// 재료아이템 사용의 경우 다른 팝업으로 넘어가서의 처리
		void OnReinforceClick(ulong ISN)
		{
			// Reinforce, enchant and break share this grade check and differ only in the phase
			// they open.
			Item.Equipment equip			 = SelfInfo.Instance.ItemInven.GetEquipment(ISN);
			BaseData.Equipment baseEquip	 = Singleton<BaseData>.Instance.GetEquipment(equip.ID);

			// Grades below NORMAL cannot open the management popup.
			if(baseEquip.Grade < BaseData.Grade.NORMAL)
			{
				MessagePopup.OK(DGWMsg.NOT_ENOUGH_EQUIP_REINFORCE);
				return;
			}

			InstantiatePopupEquipManagement(PopupEquipManagement.EPHASE.REINFORCE, ISN);
		}
		
		void OnEnchantClick(ulong ISN)
		{
			Item.Equipment equip			 = SelfInfo.Instance.ItemInven.GetEquipment(ISN);
			BaseData.Equipment baseEquip	 = Singleton<BaseData>.Instance.GetEquipment(equip.ID);
			
			if(baseEquip.Grade < BaseData.Grade.NORMAL)
			{
				MessagePopup.OK(DGWMsg.NOT_ENOUGH_EQUIP_REINFORCE);
				return;
			}
			
			InstantiatePopupEquipManagement(PopupEquipManagement.EPHASE.ENCHANT, ISN);
		}
		
		void OnBreakClick(ulong ISN)
		{
			Item.Equipment equip			 = SelfInfo.Instance.ItemInven.GetEquipment(ISN);
			BaseData.Equipment baseEquip	 = Singleton<BaseData>.Instance.GetEquipment(equip.ID);

			if(baseEquip.Grade < BaseData.Grade.NORMAL)
			{
				MessagePopup.OK(DGWMsg.NOT_ENOUGH_EQUIP_REINFORCE);
				return;
			}

			InstantiatePopupEquipManagement(PopupEquipManagement.EPHASE.BREAK, ISN);
		}
		
		void InstantiatePopupEquipManagement(PopupEquipManagement.EPHASE selPhase, ulong ISN)
		{
			// An ISN of 0 opens nothing.
			if(ISN == 0)
			{
				return;
			}
			EquipManagementPopup popup = PopupBase.GetPopup<EquipManagementPopup>(PopupUINo.kEquipManagementPopup);
			popup.OpenPopupWithSetData(ISN, selPhase);
		}
		
		void SetUsedInvenLabel()
		{
			// In sell mode the label shows "n/10" in yellow, or red once n reaches 10. Outside
			// sell mode it shows used/capacity, red when used exceeds capacity − 2. With capacity
			// 100, it turns red at 99 or 100.
			if (isOnSellMode)
			{
				ItemCountLabel.text = Util.StringFormat(SellListCount().ToString(), "/", MAX_SEll_ITEM_COUNT.ToString());
				ItemCountLabel.color = (SellListCount() >= MAX_SEll_ITEM_COUNT) ? Color.red : Color.yellow;
			}
			else
			{
				int curItemCount  = SelfInfo.Instance.ItemInven.GetInventoryItemCount();
				
				ItemCountLabel.text = Util.StringFormat(curItemCount.ToString(), "/", SelfInfo.Instance.GetItemInvenCapacity().ToString());
				ItemCountLabel.color = (curItemCount > SelfInfo.Instance.GetItemInvenCapacity() - 2) ? Color.red : Color.white;
			}
		}
		
		void ResetIsNewItem(Item.EPART selPart)
		{
			// NONE clears nothing. A part clears the new marks on equipment of that part. MATERIAL
			// clears the new marks on all non-equipment items.
			if(selPart != Item.EPART.NONE)
			{
				foreach(KeyValuePair<Item.Key, Item> item in SelfInfo.Instance.ItemInven.GetInven())
				{
					if(selPart != Item.EPART.MATERIAL)
					{
						if(item.Value.Type == Item.ETYPE.EQUIPMENT)
						{
							BaseData.Equipment tempEquip = Singleton<BaseData>.Instance.GetEquipment(item.Value.ID);
							
							if(tempEquip.Part == selPart)
							{
								if(SelfInfo.Instance.IsNewItem(item.Key))
								{
									SelfInfo.Instance.UnsetNewItem(item.Key);
								}
							}
						}
					}
					else
					{
						// 신규 아이템 표시 처리 : 기획 상 방어구도 신규 아이템을 표시 하도록 변경됨. 
						if(item.Value.Type != Item.ETYPE.EQUIPMENT)
						{
							if(SelfInfo.Instance.IsNewItem(item.Key))
							{
								SelfInfo.Instance.UnsetNewItem(item.Key);
							}
						}
					}
				}
			}
		}
		
		void FilterList(Item.EPART selPart)
		{
			// Parts not listed here keep the current filter and icons, but ResetIsNewItem still
			// runs for them.
			switch(selPart)
			{
			case Item.EPART.NONE:
				// An empty filter string shows every row.
				dynamicList.Filtering(0, string.Empty);
				transform.parent.FindChild("Menu/None/NewIcon").gameObject.SetActive(false);
				break;
			case Item.EPART.WEAPON:
				dynamicList.Filtering(0, "1|4", 6, Item.EPART.WEAPON);
				transform.parent.FindChild("Menu/Weapon/NewIcon").gameObject.SetActive(false);
				break;
			case Item.EPART.ARMOR:
				dynamicList.Filtering(0, "1|4", 6, Item.EPART.ARMOR);
				transform.parent.FindChild("Menu/Armor/NewIcon").gameObject.SetActive(false);
				break;
			case Item.EPART.HELMET:
				dynamicList.Filtering(0, "1|4", 6, Item.EPART.HELMET);
				transform.parent.FindChild("Menu/Helmet/NewIcon").gameObject.SetActive(false);
				break;
			case Item.EPART.ACCESSORY:
				dynamicList.Filtering(0, "1|4", 6, Item.EPART.ACCESSORY);
				transform.parent.FindChild("Menu/Accessory/NewIcon").gameObject.SetActive(false);
				break;
			case Item.EPART.MATERIAL:
				dynamicList.Filtering(0, "1|4", 6, Item.EPART.MATERIAL);
				// The material tab's object in the menu is named "Num".
				transform.parent.FindChild("Menu/Num/NewIcon").gameObject.SetActive(false);
				break;
			}
			
			ResetIsNewItem(selPart);
		}
		
		void OnActivate(bool isActive)
		{
			// In recipe mode the tabs are hidden, so toggles are ignored.
			if(isRecipeChoice)
			{
				return;
			}
			
			// Swallows the first callback after a build, which would otherwise refilter right
			// away.
			if(isFirst)
			{
				isFirst = false;
				return;
			}
			
			if(isActive)
			{
				// The active toggle's object name is parsed as an EPART value, so tab names must
				// match the enum names.
				selPart = Util.StrToEnum<Item.EPART>(UIToggle.current.name);
				FilterList(selPart);
			}
			
			// Runs on both activation and deactivation, and shows the first row of the new filter.
			SetFirstItemInfo();
		}		
	}
}
