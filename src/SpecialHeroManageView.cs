namespace MELNERIO
{
	/// <summary>
	/// The screen of the guild battle's deck (ViewNo.kSpecialHeroManageView).
	/// </summary>
	public class SpecialHeroManageView : HeroManageView
	{
		protected override SelfInfo.DeckName DeckName
		{
			get { return SelfInfo.DeckName.GuildBattle; }
		}
	}
}
