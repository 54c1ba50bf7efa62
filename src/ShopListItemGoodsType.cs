using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A row of the shop (ShopView): one shop item's picture, name, what it gives and its price in
	/// its sale type's goods, and its buy button. Goods are checked here and paid through
	/// shopitembuy; a real-money item goes to the billing server first, and only a paid order is
	/// sent on.
	/// </summary>
	public class ShopListItemGoodsType : MonoBehaviour
	{
		private enum PART
		{
			NAME = 1,
			IMAGE = 2,
			VALUE = 3,
			PRICE_ICON = 4,
			PRICE = 5,
			BUY = 6,
		}

		private ShopData.ShopItemData _shopItemData;

		public void SetData(ShopData.ShopItemData shopItemData)
		{
			_shopItemData = shopItemData;
			var parts = UI.GetUIChildList<GameObject>(gameObject);
			UI.GetAs<UILabel>(parts[(int)PART.NAME]).text = shopItemData.GetName;
			UI.GetAs<UITexture>(parts[(int)PART.IMAGE]).mainTexture = Util.GetSpendItemTexture(shopItemData.ImageName);
			UI.GetAs<UILabel>(parts[(int)PART.VALUE]).text = Util.GetShopDataValueStr(shopItemData);
			UI.GetAs<UISprite>(parts[(int)PART.PRICE_ICON]).spriteName = shopItemData.SaleType.ToString().ToLower();
			UI.GetAs<UILabel>(parts[(int)PART.PRICE]).text = Util.GetPriceStringFromValue(shopItemData.Price);
			EventDelegate.Set(UI.GetAs<UIButton>(parts[(int)PART.BUY]).onClick, BuyClick);
		}

		private void BuyClick()
		{
			ShopData.SALE_TYPE saleType = _shopItemData.SaleType;
			if (saleType == ShopData.SALE_TYPE.DOLLAR || saleType == ShopData.SALE_TYPE.WON || saleType == ShopData.SALE_TYPE.RUPEE)
			{
				ShopMessagePopup.YesNo(_shopItemData.GetName, _shopItemData.ShopID, null, null, null, gameObject, "OnYesClickForIAP", _shopItemData.SaleID);
				return;
			}
			// Short of diamonds or gold, the player is offered that goods' tab; honour points
			// have no tab to buy them in.
			if (!SelfInfo.Instance.CanAfford(saleType, _shopItemData.Price))
			{
				if (saleType == ShopData.SALE_TYPE.HNP)
				{
					MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_HNP), "확인");
					return;
				}
				bool isGold = saleType == ShopData.SALE_TYPE.GOLD;
				MessagePopup.YesNo(isGold ? DGWMsg.ASK_BUY_GOLD : DGWMsg.ASK_BUY_DIAMOND, _Lang.Str(10), _Lang.Str(200), gameObject,
					"OnMoveClick", isGold ? ShopData.CATEGORY.GOLD : ShopData.CATEGORY.DIAMOND);
				return;
			}
			_shopItemData.LogEvent("fb_mobile_initiated_checkout");
			ShopMessagePopup.YesNo(_shopItemData.GetName, _shopItemData.ShopID, null, null, null, gameObject, "OnYesClick");
		}

		private void OnMoveClick(ShopData.CATEGORY category)
		{
			ContentsViewBase.GetView<ShopView>(ViewNo.kShopView).ChangeTab(category);
		}

		private void OnYesClick()
		{
			Singleton<ShopData>.Instance.SendBuy(_shopItemData, string.Empty, (int)ShopData.ShopItemData.TYPE.SHOP_NORMAL, OnShopItemBuyResponse);
		}

		private void OnYesClickForIAP(string saleID)
		{
			Singleton<ShopData>.Instance.Purchase(_shopItemData, saleID, (int)ShopData.ShopItemData.TYPE.SHOP_NORMAL, OnShopItemBuyResponse);
		}

		private void OnShopItemBuyResponse(HTTPResponse res, params object[] param)
		{
			Singleton<ShopData>.Instance.OnShopItemBuyResponse(res, param);
		}
	}
}
