/*
 * Drives a tabbed shop screen. Each tab button stores a category in _phase and refills one
 * recycled item list from the per-category item lists fetched from ShopData at initialization. It
 * then shows only the check mark of the selected tab. Opening the view selects the tab requested
 * through the static SetShopOpenTab, or FEATURED, and clears that request. It also starts a
 * coroutine that waits for the Tapjoy "Shop" placement before showing queued promotion popups one
 * at a time, each popup's close callback starting the next. OnInitialize must run before OpenView,
 * since it resolves the UI parts and data that every later method uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO
{
	public class ShopView : ContentsViewBase
	{
		/// <summary>
		/// Ids passed to GetPart; numbering starts at 1 and each later member takes the next value,
		/// so inserting or reordering a member shifts the value of every member after it.
		/// </summary>
		private enum Parts{
			//상점화면
			FeaturedTabButton = 1,//추천
			DiaTabButton,//다이아상품
			SummonTabButton,//소환상품
			HonorTabButton,//명예상점
			GoldTabButton,//골드상점
			TicketTabButton,//절찬

			//체크마크
			FeaturedTabCheckMark,
			DiaTabCheckMark,
			SummonTabCheckMark,
			HonorTabCheckMark,
			GoldTabCheckMark,
			TicketTabCheckMark,

			//추천절찬리스트
			GoodsItemListParent,
			SummonItemListParent,
			ListDragScrollView,
			VipButton,
		}
			
		/// <summary>
		/// Pending tab request shared by all instances; SetData reads it once per opening and
		/// resets it to NONE, so a request affects only the next opening.
		/// </summary>
		private static ShopData.CATEGORY _openTab = ShopData.CATEGORY.NONE;
		public static void SetShopOpenTab(ShopData.CATEGORY tab)
		{
			_openTab = tab;
		}

		UIButton _featuredTab;
		UIButton _diaTab;
		UIButton _summonTab;
		UIButton _honorTab;
		UIButton _goldTab;
		UIButton _ticketTab;

		GameObject	_featuredTabCheck;
		GameObject	_diaTabCheck;
		GameObject	_summonTabCheck;
		GameObject	_honorTabCheck;
		GameObject	_goldTabCheck;
		GameObject	_ticketTabCheck;

		Transform	_goodsItemListParent;
		UIGrid		_goodsItemListGrid;
		UIDynamicDragPanel	_goodsItemDynamicList;
		UIScrollView		_goodsItemScrollView;

		/// <summary>
		/// Maps each tab category to its check mark so SetTabMenu can toggle all of them in one
		/// pass.
		/// </summary>
		Dictionary<ShopData.CATEGORY, GameObject> _menuTabCheckMarkList = null;
		ReadOnlyDictionary<ShopData.CATEGORY, List<ShopData.ShopItemData>> _shopItemDataByCategoryDic = null;

		/// <summary>
		/// Selected category; every tab handler writes it before calling SetItemList, which reads
		/// it.
		/// </summary>
		ShopData.CATEGORY _phase = ShopData.CATEGORY.FEATURED;

		/// <summary>
		/// Deferred promotion-popup actions, run and removed from the front by
		/// FirstOpenPopupSequence.
		/// </summary>
		List<EventDelegate.Callback> _firstOpenPopupList = null;

		protected override void OnInitialize()
		{
			_featuredTab = GetPart<UIButton>(Parts.FeaturedTabButton);			EventDelegate.Add(_featuredTab.onClick, FeaturedTabClick);
			_diaTab = GetPart<UIButton>(Parts.DiaTabButton);					EventDelegate.Add(_diaTab.onClick, DiaTabClick);
			_summonTab = GetPart<UIButton>(Parts.SummonTabButton);				EventDelegate.Add(_summonTab.onClick, SummonTabClick);
			_honorTab = GetPart<UIButton>(Parts.HonorTabButton);				EventDelegate.Add(_honorTab.onClick, HonorTabClick);
			_goldTab = GetPart<UIButton>(Parts.GoldTabButton);					EventDelegate.Add(_goldTab.onClick, GoldTabClick);
			_ticketTab = GetPart<UIButton>(Parts.TicketTabButton);				EventDelegate.Add(_ticketTab.onClick, TicketTabClick);
			EventDelegate.Add(GetPart<UIButton>(Parts.VipButton).onClick, () => GetView(ViewNo.kVipView).OpenView());

			_featuredTabCheck = GetPart<GameObject>(Parts.FeaturedTabCheckMark);
			_diaTabCheck = GetPart<GameObject>(Parts.DiaTabCheckMark);
			_summonTabCheck = GetPart<GameObject>(Parts.SummonTabCheckMark);
			_honorTabCheck = GetPart<GameObject>(Parts.HonorTabCheckMark);
			_goldTabCheck = GetPart<GameObject>(Parts.GoldTabCheckMark);
			_ticketTabCheck = GetPart<GameObject>(Parts.TicketTabCheckMark);

			_goodsItemListParent = GetPart<Transform>(Parts.GoodsItemListParent);
			// SetShopGoodsItem looks up this grid's children by row index.
			_goodsItemListGrid = _goodsItemListParent.FindChild("Grid").GetComponent<UIGrid>();
			_goodsItemDynamicList = _goodsItemListParent.GetComponent<UIDynamicDragPanel>();
			// Registers the row fill callback, which the dynamic list calls with a row index and
			// the values stored by SetValue.
			_goodsItemDynamicList.SetFunc(SetShopGoodsItem);
			_goodsItemScrollView = _goodsItemListParent.GetComponent<UIScrollView> ();

			_menuTabCheckMarkList = new Dictionary<ShopData.CATEGORY, GameObject>();
			_menuTabCheckMarkList.Add(ShopData.CATEGORY.FEATURED, _featuredTabCheck);
			_menuTabCheckMarkList.Add(ShopData.CATEGORY.DIAMOND, _diaTabCheck);
			_menuTabCheckMarkList.Add(ShopData.CATEGORY.SUMMON, _summonTabCheck);
			_menuTabCheckMarkList.Add(ShopData.CATEGORY.HONOR, _honorTabCheck);
			_menuTabCheckMarkList.Add(ShopData.CATEGORY.GOLD, _goldTabCheck);
			_menuTabCheckMarkList.Add(ShopData.CATEGORY.TICKET, _ticketTabCheck);

			_shopItemDataByCategoryDic = new ReadOnlyDictionary<ShopData.CATEGORY, List<ShopData.ShopItemData>> ();
			// SetShopGoodsItemList looks up the current _phase in this dictionary.
			_shopItemDataByCategoryDic = ShopData.Instance.GetShopItemByCategory ();

			_firstOpenPopupList = new List<EventDelegate.Callback> ();
		}

		public override void OpenView()
		{
			base.OpenView ();
			SetData ();
			// Runs after SetData, so the tab and list are already built while the popups wait on
			// the ad placement.
			StartCoroutine (FirstOpenPopup ());
		}

		private IEnumerator FirstOpenPopup()
		{
			TapjoyHelper.Instance.StartPlacement ("Shop");
			// Checks once per frame until the placement stops showing, so promotions do not appear
			// on top of it.
			while (TapjoyHelper.Instance.IsShowPlacement)
				yield return null;

			// Promotions are queued only while IsShopFirstPopupOpen is false; the first action
			// that shows a popup sets it to true.
			if (!IsShopFirstPopupOpen) 
			{
				List<BaseData.PromotionData> dataList = new List<BaseData.PromotionData> ();
				var itr = BaseData.Instance.GetPromotionDataDic ().GetEnumerator ();
				while (itr.MoveNext ()) 
				{
					var index = itr.Current.Key;
					var data = itr.Current.Value;
					if (data.IsOpen (BaseData.PromotionData.PlacementType.Shop)) 
					{
						dataList.Add (data);
						// Each action shows the front of dataList rather than its own item, which
						// works because actions run in the order the data was added: with
						// promotions A and B, the first action shows A and removes it, leaving B
						// at index 0 for the second.
						_firstOpenPopupList.Add (() => 
							{
								PopupBase.GetPopup<PromotionPopup> (PopupUINo.kPromotionPopup).OpenPopup (false);
								// Closing this popup runs FirstOpenPopupSequence, which starts the
								// next queued action and so keeps the chain going.
								PopupBase.GetPopup<PromotionPopup> (PopupUINo.kPromotionPopup).SetCloseAfterFunc (FirstOpenPopupSequence);
								PopupBase.GetPopup<PromotionPopup> (PopupUINo.kPromotionPopup).SetData (dataList [0]);
								dataList.RemoveAt (0);
								IsShopFirstPopupOpen = true;
							}
						);
					}
				}
			}
			// Starts the chain; with nothing queued it does nothing.
			FirstOpenPopupSequence ();
		}

		private void FirstOpenPopupSequence()
		{
			if (_firstOpenPopupList.Count > 0) 
			{
				// The entry is removed only after its action returns, so it is still in the list
				// while the action runs.
				_firstOpenPopupList [0] ();
				_firstOpenPopupList.RemoveAt (0);
			}
		}

		public override void CloseView()
		{
			base.CloseView ();
		}

		//탭
		private void SetData()
		{
			//탭설정
			var newTab = ShopData.CATEGORY.FEATURED;
			// Example: after SetShopOpenTab(GOLD) the next opening shows GOLD and clears the
			// request, so the opening after that shows FEATURED.
			if(_openTab != ShopData.CATEGORY.NONE)
			{
				newTab = _openTab;
				_openTab = ShopData.CATEGORY.NONE;
			}

			ChangeTab(newTab);
		}

		public void ChangeTab(ShopData.CATEGORY tab)
		{
			_phase = tab;
			SetItemList ();
		}

		private void FeaturedTabClick()
		{
			_phase = ShopData.CATEGORY.FEATURED;
			SetItemList ();
		}
		private void DiaTabClick()
		{
			_phase = ShopData.CATEGORY.DIAMOND;
			SetItemList ();
		}

		private void SummonTabClick()
		{
			_phase = ShopData.CATEGORY.SUMMON;
			SetItemList ();
		}

		private void HonorTabClick()
		{
			_phase = ShopData.CATEGORY.HONOR;
			SetItemList ();
		}
		private void GoldTabClick()
		{
			_phase = ShopData.CATEGORY.GOLD;
			SetItemList ();
		}

		private void TicketTabClick()
		{
			_phase = ShopData.CATEGORY.TICKET;
			SetItemList ();
		}

		private void SetTabMenu()
		{
			var itr = _menuTabCheckMarkList.GetEnumerator ();
			while (itr.MoveNext ()) 
			{
				// If _phase has no entry in the map, every mark is hidden.
				itr.Current.Value.SetActive (itr.Current.Key == _phase);
			}
		}

		private void SetItemList ()
		{
			// Any other category, such as NONE, skips the list rebuild but still refreshes the
			// check marks.
			switch (_phase)
			{
			case ShopData.CATEGORY.FEATURED:
			case ShopData.CATEGORY.DIAMOND:	
			case ShopData.CATEGORY.SUMMON:
			case ShopData.CATEGORY.HONOR:
			case ShopData.CATEGORY.GOLD:	
			case ShopData.CATEGORY.TICKET:	SetShopGoodsItemList(); break;
			}

			SetTabMenu ();
		}

		private void SetShopGoodsItemList ()
		{
			// Drops the previous tab's rows so none are left over when the new tab has fewer
			// items.
			_goodsItemDynamicList.ClearValue();

			var data = _shopItemDataByCategoryDic[_phase];

			for(int i=0; i<data.Count; i++)
			{
				// Row i stores the item, which SetShopGoodsItem receives as param[0].
				_goodsItemDynamicList.SetValue(i, data[i]);
			}

			_goodsItemDynamicList.Initialize(0);

			// The scroll position and grid layout are reset after every change of rows.
			_goodsItemScrollView.ResetPosition ();
			_goodsItemListGrid.Reposition();
		}

		private void SetShopGoodsItem(int idx, object[] param)
		{
			ShopData.ShopItemData shopData = param [0] as ShopData.ShopItemData;

			// The as cast yields null for a value that is not a ShopItemData.
			_goodsItemListGrid.transform.GetChild(idx).GetComponent<ShopListItemGoodsType> ().SetData (shopData);
		}
	}
}
