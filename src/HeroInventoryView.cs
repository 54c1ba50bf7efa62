using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The hero inventory that a screen shows inside itself to pick heroes from
	/// (AttachUINo.HeroInventory, prefab Attach/HeroInventory): a list of hero cards
	/// (HeroItemForInven rows of a UIDynamicDragPanel) and a count. A card the screen may not pick
	/// is greyed out; a click on a card runs the screen's select event with the card as
	/// HeroItemForInven.current, and the screen marks it with SetSelect.
	/// </summary>
	public class HeroInventoryView : AttachUIBase
	{
		private enum PART
		{
			HERO_LIST = 1,
			HERO_COUNT = 2,
		}

		private Dictionary<int, GameObject> _parts;
		private UIDynamicDragPanel _heroList;
		private EventDelegate _onSelect;
		private readonly HashSet<ulong> _selectedCSNs = new HashSet<ulong>();
		private List<SelfInfo.Character> _selectableHeroes;
		private readonly List<SelfInfo.Character> _shownHeroes = new List<SelfInfo.Character>();

		/// <summary>
		/// Reads the parts and makes the row the list copies (RenewalPrefab/HeroItemForInven); runs
		/// once, however often it is called.
		/// </summary>
		public void Initialize()
		{
			if (_parts != null)
			{
				return;
			}
			_parts = UI.GetUIChildList<GameObject>(gameObject);
			_heroList = _parts[(int)PART.HERO_LIST].GetComponent<UIDynamicDragPanel>();
			Transform grid = _heroList.transform.Find("Grid");
			GameObject row = ResourceLoader.CreatePrefab("RenewalPrefab/HeroItemForInven", grid);
			// By target and name, so that the copies of the row keep it.
			EventDelegate.Add(row.GetComponent<UIButton>().onClick, new EventDelegate(this, "OnHeroClick"));
			_heroList.SetFunc(SetRow);
		}

		public void SetSelectEventDelegate(EventDelegate onSelect)
		{
			_onSelect = onSelect;
		}

		/// <summary>
		/// The heroes that may be picked when the list shows others too (SetItemList with the
		/// inventory).
		/// </summary>
		public void SetSelectableHeroList(List<SelfInfo.Character> selectableHeroes)
		{
			_selectableHeroes = selectableHeroes;
		}

		public void AddSelectHeroCSN(ulong csn)
		{
			_selectedCSNs.Add(csn);
		}

		public void SelectedHeroesClear()
		{
			_selectedCSNs.Clear();
			if (_parts != null)
			{
				_heroList.Refresh(-2f);
			}
		}

		/// <summary>
		/// Shows these heroes, each of them to pick.
		/// </summary>
		public void SetItemList(List<SelfInfo.Character> heroes)
		{
			_selectableHeroes = null;
			ShowHeroes(heroes);
		}

		/// <summary>
		/// Shows every hero of the inventory, in the order they were gained; only the selectable
		/// ones may be picked.
		/// </summary>
		public void SetItemList(Dictionary<ulong, SelfInfo.Character> heroInven, List<SelfInfo.Character> selectableHeroes)
		{
			_selectableHeroes = selectableHeroes;
			List<SelfInfo.Character> heroes = new List<SelfInfo.Character>();
			foreach (ulong csn in SelfInfo.Instance.CharCSNList)
			{
				if (heroInven.ContainsKey(csn))
				{
					heroes.Add(heroInven[csn]);
				}
			}
			ShowHeroes(heroes);
		}

		/// <summary>
		/// Marks the card picked or not.
		/// </summary>
		public void SetSelect(HeroItemForInven heroItem, bool isSelect)
		{
			if (isSelect)
			{
				_selectedCSNs.Add(heroItem.heroData.CSN);
			}
			else
			{
				_selectedCSNs.Remove(heroItem.heroData.CSN);
			}
			heroItem.SetActiveSellSlot(isSelect);
		}

		/// <summary>
		/// "count/maxCount" under the list, in red when isWarning.
		/// </summary>
		public void SetHeroCountText(bool isWarning, int count, int maxCount)
		{
			Initialize();
			UILabel label = _parts[(int)PART.HERO_COUNT].GetComponent<UILabel>();
			label.text = count + "/" + maxCount;
			label.color = isWarning ? Color.red : Color.white;
		}

		private void ShowHeroes(List<SelfInfo.Character> heroes)
		{
			Initialize();
			_shownHeroes.Clear();
			_shownHeroes.AddRange(heroes);
			_heroList.ClearValue();
			for (int i = 0; i < heroes.Count; i++)
			{
				_heroList.SetValue(i, i);
			}
			_heroList.Initialize();
		}

		private void SetRow(int index, object[] param)
		{
			SelfInfo.Character hero = _shownHeroes[(int)param[0]];
			HeroItemForInven row = _heroList.transform.Find("Grid").GetChild(index).GetComponent<HeroItemForInven>();
			// Named after its hero, so that each card can be told apart by its path.
			row.name = "Hero_" + hero.CSN;
			row.SetData(hero);
			row.SetNameLabelActive(true);
			row.SetDisable(_selectableHeroes != null && !_selectableHeroes.Contains(hero));
			row.SetActiveSellSlot(_selectedCSNs.Contains(hero.CSN));
		}

		private void OnHeroClick()
		{
			if (_onSelect != null)
			{
				_onSelect.Execute();
			}
		}
	}
}
