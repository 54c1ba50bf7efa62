namespace MELNERIO
{
	/// <summary>
	/// The string table under the short name most files use; three files name it through
	/// `using _Lang = DGW.DGWDataStorage;` instead.
	/// </summary>
	public class _Lang : DGW.DGWDataStorage
	{
	}
}
