namespace MELNERIO
{
	public partial class PanelBattle
	{
		/// <summary>Set by a story (DisableNextDungeonBtn) so the battle offers no next dungeon.</summary>
		public bool disableNextDungeonBtn;
	}
}
