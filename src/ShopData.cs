using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The shop's goods (Resources/Table/Shop.txt) and packages (ShopPackage.txt).
	/// </summary>
	public partial class ShopData : Singleton<ShopData>
	{
		public enum CATEGORY { NONE, FEATURED, GOLD, DIAMOND, SUMMON, HONOR, TICKET }
		public enum SALE_TYPE { NONE, GOLD, DIAMOND, HNP, DOLLAR, WON, RUPEE, COUPON }
		public enum GAUGE_TYPE { NONE, RESET }

		/// <summary>What a shop item gives; the numbers of the goods match the goods types.</summary>
		public enum ITEM_ID
		{
			CUBIC_ENERGY = 1, DIAMOND = 2, HNP = 3, GOLD = 4, AP = 7, FRIEND_DECK_USE_HNP = 8, MASTER_ORB = 9,
			ARENA_TICKET = 10, EQUIP_DUNGEON_TICKET = 11, DAILY_DUNGEON_TICKET = 12, INFINITY_DUNGEON_TICKET = 13,
			EQUIPMENT = 14, EQUIP_RECIPE = 15, ENCHANT_STONE = 16, ENCHANT_SCROLL = 17, APPOINTED_CHARACTER = 18,
			RAND_CUBIC = 19, RAND_CUBIC2 = 20, RAND_EQUIP = 21, RAND_EQUIP_BY_GRADE = 22, RAND_EQUIPRECIPE = 23, RAND_NON_EQUIP = 24,
		}

		/// <summary>
		/// One item on sale: ItemID and CommonValue (the quantity) are what it gives; GaugeValue is
		/// the number of heroes or cubic energy of a summon; SaleType and Price what it costs.
		/// </summary>
		public class ShopItemData
		{
			/// <summary>The shop a purchase is made in (the request's ShopType).</summary>
			public enum TYPE { SHOP_NORMAL, SHOP_SOUL_SCROLL }

			public int ShopID;
			public CATEGORY Category;
			public string Name;
			public string Desc;
			public string ImageName;
			public string ItemImageName;
			public ITEM_ID ItemID;
			public int CommonValue;
			public GAUGE_TYPE GaugeType;
			public int GaugeValue;
			public SALE_TYPE SaleType;
			public int Price;
			/// <summary>The store's product id for real-money items.</summary>
			public string SaleID;
			/// <summary>The shop item offered to buy the same again.</summary>
			public int RepeatID;
			public bool IsPackage;
			public bool IsPeriod;
			public bool IsGiftBox;

			public string GetName { get { return Name; } }
			public string GetDesc { get { return Desc; } }

			/// <summary>Records a shop event for this item (the app-event service is not connected).</summary>
			public void LogEvent(string eventName)
			{
				Debug.Log("Shop event " + eventName + " ShopID=" + ShopID);
			}
		}

		public class PackageItem
		{
			public int ShopID;
			/// <summary>The shop items the package holds.</summary>
			public int[] ShopInfoID = new int[0];
		}

		private readonly Dictionary<int, ShopItemData> _shopItemDic;
		private readonly Dictionary<int, PackageItem> _packageDic = new Dictionary<int, PackageItem>();
		private readonly ReadOnlyDictionary<CATEGORY, List<ShopItemData>> _itemsByCategory;

		public ShopData()
		{
			_shopItemDic = new Dictionary<int, ShopItemData>();
			Dictionary<CATEGORY, List<ShopItemData>> byCategory = new Dictionary<CATEGORY, List<ShopItemData>>();
			foreach (CATEGORY category in Enum.GetValues(typeof(CATEGORY)))
				byCategory.Add(category, new List<ShopItemData>());
			foreach (ShopItemData item in BaseData.ReadTable<ShopItemData>("Shop"))
			{
				_shopItemDic[item.ShopID] = item;
				byCategory[item.Category].Add(item);
			}
			_itemsByCategory = new ReadOnlyDictionary<CATEGORY, List<ShopItemData>>(byCategory);
			foreach (PackageItem package in BaseData.ReadTable<PackageItem>("ShopPackage"))
				_packageDic[package.ShopID] = package;
		}

		public ShopItemData GetShopItem(int shopID)
		{
			ShopItemData item;
			return _shopItemDic.TryGetValue(shopID, out item) ? item : null;
		}

		/// <summary>Every category, each with its items in table order (an empty list for none).</summary>
		public ReadOnlyDictionary<CATEGORY, List<ShopItemData>> GetShopItemByCategory()
		{
			return _itemsByCategory;
		}

		public PackageItem GetPackageItem(int shopID)
		{
			PackageItem package;
			return _packageDic.TryGetValue(shopID, out package) ? package : null;
		}

		/// <summary>
		/// A purchase went through: the player's state takes what the answer carries, and the
		/// item-get popup tells what came (goods at once; what the answer sends as gifts, in the
		/// mailbox).
		/// </summary>
		public void OnShopItemBuyResponse(HTTPResponse res, object[] param)
		{
			SelfInfo.Instance.UpdateForBuyItem(res);
			ShopItemData item = param != null && param.Length > 0 ? param[0] as ShopItemData : null;
			if (item != null && !ShowHeroesBought(res, item))
			{
				item.LogEvent("fb_mobile_purchase");
				string msg = string.Format(res.DecodeArrCnt(1) > 0 ? DGWMsg.ITEM_SENT_TO_MAILBOX : DGWMsg.ITEM_GOT, item.GetName);
				MonoSingleton<UIManager>.Instance.ShopItemBuyWithoutEffect(msg, Item.ETYPE.ETC, (int)item.ItemID);
			}
			Util.UpdateMainBar();
		}

		/// <summary>
		/// A real-money item: the store's order (saleID) goes to the billing server, whose answer
		/// says whether it was paid. Unpaid, the player is told and nothing is bought; paid, the
		/// item is bought with the order's id.
		/// </summary>
		public void Purchase(ShopItemData item, string saleID, int shopType, HTTPHandlerBase.CallbackOnComplete onBought)
		{
			HTTPRequest req = new HTTPRequest("purchase");
			req.EncodeInt("ShopID", item.ShopID);
			req.EncodeStr("SaleID", saleID);
			NetSingleton<BillingHTTPHandler_Clone>.instance.SendRequest(req, (res, param) =>
			{
				if (!res.DecodeBool("Paid"))
				{
					MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.PURCHASE_NOT_PAID), "확인");
					return;
				}
				SendBuy(item, res.DecodeStr("OrderID"), shopType, onBought);
			});
		}

		/// <summary>
		/// Buys the item (shopitembuy) in the shop of that type; orderID is a paid store order's,
		/// empty for goods. onBought gets the answer with the item.
		/// </summary>
		public void SendBuy(ShopItemData item, string orderID, int shopType, HTTPHandlerBase.CallbackOnComplete onBought)
		{
			HTTPRequest req = new HTTPRequest("shopitembuy");
			req.EncodeInt("ShopID", item.ShopID);
			req.EncodeStr("OrderID", orderID);
			req.EncodeBool("repeatPurchase", false);
			req.EncodeInt("ShopType", shopType);
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, onBought, item);
		}
	}
}
