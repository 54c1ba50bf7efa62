using System;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The time-sale (random) shops' lists as the server last gave them, one a shop type, kept
	/// while the lobby lasts (RandomShopView fetches a list again once it has expired).
	/// </summary>
	public class RandomShopManager : MonoSingleton<RandomShopManager>
	{
		/// <summary>
		/// A time-sale shop (the requests' ShopType; BaseData.TimeSaleShop rows by its name).
		/// </summary>
		public enum TYPE
		{
			ARENA,
		}

		public class RandomShopData
		{
			/// <summary>
			/// The goods on sale by ShopID, each with whether it can still be bought.
			/// </summary>
			public Dictionary<int, bool> ShopItemDataList;

			/// <summary>
			/// When the server renews the list (UTC).
			/// </summary>
			public DateTime ListResetTime;
		}

		private readonly Dictionary<TYPE, RandomShopData> _randomShopDataDic = new Dictionary<TYPE, RandomShopData>();

		public void SetRandomShopData(TYPE type, RandomShopData data)
		{
			_randomShopDataDic[type] = data;
		}

		/// <summary>
		/// The list last set for the type, or null.
		/// </summary>
		public RandomShopData GetRandomShopData(TYPE type)
		{
			RandomShopData data;
			return _randomShopDataDic.TryGetValue(type, out data) ? data : null;
		}

		public RandomShopData GetRandomShopData(int type)
		{
			return GetRandomShopData((TYPE)type);
		}
	}
}
