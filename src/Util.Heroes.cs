namespace MELNERIO
{
	public static partial class Util
	{
		/// <summary>
		/// Shows the player's goods again after those of one kind (MainBarData.eCURRENCY_KIND)
		/// changed; generic so that the callers' UpdateMainBar(0) stays the MainBar form.
		/// </summary>
		public static void UpdateMainBar<TKind>(TKind changed) where TKind : System.Enum
		{
			UpdateMainBar();
		}
	}
}
