namespace MELNERIO
{
	/// <summary>
	/// The shop's and the mailbox's parts of the player's state.
	/// </summary>
	public partial class SelfInfo
	{
		/// <summary>
		/// Whether the player holds price of the goods a sale type is paid in (gold, diamonds,
		/// honour points); other sale types are not paid in the player's goods.
		/// </summary>
		public bool CanAfford(ShopData.SALE_TYPE saleType, long price)
		{
			switch (saleType)
			{
				case ShopData.SALE_TYPE.GOLD: return UserInfo.Gold >= price;
				case ShopData.SALE_TYPE.DIAMOND: return UserInfo.Diamond >= price;
				case ShopData.SALE_TYPE.HNP: return UserInfo.HNP >= price;
				default: return true;
			}
		}

		/// <summary>
		/// One gift taken (giftreceive): [the entry UpdateForReceiveGiftAll reads, with a special
		/// gift's heroes and items in "Gained" as a purchase gives them].
		/// </summary>
		public void UpdateForReceiveGift(HTTPResponse res)
		{
			UpdateForReceiveGiftAll(res);
			foreach (HTTPResponse gift in res.DecodeArr())
			{
				if (!gift.IsEmpty("Gained"))
					AddGained(new HTTPResponse(gift.GetData("Gained")));
			}
		}
	}
}
