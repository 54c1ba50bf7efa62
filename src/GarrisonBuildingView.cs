/*
 * Drives the garrison building screen: it shows one building of a garrison location, its reward,
 * level, remaining work time and hero slots, and lets the player place heroes, upgrade the
 * building, and start, stop or collect its work. OnInitialize caches the UI children by integer
 * key, builds six hero slot items and their effects, and wires every button once. Each opening
 * then runs SetupView, which reloads table and player data into the cached fields, redraws
 * everything and starts a one-second countdown coroutine while the building is working. Button
 * handlers send HTTP requests, and their response handlers patch the shared cached state and
 * redraw only the affected widgets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO
{
	public class GarrisonBuildingView : ContentsViewBase
	{
		/// <summary>
		/// Integer keys of the direct children returned by UI.GetUIChildList for this view; the
		/// inventory window is looked up under key 100, not after the building upgrade button.
		/// </summary>
		private enum Parts
		{
			kGarrisonBackground = 0,
			kGarrisonName,
			kBuildingInformation,
			kBuildingActionButtons,
			kHeroPlacementButton,
			kBuildingUpgradeButton,
			kHeroInventoryWindow = 100,
		};
		/// <summary>
		/// Child keys under the building information object; CacheUIs reads each one except
		/// kHeroPlacementLimitInformation, whose own children are read by
		/// SetBuildingHeroPlacementLimitObjects.
		/// </summary>
		private enum BuildingInformationParts
		{
			kBuildingIcon = 0,
			kName,
			kLevel,
			kRewardTypeTexture,
			kRewardQuantity,
			kPlusRewardQuantity,
			kRemainingTime,
			kHeroSlotList,
			kHeroPlacementLimitInformation,
			kHeroPlacementLimitDescription,
		};
		/// <summary>
		/// Child keys of the action button container; SetButtonState shows the button whose key
		/// equals the chosen value, so kNone (-1) would hide all three.
		/// </summary>
		private enum BuildingActionButtons
		{
			kNone = -1,
			kStartWorking,
			kStopWorking,
			kReceiveReward,
		}
		/// <summary>
		/// Keys start at 1 here, matching the child keys of the hero inventory window object.
		/// </summary>
		private enum HeroInventoryWindowParts
		{
			kHeroInventoryViewParent = 1,
			kSelectFinish = 2,
			kSelectCancel = 3,
		}
		/// <summary>
		/// Key of the lock overlay child inside the placement and upgrade buttons.
		/// </summary>
		private enum Button
		{
			kLock = 0,	
		}

		//Const
		private const int BUILDING_HERO_SLOT_MAX_COUNT = 6;
		/// <summary>
		/// Prefab instantiated BUILDING_HERO_SLOT_MAX_COUNT times under the slot grid; each
		/// instance is named with its index prefixed to this path.
		/// </summary>
		private const string BUILDING_HERO_SLOT_ITEM = "Prefab/GarrisonBuildingHeroSlotItem";

		private const string BUILDING_UPGRADE_EFFECT = "BundleResources/0_ART_FX_ui_Fx/UIFx_Buildcompleted";
		private const string BUILDING_ACQUIRE_UPGRADE_EFFECT = "BundleResources/0_ART_FX_ui_Fx/UIFx_Garrison_Acquire_plus";
		private const string BUILDING_HERO_SLOT_UPGRADE_EFFECT = "BundleResources/0_ART_FX_ui_Fx/UIFx_Garrison_HeroSlot_plus";
		private const string BUILDING_HERO_PLACEMENT_EFFECT = "BundleResources/0_ART_FX_ui_Fx/UIFx_Garrison_HeroPlacement_complete";

		//View Parts
		private Dictionary<int, GameObject> _viewParts;
		/// <summary>
		/// Child objects of the building information, action button and hero inventory window
		/// containers, each keyed like its matching enum.
		/// </summary>
		private Dictionary<int, GameObject> _buildingInformationParts;
		private Dictionary<int, GameObject> _buildingActionButtons;
		private Dictionary<int, GameObject> _heroInventoryWindowParts;

		/// <summary>
		/// Effect objects created hidden in SetGarrisonBuildingEffect; the two lists hold one
		/// effect per hero slot, in slot order.
		/// </summary>
		private GameObject _garrisonBuildingUpgradeEffect;
		private GameObject _garrisonBuildingAcquireUpgradeEffect;
		private List<GameObject> _garrisonBuildingHeroSlotUpgradeEffect;
		private List<GameObject> _garrisonBuildingHeroPlacementEffect;

		//Garrison Texture
		private UITexture _garrisonBackground;
		//Garrison Title
		private UILabel _garrisonName;

		//Building Information Parts
		private UISprite _buildingIcon;
		private UILabel _buildingName;
		private UILabel _buildingLevel;
		private UITexture _buildingRewardTypeTexture;
		private UILabel _buildingRewardQuantity;
		private UILabel _buildingPlusRewardQuantity;
		private UILabel _buildingWorkRemainingTime;
		private UIGrid _buildingHeroSlotListGrid;
		/// <summary>
		/// Always holds BUILDING_HERO_SLOT_MAX_COUNT items after initialization, and every per-slot
		/// loop and effect list is indexed against it.
		/// </summary>
		private List<GarrisonBuildingHeroSlotItem> _buildingHeroSlotItemList;
		private GameObject _buildingHeroPlacementNoLimit;
		/// <summary>
		/// Placement limit icon sprites keyed by limit type; the kNone type is kept apart in
		/// _buildingHeroPlacementNoLimit instead.
		/// </summary>
		private Dictionary<int, List<UISprite>> _buildingHeroPlacementLimit;
		private UILabel _buildingHeroPlacementLimitDescription;

		//HeroPlacement Button
		private UIButton _heroPlacementButton;
		/// <summary>
		/// Lock overlays shown whenever the matching button is disabled by SetButtonState.
		/// </summary>
		private GameObject _heroPlacementButtonLock;

		//BuildingUpgrade Button
		private UIButton _buildingUpgradeButton;
		private GameObject _buildingUpgradeButtonLock;

		//HeroInventory Window
		private Transform _heroInventoryViewParent;

		/// <summary>
		/// Shared inventory view obtained once; it is attached under this window on every open and
		/// detached in CloseView.
		/// </summary>
		private HeroInventoryView _heroInventoryView;

		//Caching Table
		private BaseData.GarrisonData _garrisonTableData;
		/// <summary>
		/// Per-location runtime state from GarrisonManager; this view writes its grade and acquire
		/// time directly after server responses.
		/// </summary>
		private GarrisonLocationInfo _garrisonLocationInformation;
		private BaseData.GarrisonBuildingInfoData _garrisonBuildingTableData;
		/// <summary>
		/// Acquire row with the highest IsInCompletable value, used as the full-work reward, its
		/// duration and its acquire type.
		/// </summary>
		private BaseData.GarrisonBuildingAcquireData _garrisonBuildingMaxCompletableAcquireData;
		private List<BaseData.GarrisonBuildingAcquireData> _garrisonBuildingAcquireTableData;
		private List<BaseData.GarrisonBuildingHeroPlacementData> _garrisonBuildingHeroPlacementTableData;
		private Dictionary<int, BaseData.GarrisonBuildingUpgradeData> _garrisonBuildingUpgradeTableData;
		/// <summary>
		/// Extra reward rows keyed by hero grade, each list holding rows for different hero counts.
		/// </summary>
		private Dictionary<int, List<BaseData.GarrisonBuildingHeroAddAcquireData>> _garrisonBuildingHeroAddAcquireTableData;

		//AddAcqiureValue
		private Dictionary<int, int> _garrisonBuildingHeroAddAcquireValue;

		/// <summary>
		/// Identifiers sent with every request and used for table lookups; _lsn also builds the
		/// popup news key for this location.
		/// </summary>
		private int _gsn;
		private int _lsn;
		private int _bsn;

		//Hero Placement
		private List<SelfInfo.Character> _selectableHeroes;

		/// <summary>
		/// Hero CSNs working here, ordered by their building slot number, so index i fills slot i.
		/// </summary>
		private List<UInt64> _currentWorkingHeroes;
		/// <summary>
		/// Working copy edited in the inventory window; it is compared with _currentWorkingHeroes
		/// in order and becomes the new slot order on save.
		/// </summary>
		private List<UInt64> _selectHeroes;

		//Building Remaining Time
		private DateTime _workingEndTime;
		private bool _isWorking;

		public GarrisonBuildingView()
		{
		}

		/// <summary>
		/// Order matters: every later step reads widgets cached by CacheUIs, and
		/// SetGarrisonBuildingEffect needs the slot items created by SetBuildingHeroSlotListGrid.
		/// </summary>
		protected override void OnInitialize()
		{
			CacheUIs();
			SetBuildingHeroSlotListGrid();
			SetBuildingHeroPlacementLimitObjects();
			SetButtonsListener();
			SetHeroSelectPart();
			SetGarrisonBuildingEffect();
		}

		// Cache UIs
		private void CacheUIs()
		{
			// The inventory window is hidden right after caching so the view always opens on the
			// building information.
			_viewParts = UI.GetUIChildList<GameObject>(this.gameObject);
			_buildingInformationParts = UI.GetUIChildList<GameObject>(_viewParts[(int)Parts.kBuildingInformation]);
			_buildingActionButtons = UI.GetUIChildList<GameObject>(_viewParts[(int)Parts.kBuildingActionButtons]);
			_heroInventoryWindowParts = UI.GetUIChildList<GameObject>(_viewParts[(int)Parts.kHeroInventoryWindow]);
			_viewParts[(int)Parts.kHeroInventoryWindow].SetActive(false);

			_garrisonBackground = _viewParts[(int)Parts.kGarrisonBackground].GetComponent<UITexture>();
			_garrisonName = _viewParts[(int)Parts.kGarrisonName].GetComponent<UILabel>();

			_buildingIcon = _buildingInformationParts[(int)BuildingInformationParts.kBuildingIcon].GetComponent<UISprite>();
			_buildingName = _buildingInformationParts[(int)BuildingInformationParts.kName].GetComponent<UILabel>();
			_buildingLevel = _buildingInformationParts[(int)BuildingInformationParts.kLevel].GetComponent<UILabel>();
			_buildingRewardTypeTexture = _buildingInformationParts[(int)BuildingInformationParts.kRewardTypeTexture].GetComponent<UITexture>();
			_buildingRewardQuantity = _buildingInformationParts[(int)BuildingInformationParts.kRewardQuantity].GetComponent<UILabel>();
			_buildingPlusRewardQuantity = _buildingInformationParts[(int)BuildingInformationParts.kPlusRewardQuantity].GetComponent<UILabel>();
			_buildingWorkRemainingTime = _buildingInformationParts[(int)BuildingInformationParts.kRemainingTime].GetComponent<UILabel>();
			_buildingHeroSlotListGrid = _buildingInformationParts[(int)BuildingInformationParts.kHeroSlotList].GetComponent<UIGrid>();
			_buildingHeroPlacementLimitDescription = _buildingInformationParts[(int)BuildingInformationParts.kHeroPlacementLimitDescription].GetComponent<UILabel>();
		}

		private void SetBuildingHeroSlotListGrid()
		{
			_buildingHeroSlotItemList = new List<GarrisonBuildingHeroSlotItem>();
			GameObject createObject = null;
			GarrisonBuildingHeroSlotItem garrisonBuildingHeroSlotItem = null;
			for (int i = 0; i < BUILDING_HERO_SLOT_MAX_COUNT; i++)
			{
				// Each slot is its own prefab instance under the grid; clicking any slot runs the
				// same HeroPlacementButton handler as the main placement button.
				createObject = ResourceLoader.CreatePrefab(BUILDING_HERO_SLOT_ITEM, _buildingHeroSlotListGrid.transform);
				createObject.name = Util.StringFormat(i.ToString(), "_", BUILDING_HERO_SLOT_ITEM);
				garrisonBuildingHeroSlotItem = createObject.GetComponentInChildren<GarrisonBuildingHeroSlotItem>();
				garrisonBuildingHeroSlotItem.Initialize(new EventDelegate(HeroPlacementButton));
				_buildingHeroSlotItemList.Add(garrisonBuildingHeroSlotItem);
			}
			// Lays out the six new slot items once; later code only toggles their state.
			_buildingHeroSlotListGrid.Reposition();
		}

		private void SetBuildingHeroPlacementLimitObjects()
		{
			_buildingHeroPlacementLimit = new Dictionary<int, List<UISprite>>();

			Dictionary<int, GameObject> heroPlacementLimitObjectList = UI.GetUIChildList<GameObject>(_buildingInformationParts[(int)BuildingInformationParts.kHeroPlacementLimitInformation]);
			// Each child of the placement limit object is keyed by a limit type: the kNone child
			// becomes the no-limit marker, and every other key stores its child sprites in key
			// order as icon slots for that type.
			IDictionaryEnumerator enumerator = (IDictionaryEnumerator)heroPlacementLimitObjectList.GetEnumerator();
			GameObject heroPlacementLimitObject = null;
			while (enumerator.MoveNext())
			{
				heroPlacementLimitObject = enumerator.Value as GameObject;
				if ((int)enumerator.Key == (int)BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType.kNone)
				{
					_buildingHeroPlacementNoLimit = heroPlacementLimitObject;
				}
				else
				{
					_buildingHeroPlacementLimit.Add((int)enumerator.Key, new List<UISprite>(UI.GetUIChildList<UISprite>(heroPlacementLimitObject).Values));
				}
			}
		}


		private void SetButtonsListener()
		{
			_heroPlacementButton = _viewParts[(int)Parts.kHeroPlacementButton].GetComponent<UIButton>();
			// The lock overlay is the kLock child of each button and is toggled opposite to the
			// button's enabled state.
			_heroPlacementButtonLock = UI.GetUIChildList<GameObject>(_heroPlacementButton.gameObject)[(int)Button.kLock];
			EventDelegate.Add(_heroPlacementButton.onClick, new EventDelegate.Callback(HeroPlacementButton));

			_buildingUpgradeButton = _viewParts[(int)Parts.kBuildingUpgradeButton].GetComponent<UIButton>();
			_buildingUpgradeButtonLock = UI.GetUIChildList<GameObject>(_buildingUpgradeButton.gameObject)[(int)Button.kLock];
			EventDelegate.Add(_buildingUpgradeButton.onClick, new EventDelegate.Callback(BuildingUpgradeButton));
		}

		//Hero
		private void SetHeroSelectPart()
		{
			_heroInventoryViewParent = _heroInventoryWindowParts[(int)HeroInventoryWindowParts.kHeroInventoryViewParent].transform;
			// Taken once here; SetupView attaches it and sets its select callback on every open.
			_heroInventoryView = AttachUIBase.GetView<HeroInventoryView>(AttachUINo.HeroInventory);


			UIButton temp = null;
			temp = _heroInventoryWindowParts[(int)HeroInventoryWindowParts.kSelectFinish].GetComponent<UIButton>();
			EventDelegate.Add(temp.onClick, new EventDelegate.Callback(HeroSelectFinish));
			
			temp = _heroInventoryWindowParts[(int)HeroInventoryWindowParts.kSelectCancel].GetComponent<UIButton>();
			EventDelegate.Add(temp.onClick, new EventDelegate.Callback(CloseHeroInventory));


			temp = _buildingActionButtons[(int)BuildingActionButtons.kStartWorking].GetComponent<UIButton>();
			EventDelegate.Add(temp.onClick, new EventDelegate.Callback(StartWorkingButton));
			
			temp = _buildingActionButtons[(int)BuildingActionButtons.kStopWorking].GetComponent<UIButton>();
			EventDelegate.Add(temp.onClick, new EventDelegate.Callback(StopWorkingButton));
			
			temp = _buildingActionButtons[(int)BuildingActionButtons.kReceiveReward].GetComponent<UIButton>();
			EventDelegate.Add(temp.onClick, new EventDelegate.Callback(ReceiveRewardButton));

			// Collections are created once and cleared on reuse, so the loaders never have to
			// allocate them.
			_garrisonBuildingHeroAddAcquireValue = new Dictionary<int, int>();
			_currentWorkingHeroes = new List<ulong>();
			_selectableHeroes = new List<SelfInfo.Character>();
			_selectHeroes = new List<ulong>();
		}

		//Upgrade Effect
		private void SetGarrisonBuildingEffect()
		{
			// The building upgrade effect sits a quarter of the icon height below the icon's
			// center; the others are centered on their widgets.
			_garrisonBuildingUpgradeEffect = CreateEffect(BUILDING_UPGRADE_EFFECT, _buildingIcon, Vector3.down * (_buildingIcon.localSize.y * 0.25f));
			_garrisonBuildingAcquireUpgradeEffect = CreateEffect(BUILDING_ACQUIRE_UPGRADE_EFFECT, _buildingRewardQuantity, Vector3.zero);

			_garrisonBuildingHeroSlotUpgradeEffect = new List<GameObject>();
			_garrisonBuildingHeroPlacementEffect = new List<GameObject>();
			GameObject instantiateEffect = null;
			// One slot upgrade effect and one placement effect per slot, so index i of each list
			// belongs to slot i.
			for (int i = 0; i < _buildingHeroSlotItemList.Count; i++)
			{
				instantiateEffect = CreateEffect(BUILDING_HERO_SLOT_UPGRADE_EFFECT, _buildingHeroSlotItemList[i].Background, Vector3.zero);
				_garrisonBuildingHeroSlotUpgradeEffect.Add(instantiateEffect);

				instantiateEffect = CreateEffect(BUILDING_HERO_PLACEMENT_EFFECT, _buildingHeroSlotItemList[i].HeroThumbnail, Vector3.zero);
				_garrisonBuildingHeroPlacementEffect.Add(instantiateEffect);
			}
		}

		/// <summary>
		/// Detaches the shared hero inventory view before the base close so it is free for other
		/// screens.
		/// </summary>
		public override void CloseView()
		{
			//Detach
			_heroInventoryView.Detach();

			//Stop Coroutine
			StopCoroutine(RemainingTimer());

			base.CloseView();
		}

		/// <summary>
		/// Reopens with the gsn, lsn and bsn kept from the last SetDataWithOpen call.
		/// </summary>
		public override void OpenView()
		{
			base.OpenView();
			SetupView();
		}

		/// <summary>
		/// Identifiers must be stored before SetupView, since every table lookup and request there
		/// reads them.
		/// </summary>
		public void SetDataWithOpen(int gsn, int lsn, int bsn)
		{
			_gsn = gsn;
			_lsn = lsn;
			_bsn = bsn;
			base.OpenView();
			SetupView();
		}

		/// <summary>
		/// Hides all effects left running from the last visit, attaches the inventory view, loads
		/// data and redraws the screen; on data failure it stops before any redraw.
		/// </summary>
		private void SetupView()
		{
			//Effect
			_garrisonBuildingUpgradeEffect.SetActive(false);
			_garrisonBuildingAcquireUpgradeEffect.SetActive(false);
			for (int i = 0; i < _buildingHeroSlotItemList.Count; i++)
			{
				_garrisonBuildingHeroSlotUpgradeEffect[i].SetActive(false);
				_garrisonBuildingHeroPlacementEffect[i].SetActive(false);
			}

			//HeroInventory
			_heroInventoryView.Attach(_heroInventoryViewParent);
			// Fixed local placement of the attached inventory list inside this window.
			_heroInventoryView.SetAttachViewLocalPosition(new Vector3(-377.0f, 434.0f, 0.0f));
			_heroInventoryView.SetSelectEventDelegate(new EventDelegate(HeroItemSelect));
			
			// SetGarrisonBuildingData has already logged and run the back button on failure; the
			// pending work-complete news for this location is removed as well.
			if (!SetGarrisonBuildingData())
			{
				MonoSingleton<PopUpNewsData>.Instance.RemoveNews(PopUpNewsData.Type.GarrisonLocationWorkComplete.ToString() + _lsn.ToString());
				return;
			}

			SetGarrisonBuildingViewUI();


			// Runs after the UI fill so the button set matches the _isWorking value just loaded.
			SetButtonState();

			
			// The countdown runs only while working; otherwise the label keeps the full work time
			// set by SetBuildingRemainingTime.
			if (_isWorking)
			{
				//Remaining Timer
				StartCoroutine(RemainingTimer());
			}

			// First visit runs the work start tutorial, whose callback starts work; after that the
			// building info soft guide is shown once.
			if (!MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kGarrisonBuildingWorkStartComplete))
			{
				EventDelegate callback = new EventDelegate(GarrisonBuildingWorkStartTake_1);
				MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kGarrisonBuildingWorkStart, callback);
			}
			else if (!MonoSingleton<TutorialProcessInfo>.Instance.IsShowenSoftGuide(TutorialProcessInfo.SoftGuideFlag.GarrisonBuildingInfo))
			{
				MonoSingleton<TutorialProcessInfo>.Instance.ShowSoftGuide(TutorialProcessInfo.SoftGuideFlag.GarrisonBuildingInfo);
			}
		}

		/// <summary>
		/// Each Set...Data loader below stores its lookup into a field and returns false when the
		/// lookup is missing.
		/// </summary>
		private bool SetGarrisonTableData()
		{
			_garrisonTableData = Singleton<BaseData>.Instance.GetGarrisonData(_gsn);
			if (_garrisonTableData == null)
			{
				return false;
			}
			return true;
		}

		private bool SetGarrisonLocationInformation()
		{
			_garrisonLocationInformation = MonoSingleton<GarrisonManager>.Instance.GetGarrisonLocationInformation(_gsn, _lsn);
			if (_garrisonLocationInformation == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Loads five building tables by bsn; placement and hero add-acquire tables fail when empty
		/// rather than null, while the acquire list may be empty and still pass.
		/// </summary>
		private bool SetGarrisonBuildingTableData()
		{
			_garrisonBuildingTableData = Singleton<BaseData>.Instance.GetGarrisonBuildingData(_bsn);
			if (_garrisonBuildingTableData == null)
			{
				return false;
			}

			_garrisonBuildingAcquireTableData = Singleton<BaseData>.Instance.GetGarrisonBuildingAcquireData(_bsn);
			if (_garrisonBuildingAcquireTableData == null)
			{
				return false;
			}

			_garrisonBuildingHeroPlacementTableData = Singleton<BaseData>.Instance.GetGarrisonBuildingHeroPlacementData(_bsn);
			if (_garrisonBuildingHeroPlacementTableData.Count <= 0)
			{
				return false;
			}

			_garrisonBuildingUpgradeTableData = Singleton<BaseData>.Instance.GetGarrisonBuildingUpgradeData(_bsn);
			if (_garrisonBuildingUpgradeTableData == null)
			{
				return false;
			}

			_garrisonBuildingHeroAddAcquireTableData =Singleton<BaseData>.Instance.GetGarrisonBuildingHeroAddAcquireData(_bsn);
			if (_garrisonBuildingHeroAddAcquireTableData.Count <= 0)
			{
				return false;
			}
			return true;
		}

		//최대 획득 수치 찾기
		private void SetBuildingMaxCompletableAcquireData()
		{
			int maxCompletbleValue = -1;
			BaseData.GarrisonBuildingAcquireData checkData = null;
			BaseData.GarrisonBuildingAcquireData maxCompletableAcquireData = null;
			for (int i = 0; i < _garrisonBuildingAcquireTableData.Count; i++)
			{
				checkData = _garrisonBuildingAcquireTableData[i];
				if (maxCompletbleValue < checkData.IsInCompletable)
				{
					maxCompletbleValue = checkData.IsInCompletable;
					maxCompletableAcquireData = checkData;
				}
			}
			_garrisonBuildingMaxCompletableAcquireData = maxCompletableAcquireData;
		}

		//Selectable Hero
		private void SetBuildingSelectableHeroes()
		{
			_selectableHeroes.Clear();

			List<UInt64> charInvenCSNList = SelfInfo.Instance.CharCSNList;
			List<SelfInfo.Character> deckHeroList = SelfInfo.Instance.GetDeckCharacterList();

			SelfInfo.Character checkCharacter = null;
			SelfInfo.Character resultCharacter = null;

			BaseData.GarrisonBuildingHeroPlacementData placementData = null;

			for (int i = 0; i < charInvenCSNList.Count; i++)
			{
				checkCharacter = SelfInfo.Instance.GetCharFromCharInven(charInvenCSNList[i]);
				resultCharacter = null;
				
				// Excluded: the face character, any hero in the deck, and any hero working at a
				// different location; heroes already working at this location stay eligible.
				if (checkCharacter.CSN == SelfInfo.Instance.GetFaceCharacter().CSN)
				{
					continue;
				}

				if (deckHeroList.Contains(checkCharacter))
				{
					continue;
				}
				
				if (checkCharacter.IsWorkingHero() && !checkCharacter.IsSameLocationWorkingHero(_lsn))
				{
					continue;	
				}

				// A hero passes when any one placement row accepts it, and the break keeps each
				// hero in the list once. A kNone row sets the result before the switch, so it
				// accepts every hero that reached this point.
				for (int j = 0; j < _garrisonBuildingHeroPlacementTableData.Count; j++)
				{
					placementData = _garrisonBuildingHeroPlacementTableData[j];

					if (placementData.PlacementLimitType == (int)BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType.kNone)
					{
						resultCharacter = checkCharacter;
					}

					switch ((BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType)placementData.PlacementLimitType)
					{
						case BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType.kClass:
						{
							// Class rows compare the class enum, sub class rows the raw Genii
							// value, and elemental rows the element enum against
							// PlacementLimitValue.
							if (checkCharacter.tableData.Class == (BaseData.Character.ECLASS)placementData.PlacementLimitValue) resultCharacter = checkCharacter;
							break;
						}
						case BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType.kSubClass:
						{
							if (checkCharacter.tableData.Genii == placementData.PlacementLimitValue) resultCharacter = checkCharacter;
							break;
						}
						case BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType.kElemental:
						{
							if (checkCharacter.tableData.Element == (BaseData.Character.EATTACK_TYPE3) placementData.PlacementLimitValue) resultCharacter = checkCharacter;
							break;
						}
					}
					if (resultCharacter != null)
					{
						_selectableHeroes.Add(resultCharacter);
						break;
					}
				}
			}
		}

		//Current Hero
		private void SetBuildingWorkingHeroes()
		{
			_currentWorkingHeroes.Clear();
			//temp Pair
			Dictionary<int, UInt64> tempWorkingHeroList = new Dictionary<int, ulong>();

			IDictionaryEnumerator ide = (IDictionaryEnumerator)SelfInfo.Instance.CharInven.GetEnumerator();
			SelfInfo.Character checkCharacter = null;
			while (ide.MoveNext())
			{
				if (((SelfInfo.Character) ide.Value).IsSameLocationWorkingHero(_lsn))
				{
					checkCharacter = ide.Value as SelfInfo.Character;
					// Two heroes reporting the same slot number make Dictionary.Add throw.
					tempWorkingHeroList.Add(checkCharacter.GetBuildingHeroSlotNo(), checkCharacter.CSN);
				}
			}

			// Probes slot numbers from 0 up to the hero count minus one; a missing number is
			// logged and skipped. Example: heroes in slots 0 and 2 give a count of 2, so slot 0 is
			// copied and slot 1 is logged.
			for (int i = 0; i < tempWorkingHeroList.Count; i++)
			{
				if (!tempWorkingHeroList.ContainsKey(i))
				{
					Debug.LogWarning("GarrisonBuildingView : SetBuildingWorkingHeroes - No Hero Slot No " + i.ToString());
					continue;
				}

				_currentWorkingHeroes.Add(tempWorkingHeroList[i]);

			}
		}

		/// <summary>
		/// Turns the working heroes into bonus amounts per reward type: count heroes per grade,
		/// find the add-acquire row for that grade whose PlaceCount equals the count, and sum
		/// AddValue under its AddValueType.
		/// </summary>
		private void SetBuildingHeroAddAcquireValue()
		{
			_garrisonBuildingHeroAddAcquireValue.Clear();
			Dictionary<int, int> workingHeroGradeTable = new Dictionary<int, int>();

			//SetTable
			SelfInfo.Character checkCharacter = null;
			// Example: three working heroes of grades 4, 4 and 5 give the grade table {4: 2, 5:
			// 1}.
			for (int i = 0; i < _currentWorkingHeroes.Count; i++)
			{
				checkCharacter = SelfInfo.Instance.GetCharFromCharInven(_currentWorkingHeroes[i]);
				if (!workingHeroGradeTable.ContainsKey((int)checkCharacter.tableData.Grade))
				{
					workingHeroGradeTable.Add((int)checkCharacter.tableData.Grade, 0);
				}
				workingHeroGradeTable[(int)checkCharacter.tableData.Grade]++;
			}

			//중첩 가능
			//SetValue
			IDictionaryEnumerator ide = (IDictionaryEnumerator)workingHeroGradeTable.GetEnumerator();
			int checkGradeCount = 0;
			int addAcquireValueType = 0;
			int addAcquireValue = 0;
			int checkPlaceCount = 0;

			BaseData.GarrisonBuildingHeroAddAcquireData checkBuildingHeroAddAcquireData = null;

			while (ide.MoveNext())
			{
				checkGradeCount = (int) ide.Value;
				addAcquireValue = 0;
				checkPlaceCount = 0;
				if (!_garrisonBuildingHeroAddAcquireTableData.ContainsKey((int)ide.Key))
				{
					continue;
				}

				// Only an exact PlaceCount match counts, and when several rows match, the last one
				// wins. Example: grade 4 with count 2 and a row of PlaceCount 2, type 1, value 50
				// gives a bonus of 50 under type 1.
				for (int i = 0; i < _garrisonBuildingHeroAddAcquireTableData[(int)ide.Key].Count; i++)
				{
					checkBuildingHeroAddAcquireData = _garrisonBuildingHeroAddAcquireTableData[(int)ide.Key][i];
					if (checkGradeCount == checkBuildingHeroAddAcquireData.PlaceCount)
					{
						addAcquireValueType = checkBuildingHeroAddAcquireData.AddValueType;
						addAcquireValue = checkBuildingHeroAddAcquireData.AddValue;
						checkPlaceCount = checkBuildingHeroAddAcquireData.PlaceCount;
					}
				}

				
				// When no row matched, addAcquireValue is 0, so the entry added or updated gains
				// nothing.
				if (!_garrisonBuildingHeroAddAcquireValue.ContainsKey(addAcquireValueType))
				{
					_garrisonBuildingHeroAddAcquireValue.Add(addAcquireValueType, addAcquireValue);
				}
				else
				{
					_garrisonBuildingHeroAddAcquireValue[addAcquireValueType] += addAcquireValue;
				}
			}
		}

		/// <summary>
		/// An empty NextAcquireTime means idle; otherwise it is parsed and converted to UTC as the
		/// work end.
		/// </summary>
		private void SetBuildingWorkingEndTime()
		{
			if (string.IsNullOrEmpty(_garrisonLocationInformation.NextAcquireTime))
			{
				_isWorking = false;
				return;
			}
			_isWorking = true;
			_workingEndTime = DateTime.Parse(_garrisonLocationInformation.NextAcquireTime).ToUniversalTime();
		}

		/// <summary>
		/// Loads the garrison table, then the location state, then the building tables, stopping at
		/// the first failure; the derived data after them all read those fields.
		/// </summary>
		private bool SetGarrisonBuildingData()
		{
			if (!SetGarrisonTableData())
			{
				Debug.LogError("GarrisonBuildingView : Failed To SetGarrisonBuildingData gsn " + _gsn.ToString());
				MonoSingleton<BackButton>.Instance.RunBackButton();
				return false;
			}

			if (!SetGarrisonLocationInformation())
			{
				Debug.LogError("GarrisonBuildingView : Failed To SetGarrisonLocationInformation gsn " + _gsn.ToString());
				MonoSingleton<BackButton>.Instance.RunBackButton();
				return false;
			}

			if (!SetGarrisonBuildingTableData())
			{
				Debug.LogError("GarrisonBuildingView : Failed To SetGarrisonBuildingTableData bsn " + _bsn.ToString());
				MonoSingleton<BackButton>.Instance.RunBackButton();
				return false;
			}

			SetBuildingMaxCompletableAcquireData();
			// Working heroes must load before SetBuildingHeroAddAcquireValue, which reads them,
			// and the max acquire row must load before any reward display.
			SetBuildingWorkingHeroes();
			// Clears any half-finished selection left from an earlier open.
			_selectHeroes.Clear();
			SetBuildingSelectableHeroes();
			SetBuildingHeroAddAcquireValue();
			SetBuildingWorkingEndTime();
			return true;
		}

		private void SetBuildingIcon()
		{
			// Icon, upgrade data and slot counts below are all looked up by the current building
			// grade, which must exist as a key of the upgrade table.
			_buildingIcon.spriteName = _garrisonBuildingUpgradeTableData[_garrisonLocationInformation.CurrentBulidingGrade].BuildingImage;
		}

		private void SetBuildingLevel()
		{
			// Example: grade 3 of max 10 appends " 3/10" to localized string 125.
			string value = string.Format(" {0}/{1}", _garrisonLocationInformation.CurrentBulidingGrade, _garrisonBuildingTableData.MaxGrade);
			_buildingLevel.text = Util.StringFormat(_Lang.Str(125), value);
		}

		/// <summary>
		/// The plus amount is the grade's PlusAquireValue plus the hero bonus stored under the max
		/// acquire row's reward type. Example: 20 from grade and 15 from heroes shows "(+35)".
		/// </summary>
		private void SetBuildingPlusRewardQuantity()
		{
			int plusAcquireValue = _garrisonBuildingUpgradeTableData[_garrisonLocationInformation.CurrentBulidingGrade].PlusAquireValue;
			int heroGradePlusAcquireValue = 0;
			if (_garrisonBuildingHeroAddAcquireValue.ContainsKey(_garrisonBuildingMaxCompletableAcquireData.AcquireType))
			{
				heroGradePlusAcquireValue = _garrisonBuildingHeroAddAcquireValue[_garrisonBuildingMaxCompletableAcquireData.AcquireType];
			}

			_buildingPlusRewardQuantity.text = Util.StringFormat("(+", Util.GetPriceStringFromValue(plusAcquireValue + heroGradePlusAcquireValue), ")");
		}

		/// <summary>
		/// Without an argument it shows the full work duration of the max acquire row; the
		/// countdown passes the live remaining time instead.
		/// </summary>
		private void SetBuildingRemainingTime(TimeSpan? timeSpan = null)
		{
			TimeSpan remainTime;
			if (timeSpan == null)
			{
				remainTime = TimeSpan.FromMinutes(_garrisonBuildingMaxCompletableAcquireData.NeedCompleteMinute);
			}
			else
			{
				remainTime = (TimeSpan) timeSpan;
			}

			// At one day or more, a format with days is used; a zero or negative span is shown as
			// 0, 0, 0 rather than negative parts. Example: 1 day 2 hours 5 minutes 7 seconds uses
			// string 1208 with 1, 2, 5, 7.
			if ((int) remainTime.TotalDays > 0)	
			{
				_buildingWorkRemainingTime.text = string.Format(_Lang.Str(1208), (int)remainTime.TotalDays, remainTime.Hours, remainTime.Minutes, remainTime.Seconds);
			}
			else if (remainTime.TotalSeconds > 0)
			{
				_buildingWorkRemainingTime.text = string.Format(_Lang.Str(1000), remainTime.Hours, remainTime.Minutes, remainTime.Seconds);
			}
			else
			{
				_buildingWorkRemainingTime.text = string.Format(_Lang.Str(1000), 0, 0, 0);
			}
		}

		/// <summary>
		/// Labels each slot with the lowest grade that opens it, taken from each upgrade row's
		/// ExtendHeroSlotCount.
		/// </summary>
		private void SetBuildingHeroSlotUnlockLevel()
		{
			for (int i = 0; i < _buildingHeroSlotItemList.Count; i++)
			{
				_buildingHeroSlotItemList[i].ResetOpenLevel();
			}

			IDictionaryEnumerator ide = (IDictionaryEnumerator)_garrisonBuildingUpgradeTableData.GetEnumerator();
			BaseData.GarrisonBuildingUpgradeData garrisonBuildingUpgradeData = null;
			int startIndex = 0;
			// Walks the upgrade table in its enumeration order, and each row that raises the slot
			// count labels only the newly opened slots. Example: grade 1 opens 2, grade 2 opens 2,
			// grade 3 opens 4, so slots 0 and 1 show 1 and slots 2 and 3 show 3.
			while (ide.MoveNext())
			{
				garrisonBuildingUpgradeData = ide.Value as BaseData.GarrisonBuildingUpgradeData;
				if (startIndex < garrisonBuildingUpgradeData.ExtendHeroSlotCount)
				{
					for (int i = startIndex; i < garrisonBuildingUpgradeData.ExtendHeroSlotCount; i++)
					{
						_buildingHeroSlotItemList[i].SetOpenLevel(garrisonBuildingUpgradeData.BuildGrade);
					}
					startIndex = garrisonBuildingUpgradeData.ExtendHeroSlotCount;
				}
			}

		}

		/// <summary>
		/// Slots at or beyond the building's MaxHeroPlacement are both locked and unusable; below
		/// it, they are unlocked only under the current grade's ExtendHeroSlotCount. Example: max 4
		/// and count 2 open slots 0 to 1, lock 2 to 3, and mark 4 to 5 unusable.
		/// </summary>
		private void SetBuildingHeroSlotLockState()
		{
			int extendSlotCount = _garrisonBuildingUpgradeTableData[_garrisonLocationInformation.CurrentBulidingGrade].ExtendHeroSlotCount;
			
			bool isLock = true;
			bool isUnusable = true;
			GarrisonBuildingHeroSlotItem garrisonBuildingHeroSlotItem = null;
			for (int i = 0; i < _buildingHeroSlotItemList.Count; i++)
			{
				garrisonBuildingHeroSlotItem = _buildingHeroSlotItemList[i];

				//슬롯 기본 잠금
				isLock = true;
				isUnusable = true;

				//기본 슬롯 해제
				if (i < _garrisonBuildingTableData.MaxHeroPlacement)
				{
					isLock = (i >= extendSlotCount);
					isUnusable = false;
				}

				garrisonBuildingHeroSlotItem.SetLock(isLock);
				garrisonBuildingHeroSlotItem.SetUnusable(isUnusable);
			}
		}

		/// <summary>
		/// Flags a slot whose working hero is no longer selectable, for example a hero since moved
		/// into the deck.
		/// </summary>
		private void SetBuildingHeroSlotUsableState()
		{
			int extendSlotCount = _garrisonBuildingUpgradeTableData[_garrisonLocationInformation.CurrentBulidingGrade].ExtendHeroSlotCount;

			GarrisonBuildingHeroSlotItem garrisonBuildingHeroSlotItem = null;
			SelfInfo.Character checkCharacter = null;
			bool isError = false;
			for (int i = 0; i < _buildingHeroSlotItemList.Count; i++)
			{
				garrisonBuildingHeroSlotItem = _buildingHeroSlotItemList[i];

				isError = false;
				// A zero CSN or a slot past the working list counts as empty and never shows an
				// error.
				if (i < _currentWorkingHeroes.Count && _currentWorkingHeroes[i] != 0)
				{
					checkCharacter = SelfInfo.Instance.GetCharFromCharInven(_currentWorkingHeroes[i]);
					if (!_selectableHeroes.Contains(checkCharacter))
					{
						isError = true;
					}
				}
				garrisonBuildingHeroSlotItem.SetError(isError);
			}
		}

		/// <summary>
		/// Clears every thumbnail, then draws heroes only in slots the current grade has opened.
		/// </summary>
		private void SetBuildingHeroThumbnail()
		{
			int extendSlotCount = _garrisonBuildingUpgradeTableData[_garrisonLocationInformation.CurrentBulidingGrade].ExtendHeroSlotCount;

			GarrisonBuildingHeroSlotItem garrisonBuildingHeroSlotItem = null;
			SelfInfo.Character checkCharacter = null;
			for (int i = 0; i < _buildingHeroSlotItemList.Count; i++)
			{
				garrisonBuildingHeroSlotItem = _buildingHeroSlotItemList[i];
				garrisonBuildingHeroSlotItem.ResetHeroThumbnail();

				if (i >= extendSlotCount)
				{
					continue;
				}

				if ( i < _currentWorkingHeroes.Count && _currentWorkingHeroes[i] != 0)
				{
					checkCharacter = SelfInfo.Instance.GetCharFromCharInven(_currentWorkingHeroes[i]);
					garrisonBuildingHeroSlotItem.SetHeroThumbnail(checkCharacter.tableData.ImageName);
				}
			}
		}

		/// <summary>
		/// Builds sprite names grouped by limit type from the placement rows; a kNone row anywhere
		/// shows only the no-limit marker and skips the icons.
		/// </summary>
		private void SetBuildingHeroPlacementLimit()
		{
			Dictionary<int, List<string>> heroPlacementLimitStringTable = new Dictionary<int, List<string>>();
			bool isNoLimit = false;
			string checkValue = string.Empty;


			BaseData.GarrisonBuildingHeroPlacementData heroPlacementData = null;
			for (int i = 0; i < _garrisonBuildingHeroPlacementTableData.Count; i++)
			{
				heroPlacementData = _garrisonBuildingHeroPlacementTableData[i];
				if (heroPlacementData.PlacementLimitType == (int) BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType.kNone)
				{
					isNoLimit = true;
					break;
				}

				switch ((BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType)heroPlacementData.PlacementLimitType)
				{
					case BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType.kClass:
					{
						// Sprite names: "class_" plus the lower-case class name, "genii_" plus the
						// raw value, or the lower-case element name.
						checkValue = Util.StringFormat("class_", ((BaseData.Character.ECLASS)heroPlacementData.PlacementLimitValue).ToString().ToLower());
						break;
					}
					case BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType.kSubClass:
					{
						checkValue = Util.StringFormat("genii_", heroPlacementData.PlacementLimitValue.ToString());
						break;
					}
					case BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType.kElemental:
					{
						checkValue = ((BaseData.Character.EATTACK_TYPE3)heroPlacementData.PlacementLimitValue).ToString().ToLower();
						break;
					}
				}

				if (!heroPlacementLimitStringTable.ContainsKey(heroPlacementData.PlacementLimitType))
				{
					heroPlacementLimitStringTable.Add(heroPlacementData.PlacementLimitType, new List<string>());
				}
				heroPlacementLimitStringTable[heroPlacementData.PlacementLimitType].Add(checkValue);
			}

			_buildingHeroPlacementNoLimit.SetActive(isNoLimit);
			if (isNoLimit)
			{
				return;
			}

			// Every icon for limit types 1 up to kCount minus one is hidden first, so icons from
			// an earlier building do not stay on screen.
			for (int i = 1; i < (int)BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType.kCount; i++)
			{
				if (!_buildingHeroPlacementLimit.ContainsKey(i))
				{
					Debug.LogError("Garrison Building View : SetBuildingHeroPlacementLimit - No buildingHeroPlacementLimit Object Key " + i.ToString());
					continue;
				}

				for (int j = 0; j < _buildingHeroPlacementLimit[i].Count; j++)
				{
					_buildingHeroPlacementLimit[i][j].gameObject.SetActive(false);
				}
			}

			// Fills icons in row order per type and drops names beyond the icons available for
			// that type.
			for (int i = 1; i < (int)BaseData.GarrisonBuildingHeroPlacementData.HeroPlacementLimitType.kCount; i++)
			{
				if (!heroPlacementLimitStringTable.ContainsKey(i))
				{
					continue;
				}
				for (int j = 0; j < heroPlacementLimitStringTable[i].Count; j++)
				{
					if (j >= _buildingHeroPlacementLimit[i].Count)
					{
						break;
					}
					_buildingHeroPlacementLimit[i][j].spriteName = heroPlacementLimitStringTable[i][j];
					_buildingHeroPlacementLimit[i][j].gameObject.SetActive(true);
				}
			}

			heroPlacementLimitStringTable.Clear();
		}


		/// <summary>
		/// Fills static text and textures, then delegates the reward, time and slot widgets; it
		/// needs SetGarrisonBuildingData to have succeeded.
		/// </summary>
		private void SetGarrisonBuildingViewUI()
		{
			_garrisonBackground.mainTexture = Util.GetBackgroundTexture(_garrisonTableData.GarrisonBackground);
			_garrisonName.text = MonoSingleton<GarrisonManager>.Instance.GarrisonName;

			//상단 건물 이름
			_buildingName.text = _garrisonBuildingTableData.StringName;

			// The reward texture and amount come from the max acquire row, i.e. the
			// full-completion reward.
			_buildingRewardTypeTexture.mainTexture = Util.GetMaterialTexture(BaseData.RewardGoodsTextureImageName[_garrisonBuildingMaxCompletableAcquireData.AcquireType]);
			_buildingRewardQuantity.text = Util.GetPriceStringFromValue(_garrisonBuildingMaxCompletableAcquireData.AcquireValue);
			
			_buildingHeroPlacementLimitDescription.text = _garrisonBuildingTableData.StringPlacementLimitDescription;

			SetBuildingIcon();
			SetBuildingLevel();
			SetBuildingPlusRewardQuantity();
			SetBuildingRemainingTime();

			// Unlock labels come before lock state, error flags and thumbnails, and all four read
			// the current grade's slot count.
			SetBuildingHeroSlotUnlockLevel();
			SetBuildingHeroSlotLockState();
			SetBuildingHeroSlotUsableState();
			SetBuildingHeroThumbnail();
			SetBuildingHeroPlacementLimit();

		}

		/// <summary>
		/// Idle shows Start; working shows Receive once any acquire threshold is reached, otherwise
		/// Stop. Hero placement and upgrade buttons are enabled only when idle.
		/// </summary>
		private void SetButtonState()
		{
			BuildingActionButtons buildingActionButtons = BuildingActionButtons.kNone;
			if (_isWorking)
			{
				bool isReceiveComplete = IsBuildingWorkingProgressedOverMinimumReceiveCompletable();
				if (isReceiveComplete)
				{
					buildingActionButtons = BuildingActionButtons.kReceiveReward;
				}
				else
				{
					buildingActionButtons = BuildingActionButtons.kStopWorking;
				}
			}
			else
			{
				buildingActionButtons = BuildingActionButtons.kStartWorking;
			}

			bool isSet = false;
			// Assumes the action button keys are 0 to Count minus one, matching
			// BuildingActionButtons.
			for (int i = 0; i < _buildingActionButtons.Count; i++)
			{
				isSet = (i == (int) buildingActionButtons);
				_buildingActionButtons[i].SetActive(isSet);
			}

			isSet = (buildingActionButtons == BuildingActionButtons.kStartWorking);
			_heroPlacementButton.isEnabled = isSet;
			_heroPlacementButtonLock.SetActive(!isSet);

			_buildingUpgradeButton.isEnabled = isSet;
			_buildingUpgradeButtonLock.SetActive(!isSet);

		}

		/// <summary>
		/// Updates the time label and buttons, waits until the next whole second of the remaining
		/// time, and starts a fresh copy of itself so waits do not drift. Example: 5.3 s left waits
		/// 0.3 s, then the next run sees about 5.0 s.
		/// </summary>
		private IEnumerator RemainingTimer()
		{
			if (_isWorking)
			{
				// The end time is padded by one second, the same padding used in
				// GetProgressedPercent and the news time.
				TimeSpan remainTime = _workingEndTime.AddMilliseconds(1000.0f) - ServerTime.Now;
				SetBuildingRemainingTime(remainTime);
				SetButtonState();

				Debug.LogWarning(":::::: Garrison Building Timer ::::::");
				Debug.LogWarning(":::::: remainTime.Hours : " + remainTime.Hours.ToString() + "::::::");
				Debug.LogWarning(":::::: remainTime.Minutes : " + remainTime.Minutes.ToString() + "::::::");
				Debug.LogWarning(":::::: remainTime.Seconds : " + remainTime.Seconds.ToString() + "::::::");
				Debug.LogWarning(":::::: remainTime.Milliseconds : " + remainTime.Milliseconds.ToString() + "::::::");
				Debug.LogWarning(":::::: ----------------------- ::::::");
				yield return new WaitForSeconds((float)remainTime.Milliseconds * 0.001f);

				// The chain stops once the remaining time is zero or negative, after the label
				// shows zeros and SetButtonState has run.
				if (remainTime.TotalMilliseconds <= 0)
				{
					yield break;
				}

				//기존의 타이머가 오버되면서 생긴 오차가 생기지 않게 다시 돌림 
				StartCoroutine(RemainingTimer());
			}
		}

		/// <summary>
		/// Opens hero selection only when the current grade opens at least one slot and the
		/// building allows placement at all; otherwise it shows localized message 4098.
		/// </summary>
		private void HeroPlacementButton()
		{
			bool isPlacable = true;
			int extendSlotCount = _garrisonBuildingUpgradeTableData[_garrisonLocationInformation.CurrentBulidingGrade].ExtendHeroSlotCount;
			if (extendSlotCount <= 0)
			{
				isPlacable = false;
			}

			if (_garrisonBuildingTableData.MaxHeroPlacement <= 0)
			{
				isPlacable = false;
			}

			if (!isPlacable)
			{
				MessagePopup.OK(_Lang.Str(4098), "확인", null, "OnOKClicked");
				return;
			}

			OpenHeroInventory();
		}

		/// <summary>
		/// Refuses while working, and disables the global back button so only Finish or Cancel can
		/// close the window.
		/// </summary>
		private void OpenHeroInventory()
		{
			if (_isWorking)
			{
				return;
			}

			MonoSingleton<BackButton>.Instance.ActiveBackButton(false);
			_viewParts[(int) Parts.kHeroInventoryWindow].SetActive(true);

			// Seeds the selection with the current working heroes in slot order, so unchanged
			// confirmation compares equal in HeroSelectFinish.
			_heroInventoryView.SelectedHeroesClear();
			_selectHeroes.Clear();
			for (int i = 0; i < _currentWorkingHeroes.Count; i++)
			{
				_selectHeroes.Add(_currentWorkingHeroes[i]);
				_heroInventoryView.AddSelectHeroCSN(_currentWorkingHeroes[i]);
			}

			_heroInventoryView.SetSelectableHeroList(_selectableHeroes);
			_heroInventoryView.SetItemList(SelfInfo.Instance.CharInven, _selectableHeroes);
		}

		private void CloseHeroInventory()
		{
			MonoSingleton<BackButton>.Instance.ActiveBackButton(true);
			_viewParts[(int) Parts.kHeroInventoryWindow].SetActive(false);
		}

		/// <summary>
		/// Toggles the tapped hero: removal is always allowed, while adding is capped by the slots
		/// opened at the current grade and limited to selectable heroes.
		/// </summary>
		private void HeroItemSelect()
		{
			HeroItemForInven heroItem = HeroItemForInven.current;

			if (!_selectHeroes.Contains(heroItem.heroData.CSN))
			{
				int extendSlotCount = _garrisonBuildingUpgradeTableData[_garrisonLocationInformation.CurrentBulidingGrade].ExtendHeroSlotCount;
				// Example: with 3 slots opened and 3 heroes selected, a fourth shows string 1789
				// formatted with 3.
				if (_selectHeroes.Count >= extendSlotCount)
				{
					//Contents : Hero Placement Limit Count
					MessagePopup.OK(string.Format(_Lang.Str(1789), extendSlotCount), "확인", null, "OnOKClicked");
					return;
				}

				if (!_selectableHeroes.Contains(heroItem.heroData))
				{
					return;
				}

				_selectHeroes.Add(heroItem.heroData.CSN);
				_heroInventoryView.SetSelect(heroItem, true);
			}
			else
			{
				_selectHeroes.Remove(heroItem.heroData.CSN);
				_heroInventoryView.SetSelect(heroItem, false);
			}
		}

		/// <summary>
		/// IsSameList is order-sensitive, so a reordered selection also asks for confirmation; the
		/// yes button calls RequestSetWorkingHeroes by name on this object.
		/// </summary>
		private void HeroSelectFinish()
		{
			//check _selectHero != _workingHero
			//true -> ask save
			//false -> Close

			if (!IsSameList(_currentWorkingHeroes, _selectHeroes))
			{
				MessagePopup.YesNo(_Lang.Str(4079), _Lang.Str(55), _Lang.Str(54), this.gameObject ,"RequestSetWorkingHeroes", null, null , "OnCancelClick", null);
			}
			else
			{
				CloseHeroInventory();
			}
		}

		/// <summary>
		/// Sends the selected CSNs with their grades in the same order; the index in _selectHeroes
		/// becomes each hero's slot number.
		/// </summary>
		private void RequestSetWorkingHeroes()
		{
			List<int> workingHeroesGrades = new List<int>();
			SelfInfo.Character character = null;
			for (int i = 0; i < _selectHeroes.Count; i++)
			{
				character = SelfInfo.Instance.GetCharFromCharInven(_selectHeroes[i]);
				workingHeroesGrades.Add((int)character.tableData.Grade);
			}

			HTTPRequest request = new HTTPRequest("set_working_hero");
			request.EncodeInt("Gsn", _gsn);
			request.EncodeInt("Lsn", _lsn);
			request.EncodeInt("Bsn", _bsn);
			request.EncodeList("WorkingHeroes", _selectHeroes);
			request.EncodeList("WorkingHeroesGrades", workingHeroesGrades);

			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, new HTTPHandlerBase.CallbackOnComplete(ResponseSetWorkingHeroes));
		}

		/// <summary>
		/// A zero Bsn in the response is treated as failure and leaves local state untouched.
		/// </summary>
		private void ResponseSetWorkingHeroes(HTTPResponse res, params object[] param)
		{
			int bsn = res.DecodeInt("Bsn");

			if (bsn == 0)
			{
				MessagePopup.OK(_Lang.Str(4119), "확인", null, "OnOKClicked");
				return;
			}

			//remove currentWorkingHeroes
			SelfInfo.Character character = null;
			// Old heroes are cleared before new ones are assigned, so a hero kept in the selection
			// ends up with its new slot number.
			for (int i = 0; i < _currentWorkingHeroes.Count; i++)
			{
				character = SelfInfo.Instance.GetCharFromCharInven(_currentWorkingHeroes[i]);
				character.ClearGarrisonBuildingInformation();
			}

			//add selectedHeroes
			for (int i = 0; i < _selectHeroes.Count; i++)
			{
				character = SelfInfo.Instance.GetCharFromCharInven(_selectHeroes[i]);
				character.SetBuildingLsn(_lsn);
				character.SetBuildingHeroSlotNo(i);
			}

			//Effect
			for (int i = 0; i < _selectHeroes.Count; i++)
			{
				if (i >= _garrisonBuildingHeroPlacementEffect.Count)
				{
					break;
				}

				ActiveEffect(_garrisonBuildingHeroPlacementEffect[i]);
			}

			// Reloads working heroes from the updated characters, then redraws thumbnails, error
			// flags and the hero bonus in dependency order.
			SetBuildingWorkingHeroes();
			SetBuildingHeroThumbnail();
			SetBuildingHeroSlotUsableState();
			SetBuildingHeroAddAcquireValue();
			SetBuildingPlusRewardQuantity();

			CloseHeroInventory();
		}

		/// <summary>
		/// Refuses past MaxGrade, needs upgrade rows for both current and next grade, and opens the
		/// upgrade popup, which calls BuildingUpgrade with the target grade.
		/// </summary>
		private void BuildingUpgradeButton()
		{
			//Check MaxGrade
			//CurrentBuildingGrade
			int currentGrade = _garrisonLocationInformation.CurrentBulidingGrade;
			int targetGrade = currentGrade + 1;
			if (targetGrade > _garrisonBuildingTableData.MaxGrade)
			{
				MessagePopup.OK(_Lang.Str(4083), "확인", null, "OnOKClicked");
				return;
			}


			if (!_garrisonBuildingUpgradeTableData.ContainsKey(targetGrade))
			{
				Debug.LogError("GarrisonBuildingView : BuildingUpgradeButton - No Upgrade Data Key " + targetGrade.ToString());
				return;
			}

			BaseData.GarrisonBuildingUpgradeData currentGradeData = _garrisonBuildingUpgradeTableData[currentGrade];
			BaseData.GarrisonBuildingUpgradeData targetGradeData = _garrisonBuildingUpgradeTableData[targetGrade];

			PopupBase.GetPopup<GarrisonBuildingUpgradePopup>(PopupUINo.kGarrisonBuildingUpgradePopup).OpenGarrisonBuildingUpgradePopup(currentGradeData, targetGradeData, BuildingUpgrade);
		}

		private void BuildingUpgrade(int targetGrade)
		{
			HTTPRequest request = new HTTPRequest("upgrade_building");
			request.EncodeInt("Gsn", _gsn);
			request.EncodeInt("Lsn", _lsn);
			request.EncodeInt("Bsn", _bsn);
			request.EncodeInt("TargetGrade", targetGrade);

			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, new HTTPHandlerBase.CallbackOnComplete(ResponseBuildingUpgrade));
		}

		/// <summary>
		/// Fails on a zero Bsn or an unchanged grade; otherwise plays effects by comparing the old
		/// and new grade rows, then adopts the server grade.
		/// </summary>
		private void ResponseBuildingUpgrade(HTTPResponse res, params object[] param)
		{
			int bsn = res.DecodeInt("Bsn");
			int serverCurrentBuildingGrade = res.DecodeInt("CurrentBuildingGrade");
			if (bsn == 0)
			{
				MessagePopup.OK(_Lang.Str(4118), "확인", null, "OnOKClicked");
				return;
			}
			if (_garrisonLocationInformation.CurrentBulidingGrade == serverCurrentBuildingGrade)
			{
				Debug.LogError("Garrison Building View : ResponseBuildingGrade Response Same Grade");

				MessagePopup.OK(_Lang.Str(4118), "확인", null, "OnOKClicked");
				return;
			}

			BaseData.GarrisonBuildingUpgradeData beforeGradeData = _garrisonBuildingUpgradeTableData[_garrisonLocationInformation.CurrentBulidingGrade];
			BaseData.GarrisonBuildingUpgradeData nowGradeData = _garrisonBuildingUpgradeTableData[serverCurrentBuildingGrade];
			// When the new grade opens more slots, every opened slot plays the upgrade effect, not
			// only the new ones.
			int tempCount = nowGradeData.ExtendHeroSlotCount - beforeGradeData.ExtendHeroSlotCount;
			if (tempCount > 0)
			{
				for (int i = 0; i < nowGradeData.ExtendHeroSlotCount; i++)
				{
					if (i >= _garrisonBuildingHeroSlotUpgradeEffect.Count)
					{
						break;
					}

					ActiveEffect(_garrisonBuildingHeroSlotUpgradeEffect[i]);
				}
			}

			int addRewardValue = nowGradeData.PlusAquireValue - beforeGradeData.PlusAquireValue;
			if (addRewardValue > 0)
			{
				ActiveEffect(_garrisonBuildingAcquireUpgradeEffect);
			}

			//Data Correction
			_garrisonLocationInformation.CurrentBulidingGrade = serverCurrentBuildingGrade;
			BaseData.GarrisonBuildingUpgradeData garrisonBuildingUpgradeData = _garrisonBuildingUpgradeTableData[_garrisonLocationInformation.CurrentBulidingGrade];

			// The cost subtracted locally is read from the new grade's upgrade row, after the
			// grade has been updated.
			MonoSingleton<UserGoodsManagementBridge>.Instance.CalculateGoods(garrisonBuildingUpgradeData.UpgradeCostType, -(garrisonBuildingUpgradeData.UpgradeCostValue));
			MonoSingleton<FixedUI>.Instance.UpdateUIData();
			SetBuildingIcon();
			SetBuildingLevel();
			SetBuildingPlusRewardQuantity();
			// Only grade-dependent widgets are refreshed here; unlock labels, thumbnails and the
			// placement limit are not redrawn.
			SetBuildingHeroSlotLockState();

			ActiveEffect(_garrisonBuildingUpgradeEffect);
		}

		private void StartWorkingButton()
		{
			MessagePopup.YesNo(_Lang.Str(4077), _Lang.Str(55), _Lang.Str(54), this.gameObject, "RequestStartWorking", null, null, "OnCancelClick", null);
		}
		/// <summary>
		/// Refuses when any working hero is no longer selectable, the same case
		/// SetBuildingHeroSlotUsableState flags with an error.
		/// </summary>
		private void RequestStartWorking()
		{
			//Current Heroes Check
			SelfInfo.Character character = null;
			for (int i = 0; i < _currentWorkingHeroes.Count; i++)
			{
				character = SelfInfo.Instance.GetCharFromCharInven(_currentWorkingHeroes[i]);
				if (!_selectableHeroes.Contains(character))
				{
					MessagePopup.OK(_Lang.Str(4155), "확인", null, "OnOKClicked");
					return;
				}
			}

			HTTPRequest request = new HTTPRequest("start_working");
			request.EncodeInt("Gsn", _gsn);
			request.EncodeInt("Lsn", _lsn);
			request.EncodeInt("Bsn", _bsn);

			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, new HTTPHandlerBase.CallbackOnComplete(ResponseStartWorking));
		}

		/// <summary>
		/// The text before the first '-' of AcquireTime is the year; "0000" marks a failed start
		/// and clears the stored time.
		/// </summary>
		private void ResponseStartWorking(HTTPResponse res, params object[] param)
		{
			string acquireTime = res.DecodeStr("AcquireTime");
			string dateTime = acquireTime.Split('-')[0];
			if (string.Compare(dateTime, "0000") == 0)
			{
				_garrisonLocationInformation.ClearNextAcquireTime();
				MessagePopup.OK(_Lang.Str(4120), "확인", null, "OnOKClicked");
				return;
			}

			Debug.LogWarning("===============" + acquireTime);
			DateTime test = DateTime.Parse(acquireTime).ToUniversalTime();

			Debug.LogWarning("GarrisonBuildingView CurrentTime : " + ServerTime.Now.ToString());
			Debug.LogWarning("GarrisonBuildingView AcquireTime : " + test.ToString());
			// The raw server string is stored, and SetBuildingWorkingEndTime then parses it into
			// the UTC end time.
			_garrisonLocationInformation.SetAcquireTime(acquireTime);

			SetBuildingWorkingEndTime();

			// Schedules a work-complete news item keyed by location at now plus the full work time
			// plus one second.
			MonoSingleton<PopUpNewsData>.Instance.AddNewsAt(PopUpNewsData.Type.GarrisonLocationWorkComplete,
				PopUpNewsData.Type.GarrisonLocationWorkComplete.ToString() + _lsn.ToString(),
				"npc_varol_s", 
				_Lang.Str(4087), 
				string.Empty, 
				_Lang.Str(4088), 
				_Lang.Str(4089), 
				_Lang.Str(4090),
				ServerTime.Now.AddMinutes(_garrisonBuildingMaxCompletableAcquireData.NeedCompleteMinute).AddMilliseconds(1000.0f),
				ServerTime.Now.AddYears(1000),
				_gsn,
				_lsn,
				_bsn
				);

			// Sets _isWorking, starts the countdown and swaps the buttons.
			SetWorkingState(true);
		}

		private void StopWorkingButton()
		{
			MessagePopup.YesNo(_Lang.Str(4081), _Lang.Str(55), _Lang.Str(54), this.gameObject, "RequestStopWorking", null, null, "OnCancelClick", null);
		}

		private void RequestStopWorking()
		{
			HTTPRequest request = new HTTPRequest("cancel_working");
			request.EncodeInt("Gsn", _gsn);
			request.EncodeInt("Lsn", _lsn);
			request.EncodeInt("Bsn", _bsn);

			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, new HTTPHandlerBase.CallbackOnComplete(ResponseStopWorking));
		}

		/// <summary>
		/// Clears the end time and pending news locally; the response content is not read.
		/// </summary>
		private void ResponseStopWorking(HTTPResponse res, params object[] param)
		{
			_garrisonLocationInformation.ClearNextAcquireTime();
			MonoSingleton<PopUpNewsData>.Instance.RemoveNews(PopUpNewsData.Type.GarrisonLocationWorkComplete.ToString() + _lsn.ToString());
			SetWorkingState(false);
		}

		/// <summary>
		/// Below the max row's threshold the player is asked to confirm an early, partial claim; at
		/// or above it the claim goes straight through.
		/// </summary>
		private void ReceiveRewardButton()
		{
			if (GetProgressedPercent() < _garrisonBuildingMaxCompletableAcquireData.IsInCompletable)
			{
				MessagePopup.YesNo(_Lang.Str(4094), _Lang.Str(55), _Lang.Str(54), this.gameObject, "RequestReceiveReward", null, null, "OnCancelClick", null);
				return;
			}
			RequestReceiveReward();
		}

		private void RequestReceiveReward()
		{
			// For these two acquire types the claim is refused while the item inventory is full
			// for the player's level.
			if (_garrisonBuildingMaxCompletableAcquireData.AcquireType == 70000 || _garrisonBuildingMaxCompletableAcquireData.AcquireType == 80000)
			{
				if (SelfInfo.Instance.ItemInven.IsFull(SelfInfo.Instance.UserInfo.Lv))
				{
					MessagePopup.OK(_Lang.Str(983), "확인", null, "OnOKClicked");
					return;
				}
			}
			HTTPRequest request = new HTTPRequest("request_acquire");
			request.EncodeInt("Gsn", _gsn);
			request.EncodeInt("Lsn", _lsn);
			request.EncodeInt("Bsn", _bsn);

			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, new HTTPHandlerBase.CallbackOnComplete(ResponseReceiveReward));
		}

		/// <summary>
		/// A zero base AcquireValue is treated as failure, and the building keeps working.
		/// </summary>
		private void ResponseReceiveReward(HTTPResponse res, params object[] param)
		{
			int acquireType = res.DecodeInt("AcquireType");
			int acquireValue = res.DecodeInt("AcquireValue");
			int buildingGradeAcquireType = res.DecodeInt("BuildingGradeAcquireType");
			int buildingGradeAcquireValue = res.DecodeInt("BuildingGradeAcquireValue");
			int heroAcquireType = res.DecodeInt("HeroAcquireType");
			int heroAcquireValue = res.DecodeInt("HeroAcquireValue");

			if (acquireValue == 0)
			{
				MessagePopup.OK(_Lang.Str(4115), "확인", null, "OnOKClicked");
				return;
			}

			_garrisonLocationInformation.ClearNextAcquireTime();
			Dictionary<int, KeyValuePair<int, int>> rewardData = new Dictionary<int, KeyValuePair<int, int>>();
			rewardData.Add((int)BaseData.GarrisonBuildingAcquireData.RewardType.kDefault, new KeyValuePair<int, int>(acquireType, acquireValue));
			rewardData.Add((int)BaseData.GarrisonBuildingAcquireData.RewardType.kBuildingGrade, new KeyValuePair<int, int>(buildingGradeAcquireType, buildingGradeAcquireValue));
			rewardData.Add((int)BaseData.GarrisonBuildingAcquireData.RewardType.kHero, new KeyValuePair<int, int>(heroAcquireType, heroAcquireValue));
			// The total is shown under the base acquire type. Example: base 100, grade bonus 20
			// and hero bonus 30 total 150.
			int totalValue = (acquireValue + buildingGradeAcquireValue + heroAcquireValue);
			rewardData.Add((int)BaseData.GarrisonBuildingAcquireData.RewardType.kTotal, new KeyValuePair<int, int>(acquireType, totalValue));
			PopupBase.GetPopup<GarrisonBuildingRewardPopup>(PopupUINo.kGarrisonBuildingRewardPopup).SetRewardPopupDataWithOpen(rewardData, _garrisonLocationInformation.CurrentBulidingGrade, _currentWorkingHeroes.Count);

			// Each reward part is applied with its own type and value, since the three types may
			// differ.
			MonoSingleton<GarrisonManager>.Instance.CalculateGarrisonRewardGoods(acquireType, acquireValue);
			MonoSingleton<GarrisonManager>.Instance.CalculateGarrisonRewardGoods(buildingGradeAcquireType, buildingGradeAcquireValue);
			MonoSingleton<GarrisonManager>.Instance.CalculateGarrisonRewardGoods(heroAcquireType, heroAcquireValue);

			MonoSingleton<PopUpNewsData>.Instance.RemoveNews(PopUpNewsData.Type.GarrisonLocationWorkComplete.ToString() + _lsn.ToString());
			SetWorkingState(false);
		}

		/// <summary>
		/// Effects are parented under the widget, drawn in front of it through
		/// UISortBehaviorApplyAllChild, and start hidden.
		/// </summary>
		private GameObject CreateEffect(string prefabPath, UIWidget parent, Vector3 localPosition)
		{
			GameObject effectObject = null;
			effectObject = Util.InstantiatePrefab(prefabPath);
			effectObject.transform.parent = parent.transform;
			effectObject.transform.localPosition = localPosition;
			effectObject.transform.localScale = Vector3.one;
			effectObject.GetComponent<UISortBehaviorApplyAllChild>().widgetInFrontOfMe = parent;
			effectObject.SetActive(false);

			return effectObject;
		}

		/// <summary>
		/// Toggling off first restarts an effect that is still playing.
		/// </summary>
		private void ActiveEffect(GameObject effectObject)
		{
			//restart effect
			if (effectObject.activeInHierarchy)
			{
				effectObject.SetActive(false);
			}

			effectObject.SetActive(true);
		}

		/// <summary>
		/// Equal only with the same length and the same values in the same order.
		/// </summary>
		private bool IsSameList(List<UInt64> list1, List<UInt64> list2)
		{
			if ( list1.Count != list2.Count)
			{
				return false;
			}

			for (int i = 0; i < list1.Count; i++)
			{
				if (list1[i] != list2[i])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Used after start, stop and reward responses; the label is reset to the full work
		/// duration in both states.
		/// </summary>
		private void SetWorkingState(bool isWork)
		{
			_isWorking = isWork;
			if (isWork)
			{
				StartCoroutine(RemainingTimer());
			}
			else
			{
				StopCoroutine(RemainingTimer());
			}
			
			SetButtonState();
			SetBuildingRemainingTime();
		}

		/// <summary>
		/// Percent of the full work time elapsed, truncated. Example: 60 minutes total with 15
		/// minutes left gives (3600000 - 900000) / 3600000 * 100 = 75.
		/// </summary>
		private int GetProgressedPercent()
		{
			if (!_isWorking)
			{
				return 0;
			}

			// The one-second padding makes the first second after starting come out slightly
			// negative, which truncates to 0.
			TimeSpan remainTime = _workingEndTime.AddMilliseconds(1000.0f) - ServerTime.Now;
			TimeSpan totalTime = TimeSpan.FromMinutes(_garrisonBuildingMaxCompletableAcquireData.NeedCompleteMinute);

			double a = remainTime.TotalMilliseconds;
			double b = totalTime.TotalMilliseconds - a;
			
			int progressedPercent = (int)(b / totalTime.TotalMilliseconds * 100);
			Debug.LogWarning("GarrisonBuildingView - GetProgressedPercent : " + progressedPercent.ToString());
			
			return progressedPercent;
		}

		/// <summary>
		/// True once progress reaches any acquire row's threshold, not only the highest.
		/// </summary>
		private bool IsBuildingWorkingProgressedOverMinimumReceiveCompletable()
		{
			if (!_isWorking)
			{
				return false;
			}

			int currentProgressedPercent = GetProgressedPercent();
			for (int i = 0; i < _garrisonBuildingAcquireTableData.Count; i++)
			{
				if (currentProgressedPercent >= _garrisonBuildingAcquireTableData[i].IsInCompletable)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 진행도 퍼센트에 따라 획득 비율이 상이함
		/// 1. 진행에 따른 획득 보상
		/// 2. 영웅 슬롯에 따른 추가 보상
		/// 3. 레벨 업에 따른 추가 보상
		/// </summary>
		/// <returns></returns>
		private int GetBuildingTotalRewardValue()
		{
			int retVal = 0;

			//진행에 따른 획득 보상
			int currentCompletablePercent = GetProgressedPercent();
			int tempMaxPercent = -1;
			int tempMaxValue = 0;
			for (int i = 0; i < _garrisonBuildingAcquireTableData.Count; i++)
			{
				// Among rows already reached, keeps the value of the highest threshold.
				if ( currentCompletablePercent >= _garrisonBuildingAcquireTableData[i].IsInCompletable )
				{
					if (tempMaxPercent < _garrisonBuildingAcquireTableData[i].IsInCompletable)
					{
						tempMaxPercent = _garrisonBuildingAcquireTableData[i].IsInCompletable;
						tempMaxValue = _garrisonBuildingAcquireTableData[i].AcquireValue;
					}
				}
			}

			retVal += tempMaxValue;


//			영웅 슬롯에 따른 추가 보상
			int heroAcquireValue = 0;
			if (_garrisonBuildingHeroAddAcquireValue.ContainsKey(_garrisonBuildingMaxCompletableAcquireData.AcquireType))
			{
				heroAcquireValue = _garrisonBuildingHeroAddAcquireValue[_garrisonBuildingMaxCompletableAcquireData.AcquireType];
			}
			retVal += heroAcquireValue;

//			레벨 업에 따른 추가 보상
			retVal += _garrisonBuildingUpgradeTableData[_garrisonLocationInformation.CurrentBulidingGrade].PlusAquireValue;

			Debug.LogWarning("GetBuildingTotalRewardValue");
			Debug.LogWarning("maxCompletableAcquireValue " + tempMaxValue);
			Debug.LogWarning("_garrisonBuildingHeroAddAcquireValue " + _garrisonBuildingHeroAddAcquireValue);
			Debug.LogWarning("_garrisonBuildingUpgradeTotalPlusValue " + _garrisonBuildingUpgradeTableData[_garrisonLocationInformation.CurrentBulidingGrade].PlusAquireValue);
			Debug.LogWarning("totalReward" + retVal);

			return retVal;
		}

		//Tutorial
		private void GarrisonBuildingWorkStartTake_1()
		{
			RequestStartWorking();
			EventDelegate callback = new EventDelegate(GarrisonBuildingWorkStartTake_2);
			MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kGarrisonBuildingWorkEndExplain, callback);
		}

		/// <summary>
		/// Final tutorial step: closes every open view and returns to the contents main view.
		/// </summary>
		private void GarrisonBuildingWorkStartTake_2()
		{
			MonoSingleton<BackButton>.Instance.CloseAllOpenView();
			ContentsViewBase.GetView(ViewNo.kContentsMainView).OpenView();
		}
	}
}
