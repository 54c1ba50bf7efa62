using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The deck panel that screens show inside themselves (AttachUINo.HeroDeck): the six heroes of
	/// one deck (HeroItemForDeck; a click on one runs the screen's select delegate), the arrows to
	/// the deck set's deck before and after it (the choice is saved with chardeckupdate), the deck's
	/// battle point and team effects, and the button that opens its deck-effect info.
	/// </summary>
	public class HeroDeckView : AttachUIBase
	{
		private enum Parts
		{
			kSlots = 1,
			kDeckName,
			kPrevDeck,
			kNextDeck,
			kBattlePoint,
			kTeamEffect,
			kDeckEffectInfo,
		}

		private Dictionary<int, GameObject> _parts;
		private HeroItemForDeck[] _slots;
		private SelfInfo.DeckName _deckName = SelfInfo.DeckName.Normal;
		private int _deckIdx;
		private EventDelegate _selectDelegate;

		/// <summary>
		/// The slots are the first child of kSlots and five copies of it.
		/// </summary>
		private void Initialize()
		{
			if (_parts != null)
				return;
			_parts = UI.GetUIChildList<GameObject>(gameObject);
			Transform slots = _parts[(int)Parts.kSlots].transform;
			GameObject template = slots.GetChild(0).gameObject;
			_slots = new HeroItemForDeck[SelfInfo.CharDeck.SLOT_COUNT];
			for (int i = 0; i < _slots.Length; i++)
			{
				GameObject slot = i == 0 ? template : (GameObject)Instantiate(template);
				slot.name = "Slot" + i;
				slot.transform.SetParent(slots, false);
				_slots[i] = slot.GetComponent<HeroItemForDeck>();
				EventDelegate.Add(slot.GetComponent<UIButton>().onClick, OnSlotClick);
			}
			EventDelegate.Add(Part<UIButton>(Parts.kPrevDeck).onClick, () => ChangeDeck(-1));
			EventDelegate.Add(Part<UIButton>(Parts.kNextDeck).onClick, () => ChangeDeck(1));
			EventDelegate.Add(Part<UIButton>(Parts.kDeckEffectInfo).onClick, OpenDeckEffectInfo);
		}

		public void SetDeckView(SelfInfo.DeckName deckName, int deckIdx)
		{
			_deckName = deckName;
			_deckIdx = deckIdx;
			RefreshDeckView();
		}

		/// <summary>
		/// Runs when a hero of the deck is clicked; null for nothing.
		/// </summary>
		public void SetSelectEventDelegate(EventDelegate selectDelegate)
		{
			_selectDelegate = selectDelegate;
		}

		public void RefreshDeckView()
		{
			Initialize();
			SelfInfo.CharDeck deck = Deck();
			for (int i = 0; i < _slots.Length; i++)
			{
				_slots[i].SetData(deck.GetCharacter(i), i, false);
			}
			Part<UILabel>(Parts.kDeckName).text = Util.StringFormat("Deck ", (_deckIdx + 1).ToString(), "/", DeckCount().ToString());
			Part<UILabel>(Parts.kBattlePoint).text = Util.GetNumberStr(Util.GetUserStatPoint(deck));
			RefreshTeamEffect();
		}

		/// <summary>
		/// Shows the names of the team effects the deck fulfils.
		/// </summary>
		public void RefreshTeamEffect()
		{
			Initialize();
			SelfInfo.CharDeck deck = Deck();
			List<string> names = new List<string>();
			foreach (int key in Singleton<BaseData>.Instance.GetAvailableTeamEffectKeyList(deck.GetDeckIDArray(), deck.CharInvenCSNs, false))
			{
				names.Add(Singleton<BaseData>.Instance.GetTeamEffectByKey(key).GetName);
			}
			Part<UILabel>(Parts.kTeamEffect).text = string.Join(", ", names.ToArray());
		}

		private SelfInfo.CharDeck Deck()
		{
			return SelfInfo.Instance.HeroDeckInfoList[_deckName].CharDeckList[_deckIdx];
		}

		private int DeckCount()
		{
			return SelfInfo.Instance.HeroDeckInfoList[_deckName].CharDeckList.Count;
		}

		private void OnSlotClick()
		{
			if (_selectDelegate != null)
				_selectDelegate.Execute();
		}

		/// <summary>
		/// The normal deck set's deck step places on (wrapping round) becomes the chosen one, once
		/// the server has saved it.
		/// </summary>
		private void ChangeDeck(int step)
		{
			int count = DeckCount();
			if (_deckName != SelfInfo.DeckName.Normal || count < 2)
				return;
			HTTPRequest request = new HTTPRequest("chardeckupdate");
			request.EncodeInt("DeckIdx", (_deckIdx + step + count) % count);
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, OnCharDeckUpdateResponse);
		}

		private void OnCharDeckUpdateResponse(HTTPResponse res, params object[] param)
		{
			SelfInfo.Instance.SetCharacterDeckIndex(res.DecodeInt("DeckIdx"));
			LobbyUserInfo.DeckUpdated = true;
			SetDeckView(SelfInfo.DeckName.Normal, SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].SelCharDeckIdx);
		}

		private void OpenDeckEffectInfo()
		{
			PopupBase.GetPopup<DeckEffectInfoPopup>(PopupUINo.kDeckEffectPopup).SetDeckDataOpenPopup(_deckName, _deckIdx);
		}

		private T Part<T>(Parts part) where T : Object
		{
			GameObject go;
			_parts.TryGetValue((int)part, out go);
			return UI.GetAs<T>(go);
		}
	}
}
