using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A row of the mailbox (MailBoxView): one gift's item, sender and message, the time left to
	/// take it, and its receive button, which takes this gift alone (giftreceive).
	/// </summary>
	public class MailGiftItem : MonoBehaviour
	{
		private enum PART
		{
			ICON = 1,
			NAME = 2,
			MESSAGE = 3,
			EXPIRE = 4,
			RECEIVE = 5,
		}

		private ulong _gsn;
		private ShopData.ShopItemData _shopItemData;

		public void SetData(ulong gsn, Gift gift)
		{
			_gsn = gsn;
			_shopItemData = Singleton<ShopData>.Instance.GetShopItem(gift.ShopID);
			Dictionary<int, GameObject> parts = UI.GetUIChildList<GameObject>(gameObject);
			UI.GetAs<UITexture>(parts[(int)PART.ICON]).mainTexture = Util.GetSpendItemTexture(_shopItemData.ItemImageName);
			UI.GetAs<UILabel>(parts[(int)PART.NAME]).text = Util.StringFormat(_shopItemData.GetName, " x ", Util.GetShopDataValueStr(_shopItemData));
			UI.GetAs<UILabel>(parts[(int)PART.MESSAGE]).text = Util.StringFormat(gift.SenderNick, ": ", gift.Message);
			UI.GetAs<UILabel>(parts[(int)PART.EXPIRE]).text = string.Format(DGWMsg.GIFT_TIME_LEFT, Util.GetTimeString((gift.ExpireTime - ServerTime.Now).Ticks, false, 2));
			EventDelegate.Set(UI.GetAs<UIButton>(parts[(int)PART.RECEIVE]).onClick, ReceiveClick);
		}

		private void ReceiveClick()
		{
			HTTPRequest request = new HTTPRequest("giftreceive");
			request.EncodeUInt64("GSN", _gsn);
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, OnGiftReceiveResponse, _gsn, _shopItemData);
		}

		/// <summary>
		/// [the entry receive-all gives for this gift]: goods and tickets show in the item-receive
		/// popup, a special gift's heroes and items in the item-get popup.
		/// </summary>
		private void OnGiftReceiveResponse(HTTPResponse res, params object[] param)
		{
			ulong gsn = (ulong)param[0];
			ShopData.ShopItemData shopItemData = (ShopData.ShopItemData)param[1];
			bool isSpecial = SelfInfo.Instance.Gifts.IsSpecialGift(gsn);
			SelfInfo.Instance.UpdateForReceiveGift(res);
			ContentsViewBase.GetView<MailBoxView>(ViewNo.kMailBox).OnRemoveGift(gsn);
			if (isSpecial)
			{
				MonoSingleton<UIManager>.Instance.ShopItemBuyWithoutEffect(string.Format(DGWMsg.ITEM_GOT, shopItemData.GetName), Item.ETYPE.ETC, (int)shopItemData.ItemID);
			}
			else
			{
				ItemReceivePopup popup = PopupBase.GetPopup<ItemReceivePopup>(PopupUINo.kItemReceivePopup);
				popup.OpenDefaultPopup();
				popup.SetData(new Dictionary<ShopData.ITEM_ID, int> { { shopItemData.ItemID, shopItemData.CommonValue } });
			}
			Util.UpdateMainBar();
		}
	}
}
