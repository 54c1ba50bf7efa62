using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The screen of the player's deck (ViewNo.kHeroManageView): it shows the deck panel
	/// (HeroDeckView) with the chosen deck of its deck set.
	/// </summary>
	public class HeroManageView : ContentsViewBase
	{
		private enum Parts
		{
			kDeckParent = 1,
		}

		protected virtual SelfInfo.DeckName DeckName
		{
			get { return SelfInfo.DeckName.Normal; }
		}

		public override void OpenView()
		{
			base.OpenView();
			HeroDeckView deckView = AttachUIBase.GetView<HeroDeckView>(AttachUINo.HeroDeck);
			deckView.Attach(GetPart<Transform>(Parts.kDeckParent));
			deckView.SetDeckView(DeckName, SelfInfo.Instance.HeroDeckInfoList[DeckName].SelCharDeckIdx);
			deckView.SetSelectEventDelegate(null);
		}

		public override void CloseView()
		{
			AttachUIBase.GetView<HeroDeckView>(AttachUINo.HeroDeck).Detach();
			base.CloseView();
		}
	}
}
