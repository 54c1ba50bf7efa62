namespace MELNERIO
{
	/// <summary>
	/// The billing server's error codes and the message shown for each.
	/// </summary>
	public static class YDSPJOAError
	{
		public enum CODE
		{
			UNHANDLED = 1,
		}

		public static string Msg(CODE code)
		{
			return "A problem occurred on the billing server. (" + (int)code + ")";
		}
	}
}
