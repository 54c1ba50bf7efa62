namespace MELNERIO
{
	/// <summary>
	/// The coupon server's error codes and the message shown for each.
	/// </summary>
	public static class MELNERIOCouponError
	{
		public enum CODE
		{
			SUCCESS = 0,
			UNHANDLED = 1,
			INVALID_COUPON = 2,
		}

		public static string Msg(CODE code)
		{
			switch (code)
			{
				case CODE.SUCCESS: return "Done.";
				case CODE.INVALID_COUPON: return "This coupon code is not valid or has already been used.";
				default: return "A problem occurred on the coupon server. (" + (int)code + ")";
			}
		}
	}
}
