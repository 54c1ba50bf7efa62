/*
 * Keeps the player's received gifts in two dictionaries keyed by gift serial number, regular and
 * special, and tracks whether either holds something new. A gift's shop item picks its dictionary:
 * DIAMOND goes to special when IsPeriod is set and to regular otherwise, the listed currency and
 * ticket IDs go to regular, and any other ID goes to special. Whenever a key set changes it is
 * saved to player prefs. OnResponse compares incoming serials with the saved lists to raise the
 * new flags, and SetGiftNew records the newest serial or raises flags directly.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
	public class GiftList
	{	
		/// <summary>
		/// Entries are only replaced by key or removed explicitly; OnResponse adds without
		/// clearing, so earlier gifts stay.
		/// </summary>
		private Dictionary<ulong, Gift> giftDic;
		private Dictionary<ulong, Gift> specialGiftDic;
		public bool IsGetGift;
		public bool HasGiftNew;
		public bool HasSpecialGiftNew;
		/// <summary>
		/// Set by SetGiftNew(ulong); OnResponse writes whatever value it holds to prefs.
		/// </summary>
		public ulong maxGSN;
		
		public GiftList ()
		{
			giftDic = new Dictionary<ulong, Gift>();
			specialGiftDic = new Dictionary<ulong, Gift>();
			IsGetGift = false;
			HasGiftNew = false;
			HasSpecialGiftNew = false;
			maxGSN = 0;
		}
		
		public void OnResponse(HTTPResponse res, params object[] resIdxs)
		{
			// The saved lists are read before the loop, so they hold the serials of the previous
			// save, not the ones added in this response.
			var resArray = res.DecodeArr(resIdxs);
			
			List<string> idList = DGWPlayerPrefs.GetList(DGWConst.GIFT_LIST_KEY);
			List<string> specialIdList = DGWPlayerPrefs.GetList(DGWConst.SPECIAL_GIFT_LIST_KEY);
			
			for (int i = 0; i < resArray.Length; i++) {
				// The shop item is looked up here for its ItemID and again in the DIAMOND case for
				// IsPeriod.
				ulong gsn = resArray[i].DecodeUInt64("GSN");
				Gift gift = resArray[i].Decode<Gift>();
				ShopData.ITEM_ID itemID = Singleton<ShopData>.Instance.GetShopItem(gift.ShopID).ItemID;
				
				switch(itemID) 
				{
				case ShopData.ITEM_ID.DIAMOND:
					ShopData.ShopItemData shopItem = Singleton<ShopData>.Instance.GetShopItem(gift.ShopID);
					if(shopItem.IsPeriod) {
						specialGiftDic[gsn] = gift;
						// After the decode has built the Gift, ExpireTime is overwritten from the
						// raw "ExpireTime" string converted to UTC.
						specialGiftDic[gsn].ExpireTime = System.DateTime.Parse(resArray[i].DecodeStr("ExpireTime")).ToUniversalTime();
						// A gift not seen before raises the flag; a seen one leaves it as it is.
						HasSpecialGiftNew |= !specialIdList.Contains(gsn.ToString());
					} else {
						giftDic[gsn] = gift;
						giftDic[gsn].ExpireTime = System.DateTime.Parse(resArray[i].DecodeStr("ExpireTime")).ToUniversalTime();
						HasGiftNew |= !idList.Contains(gsn.ToString());
					}
					break;
				case ShopData.ITEM_ID.HNP:
				case ShopData.ITEM_ID.GOLD:
				case ShopData.ITEM_ID.AP:
				case ShopData.ITEM_ID.FRIEND_DECK_USE_HNP:
				case ShopData.ITEM_ID.MASTER_ORB:
				case ShopData.ITEM_ID.EQUIP_DUNGEON_TICKET:
				case ShopData.ITEM_ID.ARENA_TICKET:
				case ShopData.ITEM_ID.INFINITY_DUNGEON_TICKET:
				case ShopData.ITEM_ID.DAILY_DUNGEON_TICKET:
					giftDic[gsn] = gift;
					giftDic[gsn].ExpireTime = System.DateTime.Parse(resArray[i].DecodeStr("ExpireTime")).ToUniversalTime();	
					// Example: saved list {5, 7} and regular gifts 7 and 9 in this response; 7
					// leaves HasGiftNew as it was, 9 sets it true.
					HasGiftNew |= !idList.Contains(gsn.ToString());
					break;
				default:
					specialGiftDic[gsn] = gift;
					specialGiftDic[gsn].ExpireTime = System.DateTime.Parse(resArray[i].DecodeStr("ExpireTime")).ToUniversalTime();
					HasSpecialGiftNew |= !specialIdList.Contains(gsn.ToString());
					break;
				}
			}
			
			// Saving after the loop makes the next response treat every serial held now as already
			// seen.
			PlayerPrefs.SetString(DGWConst.MAX_GIFT_NUM, maxGSN.ToString());
			DGWPlayerPrefs.SetList(DGWConst.GIFT_LIST_KEY, new List<ulong>(giftDic.Keys));
			DGWPlayerPrefs.SetList(DGWConst.SPECIAL_GIFT_LIST_KEY, new List<ulong>(specialGiftDic.Keys));
			// Cleared once the response is applied; SetGiftNew(ulong) sets it true again for a
			// nonzero serial.
			IsGetGift = false;
		}
		
		public Dictionary<ulong, Gift> GetGiftDic()
		{
			return giftDic;
		}
		
		public Dictionary<ulong, Gift> GetSpecialGiftDic()
		{
			return specialGiftDic;
		}
		
		public Gift GetGift(ulong gsn)
		{
			return giftDic.ContainsKey(gsn) ? giftDic[gsn] : null;
		}
		
		public Gift GetSpecialGift(ulong gsn)
		{
			return specialGiftDic.ContainsKey(gsn) ? specialGiftDic[gsn] : null;
		}
		
		/// <summary>
		/// Routing is the same as OnResponse.
		/// </summary>
		public void AddGift(ulong gsn, Gift gift)
		{
			// Unlike OnResponse, ExpireTime and the new flags are left untouched; only the
			// dictionaries and the saved key lists change.
			ShopData.ITEM_ID itemID = Singleton<ShopData>.Instance.GetShopItem(gift.ShopID).ItemID;
			
			switch (itemID) 
			{
			case ShopData.ITEM_ID.DIAMOND:
				if (Singleton<ShopData>.Instance.GetShopItem(gift.ShopID).IsPeriod)
					specialGiftDic[gsn] = gift;
				else
					giftDic[gsn] = gift;
				break;
			case ShopData.ITEM_ID.HNP:
			case ShopData.ITEM_ID.GOLD:
			case ShopData.ITEM_ID.AP:
			case ShopData.ITEM_ID.FRIEND_DECK_USE_HNP:
			case ShopData.ITEM_ID.MASTER_ORB:
			case ShopData.ITEM_ID.EQUIP_DUNGEON_TICKET:
			case ShopData.ITEM_ID.ARENA_TICKET:
			case ShopData.ITEM_ID.INFINITY_DUNGEON_TICKET:
			case ShopData.ITEM_ID.DAILY_DUNGEON_TICKET:
				giftDic[gsn] = gift;
				break;
			default:
				specialGiftDic[gsn] = gift;
				break;
			}
			
			DGWPlayerPrefs.SetList(DGWConst.GIFT_LIST_KEY, new List<ulong>(giftDic.Keys));
			DGWPlayerPrefs.SetList(DGWConst.SPECIAL_GIFT_LIST_KEY, new List<ulong>(specialGiftDic.Keys));
		}
		
		/// <summary>
		/// gsn에 대응하는 선물을 list에서 제거
		/// </summary>
		/// <param name='gsn'>
		/// Gsn.
		/// </param>
		public void RemoveGift(ulong gsn)
		{
			// The serial is checked in both dictionaries, and a list is saved only when its
			// dictionary changed; an unknown serial does nothing.
			if (giftDic.ContainsKey(gsn)) {
				giftDic.Remove(gsn);
				DGWPlayerPrefs.SetList(DGWConst.GIFT_LIST_KEY, new List<ulong>(giftDic.Keys));
			}
			if (specialGiftDic.ContainsKey(gsn)) {
				specialGiftDic.Remove(gsn);
				DGWPlayerPrefs.SetList(DGWConst.SPECIAL_GIFT_LIST_KEY, new List<ulong>(specialGiftDic.Keys));
			}
		}
		
		/// <summary>
		/// Clears the regular gifts only; special gifts and the new flags remain.
		/// </summary>
		public void RemoveAllGift()
		{	
			giftDic.Clear();
			DGWPlayerPrefs.SetList(DGWConst.GIFT_LIST_KEY, new List<ulong>(giftDic.Keys));
		}
		
		public void RemoceAllSpecialGift()
		{
			specialGiftDic.Clear();
			DGWPlayerPrefs.SetList(DGWConst.SPECIAL_GIFT_LIST_KEY, new List<ulong>(specialGiftDic.Keys));
		}
		
		public void SetGiftNew(ulong maxGSN)
		{
			this.maxGSN = maxGSN;
			// PlayerPrefs.GetString returns an empty string for a missing key, so on first use any
			// nonzero serial counts as changed.
			string savedMaxGSN = PlayerPrefs.GetString(DGWConst.MAX_GIFT_NUM);
			
			if (maxGSN != 0) 
			{
				IsGetGift = true;
				// Compared as strings. Example: saved "10", maxGSN 12, and the saved regular list
				// already holds "12": 12 is stored and HasGiftNew cleared; if 12 is in neither
				// list both flags stay.
				if (savedMaxGSN != maxGSN.ToString()) {
					PlayerPrefs.SetString(DGWConst.MAX_GIFT_NUM, maxGSN.ToString());
					List<string> idList = DGWPlayerPrefs.GetList(DGWConst.GIFT_LIST_KEY);
					List<string> specialIdList = DGWPlayerPrefs.GetList(DGWConst.SPECIAL_GIFT_LIST_KEY);
					if (idList.IndexOf(maxGSN.ToString()) != -1) {
						HasGiftNew = false;
					}
					if (specialIdList.IndexOf(maxGSN.ToString()) != -1) {
						HasSpecialGiftNew = false;
					}
				}
			}
			else {
				// A zero serial clears all three flags.
				IsGetGift = false;
				HasGiftNew = false;
				HasSpecialGiftNew = false;
			}
		}
		
		public void SetGiftNew(ShopData.ShopItemData data) 
		{
			// Uses the same routing as AddGift but only raises the matching new flag.
			switch (data.ItemID) 
			{
			case ShopData.ITEM_ID.DIAMOND:
				if (data.IsPeriod) {
					HasSpecialGiftNew = true;
				} else {
					HasGiftNew = true;
				}
				break;
			case ShopData.ITEM_ID.HNP:
			case ShopData.ITEM_ID.GOLD:
			case ShopData.ITEM_ID.AP:
			case ShopData.ITEM_ID.FRIEND_DECK_USE_HNP:
			case ShopData.ITEM_ID.MASTER_ORB:
			case ShopData.ITEM_ID.EQUIP_DUNGEON_TICKET:
			case ShopData.ITEM_ID.ARENA_TICKET:
			case ShopData.ITEM_ID.INFINITY_DUNGEON_TICKET:
			case ShopData.ITEM_ID.DAILY_DUNGEON_TICKET:
				HasGiftNew = true;	
				break;
			default:
				HasSpecialGiftNew = true;
				break;
			}
		}
		
		public bool IsGift(ulong gsn)
		{
			return giftDic.ContainsKey(gsn);
		}
		
		public bool IsSpecialGift(ulong gsn)
		{
			return specialGiftDic.ContainsKey(gsn);
		}
	}
}
