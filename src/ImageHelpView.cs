namespace MELNERIO
{
	/// <summary>
	/// The image help screen (ViewNo.kImageHelpView) that an ImageHelpButton opens: the help picture
	/// named by the button's data key (Resources/Texture/Tutorial/dataKey).
	/// </summary>
	public class ImageHelpView : ContentsViewBase
	{
		private enum Parts
		{
			Image = 1,
		}

		public void Initialize(string dataKey)
		{
			GetPart<UITexture>(Parts.Image).mainTexture = Util.GetTutorialTexture(dataKey);
		}
	}
}
