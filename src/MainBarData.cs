namespace MELNERIO
{
	/// <summary>
	/// The goods the lobby's bars show.
	/// </summary>
	public class MainBarData
	{
		/// <summary>
		/// The kind of goods that changed (Util.UpdateMainBar shows them all again).
		/// </summary>
		public enum eCURRENCY_KIND
		{
			USER_GOLD,
			USER_DIAMOND,
			USER_HONOR_POINT,
		}
	}
}
