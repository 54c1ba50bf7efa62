using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A row of the shop (ShopView): one shop item's picture, name, what it gives and its price in
	/// its sale type's goods.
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
		}
	}
}
