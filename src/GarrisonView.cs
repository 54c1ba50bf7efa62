/*
 * Drives the garrison screen. Opening asks the server for a view change, and the reply runs
 * OpenGarrison, which is re-entered after each further reply until a garrison name exists and
 * detail info is loaded. Once both gates pass, SetGarrisonViewData picks the garrison index and
 * caches the player state, table rows and minimap lookups in fields, and SetGarrisonViewUI fills
 * each minimap slot from them. A slot click then leads to unlocking, picking a building, or
 * opening the building view, and the replies update the manager, the counts and the slot before
 * playing a reparented effect. Tutorial stages chain through EventDelegate callbacks that replay
 * these same click, unlock and build paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MELNERIO;

namespace MELNERIO
{
public class GarrisonView : ContentsViewBase
{
	// (3.3.5) Garrison effect, 설정, 관리 등 찾아보기
	private const string BUILD_COMPLETE_EFFECT = "BundleResources/0_ART_FX_ui_Fx/UIFx_Buildcompleted";
	/// <summary>
	/// Both effect prefabs are created once in OnInitialize and reused; each play moves the single
	/// instance under the target widget.
	/// </summary>
	private const string LOCATION_UNLOCK_EFFECT = "BundleResources/0_ART_FX_ui_Fx/UIFx_NewBuild"; // (3.3.5back)UIFx_newbuild.prefab

	/// <summary>
	/// These values are used as int keys into _viewParts, so each one must match the key that
	/// dictionary holds for the matching child.
	/// </summary>
	private enum Parts
	{
		kGarrisonName,
		kGarrisonLocationList,
        kGarrisonOpenEffect
	}

	/// <summary>
	/// Same keying rule as Parts, but for the child lookup built from the selected garrison object
	/// in SetGarrisonViewData.
	/// </summary>
	private enum GarrisonParts
	{
		kBackground,
		kLocationList,
	}

	private Dictionary<int, GameObject> _viewParts;
	/// <summary>
	/// Keyed by gsn: SetGarrisonViewData fails and closes the view when the current gsn is not a
	/// key here.
	/// </summary>
	private Dictionary<int, GameObject> _garrisonList;
	/// <summary>
	/// Rebuilt each time SetGarrisonViewData succeeds, and indexed by a table row's
	/// SceneObjectIndex rather than by lsn.
	/// </summary>
	private Dictionary<int, GarrisonMinimapLocation> _garrisonMinimapLocations;
    private Dictionary<int, TweenPosition> _garrisonOpenEffect;

    private GameObject _garrisonBuildCompleteEffect;
	private GameObject _garrisonLocationUnlockEffect;

	private UITexture _garrisonBackground;
	private UILabel _garrisonName;

	private Garrison _garrisonData;
	private BaseData.GarrisonData _garrisonTableData;
	private Dictionary<int, BaseData.GarrisonLocationData> _garrisonLocationTableData;
	/// <summary>
	/// Per-type building counts for the current garrison, compared against
	/// _garrisonBuildLimitTableData by IsBuildingConstructLimit.
	/// </summary>
	private Dictionary<int, int> _garrisonBuildingTypeCount;
	private Dictionary<int, int> _garrisonBuildLimitTableData;

	// no save.
	private int _currentGsn;
	/// <summary>
	/// Set by the last slot click and read again by the unlock and build requests and their
	/// replies, so it has to still name the clicked location when a reply arrives.
	/// </summary>
	private int _selectLsn;
	private string _enterGarrisonName = string.Empty;
	/// <summary>
	/// The value -1 makes SetGarrisonViewData fall back to GarrisonManager.GetFirstGsn().
	/// </summary>
	private int _lastGsn = -1;
    /// <summary>
    /// Set by OpenView or OpenViewWithEffect before the request, then read by OpenGarrison to show
    /// the open-effect part and replay its tweens.
    /// </summary>
    private bool _useOpenEffect;

	protected override void OnInitialize()
	{
		// Caches the child lookups and creates both effects hidden, so later code only has to
		// toggle and reparent them.
		_viewParts = UI.GetUIChildList<GameObject>(gameObject);

        _garrisonList = UI.GetUIChildList<GameObject>(_viewParts[(int)Parts.kGarrisonLocationList]);
        _garrisonOpenEffect  = UI.GetUIChildList<TweenPosition>(_viewParts[(int)Parts.kGarrisonOpenEffect]);

		_garrisonName = _viewParts[(int)Parts.kGarrisonName].GetComponent<UILabel>();
		_garrisonName.text = string.Empty;
		
		_garrisonBuildCompleteEffect = Util.InstantiatePrefab(BUILD_COMPLETE_EFFECT);
		_garrisonBuildCompleteEffect.SetActive(false);

		_garrisonLocationUnlockEffect = Util.InstantiatePrefab(LOCATION_UNLOCK_EFFECT);
		_garrisonLocationUnlockEffect.SetActive(false);
	}

	public override void CloseView()
	{
		base.CloseView();
	}

	public override void OpenView()
	{
        _useOpenEffect = false;
        // base.OpenView is not called here; it runs from OpenGarrison once the view-change reply
        // arrives.
        MonoSingleton<NetHandler>.Instance.SendViewChangeMessage(OnSceneSwitchResponse, REQUEST_KEY.GARRISON);
	}

    public void OpenViewWithEffect()
    {
        _useOpenEffect = true;
        MonoSingleton<NetHandler>.Instance.SendViewChangeMessage(OnSceneSwitchResponse, REQUEST_KEY.GARRISON);
    }

    void StartEffectTween()
    {
        // Restarts every tween from its beginning, so the open effect replays on each visit
        // instead of staying at its end state.
        IDictionaryEnumerator dEnumerator = _garrisonOpenEffect.GetEnumerator();
        TweenPosition pos = null;
        while (dEnumerator.MoveNext())
        {
            pos = dEnumerator.Value as TweenPosition;
            pos.ResetToBeginning();
            pos.PlayForward();
        }
    }

	private void OnSceneSwitchResponse(HTTPResponse res)
	{
        // This tutorial is given an empty EventDelegate, so it has no follow-up step, and
        // OpenGarrison runs right away either way.
        if (MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kGarrisonCreateComplete) == false)
        {
            //튜토 부분임
            EventDelegate cbDelegate = new EventDelegate();

            MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kGarrisonCreateExplain, cbDelegate);
        }

		OpenGarrison();
	}

	/// <summary>
	/// Opens the garrison.
	/// </summary>
	private void OpenGarrison()
	{
		// OpenGarrison is entered again from the name-creation and detail-info replies, getting
		// one gate further each time, so the base open and effect toggle run on every pass.
		base.OpenView();
        _viewParts[(int)Parts.kGarrisonOpenEffect].SetActive(_useOpenEffect);
		
		if (string.IsNullOrEmpty(MonoSingleton<GarrisonManager>.Instance.GarrisonName) == true)
		{
			// The popup hands the typed name to EnterGarrisonName, whose create reply calls back
			// into this method.
			PopupBase.GetPopup<GarrisonNameInputPopup>(PopupUINo.kGarrisonNameInputPopup).OpenGarrisonNameInputPopup(EnterGarrisonName);
			return;
		}

		if (MonoSingleton<GarrisonManager>.Instance.InitGarrisonDetailInfo == false)
		{
			// The detail reply is stored in the manager, and this method is then re-entered to get
			// past this gate.
			RequestGarrisonDetailInformation();
			return;
		}

        if (_useOpenEffect == true)
        {
            StartEffectTween();
        }
        
		// (3.3.5) Garrison - 가드너 건설 이펙트, 잠금 해제 이펙트
		_garrisonBuildCompleteEffect.SetActive(false);
		_garrisonLocationUnlockEffect.SetActive(false);

		// Called with the default gsn 0, so it uses _lastGsn or the first gsn. On failure the back
		// button has already been run, so nothing is drawn.
		if (SetGarrisonViewData() == false)
		{
			return;
		}

		SetGarrisonViewUI();

		// This runs last because the tutorial stages click minimap slots and read the location
		// table, both filled just above.
		TutorialStart();
	}

	private void EnterGarrisonName(string garrisonName)
	{
		_enterGarrisonName = garrisonName;
		CreateGarrison();
	}

	/// <summary>
	/// Creates the garrison.
	/// </summary>
	private void CreateGarrison()
	{
		// An empty name sends nothing and does not call OpenGarrison again.
		if (string.IsNullOrEmpty(_enterGarrisonName) == true)
		{
			return;
		}

		// A new garrison is always requested with gsn 1.
		int gsn = 1;

		HTTPRequest request = new HTTPRequest("create_garrison");
		request.EncodeInt("Gsn", gsn);
		request.EncodeStr("GarrisonName", _enterGarrisonName);
		NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, ResponseCreateGarrison, gsn);
	}

	/// <summary>
	/// On success the name is stored, so the name gate passes on re-entry. On failure OpenGarrison
	/// still runs and reopens the name popup, because the name is still empty.
	/// </summary>
	private void ResponseCreateGarrison(HTTPResponse res, params object[] param)
	{
		bool result = res.DecodeBool("result");

		if (result == true)
		{
			MonoSingleton<GarrisonManager>.Instance.SetGarrisonName(_enterGarrisonName);
		}
		else
		{
			MessagePopup.OK(_Lang.Str(4116), "확인");
		}

		OpenGarrison();
	}

	private void RequestGarrisonDetailInformation()
	{
		HTTPRequest request = new HTTPRequest("garrison_detail_info");
		NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, ResponseGarrisonDetailInformation);
	}

	private void ResponseGarrisonDetailInformation(HTTPResponse res, params object[] param)
	{
		MonoSingleton<GarrisonManager>.Instance.SetGarrisonDetailInfo(res);

		OpenGarrison();
	}

	/// <summary>
	/// Sets the garrison data.
	/// </summary>
	private bool SetGarrisonData(int gsn)
	{
		// Both the player's garrison state and its table row must exist; if either is missing the
		// result is false.
		_garrisonData = MonoSingleton<GarrisonManager>.Instance.GetGarrison(gsn);
		
		if (_garrisonData == null)
		{
			return false;
		}

		_garrisonTableData = Singleton<BaseData>.Instance.GetGarrisonData(gsn);

		if (_garrisonTableData == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Sets the garrison location data.
	/// </summary>
	private bool SetGarrisonLocationData(int gsn)
	{
		_garrisonLocationTableData = Singleton<BaseData>.Instance.GetGarrisonLocationData(gsn);

		// A table with no locations counts as failure and closes the view in SetGarrisonViewData.
		if (_garrisonLocationTableData.Count <= 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Sets the garrison building type count.
	/// </summary>
	/// <param name="gsn">Gsn.</param>
	private void SetGarrisonBuildingTypeCount(int gsn)
	{
		_garrisonBuildingTypeCount = MonoSingleton<GarrisonManager>.Instance.GetGarrisonBuildingTypeCount(gsn);
	}

	/// <summary>
	/// Sets the garrison building type table data.
	/// </summary>
	/// <param name="gsn">Gsn.</param>
	private void SetGarrisonBuildLimitData(int gsn)
	{
		_garrisonBuildLimitTableData = Singleton<BaseData>.Instance.GetGarrisonBuildLimitData(gsn);
	}

	/// <summary>
	/// Sets the garrison view data.
	/// </summary>
	/// <returns><c>true</c>, if garrison view data was set, <c>false</c> otherwise.</returns>
	/// <param name="gsn">Gsn.</param>
	private bool SetGarrisonViewData(int gsn = 0)
	{
		int currentGsn;

		// Example: gsn 0 with _lastGsn -1 uses GetFirstGsn(), while gsn 3 uses 3. _currentGsn is
		// assigned before any check, so it holds the attempted gsn even on failure.
		if (gsn == 0)
		{
			currentGsn = _lastGsn;
		}
		else
		{
			currentGsn = gsn;
		}

		if (currentGsn == -1)
		{
			currentGsn = MonoSingleton<GarrisonManager>.Instance.GetFirstGsn();
		}

		_currentGsn = currentGsn;

		if (SetGarrisonData(currentGsn) == false)
		{
			Debug.LogWarning("Can't Find Garrison Table Data - index : " + currentGsn);

			// (2.4.5) 정원 데이타 가져오기에 실패하면, 캐시를 초기화 해서 다시 요청 하도록 한다.
			MonoSingleton<GarrisonManager>.Instance.ClearGarrisonData();
			
			// (2.4.5) 일단 정원을 닫는다.
			MonoSingleton<BackButton>.Instance.RunBackButton();
			
			return false;
		}

		// Unlike the garrison-data failure above, this path closes the view without clearing the
		// manager's cache.
		if (SetGarrisonLocationData(currentGsn) == false)
		{
			Debug.LogWarning("Can't Find Garrison Location Table Data - index : " + currentGsn);
			MonoSingleton<BackButton>.Instance.RunBackButton();
			return false;
		}

		SetGarrisonBuildingTypeCount(currentGsn);
		SetGarrisonBuildLimitData(currentGsn);

		if (_garrisonList.ContainsKey(currentGsn) == false)
		{
			Debug.LogWarning("Can't Find Garrison Location Object - index : " + currentGsn);
			MonoSingleton<BackButton>.Instance.RunBackButton();
			return false;
		}

		// The background texture and minimap lookup come from the selected garrison's own object,
		// so they are replaced whenever the gsn changes.
		Dictionary<int, GameObject> garrisonObj = UI.GetUIChildList<GameObject>(_garrisonList[currentGsn]);
		_garrisonBackground = garrisonObj[(int)GarrisonParts.kBackground].GetComponent<UITexture>();

		_garrisonMinimapLocations = UI.GetUIChildList<GarrisonMinimapLocation>(garrisonObj[(int)GarrisonParts.kLocationList]);

		return true;
	}

	/// <summary>
	/// The first pass goes over every table row to set visibility and bind the click callback with
	/// its LocationIndex. The second pass goes over the player's unlocked locations and fills
	/// building, image and next acquire time into slots already set up by the first pass.
	/// </summary>
	private void SetGarrisonViewUI()
	{
		_garrisonBackground.mainTexture = Util.GetBackgroundTexture(_garrisonTableData.GarrisonBackground);
		_garrisonName.text = MonoSingleton<GarrisonManager>.Instance.GarrisonName;

		// (0.0.5) Map 에서 Lock 이미지 및 정원 기본 이미지 표시, 이벤트 연결.
		int sceneObjectIndex = 0;
		int locationIndex = 0;

		BaseData.GarrisonLocationData locationTableData = null;

		IDictionaryEnumerator dEnumerator = _garrisonLocationTableData.GetEnumerator();
		while (dEnumerator.MoveNext())
		{
			locationTableData = dEnumerator.Value as BaseData.GarrisonLocationData;
			sceneObjectIndex = locationTableData.SceneObjectIndex;
			locationIndex = locationTableData.LocationIndex;

			// Only Visible 0 hides the slot; any other value shows it.
			if (locationTableData.Visible == 0)
			{
				_garrisonMinimapLocations[sceneObjectIndex].gameObject.SetActive(false);
			}
			else
			{
				_garrisonMinimapLocations[sceneObjectIndex].gameObject.SetActive(true);
			}

			_garrisonMinimapLocations[sceneObjectIndex].SetLocation(locationIndex, GarrisonLocationClickEvent);
		}

		GarrisonLocationInfo garrisonLocationDataInfo = null;
		dEnumerator = _garrisonData.LocationInfo.GetEnumerator();
		while (dEnumerator.MoveNext())
		{
			garrisonLocationDataInfo = dEnumerator.Value as GarrisonLocationInfo;
			// The table is looked up by the player's Lsn to find the slot, so an Lsn that is not a
			// table key throws KeyNotFoundException.
			sceneObjectIndex = _garrisonLocationTableData[garrisonLocationDataInfo.Lsn].SceneObjectIndex;

			_garrisonMinimapLocations[sceneObjectIndex].SetLocationData(garrisonLocationDataInfo.Bsn,
			                                                            GetGarrisonBuildingImageName(garrisonLocationDataInfo.Bsn, garrisonLocationDataInfo.CurrentBulidingGrade),
			                                                            garrisonLocationDataInfo.NextAcquireTime);
		}
	}

	private string GetGarrisonBuildingImageName(int bsn, int buildingGrade)
	{
		// Example: bsn 100 with grade 2 returns grade 2's BuildingImage from bsn 100's upgrade
		// table. Bsn 0, grade 0, or a grade not in the table returns an empty string.
		if (bsn == 0 || buildingGrade == 0)
		{
			return string.Empty;
		}

		Dictionary<int, BaseData.GarrisonBuildingUpgradeData> upgradeData = Singleton<BaseData>.Instance.GetGarrisonBuildingUpgradeData(bsn);

		if (upgradeData.ContainsKey(buildingGrade) == false)
		{
			return string.Empty;
		}

		return upgradeData[buildingGrade].BuildingImage;
	}

	/// <summary>
	/// Determines whether this instance is building construct limit the specified buildingType.
	/// </summary>
	/// <returns><c>true</c> if this instance is building construct limit the specified buildingType; otherwise, <c>false</c>.</returns>
	/// <param name="buildingType">Building type.</param>
	private bool IsBuildingConstructLimit(int buildingType)
	{
		// Returns true when another building of this type may still be built, that is when the
		// count is below the limit. Example: count 2 with limit 3 gives true, count 3 with limit 3
		// gives false. A type missing from either table counts as 0, so a type with no limit row
		// gives false.
		if (_garrisonBuildingTypeCount == null)
		{
			return false;
		}

		int buildingCount = 0;
		int maxBuildingCount = 0;

		if (_garrisonBuildingTypeCount.ContainsKey(buildingType) == true)
		{
			buildingCount = _garrisonBuildingTypeCount[buildingType];
		}

		if (_garrisonBuildLimitTableData.ContainsKey(buildingType) == true)
		{
			maxBuildingCount = _garrisonBuildLimitTableData[buildingType];
		}

		if (buildingCount < maxBuildingCount)
		{
			return true;
		}

		return false;
	}

	private void GarrisonLocationClickEvent(int lsn)
	{
		_selectLsn = lsn;

		// A location with no LocationInfo entry is still locked. Unlocking is refused once the
		// number of unlocked locations reaches MaxUnlockLocation; otherwise a cost prompt is
		// shown.
		if (_garrisonData.LocationInfo.ContainsKey(_selectLsn) == false)
		{
			// (2.6.8) 해금 제한에 걸려 있는 상태
			if (_garrisonData.LocationInfo.Count >= _garrisonTableData.MaxUnlockLocation)
			{
				MessagePopup.OK(_Lang.Str(4085), "확인");
				return;
			}

			string iconSprite = UserGoodsManagementBridge.GoodsSpriteName[_garrisonLocationTableData[_selectLsn].UnlockCostType];
			// The popup gets this gameObject and the method names as strings, so renaming
			// UnlockLocation or OnCancelClick would break its buttons.
			MessagePopup.IconAndAmountYesNoSpritePopup(_Lang.Str(4075), iconSprite, _garrisonLocationTableData[_selectLsn].UnlockCostValue,
			                            _Lang.Str(55), _Lang.Str(54),
			                            this.gameObject, "UnlockLocation",
			                            onClickNo: "OnCancelClick");
		}
		// (2.4.5) 건물을 짓지 않은 경우
		else if (_garrisonData.LocationInfo[_selectLsn].Bsn == 0)
		{
			// The chosen bsn is passed to SelectBuildingComplete, which checks the type limit
			// before sending the build request.
			PopupBase.GetPopup<GarrisonBuildingSelectPopup>(PopupUINo.kGarrisonBuildingSelectPopup).OpenGarrisonSelectBuildingPopup(SelectBuildingComplete);
		}
		else
		{
			// (3.3.5) 강화 팝업에서 아이콘 버튼으로 변경 完
			GarrisonBuildingView garrisonBuildingView = ContentsViewBase.GetView<GarrisonBuildingView>(ViewNo.kGarrisonBuildingView);
			// A location that already has a building opens the building view for that gsn, lsn and
			// bsn.
			garrisonBuildingView.SetDataWithOpen(_currentGsn, _selectLsn, _garrisonData.LocationInfo[_selectLsn].Bsn);
		}
	}

	/// <summary>
	/// Unlocks the location.
	/// </summary>
	private void UnlockLocation()
	{
		// The cost comes from the location table. When goods are short, costType 3 only gets a
		// message, while other types are offered MoveToShop with the cost type.
		int costType = _garrisonLocationTableData[_selectLsn].UnlockCostType;
		int costValue = _garrisonLocationTableData[_selectLsn].UnlockCostValue;

		// (3.3.5) Garrison 0원 처리 Fix
		if (MonoSingleton<UserGoodsManagementBridge>.Instance.HasEnoughGoods(costType, costValue) == false)
		{
			// (1.7.9)
			// 0 : 패키지같은 임시 화폐
			// 1 : 금화
			// 2 : 다이아
			// 3 : 아가씨
			if (costType == 3)
			{
				MessagePopup.OK(_Lang.Str(944), "확인");
			}
			else
			{
				MessagePopup.IconAndAmountYesNoSpritePopup(_Lang.Str(4092), UserGoodsManagementBridge.GoodsSpriteName[costType], costValue,
				                            _Lang.Str(55), _Lang.Str(54),
				                            this.gameObject, "MoveToShop", costType, 
				                            onClickNo: "OnCancelClick");
			}

			return;
		}

		// Passed as the request's callback argument, so the reply can skip the success message for
		// a free unlock.
		bool isZeroPriceGoods = (costValue == 0);

		HTTPRequest request = new HTTPRequest("unlock_location");
		request.EncodeInt64("Gsn", _currentGsn);
		request.EncodeInt("Lsn", _selectLsn);
		NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, ResponseUnlockLocation, isZeroPriceGoods);
	}

	private void ResponseUnlockLocation(HTTPResponse res, params object[] param)
	{
		bool result = res.DecodeBool("result");

		if (result == false)
		{
			MessagePopup.OK(_Lang.Str(4117), "확인");
			return;
		}

		// The cost is read again from the table and taken off locally. Example: a cost of 500
		// calls CalculateGoods(costType, -500), after which the fixed UI is refreshed.
		int costType = _garrisonLocationTableData[_selectLsn].UnlockCostType;
		int costValue = _garrisonLocationTableData[_selectLsn].UnlockCostValue;

		MonoSingleton<GarrisonManager>.Instance.AddLocation(_currentGsn, _selectLsn);

		// (2.4.5) 금화 재화 갱신
		MonoSingleton<UserGoodsManagementBridge>.Instance.CalculateGoods(costType, -costValue);
		MonoSingleton<FixedUI>.Instance.UpdateUIData();
        
		// The slot is found through the row's SceneObjectIndex, and the unlock effect is placed on
		// its ground sprite.
		GarrisonMinimapLocation locationUIPart = _garrisonMinimapLocations[_garrisonLocationTableData[_selectLsn].SceneObjectIndex];

		locationUIPart.UnlockLocation();
		
		SetLocationUnlockEffect(locationUIPart.GetGroundImageSprite());

		// param[0] is the isZeroPriceGoods flag sent with the request by UnlockLocation.
		bool isZeroPriceGoods = System.Convert.ToBoolean(param[0]);
		if (isZeroPriceGoods == false)
		{
			MessagePopup.OK(_Lang.Str(4076), "확인");
		}
	}

	/// <summary>
	/// Selects the building.
	/// </summary>
	/// <param name="bsn">Bsn.</param>
	private void SelectBuildingComplete(int bsn)
	{
		BaseData.GarrisonBuildingData bTable = Singleton<BaseData>.Instance.GetGarrisonBuildingData(bsn);

		// A false result means the type has reached its limit, so no request is sent.
		if (IsBuildingConstructLimit(bTable.BuildingType) == false)
		{
			MessagePopup.OK(_Lang.Str(4099), "확인");
			return;
		}

		HTTPRequest request = new HTTPRequest("upgrade_building");
		request.EncodeInt("Gsn", _currentGsn);
		request.EncodeInt("Lsn", _selectLsn);
		request.EncodeInt("Bsn", bsn);
		// (2.4.5) 건물 강화 2.0 - 건물을 지우고 다른 것으로 건물을 새로 짓기 하면, 바로 강화 가능하다.
		request.EncodeInt("TargetGrade", 1);
		NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, ResponseUpgradeBuilding);
	}

	private void ResponseUpgradeBuilding(HTTPResponse res, params object[] param)
	{
		// A reply with Bsn 0 counts as failure; no result flag is read here.
		int bsn = res.DecodeInt("Bsn");
		int buildingGrade = res.DecodeInt("CurrentBuildingGrade");

		if (bsn == 0)
		{
			MessagePopup.OK(_Lang.Str(4118), "확인");
			return;
		}

		// The counts are fetched again after the slot is redrawn, so the next
		// IsBuildingConstructLimit call sees the new building.
		MonoSingleton<GarrisonManager>.Instance.AddBuilding(_currentGsn, _selectLsn, bsn, buildingGrade);

		GarrisonMinimapLocation locationUIPart = _garrisonMinimapLocations[_garrisonLocationTableData[_selectLsn].SceneObjectIndex];
		// (2.4.5) 건물을 새로 짓기 했기 때문에, 다음 레벨 업 이미지 값은 없는 상황이다
		locationUIPart.SetLocationData (bsn, GetGarrisonBuildingImageName (bsn, buildingGrade), string.Empty);

		// (2.4.5) Garrison 건물 카운트
		SetGarrisonBuildingTypeCount(_currentGsn);

        //건설 완료 이펙트
		SetBuildCompleteEffect(locationUIPart.GetBuildingImageSprite());    // (2.6.8) 유저가 건설 or 강화한 건물에만 보여야 함.
	}

	/// <summary>
	/// Checks the three flags in order and starts only the first unfinished stage. The unlock and
	/// build chains end by calling TutorialStart again, which moves on to the next stage.
	/// </summary>
	void TutorialStart()
	{
		if (MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kGarrisonLocationUnlockComplete) == false)
		{
			//튜토 부분임
			EventDelegate cbDelegate = new EventDelegate(GarrisonLocationUnlockTake_1);
			
			MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kGarrisonLocationUnlockStart, cbDelegate);
			return;
		}
		
		if (MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kGarrisonLocationBuildComplete) == false)
		{
			EventDelegate cbDelegate = new EventDelegate(GarrisonBuildTake_1);
			
			MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kGarrisonLocationBuildStart, cbDelegate);
			return;
		}

		if (MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kGarrisonBuildingWorkStartComplete) == false)
		{
			EventDelegate cbDelegate = new EventDelegate(MoveGarrisonBuildingView);
			
			MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kGarrisonBuildingWorkStartExplain, cbDelegate);
			return;
		}
	}

	void GarrisonLocationUnlockTake_1()
	{
		Debug.LogWarning ("--GarrisonLocationUnlockTake_1");

		// Picks a free location and clicks it, which opens the unlock cost prompt that
		// GarrisonLocationUnlockTake_2 later closes.
		int provideLsn = GetProvideLsn();
		
		if (provideLsn == 0)
		{
			Debug.LogError("GarrisonView : GarrisonLocationUnlockTake_1 - No ProvideLsn");
			return;
		}

		GarrisonLocationClickEvent(provideLsn);

		EventDelegate cbDelegate = new EventDelegate(GarrisonLocationUnlockTake_2);
		
		MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kGarrisonLocationUnlock, cbDelegate);
	}

	void GarrisonLocationUnlockTake_2()
	{
		// Relies on the prompt opened by Take_1 still being MessagePopup._current. Because that
		// location is free, UnlockLocation passes the goods check.
		Debug.LogWarning ("--GarrisonLocationUnlockTake_2");
		// (2.4.5) 팝업창 강제 종료
		MessagePopup._current.GetComponent<MessagePopup>().ClosePopup();
		// (2.4.5) 잠금 해제
		UnlockLocation();
		
		EventDelegate cbDelegate = new EventDelegate(TutorialStart);
		MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kGarrisonLocationUnlockExplain, cbDelegate);
	}

	void GarrisonBuildTake_1()
	{
		Debug.LogWarning ("--GarrisonBuildTake_1");

		// The location from the previous stage is expected to be unlocked and empty by now, so the
		// click opens the building select popup that GarrisonBuildTake_2 closes.
		int provideLsn = GetProvideLsn();
		
		if (provideLsn == 0)
		{
			Debug.LogError("GarrisonView : GarrisonBuildTake_1 - No ProvideLsn");
			return;
		}
		
		GarrisonLocationClickEvent(provideLsn);

		EventDelegate cbDelegate = new EventDelegate(GarrisonBuildTake_2);
		
		MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kGarrisonLocationBuild, cbDelegate);
	}

	void GarrisonBuildTake_2()
	{
		Debug.LogWarning ("--GarrisonBuildTake_2");

		//선택창 강제종료
		PopupBase.current.ClosePopup();

		//임시로 찐빵 bsn을 짓도록 함
		SelectBuildingComplete(100);
		
		// The build request sent by SelectBuildingComplete is asynchronous, and the next speech
		// starts without waiting for its reply.
		EventDelegate cbDelegate = new EventDelegate(TutorialStart);
		
		MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kGarrisonLocationBuildExplain, cbDelegate);
	}

	void MoveGarrisonBuildingView()
	{
		// The location now has a building, so this click opens GarrisonBuildingView.
		int provideLsn = GetProvideLsn();
		
		if (provideLsn == 0)
		{
			Debug.LogError("GarrisonView : GarrisonBuildingWorkStartTake_1 - No ProvideLsn");
			return;
		}
		
		GarrisonLocationClickEvent(provideLsn);
	}

	IEnumerator SkipFrame(Action endAction)
	{
		// Waits one frame before running the action.
		yield return null;
		endAction();
	}

	/// <summary>
	/// Gets the provide lsn.
	/// </summary>
	/// <returns>The provide lsn.</returns>
	int GetProvideLsn()
	{
		// Returns the LocationIndex of the first row, in dictionary order, with UnlockCostValue 0
		// or less. It returns 0 when there is none, and callers treat 0 as not found.
		int provideLsn = 0;

		IDictionaryEnumerator dEnumerator = _garrisonLocationTableData.GetEnumerator();
		BaseData.GarrisonLocationData garrisonLocationData = null;

		while (dEnumerator.MoveNext())
		{
			garrisonLocationData = dEnumerator.Value as BaseData.GarrisonLocationData;
			
			if (garrisonLocationData.UnlockCostValue <= 0)
			{
				provideLsn = garrisonLocationData.LocationIndex;
				break;
			}
		}

		return provideLsn;
	}
	
	private void MoveToShop(int costType)
    {
		// Called by name from the shortage popup with the cost type; it opens the shop and
		// switches to that type's tab.
		ShopData.CATEGORY category = UserGoodsManagementBridge.GetGoodsShopCategory(costType);
        ContentsViewBase.GetView<ShopView>(ViewNo.kShopView).OpenView();
        ContentsViewBase.GetView<ShopView>(ViewNo.kShopView).ChangeTab(category);
    }

	// (3.3.5) Garrison effect, 설정, 관리 등 찾아보기
	private void SetBuildCompleteEffect(UIWidget widget)
	{
		// Turning the effect off first means SetActive(true) enables it again, so it replays even
		// if it is already showing.
		if (_garrisonBuildCompleteEffect.activeInHierarchy == true)
		{
			_garrisonBuildCompleteEffect.SetActive(false);
		}
		
		_garrisonBuildCompleteEffect.transform.parent = widget.transform;

		// Raised by a quarter of the widget's height: a widget 200 tall puts the effect at y = 50.
		// The widget is also handed to the sort behavior.
		_garrisonBuildCompleteEffect.transform.localPosition = Vector3.up * (widget.localSize.y * 0.25f);
		_garrisonBuildCompleteEffect.GetComponent<UISortBehaviorApplyAllChild>().widgetInFrontOfMe = widget;

		_garrisonBuildCompleteEffect.SetActive(true);
	}

	private void SetLocationUnlockEffect(UIWidget widget)
	{
		if (_garrisonLocationUnlockEffect.activeInHierarchy == true)
		{
			_garrisonLocationUnlockEffect.SetActive(false);
		}

		_garrisonLocationUnlockEffect.transform.parent = widget.transform;
		
		// Unlike the build effect, this one sits centered on the ground sprite with no offset.
		_garrisonLocationUnlockEffect.transform.localPosition = Vector3.zero;
		_garrisonLocationUnlockEffect.GetComponent<UISortBehaviorApplyAllChild>().widgetInFrontOfMe = widget;
		
		_garrisonLocationUnlockEffect.SetActive(true);
	}
}
}
