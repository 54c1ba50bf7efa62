/*
 * Shows a time-limited exchange shop for one shop type, with its item list and a countdown to the
 * next list reset. OpenRandomShopView uses the list cached in RandomShopManager while it is still
 * current, and otherwise requests it from the server. Both the request response and OpenView store
 * or use that cached data, then fill the list and start the countdown coroutine. When the
 * countdown expires, the coroutine requests a fresh list. A paid reset path checks the player's
 * balance, asks the server for a new list, and rebuilds the view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameData;
using DG;

namespace MELNERIO
{
    public class RandomShopView : ContentsViewBase
    {
        private enum Parts
        {
            ItemListParent = 1, // 교환 리스트 트랜스폼            
            ResetTimeLabel,     // 다음 교환 리스트 초기화 시간 텍스트            
            ResetButton,        // 목록 리셋 버튼
        }
        private UILabel _resetTime;
        private UIButton _resetBtn;

        private Transform _itemListParent;
        private UIDynamicDragPanel _itemDynamicList; // 교환 리스트 관리
        private UIGrid _itemListGrid; // 교환 리스트 그리드

        /// <summary>
        /// Set by OpenRandomShopView and used as the key for the cached data, the requests and the
        /// title, so it must be set before any of them run.
        /// </summary>
        private RandomShopManager.TYPE _openShopType;
        public RandomShopView()
        {
        }

        public RandomShopManager.TYPE OpenShopType => _openShopType;

        /// <summary>
        /// Wires parts once. The panel calls SetRandomShopListItem for each row, and that callback
        /// reads rows from the child named "Grid".
        /// </summary>
        protected override void OnInitialize()
        {
            _resetTime = GetPart<UILabel>(Parts.ResetTimeLabel);
            _resetBtn = GetPart<UIButton>(Parts.ResetButton);
            EventDelegate.Add(_resetBtn.onClick, ListResetClick);

            _itemListParent = GetPart<Transform>(Parts.ItemListParent);
            _itemDynamicList = _itemListParent.GetComponent<UIDynamicDragPanel>();
            _itemDynamicList.SetFunc(SetRandomShopListItem, null);
            _itemListGrid = _itemListParent.FindChild("Grid").GetComponent<UIGrid>();
        }

        private void RandomShopInfoRequest()
        {
            HTTPRequest request = new HTTPRequest("timeSaleList");

            request.EncodeInt("ShopType", (int)_openShopType);

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, RandomShopInfoResponse);
        }

        /// <summary>
        /// Builds the cached list from the server reply. If an ID appears twice, the first entry's
        /// Sale flag is kept and later ones are skipped. ExpireTime is parsed and converted to UTC
        /// before being stored under the current shop type.
        /// </summary>
        private void RandomShopInfoResponse(HTTPResponse res, params object[] param)
        {
            RandomShopManager.RandomShopData randomShopData = new RandomShopManager.RandomShopData();

            Dictionary<int, bool> shopItemList = new Dictionary<int, bool>();
            HTTPResponse[] itemList = res.DecodeArr("ItemList");
            for(int i = 0; i < itemList.Length; i++)
            {
                if (!shopItemList.ContainsKey(itemList[i].DecodeInt("ID")))
                {
                    shopItemList.Add(itemList[i].DecodeInt("ID"), itemList[i].DecodeBool("Sale"));
                }
            }
            randomShopData.ShopItemDataList = shopItemList;
            randomShopData.ListResetTime = (DateTime.Parse(res.DecodeStr("ExpireTime"))).ToUniversalTime();

            MonoSingleton<RandomShopManager>.Instance.SetRandomShopData(_openShopType, randomShopData);

            OpenView();
        }

        /// <summary>
        /// Only ARENA has a title here; other types get an empty string.
        /// </summary>
        protected override string GetTitleName()
        {
            string title = string.Empty;
            switch(_openShopType)
            {
                case RandomShopManager.TYPE.ARENA:
                    title = _Lang.Str(7100);
                    break;
            }
            return title;
        }

        private void ViewSetting()
        {
            SetListItem();

            StartCoroutine(ResetTimer());
        }

        /// <summary>
        /// Re-arms itself on each pass so the label is redrawn. The list is treated as valid until
        /// one second after its stored reset time.
        /// </summary>
        private IEnumerator ResetTimer()
        {
            DateTime now = ServerTime.Now;
            DateTime resetTime = MonoSingleton<RandomShopManager>.Instance.GetRandomShopData(_openShopType).ListResetTime.AddMilliseconds(1000);

            if (now < resetTime)
            {
                TimeSpan timer = resetTime - now;
                SetEndTime(timer);

                // Milliseconds is only the sub-second part of the span, 0 to 999, so each wait is
                // under a second. For example, with 2h 3m 4.250s left it waits 0.25s, then
                // recomputes and redraws.
                yield return new WaitForSeconds(timer.Milliseconds * 0.001f);

                if (timer.TotalMilliseconds > 0)
                {
                    StartCoroutine(ResetTimer());
                }
            }
            else
            {
                _resetTime.text = string.Format(_Lang.Str(1000), "--", "--", "--");
                RandomShopInfoRequest();
            }
        }

        /// <summary>
        /// Picks one of three formats: a format that includes days when at least one whole day
        /// remains (for example, 1 day 2h gives days 1 and hours 2), an hours-minutes-seconds
        /// format while any time remains, and a fixed text otherwise.
        /// </summary>
        private void SetEndTime(TimeSpan timeSpan)
        {
            TimeSpan timer = timeSpan;

            if ((int)timer.TotalDays > 0)
            {
                _resetTime.text = string.Format(_Lang.Str(1208), (int)timer.TotalDays, timer.Hours, timer.Minutes, timer.Seconds);
            }
            else if (timer.TotalSeconds > 0)
            {
                _resetTime.text = string.Format(_Lang.Str(1000), timer.Hours, timer.Minutes, timer.Seconds);
            }
            else
            {
                _resetTime.text = _Lang.Str(5021);
            }
        }

        /// <summary>
        /// A cached list that is not past its reset time plus one second opens straight away.
        /// Missing or stale data goes through the server request, whose response opens the view.
        /// </summary>
        public void OpenRandomShopView(RandomShopManager.TYPE type)
        {
            _openShopType = type;

            if (MonoSingleton<RandomShopManager>.Instance.GetRandomShopData(_openShopType) != null)
            {
                DateTime now = ServerTime.Now;
                DateTime resetTime = MonoSingleton<RandomShopManager>.Instance.GetRandomShopData(_openShopType).ListResetTime.AddMilliseconds(1000);

                if (now < resetTime)
                {
                    OpenView();
                    return;
                }
            }
            RandomShopInfoRequest();
        }

        /// <summary>
        /// Rows are indexed in the dictionary's enumeration order. Each row carries the shop item
        /// data and the Sale flag, in that order, which SetRandomShopListItem reads as param[0] and
        /// param[1].
        /// </summary>
        private void SetListItem()
        {
            _itemDynamicList.ClearValue();

            Dictionary<int, bool> list = MonoSingleton<RandomShopManager>.Instance.GetRandomShopData(_openShopType).ShopItemDataList;
            int idx = 0;
            foreach (var item in list)
            {
                ShopData.ShopItemData shopItemData = Singleton<ShopData>.Instance.GetShopItem(item.Key);
                _itemDynamicList.SetValue(idx++, shopItemData, item.Value);
            }

            _itemDynamicList.Initialize(0f);
            _itemListGrid.Reposition();
        }

        private void SetRandomShopListItem(int idx, object[] param)
        {
            ShopData.ShopItemData data = param[0] as ShopData.ShopItemData;
            // A Sale value of true means the item is still available, so it is inverted to get the
            // sold state.
            bool isSold = !(bool)param[1];
            // Assumes the grid already holds a child at this index for the panel to fill.
            RandomShopItem item = _itemListGrid.transform.GetChild(idx).GetComponent<RandomShopItem>();
            item.SetData(data, isSold);
        }

        /// <summary>
        /// Only the icon is chosen here. Cost types other than the three listed leave the icon name
        /// empty. The popup later invokes OnListReset or OnCancelClick on this GameObject by method
        /// name.
        /// </summary>
        private void ListResetClick()
        {
            BaseData.TimeSaleShop timeSaleData = Singleton<BaseData>.Instance.GetTimeSaleShopData(_openShopType);
            string iconName = string.Empty;
            switch (timeSaleData.InstantResetCostType)
            {
                case ShopData.SALE_TYPE.DIAMOND:
                    iconName = "diamond";
                    break;
                case ShopData.SALE_TYPE.HNP:
                    iconName = "medal";
                    break;
                case ShopData.SALE_TYPE.GOLD:
                    iconName = "gold";
                    break;
                default:
                    break;
            }

            string desc = _Lang.Str(7102);

            MessagePopup.IconAndAmountYesNoPopup(desc, iconName, false, timeSaleData.InstantResetCostValue, _Lang.Str(55), _Lang.Str(54),
                gameObject, "OnListReset", null, null, "OnCancelClick", null);
        }

        /// <summary>
        /// Runs from the confirmation popup. Diamond and gold shortfalls offer a trip to the
        /// matching shop tab, and an HNP shortfall shows an error. Any cost type not listed skips
        /// the balance check and sends the reset.
        /// </summary>
        private void OnListReset()
        {
            BaseData.TimeSaleShop timeSaleData = Singleton<BaseData>.Instance.GetTimeSaleShopData(_openShopType);
            switch (timeSaleData.InstantResetCostType)
            {
                case ShopData.SALE_TYPE.DIAMOND:
                    if (SelfInfo.Instance.UserInfo.Diamond < timeSaleData.InstantResetCostValue)
                    {
                        MessagePopup.YesNo(DGWMsg.ASK_BUY_DIAMOND, _Lang.Str(10),  _Lang.Str(200), // 다이아몬드가 부족합니다. 상점으로 이동하시겠습니까?, 상점, 닫기
                            gameObject, "MoveToShop", ShopData.CATEGORY.DIAMOND, null, "OnCancelClick", null);
                        return;
                    }
                    break;
                case ShopData.SALE_TYPE.HNP:
                    if (SelfInfo.Instance.UserInfo.HNP < timeSaleData.InstantResetCostValue)
                    {
                        MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_HNP), "확인", null, "OnOKClicked", null);
                        return;
                    }
                    break;
                case ShopData.SALE_TYPE.GOLD:
                    if (SelfInfo.Instance.UserInfo.Gold < timeSaleData.InstantResetCostValue)
                    {
                        MessagePopup.YesNo(DGWMsg.ASK_BUY_GOLD, _Lang.Str(10), _Lang.Str(200), // 골드가 부족합니다. 상점으로 이동하시겠습니까?, 상점, 닫기
                            gameObject, "MoveToShop", ShopData.CATEGORY.GOLD, null, "OnCancelClick", null);
                        return;
                    }
                    break;
            }

            HTTPRequest request = new HTTPRequest("resetTimeSale");

            request.EncodeInt("ShopType", (int)_openShopType);

            // The shop type is passed along so ResetResponse receives it as param[0].
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, ResetResponse, _openShopType);

        }

        private void ResetResponse(HTTPResponse res, params object[] param)
        {
            // Uses the type captured when the request was sent, while the new data below is stored
            // under the current _openShopType.
            SelfInfo.Instance.ResetRandomShopGoodsList((RandomShopManager.TYPE)param[0]);

            RandomShopManager.RandomShopData randomShopData = new RandomShopManager.RandomShopData();

            Dictionary<int, bool> shopItemList = new Dictionary<int, bool>();
            HTTPResponse[] itemList = res.DecodeArr("ItemList");
            for (int i = 0; i < itemList.Length; i++)
            {
                if (!shopItemList.ContainsKey(itemList[i].DecodeInt("ID")))
                {
                    shopItemList.Add(itemList[i].DecodeInt("ID"), itemList[i].DecodeBool("Sale"));
                }
            }
            randomShopData.ShopItemDataList = shopItemList;
            randomShopData.ListResetTime = (DateTime.Parse(res.DecodeStr("ExpireTime"))).ToUniversalTime();

            MonoSingleton<RandomShopManager>.Instance.SetRandomShopData(_openShopType, randomShopData);

            // Stops the running countdown before ViewSetting starts a new one, so two timers never
            // update the label at once.
            StopAllCoroutines();

            ViewSetting();
        }

        /// <summary>
        /// Called through the popup by its method name, with the category given as the popup
        /// argument.
        /// </summary>
        void MoveToShop(ShopData.CATEGORY category)
        {
            GetView<ShopView>(ViewNo.kShopView).OpenView();
            GetView<ShopView>(ViewNo.kShopView).ChangeTab(category);
        }



        public override void OpenView()
        {
            base.OpenView();

            // Stopping first keeps a reopen from stacking a second countdown coroutine.
            StopAllCoroutines();
            ViewSetting();
        }

        public override void CloseView()
        {
            // Stops the countdown so an expiry cannot trigger a list request while the view is
            // closed.
            StopAllCoroutines();

            base.CloseView();
        }

    }
}
