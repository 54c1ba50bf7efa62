/*
 * Shows one random-shop item as a row with its icon, quantity, name, price and sold-out mark, and
 * runs its purchase. SetData must come first: on first use it caches the child widgets and wires
 * the buy button, then it stores the item and fills the row. BuyClick checks a running period
 * buff, the player's balance in the sale currency and the free character-inventory room. It then
 * opens a confirm popup that calls back by method name into OnYesClick or, for real-money sales
 * outside the editor, OnYesClickForIAP. Both routes end in OnShopItemBuyResponse, which hands the
 * result to ShopData, updates the shop manager's entry for this item and shows the sold-out
 * overlay.
 */
using UnityEngine;


namespace MELNERIO
{
    public class RandomShopItem : MonoBehaviour
    {
        /// <summary>
        /// Indexes into the list returned by UI.GetUIChildList. Numbering starts at 1, so entry 0
        /// of that list is never read, and the child order in the prefab must match these values.
        /// </summary>
        enum Parts
        {
            IconImage = 1,
            QtyLabel,
            NameLabel,
            PriceIcon,
            PriceLabel,
            SoldOutTrans,
            BuyButton,
        }

        /// <summary>
        /// Set once the widgets are cached and BuyClick is added, so later SetData calls don't add
        /// the click handler a second time.
        /// </summary>
        bool _isInitialize;
        UITexture _icon;
        UILabel _qty;
        UILabel _name;
        UISprite _priceIcon;
        UILabel _price;
        GameObject _soldOut;
        UIButton _buyBtn;

        /// <summary>
        /// Set by SetData and read by the price display and every purchase step.
        /// </summary>
        ShopData.ShopItemData _shopItemData;




        /// <summary>
        /// Caches each widget by its Parts index and adds BuyClick to the button's onClick. It is
        /// run lazily from SetData, not from a Unity message.
        /// </summary>
        void OnInitialize()
        {
            var objList = UI.GetUIChildList<GameObject>(gameObject);

            _icon = objList[(int)Parts.IconImage].GetComponent<UITexture>();
            _qty = objList[(int)Parts.QtyLabel].GetComponent<UILabel>();
            _name = objList[(int)Parts.NameLabel].GetComponent<UILabel>();
            _priceIcon = objList[(int)Parts.PriceIcon].GetComponent<UISprite>();
            _price = objList[(int)Parts.PriceLabel].GetComponent<UILabel>();
            _soldOut = objList[(int)Parts.SoldOutTrans];
            _buyBtn = objList[(int)Parts.BuyButton].GetComponent<UIButton>();

            EventDelegate.Add(_buyBtn.onClick, BuyClick);

            _isInitialize = true;
        }


        public void SetData(ShopData.ShopItemData itemData, bool isSoldOut)
        {
            if (!_isInitialize)
                OnInitialize();

            _shopItemData = itemData;

            _icon.RemoveSerializedInfo();
            _icon.mainTexture = Util.GetSpendItemTexture(_shopItemData.ItemImageName.ToString());
            // The tooltip is reset before the new description is set, so a reused row shows only
            // this item's text.
            _icon.GetComponent<Tooltip>().InitParam();
            _icon.GetComponent<Tooltip>().SetParam(_shopItemData.GetDesc);
            int qty = 0;


            //아이템 수량이 필요한 타입 체크
            switch (_shopItemData.ItemID)
            {
                // Currency and ticket items take their amount from CommonValue. For example, a
                // gold item with CommonValue 5000 gets a label of "x " followed by 5000 as
                // formatted by GetNumberStr.
                case ShopData.ITEM_ID.DIAMOND:
                case ShopData.ITEM_ID.HNP:
                case ShopData.ITEM_ID.GOLD:
                case ShopData.ITEM_ID.AP:
                case ShopData.ITEM_ID.FRIEND_DECK_USE_HNP:
                case ShopData.ITEM_ID.MASTER_ORB:
                case ShopData.ITEM_ID.EQUIP_DUNGEON_TICKET:
                case ShopData.ITEM_ID.ARENA_TICKET:
                case ShopData.ITEM_ID.INFINITY_DUNGEON_TICKET:
                case ShopData.ITEM_ID.DAILY_DUNGEON_TICKET:
                    qty = _shopItemData.CommonValue;
                    break;

                // Random draws, equipment, recipes, enchant items and characters take their count
                // from GaugeValue. Any ID not listed here shows x 1.
                case ShopData.ITEM_ID.RAND_CUBIC:
                case ShopData.ITEM_ID.RAND_EQUIP_BY_GRADE:
                case ShopData.ITEM_ID.RAND_EQUIPRECIPE:
                case ShopData.ITEM_ID.RAND_NON_EQUIP:
                case ShopData.ITEM_ID.RAND_EQUIP:
                case ShopData.ITEM_ID.RAND_CUBIC2:
                case ShopData.ITEM_ID.CUBIC_ENERGY:
                case ShopData.ITEM_ID.EQUIPMENT:
                case ShopData.ITEM_ID.EQUIP_RECIPE:
                case ShopData.ITEM_ID.ENCHANT_STONE:
                case ShopData.ITEM_ID.ENCHANT_SCROLL:
                case ShopData.ITEM_ID.APPOINTED_CHARACTER:
                    qty = _shopItemData.GaugeValue;
                    break;

                default:
                    qty = 1;
                    break;
            }

            _name.text = _shopItemData.GetName;   
            _qty.text = Util.StringFormat("x ", Util.GetNumberStr(qty));
            SetPrice();

            // The flag is applied on every call, so a reused row can be cleared of the overlay as
            // well as marked.
            _soldOut.SetActive(isSoldOut);
        }

