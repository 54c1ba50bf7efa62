/*
 * Mailbox screen with three tabs: gifts, special gifts and news. OpenView only sends a view-change
 * request, and the screen is built when the response arrives: the base view opens, all three drag
 * lists are filled from SelfInfo gift data and PopUpNewsData, a starting tab is chosen, and the
 * new-item icons are set. The tabs share the _phase field, which ChangePhase reads to toggle check
 * marks, list roots and the receive-all button. Receive-all sends every key of the gift dictionary
 * in one request. Its response adds up currency and ticket deltas per item type, removes each gift
 * from the lists and data, and shows a summary popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System.Collections;

namespace MELNERIO
{
	public class MailBoxView : ContentsViewBase
	{
		/// <summary>
		/// Keys passed to GetPart. Numbering starts at 1 and each later member is one more, so
		/// inserting or reordering members changes the value every later part is looked up by.
		/// </summary>
		private enum Parts
		{
			GiftTabButton = 1,
			SpecialGiftTabButton,
            NewsTabButton,
			GiftTabCheckMark,
			SpecialGiftTabCheckMark,
            NewsTabCheckMark,
			GiftNewIcon,
            SpecialGiftNewIcon,
			NewsNewIcon,
			GiftListParent,
			SpecialGiftListParent,
			NewsListParent,
			ReceiveAllButton
		}
		
		private UIButton 	_giftTabBtn;
		private UIButton 	_specialGiftTabBtn;
        private UIButton    _newsTabBtn;
		
		private GameObject 	_giftTabCheck;
		private GameObject 	_specialGiftTabCheck;
        private GameObject  _newsTabCheck;
		
		private GameObject 	_giftNewIcon;
        private GameObject  _specialGiftNewIcon;
		private GameObject 	_newsNewIcon;
		
		private Transform 	_giftListParent;
		private Transform 	_specialGiftListParent;
        private Transform   _newsListParent;

		private UIButton 	_receiveAllBtn;
        
		private UIGrid		_giftListGrid;
		private UIGrid		_specialGiftListGrid;
		private UIGrid	    _newsListGrid;
        
		private UIDynamicDragPanel _giftDynamicList;
		private UIDynamicDragPanel _specialGiftDynamicList;
		private UIDynamicDragPanel _newsDynamicList;
		
		/// <summary>
		/// Selected tab. CheckPhase sets it when the view opens and the tab handlers set it on
		/// click. ChangePhase reads it.
		/// </summary>
		private PHASE		_phase;
		
		private enum PHASE
		{
			GIFT,
            SPECIAL_GIFT,
			NEWS
		}
		
		/// <summary>
		/// Check mark and list root for each tab, keyed by PHASE so that ChangePhase can toggle all
		/// of them in one loop. Both are filled in OnInitialize, so a new phase needs an entry in
		/// each.
		/// </summary>
		private Dictionary<PHASE, GameObject>	_tabCheckMarkList;
		private Dictionary<PHASE, GameObject>	_phaseParentList;
		
		/// <summary>
		/// Each list parent must have a child named "Grid" holding a UIGrid and must carry a
		/// UIDynamicDragPanel itself. Otherwise the lookup yields null and the chained call after
		/// it throws.
		/// </summary>
		protected override void OnInitialize()
		{
			_giftTabBtn = GetPart<UIButton>(Parts.GiftTabButton);
			EventDelegate.Add(_giftTabBtn.onClick, GiftTabClick);
			
			
			_specialGiftTabBtn = GetPart<UIButton>(Parts.SpecialGiftTabButton);
			EventDelegate.Add(_specialGiftTabBtn.onClick, SpecialGiftTabClick);
			
			_newsTabBtn = GetPart<UIButton>(Parts.NewsTabButton);
			EventDelegate.Add(_newsTabBtn.onClick, NewsTabClick);
			
			_giftTabCheck = GetPart<GameObject>(Parts.GiftTabCheckMark);
			_specialGiftTabCheck = GetPart<GameObject>(Parts.SpecialGiftTabCheckMark);
			_newsTabCheck = GetPart<GameObject>(Parts.NewsTabCheckMark);
			
			
			_giftNewIcon = GetPart<GameObject>(Parts.GiftNewIcon);
            _specialGiftNewIcon = GetPart<GameObject>(Parts.SpecialGiftNewIcon);
			_newsNewIcon = GetPart<GameObject>(Parts.NewsNewIcon);
			
			
			_giftListParent = GetPart<Transform>(Parts.GiftListParent);
			_giftListGrid = _giftListParent.FindChild("Grid").GetComponent<UIGrid>();
			_giftDynamicList = _giftListParent.GetComponent<UIDynamicDragPanel>();
			// SetGiftItem reads param[0] as the key and param[1] as the Gift, which matches the
			// order of the arguments given to SetValue in SetGiftItemList.
			_giftDynamicList.SetFunc(SetGiftItem);
			
			_specialGiftListParent = GetPart<Transform>(Parts.SpecialGiftListParent);
			_specialGiftListGrid = _specialGiftListParent.FindChild("Grid").GetComponent<UIGrid>();
			_specialGiftDynamicList = _specialGiftListParent.GetComponent<UIDynamicDragPanel>();
			_specialGiftDynamicList.SetFunc(SetSpecialGiftItem);
			
			_newsListParent = GetPart<Transform>(Parts.NewsListParent);
			_newsListGrid = _newsListParent.FindChild("Grid").GetComponent<UIGrid>();
			_newsDynamicList = _newsListParent.GetComponent<UIDynamicDragPanel>();
			_newsDynamicList.SetFunc(SetNewsItem);
			
			
			_tabCheckMarkList = new Dictionary<PHASE, GameObject>();
			_tabCheckMarkList.Add(PHASE.GIFT, _giftTabCheck);
			_tabCheckMarkList.Add(PHASE.SPECIAL_GIFT, _specialGiftTabCheck);
			_tabCheckMarkList.Add(PHASE.NEWS, _newsTabCheck);

			_phaseParentList = new Dictionary<PHASE, GameObject>();
			_phaseParentList.Add(PHASE.GIFT, _giftListParent.gameObject);
			_phaseParentList.Add(PHASE.SPECIAL_GIFT, _specialGiftListParent.gameObject);
			_phaseParentList.Add(PHASE.NEWS, _newsListParent.gameObject);

			_receiveAllBtn = GetPart<UIButton>(Parts.ReceiveAllButton);
			EventDelegate.Add(_receiveAllBtn.onClick, ReceiveAllBtnClick);
		}

		/// <summary>
		/// base.OpenView is not called here. The view only opens in OnSceneSwitchResponse, after
		/// the server answers.
		/// </summary>
		public override void OpenView()
		{
			MonoSingleton<NetHandler>.Instance.SendViewChangeMessage(OnSceneSwitchResponse, REQUEST_KEY.NEWS);	// 우편보관함 메세지 호출
		}

		public override void CloseView()
		{
			base.CloseView();

			Util.UpdateMainBar(0);
		}

		/// <summary>
		/// The response is not read, and the lists are built from client-side data. The lists are
		/// filled before the tab click so that ChangePhase reveals a populated list. SetNewIcon
		/// runs last, after the chosen tab's handler has cleared its new flag, so that tab's icon
		/// ends up hidden.
		/// </summary>
		public void OnSceneSwitchResponse(HTTPResponse res)
		{
			base.OpenView();
			
			SetGiftItemList();
			SetSpecialGiftItemList();
			SetNewsItemList();

			CheckPhase();
			
			switch(_phase)
			{
				case PHASE.GIFT:
					GiftTabClick();
					break;
				case PHASE.SPECIAL_GIFT:
					SpecialGiftTabClick();
					break;
				case PHASE.NEWS:
					NewsTabClick();
					break;
			}
			
			SetNewIcon();
		}
		
		/// <summary>
		/// The new flag is cleared before switching. This is why SetNewIcon, when it runs after
		/// this, hides the gift tab's icon.
		/// </summary>
		private void GiftTabClick()
		{
			if(SelfInfo.Instance.Gifts.HasGiftNew)
			{
				SelfInfo.Instance.Gifts.HasGiftNew = false;
			}

			_phase = PHASE.GIFT;
			
			ChangePhase();
		}
		
		private void SpecialGiftTabClick()
		{
			if(SelfInfo.Instance.Gifts.HasSpecialGiftNew)
			{
				SelfInfo.Instance.Gifts.HasSpecialGiftNew = false;
			}

			_phase = PHASE.SPECIAL_GIFT;
			
			ChangePhase();
		}

		/// <summary>
		/// No flag is cleared here. The news icon follows PopUpNewsData.hasNewList instead.
		/// </summary>
		private void NewsTabClick()
		{
			_phase = PHASE.NEWS;
			
			ChangePhase();
		}
		
		private void ReceiveAllBtnClick()
		{
			// The count covers the whole gift dictionary without the ShopID and expiry filters
			// used for display. If it is empty, a message is shown and no request is sent.
			if(SelfInfo.Instance.Gifts.GetGiftDic().Count <= 0) 
			{
				MessagePopup.OK(_Lang.Str(1802), "확인", null, "OnOKClicked", null);
				
				return;
			}

			HTTPRequest request = new HTTPRequest("giftreceiveall");
			// The keys come only from GetGiftDic, so special gifts are never part of a receive-all
			// request.
			List<UInt64> gsnList = new List<UInt64>(SelfInfo.Instance.Gifts.GetGiftDic().Keys);
			request.EncodeList("GSNs", gsnList);
			
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, OnAllGiftsReceiveResponse);
		}
		
		/// <summary>
		/// SelfInfo is updated from the response first. Each decoded entry is one received gift
		/// with its ShopID, its GSN and a delta field whose name depends on the item type. HNP and
		/// FRIEND_DECK_USE_HNP both go into hnpCount and are reported as HNP. Item types not listed
		/// are not counted, but their gift is still removed. Example: two gold gifts with DeltaGold
		/// 100 and 50 give goldCount 150.
		/// </summary>
		private void OnAllGiftsReceiveResponse(HTTPResponse res, params object[] param)
		{
			SelfInfo.Instance.UpdateForReceiveGiftAll(res);
			
			Dictionary<ShopData.ITEM_ID, int> receivedItemCountDic = new Dictionary<ShopData.ITEM_ID, int>();
			
			HTTPResponse[] resAll = res.DecodeArr();
			
			int goldCount = 0;
			int diaCount = 0;
			int hnpCount = 0;
			int apCount = 0;
			int masterCount = 0;
			int arenaTicketCount = 0;
			int equipTicketCount = 0;
			int dailyTicketCount = 0;
			int infinityTicketCount = 0;
			for(int i = 0; i < resAll.Length; i++)
			{
				int shopId = resAll[i].DecodeInt("ShopID");
				ShopData.ShopItemData shopItemData = Singleton<ShopData>.Instance.GetShopItem(shopId);
				
				switch(shopItemData.ItemID) 
				{
					case ShopData.ITEM_ID.DIAMOND:
						diaCount += resAll[i].DecodeInt("DeltaDiamond");
						break;
		            case ShopData.ITEM_ID.HNP:
                    case ShopData.ITEM_ID.FRIEND_DECK_USE_HNP:
						hnpCount += resAll[i].DecodeInt("DeltaHNP");
						break;
			        case ShopData.ITEM_ID.GOLD:
						goldCount += resAll[i].DecodeInt("DeltaGold");
						break;
					case ShopData.ITEM_ID.AP:
						apCount += resAll[i].DecodeInt("AddedAP");
						break;
					case ShopData.ITEM_ID.MASTER_ORB:
						masterCount += resAll[i].DecodeInt("MasterOrb");
						break;
					case ShopData.ITEM_ID.ARENA_TICKET:
						arenaTicketCount += resAll[i].DecodeInt("ArenaTicket");
						break;
					case ShopData.ITEM_ID.EQUIP_DUNGEON_TICKET:
						equipTicketCount += resAll[i].DecodeInt("EquipTicket");
						break;
					case ShopData.ITEM_ID.DAILY_DUNGEON_TICKET:
						dailyTicketCount += resAll[i].DecodeInt("DailyTicket");
						break;
					case ShopData.ITEM_ID.INFINITY_DUNGEON_TICKET:
						infinityTicketCount += resAll[i].DecodeInt("InfinityTicket");
						break;
				}
				
				ulong gsn = resAll[i].DecodeUInt64("GSN");
				
				OnRemoveGift(gsn);
			}
			
			// Only positive totals go into the popup data, so a type with no gift or a zero sum is
			// left out. Each key is added at most once, so Add cannot hit a duplicate.
			if(goldCount > 0)
			{
				receivedItemCountDic.Add(ShopData.ITEM_ID.GOLD, goldCount);
			}
			if(diaCount > 0)
			{
				receivedItemCountDic.Add(ShopData.ITEM_ID.DIAMOND, diaCount);
			}
			if(hnpCount > 0)
			{
				receivedItemCountDic.Add(ShopData.ITEM_ID.HNP, hnpCount);
			}
			if(apCount > 0)
			{
				receivedItemCountDic.Add(ShopData.ITEM_ID.AP, apCount);
			}
			if(masterCount > 0)
			{
				receivedItemCountDic.Add(ShopData.ITEM_ID.MASTER_ORB, masterCount);
			}
			if(arenaTicketCount > 0)
			{
				receivedItemCountDic.Add(ShopData.ITEM_ID.ARENA_TICKET, arenaTicketCount);
			}
			if(equipTicketCount > 0)
			{
				receivedItemCountDic.Add(ShopData.ITEM_ID.EQUIP_DUNGEON_TICKET, equipTicketCount);
			}
			if(dailyTicketCount > 0)
			{
				receivedItemCountDic.Add(ShopData.ITEM_ID.DAILY_DUNGEON_TICKET, dailyTicketCount);
			}
			if(infinityTicketCount > 0)
			{
				receivedItemCountDic.Add(ShopData.ITEM_ID.INFINITY_DUNGEON_TICKET, infinityTicketCount);
			}
			
			ItemReceivePopup poup = PopupBase.GetPopup<ItemReceivePopup>(PopupUINo.kItemReceivePopup);
			poup.OpenDefaultPopup();
			poup.SetData(receivedItemCountDic);
			
			// Shared UI is refreshed so that it shows the currencies changed by
			// UpdateForReceiveGiftAll.
			MonoSingleton<FixedUI>.Instance.UpdateUIData();
		}
		
		/// <summary>
		/// Membership is tested before RemoveGift deletes the record, so IsGift and IsSpecialGift
		/// run while the gsn is still in the data. A gsn is removed from every list that reports
		/// it.
		/// </summary>
		public void OnRemoveGift(UInt64 gsn)
		{
			if(SelfInfo.Instance.Gifts.IsGift(gsn))
			{
				_giftDynamicList.RemoveObject(-2, "0", gsn);
				_giftDynamicList.Refresh(-2f);
			}
			
			if(SelfInfo.Instance.Gifts.IsSpecialGift(gsn))
			{
				_specialGiftDynamicList.RemoveObject(-2, "0", gsn);
				_specialGiftDynamicList.Refresh(-2f);
			}
			
			SelfInfo.Instance.Gifts.RemoveGift(gsn);
		}
		
		/// <summary>
		/// Later checks override earlier ones, which gives this priority: new special gift, then
		/// new gift, then new news, then the gift tab by default. Example: with new news and a new
		/// gift but no new special gift, the result is GIFT.
		/// </summary>
		private void CheckPhase()
		{
			_phase = PHASE.GIFT;
			
			if(MonoSingleton<PopUpNewsData>.Instance.hasNewList()){
				_phase = PHASE.NEWS;
			}
			
			if(SelfInfo.Instance.Gifts.HasGiftNew)
			{
				_phase = PHASE.GIFT;
			}
			
			if(SelfInfo.Instance.Gifts.HasSpecialGiftNew)
			{
                _phase = PHASE.SPECIAL_GIFT;
			}
		}
		
		/// <summary>
		/// Exactly the selected tab's check mark and list root stay active. Receive-all is shown
		/// only on the gift tab, which matches its use of the gift dictionary alone.
		/// </summary>
		private void ChangePhase()
		{
			foreach(KeyValuePair<PHASE, GameObject> item in _tabCheckMarkList)
			{
				item.Value.SetActive(item.Key == _phase);
			}
			
			foreach(KeyValuePair<PHASE, GameObject> item in _phaseParentList)
			{
				item.Value.SetActive(item.Key == _phase);
			}
			
			_receiveAllBtn.gameObject.SetActive(_phase == PHASE.GIFT);
		}
		
		public void SetNewIcon()
		{
			_giftNewIcon.SetActive(SelfInfo.Instance.Gifts.HasGiftNew);
            _specialGiftNewIcon.SetActive(SelfInfo.Instance.Gifts.HasSpecialGiftNew);

			_newsNewIcon.SetActive(MonoSingleton<PopUpNewsData>.Instance.hasNewList());
		}
		
		/// <summary>
		/// Entries with ShopID 0 or an ExpireTime before server time are skipped, and idx only
		/// advances for kept entries. Example: three gifts where the second has expired give
		/// indices 0 and 1. The panel is then initialized, sorted and repositioned.
		/// </summary>
		private void SetGiftItemList()
		{
			int idx = 0;
			DateTime now = ServerTime.Now;
			
			_giftDynamicList.ClearValue();
			
			for(IDictionaryEnumerator curEnum = SelfInfo.Instance.Gifts.GetGiftDic().GetEnumerator(); curEnum.MoveNext();)
			{
				UInt64 key = (UInt64)curEnum.Key;
				Gift item = curEnum.Value as Gift;
				
				if(item.ShopID == 0)		continue;					// 삭제된 id
				if(item.ExpireTime < now)	continue;					// 받기 기간 만료
				
				_giftDynamicList.SetValue(idx++, key, item, key);
			}
			
			_giftDynamicList.Initialize();
			_giftDynamicList.Sort(0.0f, -2);
			
			_giftListGrid.Reposition();
		}
		
		/// <summary>
		/// idx is used as a child index of the grid, so the grid must have at least idx + 1
		/// children carrying MailGiftItem.
		/// </summary>
		private void SetGiftItem(int idx, object[] param)
		{
			UInt64 id = (UInt64)param[0];
			Gift item = param[1] as Gift;
			_giftListGrid.transform.GetChild(idx).GetComponent<MailGiftItem>().SetData(id, item);
		}
		
		/// <summary>
		/// Same steps as SetGiftItemList, applied to the special gift dictionary and panel.
		/// </summary>
		private void SetSpecialGiftItemList()
		{
			int idx = 0;
			DateTime now = ServerTime.Now;
			
			_specialGiftDynamicList.ClearValue();
			
			for(IDictionaryEnumerator curEnum = SelfInfo.Instance.Gifts.GetSpecialGiftDic().GetEnumerator(); curEnum.MoveNext();)
			{
				UInt64 key = (UInt64)curEnum.Key;
				Gift item = curEnum.Value as Gift;
				
				if(item.ShopID == 0)		continue;					// 삭제된 id
				if(item.ExpireTime < now)	continue;					// 받기 기간 만료
				
				_specialGiftDynamicList.SetValue(idx++, key, item, key);
			}
			
			_specialGiftDynamicList.Initialize();
			_specialGiftDynamicList.Sort(0.0f, -2);
			
			_specialGiftListGrid.Reposition();
		}
		
		private void SetSpecialGiftItem(int idx, object[] param)
		{
			UInt64 id = (UInt64)param[0];
			Gift item = param[1] as Gift;
			_specialGiftListGrid.transform.GetChild(idx).GetComponent<MailGiftItem>().SetData(id, item);
		}
		
		/// <summary>
		/// Every news item is marked shown before the list is built. No Sort is called, so rows
		/// keep the order from GetSortedNewsList. Convert.ToDateTime parses showTime and endTime on
		/// every pass and throws FormatException on text it cannot parse.
		/// </summary>
		private void SetNewsItemList()
		{
			MonoSingleton<PopUpNewsData>.Instance.SetAllItemShown();
			
			_newsDynamicList.ClearValue();
			
			int idx = 0;
			
			List<PopUpNewsData.SingleNews> list = MonoSingleton<PopUpNewsData>.Instance.GetSortedNewsList();
			for(IEnumerator curEnum = list.GetEnumerator(); curEnum.MoveNext();)
			{
				PopUpNewsData.SingleNews item = curEnum.Current as PopUpNewsData.SingleNews;
				
				if(System.Convert.ToDateTime(item.showTime) <= ServerTime.Now && ServerTime.Now <= System.Convert.ToDateTime(item.endTime)){		// 시작 날짜 ~ 만료 날짜 사이에 있는 것들만
					_newsDynamicList.SetValue(idx++, item);
				}
			}
			
			_newsDynamicList.Initialize();

			_newsListGrid.Reposition();
		}
		
		/// <summary>
		/// Only param[0] is read, because SetNewsItemList passes just the news item to SetValue.
		/// </summary>
		private void SetNewsItem(int idx, object[] param)
		{
			PopUpNewsData.SingleNews item = param[0] as PopUpNewsData.SingleNews;
			_newsListGrid.transform.GetChild(idx).GetComponent<NewsSingleData>().SetData(item);
		}
	}
}
