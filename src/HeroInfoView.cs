using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// One hero's info (ViewNo.kHeroInfoView): its name, level, reinforcement, grade, class, element
	/// and sub class, its stats with what its equipment adds, and the equipment it wears (one
	/// EquipItem a part). The hero list it is given (a deck, or all heroes) is paged with the
	/// previous and next buttons. The player's own hero has its actions: reinforce and rebirth
	/// (each spends a material hero picked from the hero inventory, and shows its result popup),
	/// and making it the face hero.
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
			ACTIONS = 14,
			MATERIAL_WINDOW = 15,
		}

		private enum ACTION_PART
		{
			REINFORCE = 1,
			REBIRTH = 2,
			FACE_HERO = 3,
		}

		private enum MATERIAL_PART
		{
			REINFORCE_TITLE = 1,
			REBIRTH_TITLE = 2,
			INVENTORY = 3,
			CONFIRM = 4,
			CANCEL = 5,
		}

		/// <summary>
		/// The actions that spend a material hero, with their requests.
		/// </summary>
		private enum EMATERIAL_ACTION
		{
			REINFORCE,
			REBIRTH,
		}

		private readonly Dictionary<int, EquipItem> _equipItems = new Dictionary<int, EquipItem>();
		private List<SelfInfo.Character> _heroList = new List<SelfInfo.Character>();
		private SelfInfo.Character _hero;
		private Vector3 _gradeOriginPos;
		private Dictionary<int, GameObject> _actionParts;
		private Dictionary<int, GameObject> _materialParts;
		private EMATERIAL_ACTION _materialAction;
		private ulong _materialCSN;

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

			_actionParts = UI.GetUIChildList<GameObject>(GetPart<GameObject>(PART.ACTIONS));
			AddClick(_actionParts[(int)ACTION_PART.REINFORCE], () => OpenMaterialWindow(EMATERIAL_ACTION.REINFORCE));
			AddClick(_actionParts[(int)ACTION_PART.REBIRTH], () => OpenMaterialWindow(EMATERIAL_ACTION.REBIRTH));
			AddClick(_actionParts[(int)ACTION_PART.FACE_HERO], OpenChangeFaceHero);
			_materialParts = UI.GetUIChildList<GameObject>(GetPart<GameObject>(PART.MATERIAL_WINDOW));
			AddClick(_materialParts[(int)MATERIAL_PART.CONFIRM], SendMaterialAction);
			AddClick(_materialParts[(int)MATERIAL_PART.CANCEL], CloseMaterialWindow);
		}

		private static void AddClick(GameObject button, EventDelegate.Callback onClick)
		{
			EventDelegate.Add(button.GetComponent<UIButton>().onClick, onClick);
		}

		public override void CloseView()
		{
			CloseMaterialWindow();
			base.CloseView();
		}

		/// <summary>
		/// Shows hero, one of heroList (paged through). Every caller passes bShowButton false; the
		/// actions show for any hero of the player's own.
		/// </summary>
		public void SetViewData(SelfInfo.Character hero, List<SelfInfo.Character> heroList, bool bShowButton)
		{
			_heroList = heroList != null ? new List<SelfInfo.Character>(heroList) : new List<SelfInfo.Character>();
			if (hero != null && !_heroList.Contains(hero))
			{
				_heroList.Add(hero);
			}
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
		/// The hero's equipment of the part to choose from (on the PopupManager's stack), for a hero
		/// of the player's own.
		/// </summary>
		private void OpenEquipManagement(Item.EPART part)
		{
			if (!IsOwnHero)
			{
				return;
			}
			ulong isn = _hero.GetEquipISN(part);
			GameObject popup = Util.CreatePrefabOnUI("RenewalPrefab/PopupCharEquipManagement", true);
			MonoSingleton<PopupManager>.Instance.OpenPopup(popup);
			popup.GetComponent<PopupCharEquipManagement>().Initialize(_hero.CSN, isn, part, isn == 0 ? EEQUIP_ACTION.EQUIP : EEQUIP_ACTION.CHANGE);
		}

		/// <summary>
		/// The hero shown is the player's own, not a visited player's.
		/// </summary>
		private bool IsOwnHero
		{
			get { return SelfInfo.Instance.GetCharFromCharInven(_hero.CSN) == _hero; }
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
				slot.Value.SetData(isn == 0 ? null : (hero.EquipInven ?? SelfInfo.Instance.ItemInven).GetEquipment(isn), (Item.EPART)slot.Key);
			}

			bool canPage = _heroList.Count > 1;
			GetPart<GameObject>(PART.PREV).SetActive(canPage);
			GetPart<GameObject>(PART.NEXT).SetActive(canPage);

			GetPart<GameObject>(PART.ACTIONS).SetActive(IsOwnHero);
			_actionParts[(int)ACTION_PART.FACE_HERO].SetActive(hero.CSN != SelfInfo.Instance.UserInfo.FaceCSN);
			CloseMaterialWindow();
		}

		#region Actions
		/// <summary>
		/// Shows the heroes that may be spent on the action; the confirm button waits for one.
		/// </summary>
		private void OpenMaterialWindow(EMATERIAL_ACTION action)
		{
			_materialAction = action;
			_materialCSN = 0;
			GetPart<GameObject>(PART.MATERIAL_WINDOW).SetActive(true);
			_materialParts[(int)MATERIAL_PART.REINFORCE_TITLE].SetActive(action == EMATERIAL_ACTION.REINFORCE);
			_materialParts[(int)MATERIAL_PART.REBIRTH_TITLE].SetActive(action == EMATERIAL_ACTION.REBIRTH);
			_materialParts[(int)MATERIAL_PART.CONFIRM].GetComponent<UIButton>().isEnabled = false;

			HeroInventoryView inventory = AttachUIBase.GetView<HeroInventoryView>(AttachUINo.HeroInventory);
			inventory.Attach(_materialParts[(int)MATERIAL_PART.INVENTORY].transform);
			inventory.SelectedHeroesClear();
			inventory.SetSelectEventDelegate(new EventDelegate(SelectMaterial));
			List<SelfInfo.Character> materials = GetMaterialHeroList();
			inventory.SetItemList(materials);
			inventory.SetHeroCountText(materials.Count == 0, 0, 1);
		}

		private void CloseMaterialWindow()
		{
			GameObject window = GetPart<GameObject>(PART.MATERIAL_WINDOW);
			if (window != null && window.activeSelf)
			{
				window.SetActive(false);
				AttachUIBase.GetView<HeroInventoryView>(AttachUINo.HeroInventory).Detach();
			}
		}

		/// <summary>
		/// The heroes that may be spent: not this one, not the face hero, in no deck, not away on
		/// an exploration and not working in the garrison.
		/// </summary>
		private List<SelfInfo.Character> GetMaterialHeroList()
		{
			List<SelfInfo.Character> heroes = new List<SelfInfo.Character>();
			foreach (ulong csn in SelfInfo.Instance.CharCSNList)
			{
				SelfInfo.Character hero = SelfInfo.Instance.GetCharFromCharInven(csn);
				if (csn != _hero.CSN && csn != SelfInfo.Instance.UserInfo.FaceCSN && !SelfInfo.Instance.IsUsingChar(csn)
					&& !SelfInfo.Instance.IsReservedCSN(csn) && !hero.IsWorkingHero())
				{
					heroes.Add(hero);
				}
			}
			return heroes;
		}

		/// <summary>
		/// One material at a time: a click picks the hero, a second click on it puts it back.
		/// </summary>
		private void SelectMaterial()
		{
			HeroItemForInven heroItem = HeroItemForInven.current;
			HeroInventoryView inventory = AttachUIBase.GetView<HeroInventoryView>(AttachUINo.HeroInventory);
			bool isSelect = _materialCSN != heroItem.heroData.CSN;
			inventory.SelectedHeroesClear();
			inventory.SetSelect(heroItem, isSelect);
			_materialCSN = isSelect ? heroItem.heroData.CSN : 0;
			inventory.SetHeroCountText(false, isSelect ? 1 : 0, 1);
			_materialParts[(int)MATERIAL_PART.CONFIRM].GetComponent<UIButton>().isEnabled = isSelect;
		}

		/// <summary>
		/// charReinforce or charRebirth {Target, Recipe}; the answer is {Target: the hero, Recipe:
		/// [the material's CSN]}. The hero as it was goes with the request for the result popup.
		/// </summary>
		private void SendMaterialAction()
		{
			if (_materialCSN == 0)
			{
				return;
			}
			SelfInfo.Character before = new SelfInfo.Character(_hero.ID, _hero.Lv, _hero.EXP, _hero.GeniiID, _hero.ReinforceLv, _hero.ReinforceProb, -1, null);
			for (Item.EPART part = Item.EPART.WEAPON; (int)part < SelfInfo.Character.EQUIP_PART_COUNT; ++part)
			{
				before.SetEquipISN(part, _hero.GetEquipISN(part));
			}
			string material = SelfInfo.Instance.GetCharFromCharInven(_materialCSN).tableData.ImageName;
			HTTPRequest req = new HTTPRequest(_materialAction == EMATERIAL_ACTION.REINFORCE ? "charReinforce" : "charRebirth");
			req.EncodeUInt64("Target", _hero.CSN);
			req.EncodeUInt64("Recipe", _materialCSN);
			if (_materialAction == EMATERIAL_ACTION.REINFORCE)
			{
				NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnReinforceResponse, before, material);
			}
			else
			{
				NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnRebirthResponse, before, material);
			}
		}

		/// <summary>
		/// The hero changed and the material gone; the result popup compares the hero before
		/// (param[0]) with the hero now.
		/// </summary>
		private SelfInfo.Character ApplyMaterialAction(HTTPResponse res)
		{
			SelfInfo.Instance.RemoveMaterialHeroes(res.DecodeArr("Recipe"));
			SelfInfo.Character hero = SelfInfo.Instance.UpdateCharacter(new HTTPResponse(res.GetData("Target")));
			_heroList.RemoveAll(h => SelfInfo.Instance.GetCharFromCharInven(h.CSN) != h);
			ShowHero(hero);
			return hero;
		}

		private void OnReinforceResponse(HTTPResponse res, params object[] param)
		{
			SelfInfo.Character hero = ApplyMaterialAction(res);
			SelfInfo.Character before = (SelfInfo.Character)param[0];
			ReinforceDirectionPopup popup = PopupBase.GetPopup<ReinforceDirectionPopup>(PopupUINo.kReinforceDirectionPopup);
			popup.OpenSeparatePopup();
			// The result popup takes the stats before without what the equipment adds.
			popup.SetData(hero.CSN, before.ReinforceLv, before.MaxHP - before.GetEquipStat(BaseData.Character.ESTAT.HP),
				before.Attack - before.GetEquipStat(BaseData.Character.ESTAT.ATT), before.Defense - before.GetEquipStat(BaseData.Character.ESTAT.DEF),
				(int)before.EXP, before.Lv, (string)param[1], before.ReinforceProb);
		}

		private void OnRebirthResponse(HTTPResponse res, params object[] param)
		{
			SelfInfo.Character hero = ApplyMaterialAction(res);
			SelfInfo.Character before = (SelfInfo.Character)param[0];
			RebirthPopup popup = PopupBase.GetPopup<RebirthPopup>(PopupUINo.kRebirthResultPopup);
			popup.OpenSeparatePopup();
			popup.SetData(hero.CSN, before.Attack, before.Defense, before.MaxHP, before.Speed, before.CounterAttack, before.Accuracy,
				before.CriticalTrigger, before.EvasionTrigger, before.CriticalRange, hero.tableData.ImageName, (string)param[1], null);
		}

		/// <summary>
		/// Asks, with the face hero beside this one, whether this one becomes the face hero.
		/// </summary>
		private void OpenChangeFaceHero()
		{
			GameObject popup = Util.CreatePopup("Prefab/PopupChangeFaceChar", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
			popup.GetComponent<PopupChangeFaceChar>().Initialize(SelfInfo.Instance.UserInfo.FaceCSN, _hero.CSN, res => ShowHero(_hero));
			MonoSingleton<PopupManager>.Instance.OpenPopup(popup);
		}
		#endregion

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
