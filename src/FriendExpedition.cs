using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The expedition of a visited player (ViewNo.kFriendExpeditionView), opened when the visit's
	/// answer has come: the player's name and the deck's heroes with the equipment they wear (a
	/// HeroItemWithEquipment under each slot, as My Home shows the player's own). A hero opens its
	/// info; a piece of equipment opens the equipment popup, which looks for this view to show the
	/// visited player's item instead of the player's.
	/// </summary>
	public class FriendExpedition : ContentsViewBase
	{
		private enum PART
		{
			NAME = 1,
			HERO_LIST = 2,
		}

		private readonly Dictionary<int, HeroItemWithEquipment> _heroItems = new Dictionary<int, HeroItemWithEquipment>();
		private readonly List<SelfInfo.Character> _deckHeroes = new List<SelfInfo.Character>();

		protected override void OnInitialize()
		{
			foreach (KeyValuePair<int, GameObject> slot in GetUIChildList<GameObject>(GetPart<GameObject>(PART.HERO_LIST)))
			{
				HeroItemWithEquipment item = ResourceLoader.CreatePrefab("RenewalPrefab/HeroItemWithEquipment", slot.Value.transform).GetComponent<HeroItemWithEquipment>();
				_heroItems[slot.Key] = item;
				EventDelegate.Add(item.GetComponent<UIButton>().onClick, () => OpenHeroInfo(item.heroData));
				// The card's equipment slots, keyed by Item.EPART.
				foreach (KeyValuePair<int, GameObject> equip in GetUIChildList<GameObject>(item.transform.Find("41_Equipment").gameObject))
				{
					Item.EPART part = (Item.EPART)equip.Key;
					UIEventListener.Get(equip.Value).onClick = go => OpenEquipment(item.heroData.GetEquipISN(part));
				}
			}
		}

		/// <summary>
		/// Opens the view on what the visit brought.
		/// </summary>
		public void Show(OtherUserInfo.DetailInfo info)
		{
			OpenView();
			GetPart<UILabel>(PART.NAME).text = info.Nick;
			_deckHeroes.Clear();
			foreach (KeyValuePair<int, HeroItemWithEquipment> slot in _heroItems)
			{
				SelfInfo.Character hero = info.CharDeck.GetCharacter(slot.Key);
				slot.Value.SetData(hero);
				if (hero != null)
				{
					_deckHeroes.Add(hero);
				}
			}
		}

		/// <summary>
		/// The hero's info, paging through the deck; the player's own actions do not show there.
		/// </summary>
		private void OpenHeroInfo(SelfInfo.Character hero)
		{
			HeroInfoView heroInfoView = GetView<HeroInfoView>(ViewNo.kHeroInfoView);
			heroInfoView.OpenView();
			heroInfoView.SetViewData(hero, _deckHeroes, false);
		}

		private void OpenEquipment(ulong isn)
		{
			if (isn == 0)
			{
				return;
			}
			OtherUserInfo.DetailInfo info = SelfInfo.Instance.FriendListInfo.GetDetailInfo(SelfInfo.Instance.FriendListInfo.VisitUsn);
			EquipPopup.BtnOne(info.ItemInven.GetEquipment(isn).ID, EquipPopup.EPHASE.SHOW, gameObject, _Lang.Str(55), string.Empty, isn, "OnEquipPopupClose");
		}

		private void OnEquipPopupClose()
		{
			PopupBase.GetPopup(PopupUINo.kEquipmentPopup).ClosePopup();
		}
	}
}
