namespace MELNERIO
{
	/// <summary>
	/// Codes shared with the server's tables.
	/// </summary>
	public static class TableCode
	{
		/// <summary>The goods types (as UserGoodsManagementBridge and SelfInfo.User.GoodsType number them).</summary>
		public static class GoodsType
		{
			public const int kGoodsPremium = 2;
			public const int kGoodsHonor = 3;
			public const int kGoodsGold = 4;
		}
	}
}
