using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// One hero's info (ViewNo.kHeroInfoView): its name, level, reinforcement, grade, class, element
	/// and sub class, its stats with what its equipment adds, and the equipment it wears (one
	/// EquipItem a part). The hero list it is given (a deck, or all heroes) is paged with the
	/// previous and next buttons.
	/// </summary>
	public class HeroInfoView : ContentsViewBase
	{
		/// <summary>
		/// What choosing a piece for an equipment slot does: put one on an empty slot, or change the
		/// one worn.
		/// </summary>
		public enum EEQUIP_ACTION
		{
			EQUIP,
			CHANGE,
		}

		private enum PART
		{
			NAME = 1,
			LEVEL = 2,
			REINFORCE_LV = 3,
			GRADE = 4,
			CLASS = 5,
			ELEMENT = 6,
			SUB_CLASS = 7,
			FULL_SHOT = 8,
			STATS = 9,
			EQUIPMENT = 10,
			PREV = 11,
			NEXT = 12,
			FACE_MARK = 13,
		}

		private readonly Dictionary<int, EquipItem> _equipItems = new Dictionary<int, EquipItem>();
		private List<SelfInfo.Character> _heroList = new List<SelfInfo.Character>();
		private SelfInfo.Character _hero;
		private bool _showButton;
		private Vector3 _gradeOriginPos;

		protected override void OnInitialize()
		{
			// One EquipItem under each child of the equipment part, keyed by Item.EPART.
			foreach (KeyValuePair<int, GameObject> slot in UI.GetUIChildList<GameObject>(GetPart<GameObject>(PART.EQUIPMENT)))
			{
				_equipItems[slot.Key] = ResourceLoader.CreatePrefab("RenewalPrefab/EquipItem", slot.Value.transform).GetComponent<EquipItem>();
				Item.EPART part = (Item.EPART)slot.Key;
				UIEventListener.Get(slot.Value).onClick = go => OpenEquipManagement(part);
			}
			_gradeOriginPos = GetPart<Transform>(PART.GRADE).localPosition;
			EventDelegate.Add(GetPart<UIButton>(PART.PREV).onClick, () => MoveHero(-1));
			EventDelegate.Add(GetPart<UIButton>(PART.NEXT).onClick, () => MoveHero(1));
		}

		/// <summary>
		/// Shows hero, one of heroList (paged through); bShowButton is kept for the next showing.
		/// </summary>
		public void SetViewData(SelfInfo.Character hero, List<SelfInfo.Character> heroList, bool bShowButton)
		{
			_heroList = heroList != null ? new List<SelfInfo.Character>(heroList) : new List<SelfInfo.Character>();
			if (hero != null && !_heroList.Contains(hero))
			{
				_heroList.Add(hero);
			}
			_showButton = bShowButton;
			ShowHero(hero);
		}

		/// <summary>
		/// Shows hero, paging through all the heroes of the inventory.
		/// </summary>
		public void SetViewData(SelfInfo.Character hero, Dictionary<ulong, SelfInfo.Character> heroInven, bool bShowButton)
		{
			SetViewData(hero, new List<SelfInfo.Character>(heroInven.Values), bShowButton);
		}

		/// <summary>
		/// The hero's equipment of the part to choose from (on the PopupManager's stack).
		/// </summary>
		private void OpenEquipManagement(Item.EPART part)
		{
			ulong isn = _hero.GetEquipISN(part);
			GameObject popup = Util.CreatePrefabOnUI("RenewalPrefab/PopupCharEquipManagement", true);
			MonoSingleton<PopupManager>.Instance.OpenPopup(popup);
			popup.GetComponent<PopupCharEquipManagement>().Initialize(_hero.CSN, isn, part, isn == 0 ? EEQUIP_ACTION.EQUIP : EEQUIP_ACTION.CHANGE);
		}

		/// <summary>
		/// The hero list the view was last given.
		/// </summary>
		public List<SelfInfo.Character> GetLastHeroList()
		{
			return _heroList;
		}

		private void MoveHero(int step)
		{
			int index = _heroList.IndexOf(_hero);
			if (_heroList.Count == 0 || index < 0)
			{
				return;
			}
			ShowHero(_heroList[(index + step + _heroList.Count) % _heroList.Count]);
		}

		private void ShowHero(SelfInfo.Character hero)
		{
			_hero = hero;
			BaseData.Character baseChar = hero.tableData;
			GetPart<UILabel>(PART.NAME).text = baseChar.Name;
			GetPart<UILabel>(PART.NAME).color = Util.GetGradeColor(baseChar.GradeStar);
			GetPart<UILabel>(PART.LEVEL).text = _Lang.Str(125) + " " + hero.Lv + "/" + hero.MAX_LEVEL;
			GetPart<UILabel>(PART.REINFORCE_LV).text = hero.ReinforceLv > 0 ? "+" + hero.ReinforceLv : string.Empty;
			UI.SetGradeStarSpriteTempFunc(GetPart<UISprite>(PART.GRADE), _gradeOriginPos, baseChar.Grade, 16, false, true, false, baseChar.AwakenType);
			GetPart<UISprite>(PART.CLASS).spriteName = "class_" + baseChar.Class.ToString().ToLower();
			GetPart<UISprite>(PART.ELEMENT).spriteName = baseChar.Element.ToString().ToLower();
			GetPart<UISprite>(PART.SUB_CLASS).spriteName = "genii_" + hero.GeniiID;
			GetPart<UITexture>(PART.FULL_SHOT).mainTexture = Util.GetCharacterTexture(baseChar.ImageName);
			GetPart<UILabel>(PART.STATS).text = GetStatText(hero);
			GetPart<GameObject>(PART.FACE_MARK).SetActive(hero.CSN == SelfInfo.Instance.UserInfo.FaceCSN);

			foreach (KeyValuePair<int, EquipItem> slot in _equipItems)
			{
				ulong isn = hero.GetEquipISN((Item.EPART)slot.Key);
				slot.Value.SetData(isn == 0 ? null : SelfInfo.Instance.ItemInven.GetEquipment(isn), (Item.EPART)slot.Key);
			}

			bool canPage = _heroList.Count > 1;
			GetPart<GameObject>(PART.PREV).SetActive(canPage);
			GetPart<GameObject>(PART.NEXT).SetActive(canPage);
		}

		/// <summary>
		/// A line a stat: its name, the total, and in brackets what the equipment adds to it.
		/// </summary>
		private static string GetStatText(SelfInfo.Character hero)
		{
			string text = StatLine(185, hero.Attack, hero.GetEquipStat(BaseData.Character.ESTAT.ATT));
			text += StatLine(186, hero.Defense, hero.GetEquipStat(BaseData.Character.ESTAT.DEF));
			text += StatLine(370, hero.MaxHP, hero.GetEquipStat(BaseData.Character.ESTAT.HP));
			text += StatLine(498, hero.Speed, 0);
			text += StatLine(219, hero.CounterAttack, hero.GetEquipStat(BaseData.Character.ESTAT.CA));
			text += StatLine(221, hero.Accuracy, hero.GetEquipStat(BaseData.Character.ESTAT.ACC));
			text += StatLine(629, hero.CriticalTrigger, hero.GetEquipStat(BaseData.Character.ESTAT.CT));
			text += StatLine(630, hero.CriticalRange, hero.GetEquipStat(BaseData.Character.ESTAT.CR));
			text += StatLine(220, hero.EvasionTrigger, hero.GetEquipStat(BaseData.Character.ESTAT.ET));
			text += StatLine(361, hero.SkillAccuracy, hero.GetEquipStat(BaseData.Character.ESTAT.BASE_NUM));
			text += StatLine(362, hero.SkillResist, hero.GetEquipStat(BaseData.Character.ESTAT.SKILL_RESIST));
			return text.TrimEnd('\n');
		}

		private static string StatLine(int nameID, int value, int equipValue)
		{
			return _Lang.Str(nameID) + " " + value + (equipValue != 0 ? " (+" + equipValue + ")" : string.Empty) + "\n";
		}
	}
}