        #region UI_Control

        /// <summary>
        /// Chooses the price icon sprite and text from the sale type. Dollar prices use plain
        /// ToString, while the other currencies go through GetNumberStr. A sale type not listed
        /// leaves the previous icon and text in place.
        /// </summary>
        void SetPrice()
        {
            switch (_shopItemData.SaleType)
            {
                case ShopData.SALE_TYPE.DOLLAR:
                    _priceIcon.spriteName = "dollar";
                    _price.text = _shopItemData.Price.ToString();
                    break;

                case ShopData.SALE_TYPE.DIAMOND:
                    _priceIcon.spriteName = "diamond_S";
                    _price.text = Util.GetNumberStr(_shopItemData.Price);
                    break;

                case ShopData.SALE_TYPE.HNP:
                    _priceIcon.spriteName = "medalBig";
                    _price.text = Util.GetNumberStr(_shopItemData.Price);
                    break;

                case ShopData.SALE_TYPE.GOLD:
                    _priceIcon.spriteName = "coin";
                    _price.text = Util.GetNumberStr(_shopItemData.Price);
                    break;

                case ShopData.SALE_TYPE.WON:
                    _priceIcon.spriteName = "Won";
                    _price.text = Util.GetNumberStr(_shopItemData.Price);
                    break;

                case ShopData.SALE_TYPE.RUPEE:
                    _priceIcon.spriteName = "Rupi";
                    _price.text = Util.GetNumberStr(_shopItemData.Price);
                    break;
            }
        }

        #endregion UI_Control

        #region Event

        // 아이템 구매 버튼
        void BuyClick()
        {
            // A resetting period item that is not a gift box can't be bought while the buff it
            // grants is still active.
            if (_shopItemData.IsPeriod && !_shopItemData.IsGiftBox
                                       && _shopItemData.GaugeType == ShopData.GAUGE_TYPE.RESET
                                       &&
                                       SelfInfo.Instance.IBManager.HasBuff(
                                           SelfInfo.Instance.IBManager.GetItemType(_shopItemData.ShopID)))
            {
                MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.PERIOD_ITEM_NOT_EXPIRED), "확인");
                return;
            }

