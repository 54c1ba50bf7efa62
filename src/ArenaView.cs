/*
 * Runs the arena screen. Opening it first checks the player's level against the arena rank limit.
 * It then loads the ranking table data for a fixed ranking ID and asks the server for rankings,
 * and the view only really opens after the response has been stored. OnInitialize must run first:
 * it finds every widget through numbered child objects and wires the button callbacks. While a
 * season is on, SetListPanelUI fills the labels and loads the world, friend, mission and reward
 * lists into dynamic drag panels, whose row callbacks bind items by index. The tabs set the shared
 * _phase, which ChangePhase uses to show one list, and two coroutines keep the season and daily
 * mission countdowns current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace MELNERIO
{
    public class ArenaView : ContentsViewBase
    {
        /// <summary>
        /// Each value is used as an int key into the dictionary that GetUIChildList builds from the
        /// view's children. A value with no matching child makes the indexer throw
        /// KeyNotFoundException during OnInitialize.
        /// </summary>
        private enum Parts : int
        {
            kMyRankinginfo = 1,
            kRankinginfoTab = 2,
            kRewardInfoWindow = 100,
            kEnterBattleButton = 1000,
            kRandomShopButton = 1001                
        }

        /// <summary>
        /// Keys into _myRankingInfoParts. The ranking summary widgets use 1 to 9, and the
        /// play-record labels sit in the 1000 range.
        /// </summary>
        private enum MyRankingInfoParts : int 
        {
            kRankingGradeIcon = 1,
            kUserRank = 2,
            kUserRankPercent = 3,
            kUserScore = 4,
            kCurrentRewardIcon = 5,
            kCurrentReward = 6,
            kResetTime = 7,
            kRewardInfoIcon = 8,
            kRankingTitle = 9,
            kSuccessiveVictoryCount = 1000,
            kTotalPlayCount = 1001,
            kWinPlayCount = 1002,
            kLosePlayCount = 1003,
            kWinningRate = 1004
        }

        /// <summary>
        /// Keys into _listPanelTabParts: the three list parents, their tab buttons, the shared
        /// message label, the mission notice mark and the mission timer.
        /// </summary>
        private enum ListPanelTabParts : int
        {
            kWorldRankListParents = 1,
            kFriendRankListParents = 2,
            kMissionListParents = 3,
            kWorldRankingBtn = 4,
            kFriendRankingBtn = 5,
            kMissionBtn = 6,
            kRankingMessage = 7,
            kMissionNoticeMark = 8,
            kMissionTimer = 9,
        }

        /// <summary>
        /// Keys into _rewardInfoWindowParts for the reward list popup that opens from the reward
        /// info icon.
        /// </summary>
        private enum RankingRewardWindowParts : int
        {
            kRewardListParents = 1,
            kCloseBtn = 2,
            kShadow = 3
        }

        /// <summary>
        /// Set only by SetCurrentRanking after a server response. OpenView treats null here, or
        /// null table data, as not loaded yet and goes back through the level check and the
        /// request.
        /// </summary>
        Ranking _currentRanking = null;
        BaseData.RankingInfoData _currentRankingInfoTableData = null;
        List<BaseData.RankingRewardData> _currentRankingRewardTableData = null;

        /// <summary>
        /// Fixed by RankingBaseDataSetting. It is the key for the table lookups, the server request
        /// and the RankingManager lookup, so all four must agree.
        /// </summary>
        int _currentRankingID;
        BaseData.RankingInfoData.RankingType _currentRankingType;

        /// <summary>
        /// Filled once in OnInitialize and read by index for the rest of the view's life.
        /// </summary>
        Dictionary<int, GameObject> _viewParts = null;
        Dictionary<int, GameObject> _myRankingInfoParts = null;
        Dictionary<int, GameObject> _listPanelTabParts = null;
        Dictionary<int, GameObject> _rewardInfoWindowParts = null;

        UISprite _rankingGradeIcon = null;
        UIButton _rankingInfoIcon = null;

        UILabel _myRank = null;
        UILabel _myRankPercent = null;
        UILabel _myScore = null;
        UILabel _currentRewardNum = null;

        UITexture _currentRewardIconTexture = null;
        UILabel _resetTime = null;

        UIButton _worldRankTabBtn = null;
        UIButton _friendRankTabBtn = null;
        UIButton _missionTabBtn = null;

        GameObject _worldRankCheck = null;
        GameObject _friendRankCheck = null;
        GameObject _missionnTabCheck = null;

        Transform _worldRankListParent = null;
        Transform _friendRankListParent = null;
        Transform _missionListParent = null;

        UIGrid _worldRankGrid = null;
        UIGrid _friendRankGrid = null;
        UIGrid _missionGrid = null;
        UIDynamicDragPanel _worldRankDynamicList = null;
        UIDynamicDragPanel _friendRankDynamicList = null;

        UILabel _rankingMessage = null;
        UIDynamicDragPanel _missionDynamicList = null;

        GameObject _missionNoticeMark = null;
        GameObject _missionTimer = null;
        UILabel _missionRemainTimeLabel = null;

        UIButton _shadow = null;

        UIButton _enterBattle = null;
        UIButton _openRandomShopBtn = null;

        Transform _rewardInfoViewParent = null;
        UIButton _rewardInfoViewCloseBtn = null;
        UIGrid _rewardInfoViewGrid = null;
        UIDynamicDragPanel _rewardInfoViewDynamicList = null;

        /// <summary>
        /// Picks which tab's list parent and check mark are active.
        /// </summary>
        public enum PHASE
        {
            WORLDRANK,
            FRIENDRANK,
            MISSION
        }

        /// <summary>
        /// Starts on MISSION and is set back to MISSION on every reload in RankingBaseDataSetting,
        /// so the mission tab shows first after each load.
        /// </summary>
        PHASE _phase = PHASE.MISSION;
        /// <summary>
        /// Both maps are keyed by phase, so ChangePhase can turn every entry on or off by comparing
        /// its key with _phase.
        /// </summary>
        Dictionary<PHASE, GameObject> _tabCheckMarkList = null;
        Dictionary<PHASE, GameObject> _phaseParentList = null;

        UILabel _successiveVictoryCount = null;
        UILabel _totalPlayCount = null;
        UILabel _winPlayCount = null;
        UILabel _losePlayCount = null;
        UILabel _winningRate = null;


        /// <summary>
        /// Builds the three sub-part dictionaries from _viewParts before reading any of their
        /// entries. The reward window is hidden only after its parts have been collected. The
        /// method ends by writing placeholders, so nothing shows stale text before data arrives.
        /// </summary>
        protected override void OnInitialize()
        {
            _viewParts = GetUIChildList<GameObject>(gameObject);
         
            _myRankingInfoParts = GetUIChildList<GameObject>(_viewParts[(int)Parts.kMyRankinginfo]);
            _listPanelTabParts = GetUIChildList<GameObject>(_viewParts[(int)Parts.kRankinginfoTab]);
            _rewardInfoWindowParts = GetUIChildList<GameObject>(_viewParts[(int)Parts.kRewardInfoWindow]);
            _viewParts[(int)Parts.kRewardInfoWindow].SetActive(false);

            _rankingGradeIcon = _myRankingInfoParts[(int)MyRankingInfoParts.kRankingGradeIcon].GetComponent<UISprite>();
            _myRank = _myRankingInfoParts[(int)MyRankingInfoParts.kUserRank].GetComponent<UILabel>();
            _myRankPercent = _myRankingInfoParts[(int)MyRankingInfoParts.kUserRankPercent].GetComponent<UILabel>();
            _myScore = _myRankingInfoParts[(int)MyRankingInfoParts.kUserScore].GetComponent<UILabel>();
            _currentRewardNum = _myRankingInfoParts[(int)MyRankingInfoParts.kCurrentReward].GetComponent<UILabel>();
            _currentRewardIconTexture = _myRankingInfoParts[(int)MyRankingInfoParts.kCurrentRewardIcon].GetComponent<UITexture>();
            _resetTime = _myRankingInfoParts[(int)MyRankingInfoParts.kResetTime].GetComponent<UILabel>();

            _worldRankListParent = _listPanelTabParts[(int)ListPanelTabParts.kWorldRankListParents].transform;
            _friendRankListParent = _listPanelTabParts[(int)ListPanelTabParts.kFriendRankListParents].transform;
            _missionListParent = _listPanelTabParts[(int)ListPanelTabParts.kMissionListParents].transform;
            _worldRankGrid = _worldRankListParent.FindChild("Grid").GetComponent<UIGrid>();
            _worldRankDynamicList = _worldRankListParent.GetComponent<UIDynamicDragPanel>();
            _friendRankGrid = _friendRankListParent.FindChild("Grid").GetComponent<UIGrid>();
            _friendRankDynamicList = _friendRankListParent.GetComponent<UIDynamicDragPanel>();
            _missionGrid = _missionListParent.FindChild("Grid").GetComponent<UIGrid>();
            _missionDynamicList = _missionListParent.GetComponent<UIDynamicDragPanel>();

            // Registers row callbacks. Each callback reads param[0] as the value given to SetValue
            // for that row, and uses idx as the child index in the matching grid.
            _worldRankDynamicList.SetFunc(SetTopRankItem);
            _friendRankDynamicList.SetFunc(SetFriendRankItem);
            _missionDynamicList.SetFunc(SetMissionListItem);

            _worldRankTabBtn = _listPanelTabParts[(int)ListPanelTabParts.kWorldRankingBtn].GetComponent<UIButton>();
            EventDelegate.Add(_worldRankTabBtn.onClick, TopRankTabClick);

            _friendRankTabBtn = _listPanelTabParts[(int)ListPanelTabParts.kFriendRankingBtn].GetComponent<UIButton>();
            EventDelegate.Add(_friendRankTabBtn.onClick, FriendRankTabClick);

            _missionTabBtn = _listPanelTabParts[(int)ListPanelTabParts.kMissionBtn].GetComponent<UIButton>();
            EventDelegate.Add(_missionTabBtn.onClick, MissionTabClick);

            _rankingMessage = _listPanelTabParts[(int)ListPanelTabParts.kRankingMessage].GetComponent<UILabel>();

            _missionNoticeMark = _listPanelTabParts[(int)ListPanelTabParts.kMissionNoticeMark];

            _missionTimer = _listPanelTabParts[(int)ListPanelTabParts.kMissionTimer];
            _missionRemainTimeLabel = _missionTimer.transform.FindChild("ResetTimer").GetComponent<UILabel>();
            // Placeholder until the first DailyMissionResetTimer pass writes the countdown.
            _missionRemainTimeLabel.text = "-";

            _rankingInfoIcon = _myRankingInfoParts[(int)MyRankingInfoParts.kRewardInfoIcon].GetComponent<UIButton>();
            EventDelegate.Add(_rankingInfoIcon.onClick, RewardInfoClick);

            // Each tab button needs a child named "Check". FindChild returns null if it is
            // missing, and reading .gameObject would then throw.
            _worldRankCheck = _worldRankTabBtn.transform.FindChild("Check").gameObject;
            _friendRankCheck = _friendRankTabBtn.transform.FindChild("Check").gameObject;
            _missionnTabCheck = _missionTabBtn.transform.FindChild("Check").gameObject;
            _tabCheckMarkList = new Dictionary<PHASE, GameObject>();
            _tabCheckMarkList.Add(PHASE.WORLDRANK, _worldRankCheck);
            _tabCheckMarkList.Add(PHASE.FRIENDRANK, _friendRankCheck);
            _tabCheckMarkList.Add(PHASE.MISSION, _missionnTabCheck);

            // List parents per phase. SetListPanelUI switches all of them on, then ChangePhase
            // leaves only the current one active.
            _phaseParentList = new Dictionary<PHASE, GameObject>();
            _phaseParentList.Add(PHASE.WORLDRANK,_worldRankListParent.gameObject);
            _phaseParentList.Add(PHASE.FRIENDRANK,_friendRankListParent.gameObject);
            _phaseParentList.Add(PHASE.MISSION,_missionListParent.gameObject);

            _rewardInfoViewParent = _rewardInfoWindowParts[(int)RankingRewardWindowParts.kRewardListParents].GetComponent<Transform>();
            _rewardInfoViewGrid = _rewardInfoViewParent.FindChild("Grid").GetComponent<UIGrid>();
            _rewardInfoViewDynamicList = _rewardInfoViewParent.GetComponent<UIDynamicDragPanel>();
            _rewardInfoViewDynamicList.SetFunc(SetRewardInfoItem);
         
            _rewardInfoViewCloseBtn = _rewardInfoWindowParts[(int)RankingRewardWindowParts.kCloseBtn].GetComponent<UIButton>();
            EventDelegate.Add(_rewardInfoViewCloseBtn.onClick, RewardInfoCloseClick);

            // The shadow behind the reward window acts like the close button and hides the whole
            // window.
            _shadow = _rewardInfoWindowParts[(int)RankingRewardWindowParts.kShadow].GetComponent<UIButton>();
            EventDelegate.Add(_shadow.onClick, shadowBackClick);

            _enterBattle = _viewParts[(int)Parts.kEnterBattleButton].GetComponent<UIButton>();
            EventDelegate.Add(_enterBattle.onClick, EnterBattle);

            _openRandomShopBtn = _viewParts[(int)Parts.kRandomShopButton].GetComponent<UIButton>();
            EventDelegate.Add(_openRandomShopBtn.onClick, OpenRandomShop);

            _successiveVictoryCount = _myRankingInfoParts[(int)MyRankingInfoParts.kSuccessiveVictoryCount].GetComponent<UILabel>();
            _totalPlayCount = _myRankingInfoParts[(int)MyRankingInfoParts.kTotalPlayCount].GetComponent<UILabel>();
            _winPlayCount = _myRankingInfoParts[(int)MyRankingInfoParts.kWinPlayCount].GetComponent<UILabel>();
            _losePlayCount = _myRankingInfoParts[(int)MyRankingInfoParts.kLosePlayCount].GetComponent<UILabel>();
            _winningRate = _myRankingInfoParts[(int)MyRankingInfoParts.kWinningRate].GetComponent<UILabel>();

            BaseRankingViewSetting();
        }

        /// <summary>
        /// Puts dash placeholders in the labels and hides the grade icon, reward icon, world and
        /// friend lists and the ranking message until SetListPanelUI fills them. The mission list
        /// parent is left as it is.
        /// </summary>
        private void BaseRankingViewSetting()
        {
            _myRank.text = "-";
            _myRankPercent.text = "[-%]";
            _myScore.text = "-";
            _resetTime.text = "-";

            _currentRewardIconTexture.gameObject.SetActive(false);
            _currentRewardNum.text = "-";

            _rankingGradeIcon.gameObject.SetActive(false);

            _worldRankListParent.gameObject.SetActive(false);
            _friendRankListParent.gameObject.SetActive(false);
            _rankingMessage.gameObject.SetActive(false);

            _successiveVictoryCount.text = "-";
            _totalPlayCount.text = "-";
            _winPlayCount.text = "-";
            _losePlayCount.text = "-";
            _winningRate.text = "[-%]";
        }

        /// <summary>
        /// Same effect as RewardInfoCloseClick, reached by tapping outside the window.
        /// </summary>
        void shadowBackClick()
        {
            _viewParts[(int)Parts.kRewardInfoWindow].SetActive(false);
        }

        #region 랭킹 역참조
        /// <summary>
        /// Gate before any data load. If the player's level is below the RankLimit in the PvPArena
        /// dungeon config, a message with the limit in it is shown and nothing is requested. For
        /// example, with RankLimit 20, a level 15 player gets the popup and a level 20 player goes
        /// on to RankingBaseDataSetting.
        /// </summary>
        public void OpenArenaViewWithUpdateRanking()
        {
            int rankLimit = Singleton<BaseData>.Instance.GetDungeonConfigData(BaseData.DungeonList.PvPArena).RankLimit;
         
            if (SelfInfo.Instance.UserInfo.Lv < rankLimit)
            {
                string rankLimitMessage = string.Format(_Lang.Str(21606), rankLimit.ToString());
                MessagePopup.OK(rankLimitMessage,"확인",null,"OnOKClicked");
                return;
            }

            RankingBaseDataSetting();
        }
        #endregion 랭킹 역참조

        #region 뷰 동작부
        /// <summary>
        /// On the first call both fields are null, so this starts the loader. RankingInfoResponse
        /// then calls OpenView again with both set, and that second pass reaches base.OpenView. If
        /// SetRankingData or SetCurrentRanking fails, the view never opens.
        /// </summary>
        public override void OpenView()
        {
            if (_currentRankingInfoTableData == null || _currentRanking == null)
            {
                OpenArenaViewWithUpdateRanking();
                return;
            }

            base.OpenView();

            // Main bar and AP mode are set on each real open; CloseView sets AP mode back.
            Util.UpdateMainBar(0);
            MonoSingleton<FixedUI>.Instance.ChangeAPMode(true, 300);

            // Outside a season the placeholders stay, and SeasonCheck later shows the season-over
            // message and closes the view.
            if( _currentRanking.IsSeasonOn() )
            {
                SetListPanelUI();
            }

            // 지난 시즌이 전에 한번도 팝업이 오픈되지 않았는지 체크
            UserRankingReward lastSeasonRewardInfo = _currentRanking.MyLastSeasonRankingReward;
            // The flag is set before the popup opens, so reopening the view will not show the same
            // reward again. SeasonCheck is handed to the popup as its callback, and the return
            // stops it from also running directly below.
            if (lastSeasonRewardInfo.rewardID > 0 && ! _currentRanking.LastRewardPopupOn)
            {
                _currentRanking.LastRewardPopupOn = true;

                string rewardTextureName = string.Empty;
                string rewardQuantityString = string.Empty;

                // Reward names come through the same coupon rule used for the current reward.
                // Non-coupon rewards give empty texture and quantity strings.
                SetRewardTextureNameAndQuantityString(lastSeasonRewardInfo.rewardID, out rewardTextureName, out rewardQuantityString);
                PopupBase.GetPopup<RankingRewardPopup>(PopupUINo.kRankingRewardPopup).
                    OpenRankingRewardPopup(lastSeasonRewardInfo, _Lang.Str(4010), rewardTextureName, rewardQuantityString, SeasonCheck);
                
                return;
            }

            SeasonCheck();
        }

        /// <summary>
        /// Turns off the AP mode that OpenView set, then lets the base class close the view.
        /// </summary>
        public override void CloseView()
        {
            StopCoroutine(SeasonEndTimer());
            StopCoroutine(DailyMissionResetTimer());
            MonoSingleton<FixedUI>.Instance.ChangeAPMode(false, -1);
            base.CloseView();
        }

        /// <summary>
        /// Called by name from the message popup in SeasonCheck, through the view's gameObject. It
        /// closes the view through the shared back button logic.
        /// </summary>
        void CloseCurrentView()
        {
            MonoSingleton<BackButton>.Instance.RunBackButton();
        }

        /// <summary>
        /// Season over: shows a message whose OK handler closes the view. Otherwise the soft guide
        /// step runs.
        /// </summary>
        void SeasonCheck()
        {
            if (!_currentRanking.IsSeasonOn())
            {
                MessagePopup.OK(_Lang.Str(5021), _Lang.Str(55), gameObject, "CloseCurrentView");
                return;
            }
            
            ShowSoftGuide();
        }

        void ShowSoftGuide()
        {
        }

        #region 랭킹 정보 요청
        /// <summary>
        /// Asks "getRanking" for ranks 1 through VisibleRank of the loaded table data, so
        /// SetRankingData must have succeeded first. The request uses the _currentRankingID field.
        /// </summary>
        void RankingInfoRequest(int rankingID)
        {
            HTTPRequest req = new HTTPRequest("getRanking");
            req.EncodeInt64("RankingID", _currentRankingID);
            req.EncodeInt64("RangeMin", 1);
            req.EncodeInt64("RangeMax", _currentRankingInfoTableData.VisibleRank);

            GameHTTPHandler_Clone.instance.SendRequest(req, RankingInfoResponse);
        }

        /// <summary>
        /// Stores the raw response in RankingManager before fetching the parsed Ranking back. If no
        /// Ranking exists for the ID, the view stays closed. Updating PvP user info from
        /// "RankDetail" comes before OpenView, because SetListPanelUI reads it.
        /// </summary>
        void RankingInfoResponse(HTTPResponse res, params object[] param)
        {
            MonoSingleton<RankingManager>.Instance.SetRankingInfo(_currentRankingID, res);
        
            if (!SetCurrentRanking())
            {
                return;
            }

            SelfInfo.Instance.PvPArenaInfo.UpdatePVPUserInfo(res, "RankDetail");

            OpenView();
        }

        /// <summary>
        /// Returns false, and so stops the load, when the ranking info row is missing or the reward
        /// list for the ID is empty. RankingBaseDataSetting then sends no request.
        /// </summary>
        bool SetRankingData()
        {
            _currentRankingInfoTableData = Singleton<BaseData>.Instance.GetRankingInfoData(_currentRankingID);
            if (_currentRankingInfoTableData == null)
            {
                Debug.LogError("ArenaView [SetRankingData] : _currentRankingInfoData is NULL");
                return false;
            }

            _currentRankingRewardTableData = Singleton<BaseData>.Instance.GetRankingRewardData(_currentRankingID);
            if (_currentRankingRewardTableData.Count <= 0)
            {
                Debug.LogError("ArenaView [SetRankingData] : _currentRankingRewardTableData Count is 0");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Refreshes _currentRanking from RankingManager. Returning false leaves the view unopened.
        /// </summary>
        bool SetCurrentRanking()
        {
            _currentRanking = MonoSingleton<RankingManager>.Instance.GetRanking(_currentRankingID);
            if (_currentRanking == null)
            {
                Debug.LogError("ArenaView [SetCurrentRanking] : _currentRanking is NULL");
                return false;
            }

            return true;
        }
        #endregion 랭킹 정보 요청

        #region 랭킹 정보 갱신

        /// <summary>
        /// Only shop items whose SaleType is COUPON produce values. Any other type returns two
        /// empty strings. The quantity is "x " followed by the price-style string of CommonValue.
        /// If the item ID has no entry in RewardGoodsTextureImageName, an error is logged, the
        /// texture name stays empty and the quantity is still filled.
        /// </summary>
        void SetRewardTextureNameAndQuantityString(int rewardID, out string textureName, out string quantity)
        {
            var shopItemData = Singleton<ShopData>.Instance.GetShopItem(rewardID);

            string rewardTextureName = string.Empty;
            string rewardQuantityString = string.Empty;

            if (shopItemData.SaleType == ShopData.SALE_TYPE.COUPON)
            {
                if (BaseData.RewardGoodsTextureImageName.ContainsKey((int)shopItemData.ItemID))
                {
                    rewardTextureName = BaseData.RewardGoodsTextureImageName[(int)shopItemData.ItemID];
                }
                else
                {
                    Debug.LogError("ArenaView : Item ID is Not Contain To BaseData RewardGoodsImageName");
                }

                rewardQuantityString = Util.StringFormat("x ", Util.GetPriceStringFromValue(shopItemData.CommonValue));
            }

            textureName = rewardTextureName;
            quantity = rewardQuantityString;
        }

        /// <summary>
        /// Fills the summary from MyRanking and the play record from PvPArenaInfo. It then loads
        /// every list and applies the current tab. It runs only when the season is on.
        /// </summary>
        void SetListPanelUI()
        {
            var myRankingInfo = _currentRanking.MyRanking;

            _myRank.text = Util.GetNumberStr(myRankingInfo.Rank);
            _myRankPercent.text = Util.StringFormat("[", myRankingInfo.percent.ToString(), "%]");
            _myScore.text = Util.GetNumberStr(myRankingInfo.Score);
            
            var userInfo = SelfInfo.Instance.PvPArenaInfo.PVPUserInfo;
            _successiveVictoryCount.text = Util.GetNumberStr(userInfo.ConsecutiveWin);
            
            _totalPlayCount.text = Util.GetNumberStr(userInfo.TotalPlayCount);

            _winPlayCount.text = Util.GetNumberStr(userInfo.Win);
        
            _losePlayCount.text = Util.GetNumberStr(userInfo.Lose);

            // The rate is truncated, not rounded: 7 wins of 9 plays gives 77.77…, shown as
            // "[77%]". With zero plays the label keeps its earlier text, which
            // BaseRankingViewSetting sets to "[-%]".
            if (userInfo.TotalPlayCount != 0)
            {
                float division = (float)userInfo.Win / (float)userInfo.TotalPlayCount * 100f;
                _winningRate.text = Util.StringFormat("[", ((int)division).ToString(), "%]");
            }

            string rewardTextureName = string.Empty;
            string rewardQuantity = string.Empty;

            var myRankingInfoTableData = _currentRanking.MyRankingReward;
            // Reward for the player's current rank. Its Rating string is also used as the grade
            // icon sprite name below.
            SetRewardTextureNameAndQuantityString(myRankingInfoTableData.rewardID, out rewardTextureName, out rewardQuantity);

            _currentRewardIconTexture.gameObject.SetActive(true);
            _currentRewardIconTexture.mainTexture = Util.GetMaterialTexture(rewardTextureName);
            _currentRewardNum.text = rewardQuantity;

            _rankingGradeIcon.gameObject.SetActive(true);
            _rankingGradeIcon.spriteName = myRankingInfoTableData.Rating;

            // All list parents are switched on here. ChangePhase then hides the ones for the other
            // tabs.
            _worldRankListParent.gameObject.SetActive(true);
            _friendRankListParent.gameObject.SetActive(true);
            _missionListParent.gameObject.SetActive(true);
            _rankingMessage.gameObject.SetActive(true);
            
            // The lists are filled before ChangePhase, which reads FriendRanking to choose the
            // ranking message.
            SetFriendRankItemList();
            SetTopRankItemList();
            SetMissionList();
            SetRewardInfoItemList();

            ChangePhase();

            SetMissionNoticeMark();

            
            // Both countdowns start each time the panel is filled.
            StartCoroutine(SeasonEndTimer());
            StartCoroutine(DailyMissionResetTimer());
        }

        /// <summary>
        /// Remaining time runs to the season end plus one second. The label is updated, then the
        /// coroutine waits for the sub-second part of the remaining span and starts a new copy of
        /// itself while time remains. For example, 3.250 s left waits 0.25 s. Once the span is not
        /// positive it stops, with SetEndTime's end text left in place.
        /// </summary>
        IEnumerator SeasonEndTimer()
        {
            var time = _currentRanking.SeasonEndTime.AddMilliseconds(1000) - ServerTime.Now;
            
            SetEndTime(time);
            
            yield return new WaitForSeconds(time.Milliseconds * 0.001f);
            if (time.TotalMilliseconds > 0)
            {
                StartCoroutine(SeasonEndTimer());
            }
        }

        /// <summary>
        /// Days are read from TotalDays cast to int, so 0.5 days goes to the hours branch. One day,
        /// 2 h, 3 m, 4 s formats string 1208 with (1, 2, 3, 4). Zero or negative time shows string
        /// 5021, the same text SeasonCheck uses when the season is off.
        /// </summary>
        void SetEndTime(TimeSpan timeSpan)
        {
            TimeSpan time = timeSpan;
            if ((int)time.TotalDays > 0)
            {
                _resetTime.text = string.Format(_Lang.Str(1208), (int)time.TotalDays, time.Hours, time.Minutes, time.Seconds);
            }
            else if (time.TotalSeconds > 0)
            {
                _resetTime.text = string.Format(_Lang.Str(1000), time.Hours, time.Minutes, time.Seconds);
            }
            else
            {
                _resetTime.text = _Lang.Str(5021);
            }
        }
        #endregion 랭킹 정보 갱신

        #region 체커보드 동작 정의
        /// <summary>
        /// Shows the reward window, whose list SetRewardInfoItemList filled during SetListPanelUI.
        /// </summary>
        void RewardInfoClick()
        {
            _viewParts[(int)Parts.kRewardInfoWindow].SetActive(true);
        }

        void RewardInfoCloseClick()
        {
            _viewParts[(int)Parts.kRewardInfoWindow].SetActive(false);
        }

        /// <summary>
        /// Each tab click only sets _phase. ChangePhase does all of the showing and hiding.
        /// </summary>
        void TopRankTabClick()
        {
            _phase = PHASE.WORLDRANK;
            ChangePhase();
        }

        void FriendRankTabClick()
        {
            _phase = PHASE.FRIENDRANK;
            ChangePhase();
        }

        void MissionTabClick()
        {
            _phase = PHASE.MISSION;

            ChangePhase();
        }

        /// <summary>
        /// For both maps, only the entry whose key equals _phase stays active. The mission timer
        /// shows only on the mission tab. The message is rebuilt on every call: the friend tab with
        /// no friends gets string 5015, and every other case writes an empty string, which clears
        /// any earlier message.
        /// </summary>
        void ChangePhase()
        {
            var enumerator = _tabCheckMarkList.GetEnumerator();

            while (enumerator.MoveNext())
            {
                enumerator.Current.Value.SetActive(enumerator.Current.Key == _phase);
            }

            enumerator = _phaseParentList.GetEnumerator();

            while (enumerator.MoveNext())
            {
                enumerator.Current.Value.SetActive(enumerator.Current.Key == _phase);
            }

            _missionTimer.SetActive(_phase == PHASE.MISSION);

            StringBuilder rewardInfoSB = new StringBuilder();
            switch (_phase)
            {
                case PHASE.WORLDRANK:
                    break;
                case PHASE.FRIENDRANK:
                    if (_currentRanking.FriendRanking.Count <= 0)
                    {
                        rewardInfoSB.Append(_Lang.Str(5015));
                    }
                    break;
            }

            _rankingMessage.text = rewardInfoSB.ToString();
        }
        #endregion 체커보드 동작 정의

        #region 리스트 업데이트부
        /// <summary>
        /// idx is the child index in the reward grid. The "as" cast gives null if param[0] is not a
        /// RankingRewardData.
        /// </summary>
        void SetRewardInfoItem(int idx,object[] param)
        {
            var rewardInfo = param[0] as BaseData.RankingRewardData;
            var list = _rewardInfoViewGrid.transform.GetChild(idx).GetComponent<RankingRewardItem>();
            list.SetData(rewardInfo);
        }

        /// <summary>
        /// Binds a world ranking row. Bad data in param[0] makes rankingInfo null, and reading its
        /// fields then throws.
        /// </summary>
        void SetTopRankItem(int idx, object[] param)
        {
            var rankingInfo = param[0] as OtherUserRanking;
            var list = _worldRankGrid.transform.GetChild(idx).GetComponent<RankingInfoListItem>();

            list.SetData(rankingInfo.USN, rankingInfo.Rank, rankingInfo.Nick, rankingInfo.GuildName, rankingInfo.Score, rankingInfo.Lv, rankingInfo.FaceCharID);
        }

        /// <summary>
        /// Same binding as the world row, but against the friend grid.
        /// </summary>
        void SetFriendRankItem(int idx,object[] param)
        {
            var rankingInfo = param[0] as OtherUserRanking;
            var list = _friendRankGrid.transform.GetChild(idx).GetComponent<RankingInfoListItem>();

            list.SetData(rankingInfo.USN, rankingInfo.Rank, rankingInfo.Nick, rankingInfo.GuildName, rankingInfo.Score, rankingInfo.Lv, rankingInfo.FaceCharID);
        }

        /// <summary>
        /// param[0] is the boxed mission key from SetMissionList. The unboxing cast throws if it is
        /// not an int.
        /// </summary>
        void SetMissionListItem(int idx, object[] param)
        {
            var list = _missionGrid.transform.GetChild(idx).GetComponent<ArenaMissionListItem>();

            int missionKey = (int)param[0];

            list.SetData(missionKey);
        }

        /// <summary>
        /// Keeps only rewards whose ranking_id matches the current ID. Count gives kept rows
        /// consecutive indices, so skipped rows leave no gaps. The panel is cleared first, then
        /// values are set, then it is initialized, and finally the grid is repositioned.
        /// </summary>
        void SetRewardInfoItemList()
        {
            _rewardInfoViewDynamicList.ClearValue();
            int count = 0;
            BaseData.RankingRewardData rankingInfo = null;
            for (int i = 0; i < _currentRankingRewardTableData.Count; i++)
            {
                rankingInfo = _currentRankingRewardTableData[i];
                if (rankingInfo.ranking_id == _currentRankingID)
                {
                    _rewardInfoViewDynamicList.SetValue(count++, rankingInfo);
                }
            }

            _rewardInfoViewDynamicList.Initialize();
            _rewardInfoViewGrid.Reposition();
        }

        /// <summary>
        /// Copies WorldRanking into the panel in server order, with row i at index i.
        /// </summary>
        void SetTopRankItemList()
        {
            _worldRankDynamicList.ClearValue();

            int count = 0;
            OtherUserRanking rankingInfo = null;
            for (int i = 0; i < _currentRanking.WorldRanking.Count; i++)
            {
                rankingInfo = _currentRanking.WorldRanking[i];
                _worldRankDynamicList.SetValue(count++, rankingInfo);
            }

            _worldRankDynamicList.Initialize();
            _worldRankGrid.Reposition();
        }
        
        void SetFriendRankItemList()
        {
            _friendRankDynamicList.ClearValue();

            int count = 0;
            
            // A copy is sorted, so the ranking's own FriendRanking list keeps its order.
            List<OtherUserRanking> friendRanking = new List<OtherUserRanking>(_currentRanking.FriendRanking);
            friendRanking.Sort(Compare);
            
            for (int i = 0; i < friendRanking.Count; i++)
            {
                _friendRankDynamicList.SetValue(count++, friendRanking[i]);
            }

            _friendRankDynamicList.Initialize();
            _friendRankGrid.Reposition();
        }

        /// <summary>
        /// Adds the key of each daily mission whose ContentsType is ARENA. Rows follow the
        /// dictionary's enumeration order.
        /// </summary>
        void SetMissionList()
        {
            _missionDynamicList.ClearValue();

            int count = 0;
            var enumerator = Singleton<BaseData>.Instance.GetDailyMissionDic().GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value.ContentsType == BaseData.DailyMission.CONTENTS_TYPE.ARENA)
                {
                    _missionDynamicList.SetValue(count++, enumerator.Current.Key);
                }
            }

            _missionDynamicList.Initialize();
            _missionGrid.Reposition();
        }

        /// <summary>
        /// The notice mark's visibility comes entirely from the daily mission state. It is public,
        /// so other code can refresh it.
        /// </summary>
        public void SetMissionNoticeMark()
        {
            _missionNoticeMark.SetActive(SelfInfo.Instance.DailyMissions.IsArenaMissoionNoticeMarkCheck());
        }

        /// <summary>
        /// Opens the random shop view in its arena mode.
        /// </summary>
        void OpenRandomShop()
        {
            ContentsViewBase.GetView<RandomShopView>(MELNERIO.ViewNo.kRandomShopView).OpenRandomShopView(RandomShopManager.TYPE.ARENA);
        }
        #endregion 리스트 업데이트부

        /// <summary>
        /// Rank 0 is treated as int.MaxValue, so unranked players sort after everyone ranked. For
        /// example, ranks [0, 3, 1] sort to [1, 3, 0]. Equal ranks compare as 0, and List.Sort does
        /// not keep their original order.
        /// </summary>
        public int Compare(OtherUserRanking x, OtherUserRanking y)
        {
            int xRank = (x.Rank == 0) ? int.MaxValue : x.Rank;
            int yRank = (y.Rank == 0) ? int.MaxValue : y.Rank;

            if (xRank > yRank)
            {
                return 1;
            }
            if (xRank < yRank)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Starts a full load: fixed ranking ID, mission tab first, table data check, then the
        /// server request. The view opens later from RankingInfoResponse.
        /// </summary>
        void RankingBaseDataSetting()
        {
            _currentRankingID = 2;
            _phase = PHASE.MISSION;

            if (!SetRankingData())
            {
                return;
            }

            RankingInfoRequest(_currentRankingID);
        }

        /// <summary>
        /// Writes the act and dungeon selection into SelfInfo before opening the battle ready view,
        /// so the values are in place when it opens.
        /// </summary>
        void EnterBattle()
        {
            SelfInfo.Instance.SelActID = 300;
            SelfInfo.Instance.SelDungeonKey = new BaseData.PvEDungeon.Key(300, 0, BaseData.PvEDungeon.EDIFFICULTY.NONE);

            ContentsViewBase.GetView(MELNERIO.ViewNo.kBattleReadyView).OpenView();
        }

        /// <summary>
        /// Reset moment is the next server-time midnight plus one second. At 23:59:58.400 the
        /// target is 00:00:01.000, a span of 2.6 s. The coroutine then waits for the 0.6 s
        /// sub-second part and restarts itself while time remains.
        /// </summary>
        IEnumerator DailyMissionResetTimer()
        {
            DateTime now = ServerTime.Now;
            DateTime resetTime = now.Date.AddDays(1).AddMilliseconds(1000);
            TimeSpan timer = (resetTime - now);
            
            SetDailyArenaMissionEndTime(timer);
            
            yield return new WaitForSeconds(timer.Milliseconds * 0.001f);
            if (timer.TotalMilliseconds > 0)
            {
                StartCoroutine(DailyMissionResetTimer());
            }
        }

        /// <summary>
        /// Same three-way format as SetEndTime, written to the mission timer label instead. The day
        /// branch is reachable only if the span reaches a full day.
        /// </summary>
        void SetDailyArenaMissionEndTime(TimeSpan timeSpan)
        {
            TimeSpan time = timeSpan;
            if ((int)time.TotalDays > 0)
            {
                _missionRemainTimeLabel.text = string.Format(_Lang.Str(1208), (int)time.TotalDays, time.Hours, time.Minutes, time.Seconds);
            }
            else if (time.TotalSeconds > 0)
            {
                _missionRemainTimeLabel.text = string.Format(_Lang.Str(1000), time.Hours, time.Minutes, time.Seconds);
            }
            else
            {
                _missionRemainTimeLabel.text = _Lang.Str(5021);
            }
        }
        #endregion 뷰 동작부
    }
}
