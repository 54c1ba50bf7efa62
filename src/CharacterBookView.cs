namespace MELNERIO
{
	/// <summary>
	/// The hero book (ViewNo.kCharacterBookView), the equipment book's other half.
	/// </summary>
	public class CharacterBookView : ContentsViewBase
	{
	}
}
