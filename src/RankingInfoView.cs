/*
 * Shows one ranking season: the player's own rank, score, current reward and time left, a world
 * and a friend leaderboard on two tabs, and a pop-up window listing the reward tiers. A caller
 * starts it with OpenRankingView, which loads the ranking and reward table rows and requests ranks
 * 1 through the table's visible count from the server. On the response, the result is stored in
 * RankingManager and fetched back, then OpenView is called. OpenView refuses to open when the
 * season is off; otherwise it fills every widget through SetRankingUI, which also starts a
 * repeating coroutine for the countdown. Tab clicks only change _phase and call ChangePhase, which
 * swaps which list and check mark are active.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using System.Text;

namespace MELNERIO
{
    public class RankingInfoView : ContentsViewBase
    {
        #region Member Variables
        /// <summary>
        /// Fetched from RankingManager after the server response. OpenView and everything it fills
        /// read it, so it must be set before OpenView runs.
        /// </summary>
        private Ranking _currentRanking = null;
        /// <summary>
        /// Table row for _currentRankingID. Its VisibleRank sets the upper end of the rank range
        /// requested from the server.
        /// </summary>
        private BaseData.RankingInfoData _currentRankingInfoTableData = null;
        /// <summary>
        /// Reward rows returned for the current ranking. SetRewardInfoItemList still keeps only the
        /// rows whose ranking_id matches.
        /// </summary>
        private List<BaseData.RankingRewardData> _currentRankingRewardTableData = null;
        private int _currentRankingID = 0;
        private BaseData.RankingInfoData.RankingType _currentRankingType;

        /// <summary>
        /// Values are the integer keys of the child dictionaries returned by UI.GetUIChildList,
        /// used to look up each child object.
        /// </summary>
        private enum Parts
        {
            kMyRankinginfo = 1,
            kRankinginfoTab = 2,
            kRewardInfoWindow = 100
        }

        /// <summary>
        /// Keys into _myRankingInfoParts. Members after the first count up from 1, so kUserRank is
        /// 2 and kRankingTitle is 9.
        /// </summary>
        private enum MyRankingInfoParts
        {
            kRankingGradeIcon = 1,
            kUserRank,
            kUserRankPercent,
            kUserScore,
            kCurrentRewardIcon,
            kCurrentReward,
            kResetTime,
            kRewardInfoIcon,
            kRankingTitle
        }

        private enum RankingInfoTabParts
        {
            kWorldRankListParents = 1,
            kFriendRankListParents,
            kWorldRankingBtn,
            kFriendRankingBtn,
            kRankingMessage
        }

        private enum RankingRewardWindowParts
        {
            kRewardListParents = 1,
            kCloseBtn,
            kShadow
        }

        /// <summary>
        /// Child lookups built once in OnInitialize, keyed by the enum values above.
        /// </summary>
        private Dictionary<int, GameObject> _viewParts;
        private Dictionary<int, GameObject> _myRankingInfoParts;
        private Dictionary<int, GameObject> _rankingInfoTabParts;
        private Dictionary<int, GameObject> _rewardInfoWindowParts;

        private UISprite _rankingGradeIcon;
        private UIButton _rankingInfoIcon;
        private UILabel _myRank;
        private UILabel _myRankPercent;
        private UILabel _myScore;
        private UILabel _currentRewardNum;
        private UITexture _currentRewardIconTexture;
        private UILabel _resetTime;

        private UIButton _worldRankTabBtn;
        private UIButton _friendRankTabBtn;
        private GameObject _worldRankCheck;
        private GameObject _friendRankCheck;

        private Transform _worldRankListParent;
        private Transform _friendRankListParent;
        private UIGrid _worldRankGrid;
        private UIGrid _friendRankGrid;
        private UIDynamicDragPanel _worldRankDynamicList = null;
        private UIDynamicDragPanel _friendRankDynamicList = null;
        private UILabel _rankingMessage;

        private UIButton _shadow;

        private Transform _rewardInfoViewParent;
        private UIButton _rewardInfoViewCloseBtn;
        private UIGrid _rewardInfoViewGrid;
        private UIDynamicDragPanel _rewardInfoViewDynamicList = null;

        /// <summary>
        /// Which leaderboard tab is shown. ChangePhase activates the check mark and list parent
        /// whose key equals _phase and deactivates the rest.
        /// </summary>
        public enum PHASE
        {
            WORLDRANK = 0,
            FRIENDRANK,
        }
        PHASE _phase;
        Dictionary<PHASE, GameObject> _tabCheckMarkList;
        Dictionary<PHASE, GameObject> _phaseParentList;
        #endregion

        #region Overridable Methods
        /// <summary>
        /// Resolves every widget once, wires the list item callbacks and button handlers, builds
        /// the phase-keyed lookups and leaves the view in its placeholder state. A child key
        /// missing from any lookup makes the dictionary indexer throw here.
        /// </summary>
        protected override void OnInitialize()
        {
            _viewParts = UI.GetUIChildList<GameObject>(this.gameObject);
            _myRankingInfoParts = UI.GetUIChildList<GameObject>(_viewParts[(int)Parts.kMyRankinginfo]);
            _rankingInfoTabParts = UI.GetUIChildList<GameObject>(_viewParts[(int)Parts.kRankinginfoTab]);
            _rewardInfoWindowParts = UI.GetUIChildList<GameObject>(_viewParts[(int)Parts.kRewardInfoWindow]);

            // The reward tier window starts hidden and is only shown by the reward info icon.
            _viewParts[(int)Parts.kRewardInfoWindow].SetActive(false);

            _rankingGradeIcon = _myRankingInfoParts[(int) MyRankingInfoParts.kRankingGradeIcon].GetComponent<UISprite>();
            _myRank = _myRankingInfoParts[(int)MyRankingInfoParts.kUserRank].GetComponent<UILabel>();
            _myRankPercent = _myRankingInfoParts[(int)MyRankingInfoParts.kUserRankPercent].GetComponent<UILabel>();
            _myScore = _myRankingInfoParts[(int)MyRankingInfoParts.kUserScore].GetComponent<UILabel>();
            _currentRewardNum = _myRankingInfoParts[(int)MyRankingInfoParts.kCurrentReward].GetComponent<UILabel>();
            _currentRewardIconTexture = _myRankingInfoParts[(int)MyRankingInfoParts.kCurrentRewardIcon].GetComponent<UITexture>();
            _resetTime = _myRankingInfoParts[(int)MyRankingInfoParts.kResetTime].GetComponent<UILabel>();

            _worldRankListParent = _rankingInfoTabParts[(int)RankingInfoTabParts.kWorldRankListParents].GetComponent<Transform>();
            _friendRankListParent = _rankingInfoTabParts[(int)RankingInfoTabParts.kFriendRankListParents].GetComponent<Transform>();
            _worldRankGrid = _worldRankListParent.FindChild("Grid").GetComponent<UIGrid>();
            _worldRankDynamicList = _worldRankListParent.GetComponent<UIDynamicDragPanel>();
            _friendRankGrid = _friendRankListParent.FindChild("Grid").GetComponent<UIGrid>();
            _friendRankDynamicList = _friendRankListParent.GetComponent<UIDynamicDragPanel>();
            // Each list calls back with a grid child index and the stored value in param[0], which
            // the matching Set...Item method renders.
            _worldRankDynamicList.SetFunc(SetTopRankItem, null);
            _friendRankDynamicList.SetFunc(SetFriendRankItem, null);

            _worldRankTabBtn = _rankingInfoTabParts[(int)RankingInfoTabParts.kWorldRankingBtn].GetComponent<UIButton>();
            EventDelegate.Add(_worldRankTabBtn.onClick, new EventDelegate.Callback(TopRankTabClick));
            _friendRankTabBtn = _rankingInfoTabParts[(int)RankingInfoTabParts.kFriendRankingBtn].GetComponent<UIButton>();
            EventDelegate.Add(_friendRankTabBtn.onClick, new EventDelegate.Callback(FriendRankTabClick));
            _rankingMessage = _rankingInfoTabParts[(int)RankingInfoTabParts.kRankingMessage].GetComponent<UILabel>();

            _rankingInfoIcon = _myRankingInfoParts[(int)MyRankingInfoParts.kRewardInfoIcon].GetComponent<UIButton>();
            EventDelegate.Add(_rankingInfoIcon.onClick, new EventDelegate.Callback(RewardInfoClick));

            _worldRankCheck = _worldRankTabBtn.gameObject.transform.FindChild("Check").gameObject;
            _friendRankCheck = _friendRankTabBtn.gameObject.transform.FindChild("Check").gameObject;

            // Both dictionaries share PHASE keys, so ChangePhase can toggle tab marks and lists in
            // one pass each.
            _tabCheckMarkList = new Dictionary<PHASE, GameObject>();
            _tabCheckMarkList.Add(PHASE.WORLDRANK, _worldRankCheck);
            _tabCheckMarkList.Add(PHASE.FRIENDRANK, _friendRankCheck);

            _phaseParentList = new Dictionary<PHASE, GameObject>();
            _phaseParentList.Add(PHASE.WORLDRANK, _worldRankListParent.gameObject);
            _phaseParentList.Add(PHASE.FRIENDRANK, _friendRankListParent.gameObject);

            _rewardInfoViewParent = _rewardInfoWindowParts[(int)RankingRewardWindowParts.kRewardListParents].GetComponent<Transform>();
            _rewardInfoViewGrid = _rewardInfoViewParent.FindChild("Grid").GetComponent<UIGrid>();
            _rewardInfoViewDynamicList = _rewardInfoViewParent.GetComponent<UIDynamicDragPanel>();
            _rewardInfoViewDynamicList.SetFunc(SetRewardInfoItem, null);

            _rewardInfoViewCloseBtn = _rewardInfoWindowParts[(int)RankingRewardWindowParts.kCloseBtn].GetComponent<UIButton>();
            EventDelegate.Add(_rewardInfoViewCloseBtn.onClick, new EventDelegate.Callback(RewardInfoCloseClick));

            _shadow = _rewardInfoWindowParts[(int)RankingRewardWindowParts.kShadow].GetComponent<UIButton>();
            EventDelegate.Add(_shadow.onClick, new EventDelegate.Callback(shadowBackClick));

            // Show dashes and hide the data widgets until a ranking response arrives.
            BaseRankingViewSetting();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Placeholder state used before any data: text fields show dashes, and the grade icon,
        /// reward texture, both lists and the message are hidden. SetRankingUI turns each of these
        /// back on.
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
        }

        /// <summary>
        /// Tapping the backdrop closes the reward window, the same as the close button.
        /// </summary>
        private void shadowBackClick()
        {
            _viewParts[(int)Parts.kRewardInfoWindow].SetActive(false);
        }

        /// <summary>
        /// Resets to the world tab. The server request is only sent when both table lookups
        /// succeed, so a bad ID logs an error and leaves the view closed.
        /// </summary>
        public void OpenRankingView(int rankingID)
        {
            _currentRankingID = rankingID;

            _phase = PHASE.WORLDRANK;

            if (!SetRankingData())
            {
                return;
            }

            RankingInfoRequest(rankingID);
        }

        /// <summary>
        /// Requires _currentRanking to be set. When the season is off, only a message popup is
        /// shown, whose OK calls CloseCurrentView by name, and base.OpenView is skipped. Otherwise
        /// the UI is filled. Then the last season's reward popup is shown once per ranking object,
        /// guarded by LastRewardPopupOn, with ShowSoftGuide passed as its callback. Without a
        /// pending reward, the soft guide is shown directly.
        /// </summary>
        public override void OpenView()
        {
			if( false == _currentRanking.IsSeasonOn() )
			{
                MessagePopup.OK(_Lang.Str(5021),  _Lang.Str(55),
                    this.gameObject, "CloseCurrentView");
                return;
			}

            base.OpenView();

            if (_currentRanking.IsSeasonOn())
            {
                SetRankingUI();                
            }

            // A rewardID of 0 or less means there is no last season reward to announce.
            var rank = _currentRanking.MyLastSeasonRankingReward;
            if ((rank.rewardID > 0) &&
                (!_currentRanking.LastRewardPopupOn))
            {
                // Set before opening the popup so that reopening the view does not show it again.
                _currentRanking.LastRewardPopupOn = true;
                var textureName = string.Empty;
                var quantity = string.Empty;
                SetRewardTextureNameAndQuantityString(rank.rewardID, out textureName, out quantity);
                RankingRewardPopup.GetPopup<RankingRewardPopup>(PopupUINo.kRankingRewardPopup).OpenRankingRewardPopup(rank, _Lang.Str(5013), textureName, quantity, ShowSoftGuide);
                return;
            }

            ShowSoftGuide();
        }

        public override void CloseView()
        {
            StopCoroutine(SeasonEndTimer());
            base.CloseView();
        }

        void CloseCurrentView()
        {
            MonoSingleton<BackButton>.Instance.RunBackButton();
        }

        /// <summary>
        /// Shows the ranking soft guide only if TutorialProcessInfo has not recorded it as shown.
        /// </summary>
        void ShowSoftGuide()
        {
            if (!MonoSingleton<TutorialProcessInfo>.Instance.IsShowenSoftGuide(TutorialProcessInfo.SoftGuideFlag.Ranking))
            {
                MonoSingleton<TutorialProcessInfo>.Instance.ShowSoftGuide(TutorialProcessInfo.SoftGuideFlag.Ranking);
            }
        }

        /// <summary>
        /// Asks for ranks 1 through VisibleRank of the current ranking. The reply goes to
        /// RankingInfoResponse.
        /// </summary>
        private void RankingInfoRequest(int rankingID)
        {
            HTTPRequest request = new HTTPRequest("getRanking");

            request.EncodeInt64("RankingID", (long)_currentRankingID);
            request.EncodeInt64("RangeMin", (long)1);
            request.EncodeInt64("RangeMax", (long)_currentRankingInfoTableData.VisibleRank);

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, RankingInfoResponse);

        }

        /// <summary>
        /// Stores the reply in RankingManager first, then reads the ranking back from it. If
        /// nothing is found, the view is not opened.
        /// </summary>
        private void RankingInfoResponse(HTTPResponse res, params object[] param)
        {
            MonoSingleton<RankingManager>.Instance.SetRankingInfo(_currentRankingID, res);

            if (!SetCurrentRanking())
            {
                return;
            }

            OpenView();
        }

        /// <summary>
        /// Loads the table rows for _currentRankingID. Returns false, after logging, when the info
        /// row is null or the reward list is empty, for example an ID that has an info row but no
        /// reward rows.
        /// </summary>
        private bool SetRankingData()
        {
            _currentRankingInfoTableData = BaseData.Instance.GetRankingInfoData(_currentRankingID);

            if (_currentRankingInfoTableData == null)
            {
                Debug.LogError("RankingInfoView [SetRankingData] : _currentRankingInfoData is NULL");
                return false;
            }

            _currentRankingRewardTableData = BaseData.Instance.GetRankingRewardData(_currentRankingID);
            if (_currentRankingRewardTableData.Count <= 0)
            {
                Debug.LogError("RankingInfoView [SetRankingData] : _currentRankingRewardTableData Count is 0");
                return false;
            }

            return true;
        }

        private bool SetCurrentRanking()
        {
            _currentRanking = MonoSingleton<RankingManager>.Instance.GetRanking(_currentRankingID);
            if (_currentRanking == null)
            {
                Debug.LogError("RankingInfoView [SetCurrentRanking] : _currentRanking is NULL");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns a shop item into a texture name and a quantity label. Only COUPON sale types fill
        /// them; any other type yields two empty strings. A coupon whose ItemID has no entry in
        /// RewardGoodsTextureImageName logs an error and keeps an empty name but still gets its
        /// quantity, "x " followed by GetPriceStringFromValue of CommonValue.
        /// </summary>
        private void SetRewardTextureNameAndQuantityString(int rewardID, out string textureName, out string quantity)
        {
            ShopData.ShopItemData shopData = ShopData.Instance.GetShopItem(rewardID);
            var name = string.Empty;
            var quant = string.Empty;

            if (shopData.SaleType == ShopData.SALE_TYPE.COUPON)
            {
                if (BaseData.RewardGoodsTextureImageName.ContainsKey((int)shopData.ItemID))
                {
                    name = BaseData.RewardGoodsTextureImageName[(int)shopData.ItemID];
                }
                else
                {
                    Debug.LogError("RankingInfoView : Item ID is Not Contain To BaseData RewardGoodsImageName");
                }

                quant = Util.StringFormat("x ", Util.GetPriceStringFromValue(shopData.CommonValue));
            }

            textureName = name;
            quantity = quant;
        }

        /// <summary>
        /// Fills the header from MyRanking and MyRankingReward and re-shows the widgets hidden by
        /// BaseRankingViewSetting; for example, a percent of 12 shows as "[12%]". It then rebuilds
        /// all three lists, applies the current tab and starts the countdown coroutine.
        /// </summary>
        private void SetRankingUI()
        {
            UserRanking userRanking = _currentRanking.MyRanking;

            _myRank.text = userRanking.Rank.ToString();
            _myRankPercent.text = Util.StringFormat("[", userRanking.percent.ToString(), "%]");
            _myScore.text = userRanking.Score.ToString();

            var textureName = string.Empty;
            var quantity = string.Empty;

            UserRankingReward rankingReward = _currentRanking.MyRankingReward;

            SetRewardTextureNameAndQuantityString(rankingReward.rewardID, out textureName, out quantity);

            _currentRewardIconTexture.gameObject.SetActive(true);
            _currentRewardIconTexture.mainTexture = Util.GetMaterialTexture(textureName);
            _currentRewardNum.text = quantity;

            _rankingGradeIcon.gameObject.SetActive(true);
            _rankingGradeIcon.spriteName = rankingReward.Rating;
            // Both lists are activated here; ChangePhase below hides the one that does not match
            // _phase.
            _worldRankListParent.gameObject.SetActive(true);
            _friendRankListParent.gameObject.SetActive(true);
            _rankingMessage.gameObject.SetActive(true);

            SetFriendRankItemList();
            SetTopRankItemList();
            SetRewardInfoItemList();

            ChangePhase();

            StartCoroutine(SeasonEndTimer());
        }

        /// <summary>
        /// Countdown loop. The remaining time is the season end plus one second, minus server time.
        /// It waits only the sub-second part: for example, 2 h 3 m 4.250 s waits 0.25 s. While time
        /// remains, it then starts a fresh copy of itself; once the remaining time is not positive,
        /// no new coroutine is started and the label keeps its last text.
        /// </summary>
        private IEnumerator SeasonEndTimer()
        {
            TimeSpan time = _currentRanking.SeasonEndTime.AddMilliseconds(1000) - ServerTime.Now;
            SetEndTime(time);
			yield return new WaitForSeconds( time.Milliseconds * 0.001f);
            if (time.TotalMilliseconds > 0)
            {
                StartCoroutine(SeasonEndTimer());
            }
        }

        /// <summary>
        /// Picks a format by size. One or more whole days uses string 1208 with days, hours,
        /// minutes and seconds. Under a day but still positive uses string 1000 with hours, minutes
        /// and seconds, so 23 h 59 m has no day field. Zero or negative shows string 5021. Hours is
        /// the part left after whole days, which is why days are passed separately.
        /// </summary>
        void SetEndTime(TimeSpan timeSpan)
        {
            var time = timeSpan;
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
        #endregion

        #region Events
        /// <summary>
        /// Shows the reward tier window; its rows were filled earlier by SetRewardInfoItemList.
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
        /// Tab handlers only set the phase; the lists are not rebuilt on a switch.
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

        /// <summary>
        /// Activates only the tab check mark and list parent keyed by the current phase, then sets
        /// the message. The message is empty on the world tab, and string 5015 on the friend tab
        /// when the friend list is empty. The builder starts empty on each call, so switching back
        /// clears an earlier message.
        /// </summary>
        void ChangePhase()
        {
            foreach (var key in _tabCheckMarkList)
            {
                key.Value.SetActive(key.Key == _phase);
            }

            foreach (var key in _phaseParentList)
            {
                key.Value.SetActive(key.Key == _phase);
            }

            StringBuilder builder = new StringBuilder();
            switch (_phase)
            {
                case PHASE.WORLDRANK:
                    break;
                case PHASE.FRIENDRANK:
                    if (_currentRanking.FriendRanking.Count <= 0)
                    {
                        builder.Append(_Lang.Str(5015));
                    }
                    break;
            }

            _rankingMessage.text = builder.ToString();
        }

        /// <summary>
        /// Renders reward row idx: the grid's idx-th child gets the RankingRewardData passed in
        /// param[0].
        /// </summary>
        void SetRewardInfoItem(int idx, params object[] param)
        {
            BaseData.RankingRewardData itemData = param[0] as BaseData.RankingRewardData;
            RankingRewardItem item = _rewardInfoViewGrid.transform.GetChild(idx).GetComponent<RankingRewardItem>();
            item.SetData(itemData);
        }

        /// <summary>
        /// World and friend rows use the same item type and fields and differ only in which grid's
        /// child is filled.
        /// </summary>
        void SetTopRankItem(int idx, params object[] param)
        {
            OtherUserRanking itemData = param[0] as OtherUserRanking;
            RankingInfoListItem item = _worldRankGrid.transform.GetChild(idx).GetComponent<RankingInfoListItem>();

            item.SetData(itemData.USN, itemData.Rank, itemData.Nick, itemData.GuildName, itemData.Score, itemData.Lv, itemData.FaceCharID);
        }

        void SetFriendRankItem(int idx, params object[] param)
        {
            OtherUserRanking itemData = param[0] as OtherUserRanking;
            RankingInfoListItem item = _friendRankGrid.transform.GetChild(idx).GetComponent<RankingInfoListItem>();

            item.SetData(itemData.USN, itemData.Rank, itemData.Nick, itemData.GuildName, itemData.Score, itemData.Lv, itemData.FaceCharID);
        }
        #endregion

        #region Table <-> List Items
        /// <summary>
        /// Registers only the reward rows whose ranking_id matches the current ranking. The
        /// separate counter keeps indices contiguous: rows with ids 3, 7, 3 and current id 3 become
        /// entries 0 and 1.
        /// </summary>
        void SetRewardInfoItemList()
        {
            _rewardInfoViewDynamicList.ClearValue();

            int count = 0;
            BaseData.RankingRewardData itemData = null;
            for(int i = 0; i < _currentRankingRewardTableData.Count; ++i)
            {
                itemData = _currentRankingRewardTableData[i] as BaseData.RankingRewardData;
                if(itemData.ranking_id == _currentRankingID)
                {
                    _rewardInfoViewDynamicList.SetValue(count++, itemData);
                }
            }

            _rewardInfoViewDynamicList.Initialize();
            _rewardInfoViewGrid.Reposition();
        }

        /// <summary>
        /// Registers the world ranking in the order the ranking holds it, with each index equal to
        /// the list position.
        /// </summary>
        void SetTopRankItemList()
        {
            _worldRankDynamicList.ClearValue();
            int count = 0;
            OtherUserRanking itemData = null;

            for (int i = 0; i < _currentRanking.WorldRanking.Count; ++i)
            {
                itemData = _currentRanking.WorldRanking[i];
                _worldRankDynamicList.SetValue(count++, itemData);
            }
            _worldRankDynamicList.Initialize();
            _worldRankGrid.Reposition();
        }

        /// <summary>
        /// Sorts a copy with Compare, so the ranking's own FriendRanking order is untouched.
        /// </summary>
        void SetFriendRankItemList()
        {
            _friendRankDynamicList.ClearValue();
            int count = 0;
            List<OtherUserRanking> friendRanking = new List<OtherUserRanking>(_currentRanking.FriendRanking);

            friendRanking.Sort(Compare);

            for (int i = 0; i < friendRanking.Count; ++i)
            {
                _friendRankDynamicList.SetValue(count++, friendRanking[i]);
            }
            _friendRankDynamicList.Initialize();
            _friendRankGrid.Reposition();
        }
        #endregion
        /// <summary>
        /// Orders by ascending rank, treating rank 0 as int.MaxValue so it sorts after every
        /// nonzero rank; for example, ranks 0, 5, 2 become 2, 5, 0. Equal ranks compare as 0, and
        /// List.Sort is not stable, so their relative order may change.
        /// </summary>
        public int Compare(OtherUserRanking x, OtherUserRanking y) 
        {
            int rank1 = x.Rank == 0 ? int.MaxValue : x.Rank;
            int rank2 = y.Rank == 0 ? int.MaxValue : y.Rank;

            if (rank1 > rank2) {
                return 1;
            }
            else if (rank1 < rank2) {
                return -1;
            }
            else {
                return 0;
            }
        }
    }
}
