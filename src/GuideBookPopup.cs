/*
 * Shows a guide book with seven tabs, where a check-mark object is active only for the selected
 * tab, plus a tip page listing walkthrough entries. OnInitialize binds the tab buttons and check
 * marks, builds the entry list under the tip tab through SetTipPage, then selects the intro tab.
 * OpenPopup switches on the toggle of the entry whose object name matches _dataKey and switches
 * off all the others. If the guide book tutorial is not yet cleared, it starts it and closes the
 * popup when it completes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO 
{
	/// <summary>
	/// 소개 팝업
	/// </summary>
	public partial class GuideBookPopup : PopupBase
	{
		/// <summary>
		/// Default selected key, assigned to _dataKey by SetTipPage during initialization.
		/// </summary>
		private const string FIRST_DATA_KEY = "10001";
		/// <summary>
		/// Values follow declaration order: buttons are 1 to 7 and check marks 8 to 14, so
		/// inserting a member shifts every later part index.
		/// </summary>
		private enum Parts
		{
			IntroTabButton = 1,
			HeroTabButton,
			ItemTabButton,
			CombatTabButton,
			SocialTabButton,
			ContentsTabButton,
			TipTabButton,
			
			IntroSelectCheck,
			HeroSelectCheck,
			ItemSelectCheck,
			CombatSelectCheck,
			SocialSelectCheck,
			ContentsSelectCheck,
			TipSelectCheck,
		}
		
		/// <summary>
		/// SetTabMenu walks the values 0 to 6 up to NUM, so NUM must stay last and each phase needs
		/// an entry in _tabCheckMarkList.
		/// </summary>
		private enum TAB_PHASE
		{
			INTRO_TAB = 0,
			HERO_TAB,
			ITEM_TAB,
			COMBAT_TAB,
			SOCIAL_TAB,
			CONTENTS_TAB,
			TIP_TAB,
			
			NUM
		}
		
		private UIButton _introPageTabBtn;
		private UIButton _heroPageTabBtn;
		private UIButton _itemPageTabBtn;
		private UIButton _combatPageTabBtn;
		private UIButton _socialPageTabBtn;
		private UIButton _contentsPageTabBtn;
		private UIButton _tipPageTabBtn;
		
		private GameObject _introPageTabCheck;
		private GameObject _heroPageTabCheck;
		private GameObject _itemPageTabCheck;
		private GameObject _combatPageTabCheck;
		private GameObject _socialPageTabCheck;
		private GameObject _contentsPageTabCheck;
		private GameObject _tipPageTabCheck;
		
		private TAB_PHASE _phase;

		private Dictionary<TAB_PHASE, GameObject> _tabMenuList;
		private Dictionary<TAB_PHASE, GameObject> _tabCheckMarkList;
		
		private UIScrollView _leftScrollView;
		private UIScrollView _rightScrollView;
		
		private Transform _leftListGrid;
		/// <summary>
		/// Keys of the walkthrough entries, in the order the dictionary enumerated them.
		/// </summary>
		private List<string> _itemList;
		
		/// <summary>
		/// Matched against list item object names in OpenPopup. SetTipPage overwrites it with
		/// FIRST_DATA_KEY when it runs in OnInitialize.
		/// </summary>
		private string _dataKey;

		public void SetDataKey(string key)
		{
			_dataKey = key;
		}

		protected override void OnInitialize()
		{
			_introPageTabBtn = GetPart<UIButton>(Parts.IntroTabButton);
			EventDelegate.Add(_introPageTabBtn.onClick, IntroTabBtnClick);

			_heroPageTabBtn = GetPart<UIButton>(Parts.HeroTabButton);
			EventDelegate.Add(_heroPageTabBtn.onClick, HeroTabBtnClick);

			_itemPageTabBtn = GetPart<UIButton>(Parts.ItemTabButton);
			EventDelegate.Add(_itemPageTabBtn.onClick, ItemTabBtnClick);

			_combatPageTabBtn = GetPart<UIButton>(Parts.CombatTabButton);
			EventDelegate.Add(_combatPageTabBtn.onClick, CombatTabBtnClick);

			_socialPageTabBtn = GetPart<UIButton>(Parts.SocialTabButton);
			EventDelegate.Add(_socialPageTabBtn.onClick, SocialTabBtnClick);

			_contentsPageTabBtn = GetPart<UIButton>(Parts.ContentsTabButton);
			EventDelegate.Add(_contentsPageTabBtn.onClick, ContentsTabBtnClick);

			_tipPageTabBtn = GetPart<UIButton>(Parts.TipTabButton);
			EventDelegate.Add(_tipPageTabBtn.onClick, TipTabBtnClick);

			_introPageTabCheck = GetPart<GameObject>(Parts.IntroSelectCheck);
			_heroPageTabCheck = GetPart<GameObject>(Parts.HeroSelectCheck);
			_itemPageTabCheck = GetPart<GameObject>(Parts.ItemSelectCheck);
			_combatPageTabCheck = GetPart<GameObject>(Parts.CombatSelectCheck);
			_socialPageTabCheck = GetPart<GameObject>(Parts.SocialSelectCheck);
			_contentsPageTabCheck = GetPart<GameObject>(Parts.ContentsSelectCheck);
			_tipPageTabCheck = GetPart<GameObject>(Parts.TipSelectCheck);
			
			_tabCheckMarkList = new Dictionary<TAB_PHASE, GameObject>();
			_tabCheckMarkList.Add(TAB_PHASE.INTRO_TAB, _introPageTabCheck);
			_tabCheckMarkList.Add(TAB_PHASE.HERO_TAB, _heroPageTabCheck);
			_tabCheckMarkList.Add(TAB_PHASE.ITEM_TAB, _itemPageTabCheck);
			_tabCheckMarkList.Add(TAB_PHASE.COMBAT_TAB, _combatPageTabCheck);
			_tabCheckMarkList.Add(TAB_PHASE.SOCIAL_TAB, _socialPageTabCheck);
			_tabCheckMarkList.Add(TAB_PHASE.CONTENTS_TAB, _contentsPageTabCheck);
			_tabCheckMarkList.Add(TAB_PHASE.TIP_TAB, _tipPageTabCheck);
			
			// Must run before OpenPopup, which iterates the _leftListGrid built here.
			SetTipPage();
			
			// Selecting the intro tab here means exactly one check mark is active from the start.
			IntroTabBtnClick();
		}
		
		public override void OpenPopup(bool isIndependent)
		{
			base.OpenPopup(isIndependent);
			
			// Matching is by GameObject name. Each entry needs a "01_Button" child carrying a
			// UIToggle.
			foreach (Transform item in _leftListGrid)
			{
				if (_dataKey.CompareTo(item.name) == 0)
				{
					item.FindChild("01_Button").GetComponent<UIToggle>().value = true;
				}
				else
				{
					item.FindChild("01_Button").GetComponent<UIToggle>().value = false;
				}
			}
			
			// The tutorial is given ClosePopup as its completion event, so finishing it closes
			// this popup.
			if (!TutorialProcessInfo.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kGuideBookComplete)) 
			{
				EventDelegate TutorialCompleteEvent = new EventDelegate(ClosePopup); 
				TutorialProcessInfo.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kGuideBookComplete, TutorialCompleteEvent);
			}
		}

		private void SetTipPage()
		{
			_dataKey = GuideBookPopup.FIRST_DATA_KEY;
			
			// Both scroll views are looked up under the tip tab's check-mark object, so the tip
			// page content lives inside that object.
			_leftScrollView = _tipPageTabCheck.transform.FindChild("LeftPanel").GetComponent<UIScrollView>();
			_rightScrollView = _tipPageTabCheck.transform.FindChild("RightPanel").GetComponent<UIScrollView>();
			
			_itemList = new List<string>();
			
			_leftListGrid = _leftScrollView.transform.FindChild("Grid");

			// Creates one list item per walkthrough entry. Each item is reset to zero local
			// position and unit scale after parenting, so the grid alone decides placement.
			var enumerator = Singleton<BaseData>.Instance.GetWalkThroughItemDic().GetEnumerator();
			
			while (enumerator.MoveNext())
			{
				GameObject item = Util.InstantiatePrefab("Prefab/WalkThroughBookListItem");
				item.transform.parent = _leftListGrid;
				item.transform.localPosition = Vector3.zero;
				item.transform.localScale = Vector3.one;
				item.GetComponent<WalkThroughBookListItem>().SetData(enumerator.Current.Key, enumerator.Current.Value, _leftScrollView, _rightScrollView);

				_itemList.Add(enumerator.Current.Key);
			}

			_leftListGrid.GetComponent<UIGrid>().Reposition();
		}

		private void IntroTabBtnClick()
		{
			_phase = TAB_PHASE.INTRO_TAB;
			
			SetTabMenu();
		}
		
		private void HeroTabBtnClick()
		{
			_phase = TAB_PHASE.HERO_TAB;

			SetTabMenu();
		}
		
		private void ItemTabBtnClick()
		{
			_phase = TAB_PHASE.ITEM_TAB;
			
			SetTabMenu();
		}
		
		private void CombatTabBtnClick()
		{
			_phase = TAB_PHASE.COMBAT_TAB;
			
			SetTabMenu();
		}
		
		private void SocialTabBtnClick()
		{
			_phase = TAB_PHASE.SOCIAL_TAB;
			
			SetTabMenu();
		}
		
		private void ContentsTabBtnClick()
		{
			_phase = TAB_PHASE.CONTENTS_TAB;
			
			SetTabMenu();
		}
		
		private void TipTabBtnClick()
		{
			_phase = TAB_PHASE.TIP_TAB;
			
			SetTabMenu();
		}
		
		private void SetTabMenu()
		{
			// With _phase at HERO_TAB, only index 1's check mark is active and the other six are
			// hidden.
			for(int i = 0; i < (int)TAB_PHASE.NUM; i++)
			{
				TAB_PHASE phase = (TAB_PHASE)i;
				
				_tabCheckMarkList[phase].SetActive(_phase == phase);				
			}
		}
	}
}//end of namespace MELNERIO