            // Game currencies are checked against the player's balance. A short diamond or gold
            // balance offers a jump to that shop tab through OnMoveClick, while short HNP only
            // shows an error.
            switch (_shopItemData.SaleType)
            {
                //앱스토어 구매는 별도로 체크하지 않음. 가지고 있는 갯수 초과시 못사는 아이템의 경우 아이템 주지 않음.

                case ShopData.SALE_TYPE.DOLLAR:
                case ShopData.SALE_TYPE.WON:
                case ShopData.SALE_TYPE.RUPEE:
                    break;

                case ShopData.SALE_TYPE.DIAMOND:
                    if (SelfInfo.Instance.UserInfo.Diamond < _shopItemData.Price)
                    {
                        MessagePopup.YesNo(DGWMsg.ASK_BUY_DIAMOND, _Lang.Str(10), _Lang.Str(200), gameObject,
                            "OnMoveClick", MELNERIO.ShopData.CATEGORY.DIAMOND);
                        return;
                    }
                    break;

                case ShopData.SALE_TYPE.HNP:
                    if (SelfInfo.Instance.UserInfo.HNP < _shopItemData.Price)
                    {
                        MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_HNP), "확인");
                        return;
                    }
                    break;

                case ShopData.SALE_TYPE.GOLD:
                    if (SelfInfo.Instance.UserInfo.Gold < _shopItemData.Price)
                    {
                        MessagePopup.YesNo(DGWMsg.ASK_BUY_GOLD, _Lang.Str(10), _Lang.Str(200), gameObject,
                            "OnMoveClick", ShopData.CATEGORY.GOLD);
                        return;
                    }
                    break;
            }

            //2017-02-21. 생산소 체크 관련 로직 변경, 큐빅 구매의 경우 지불이 가능하더라도 가지고 있는 인벤보다 넘치면 구매 불가
            if (_shopItemData.ItemID == ShopData.ITEM_ID.RAND_CUBIC || _shopItemData.ItemID == ShopData.ITEM_ID.RAND_CUBIC2)
            {
                // For a package, the characters gained are the sum of GaugeValue over its
                // contained shop items; for example, three items of 10 give 30. This package check
                // is only made when the package sells for gold or HNP.
                if (_shopItemData.IsPackage)
                {
                    var InfoIDs = Singleton<ShopData>.Instance.GetPackageItem(_shopItemData.ShopID).ShopInfoID;
                    int cubicTemp = 0;

                    foreach (var id in InfoIDs)
                    {
                        var _itemdata = Singleton<ShopData>.Instance.GetShopItem(id);
                        cubicTemp = cubicTemp + _itemdata.GaugeValue;
                    }

                    if ((_shopItemData.SaleType == ShopData.SALE_TYPE.GOLD || _shopItemData.SaleType == ShopData.SALE_TYPE.HNP))
                    {
                        // The purchase is refused when current characters plus those gained would
                        // exceed the hero inventory size. Landing exactly on the limit is allowed.
                        if (SelfInfo.Instance.CharInven.Count + (cubicTemp/*획득캐릭터수*/) > SelfInfo.Instance.UserInfo.HeroInventoryCount)
                        {
                            MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.CHAR_INVENTORY_FULL), "확인");
                            return;
                        }
                    }
                }
                else
                {
                    // A single cubic item is checked the same way, whatever its sale type.
                    if (SelfInfo.Instance.CharInven.Count + _shopItemData.GaugeValue /*획득캐릭터수*/ >
                        SelfInfo.Instance.UserInfo.HeroInventoryCount)
                    {
                        MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.CHAR_INVENTORY_FULL), "확인");
                        return;
                    }
                }
            }

            // In the editor, real-money items skip the billing route and are bought through
            // OnYesClick like game-currency items.
            if (!Application.isEditor && (_shopItemData.SaleType == ShopData.SALE_TYPE.DOLLAR || _shopItemData.SaleType == ShopData.SALE_TYPE.WON || _shopItemData.SaleType == ShopData.SALE_TYPE.RUPEE))
            {
                ShopMessagePopup.YesNo(_shopItemData.GetName, _shopItemData.ShopID, null, null, null, gameObject, "OnYesClickForIAP", _shopItemData.SaleID);
                return;
            }

            // The started-checkout event is logged only on the direct, non-billing route.
            _shopItemData.LogEvent("fb_mobile_initiated_checkout");
            ShopMessagePopup.YesNo(_shopItemData.GetName, _shopItemData.ShopID, null, null, null, gameObject, "OnYesClick");
        }

        /// <summary>
        /// Reached by name from the not-enough-balance popups, with the category given there, and
        /// switches the shop view to the diamond or gold tab.
        /// </summary>
        void OnMoveClick(MELNERIO.ShopData.CATEGORY category)
        {
            var shopView = ContentsViewBase.GetView<ShopView>(ViewNo.kShopView);

            shopView.ChangeTab(category);
        }

        /// <summary>
        /// Sends the buy request directly, with an empty order ID, repeat purchase off and the shop
        /// type now open in the random shop view. The item goes along as the callback parameter.
        /// </summary>
        void OnYesClick()
        {
            var req = new HTTPRequest("shopitembuy");

            req.EncodeInt("ShopID", _shopItemData.ShopID);
            req.EncodeStr("OrderID", string.Empty);
            req.EncodeBool ("repeatPurchase", false);

			int shopType = (int)ContentsViewBase.GetView<RandomShopView>(ViewNo.kRandomShopView).OpenShopType;
			req.EncodeInt ("ShopType", shopType);

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnShopItemBuyResponse, _shopItemData);
        }

        /// <summary>
        /// A real-money item, sent here by name from BuyClick's popup: bought through the billing
        /// server as the shop's real-money items are, only once its order is paid.
        /// </summary>
        void OnYesClickForIAP(string saleID)
        {
            int shopType = (int)ContentsViewBase.GetView<RandomShopView>(ViewNo.kRandomShopView).OpenShopType;
            Singleton<ShopData>.Instance.Purchase(_shopItemData, saleID, shopType, OnShopItemBuyResponse);
        }

		/// <summary>
		/// Both purchase routes finish here. ShopData processes the response first, and only then
		/// is this row's local state updated.
		/// </summary>
		void OnShopItemBuyResponse(HTTPResponse res, params object[] param)
		{
            Singleton<ShopData>.Instance.OnShopItemBuyResponse(res, param);



            int shopType = (int)ContentsViewBase.GetView<RandomShopView>(ViewNo.kRandomShopView).OpenShopType;
            int shopID = _shopItemData.ShopID;

            // The entry keyed by this ShopID in the open shop type's list is set to false, and the
            // overlay is shown without a new SetData call.
            MonoSingleton<RandomShopManager>.Instance.GetRandomShopData(shopType).ShopItemDataList[shopID] = false;

            _soldOut.SetActive(true);
        }


        #endregion
    }  
}
