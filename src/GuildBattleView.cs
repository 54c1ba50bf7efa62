/*
 * Drives the guild battle screen: a boss selector with score, hero-limit icons and a season
 * countdown, plus two ranking tabs (guild and guild member) and a reward-table window. Opening
 * runs in two passes. While the ranking table data is still null, OpenView defers to
 * RankingBaseDataSetting, which loads table rows and sends a getRanking request; the response
 * stores the ranking, rebuilds the guild battle deck's used-character list and calls OpenView
 * again. The second pass selects a boss, fills the lists through UIDynamicDragPanel callbacks that
 * write each entry into the matching Grid child, and starts a self-rescheduling countdown
 * coroutine. The boss choice is kept both in _currBoss and in SelfInfo.Instance.SelDungeonKey,
 * whose act ID is the BOSS value.
 */
namespace MELNERIO
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	public class GuildBattleView : ContentsViewBase 
	{
		/// <summary>
		/// Values are used directly as act IDs: OpenView casts SelDungeonKey.ActID to BOSS, and
		/// SetCurrentBoss casts it back when building the dungeon key.
		/// </summary>
		public enum BOSS
		{
			AKERON		= 600,
			JURION		= 601,
			GANID		= 602,
			PROGSS		= 603,
		}

		/// <summary>
		/// Keys into the inherited parts dictionary; each value is a root object that OnInitialize
		/// reads children from.
		/// </summary>
		private enum Parts
		{
			MyGuildBattleInfo		= 1,
			RankingIngoTab,
			
			RewardInfoWindow		= 100,

			EnterBattleButton		= 1000,
		}
		
		/// <summary>
		/// Keys into the child list under the MyGuildBattleInfo part: the four boss tabs, the boss
		/// info widgets and both ranking tab buttons.
		/// </summary>
		private enum MyGuildBattleInfoParts
		{
			AkeronBossTabButton		= 1,
			JurionBossTabButton		= 2,
			GanidBossTabButton		= 3,
			ProgssBossTabButton 	= 4,
			BossNameLabel			= 5,
			BossImage				= 6,
			ScoreLabel				= 7,
			HeroLimit				= 8,
			ResetTimeLabel			= 9,
			RewardInfoButton		= 10,
			
			GuildRankButton			= 20,
			GuildMemberRankButton	= 21,
		}

		private enum ListPanelParts
		{
			RankListParent			= 1,
			FriendRankListParent	= 2,
			RankingMessageLabel		= 3,
		}
		
		private enum RankingRewardWindowParts
		{
			RewardListParent		= 1,
			CloseButton				= 2,
			Shadow					= 3,
		}

		/// <summary>
		/// Selected ranking tab; ChangePhase shows the list parent and check mark whose key matches
		/// it.
		/// </summary>
		private enum PHASE
		{
			GUILDRANK           = 0,
			GUILDMEMBERRANK     = 1,
		}


		private BOSS _currBoss = BOSS.AKERON;

		private PHASE _currentPhase										= PHASE.GUILDRANK;
		private Dictionary<PHASE, GameObject> _tabCheckMarkList;
		private Dictionary<PHASE, GameObject> _phaseParentList;
		
		private Ranking _currentRanking;
		/// <summary>
		/// Stays null until SetRankingData finds a row, and OpenView treats null as the signal to
		/// load ranking data and query the server first.
		/// </summary>
		private BaseData.RankingInfoData _currentRankingInfoTableData;
		private List<BaseData.RankingRewardData> _currentRankingRewardTableData;
		private BaseData.SandbagBossDungeon _currentSandbagDungeonData;
		/// <summary>
		/// Rows for the selected dungeon key; SetBattleLimitHeroIcon reads only the elemental
		/// limits from it.
		/// </summary>
		private List<BaseData.SandbagBossDungeonHeroLimitTableData> _currentSandbagDungeonHeroLimitDataList;
		
		/// <summary>
		/// Set by RankingBaseDataSetting; it keys the table lookups, the request, the
		/// RankingManager entry and the reward filter.
		/// </summary>
		private int _currentRankingID;
		private BaseData.RankingInfoData.RankingType _currentRankingType;

		private Dictionary<int, GameObject> _viewParts				= null;
		private Dictionary<int, GameObject> _myGuildBattleInfoParts	= null;
		private Dictionary<int, GameObject> _listPanelParts			= null;
		private Dictionary<int, GameObject> _rewardInfoWindowParts	= null;

		/// <summary>
		/// Icons under the HeroLimit part, indexed by a limit row's PlacementLimitValue, so every
		/// such value must match a child key.
		/// </summary>
		private Dictionary<int, UISprite>	_heroLimitIcon			= null;

		private UIButton						_akeronBossTabBtn				= null;
		private UIButton						_jurionBossTabBtn				= null;
		private UIButton						_ganidBossTabBtn				= null;
		private UIButton						_progssBossTabBtn 				= null;
		private UILabel							_bossName						= null;
		private UITexture						_bossImage						= null;
		private UILabel							_score							= null;
		private UILabel							_resetTime						= null;
		private UIButton						_rewardInfoBtn					= null;

		private UIButton						_guildRankingTabButton			= null;
		private UIButton						_guildMemberRankingTabButton	= null;

		private Transform						_guildRankingListParent				= null;
		private UIGrid							_guildRankingGrid               	= null;
		private UIDynamicDragPanel				_gulidRankingDynamicList			= null;

		private Transform						_guildMemberRankingListParent		= null;
		private UIGrid							_guildMemberRankingGrid             = null;
		private UIDynamicDragPanel				_gulidMemberRankingDynamicList      = null;
		
		private UILabel							_rankingMessage                 	= null;
		
		private GameObject						_rewardInfoView						= null;
		private Transform						_rewardInfoViewParent				= null;
		private UIButton						_rewardInfoViewCloseBtn				= null;
		private UIButton						_rewardInfoViewShadow				= null;
		private UIGrid							_rewardInfoViewGrid					= null;
		private UIDynamicDragPanel				_rewardInfoViewDynamicList			= null;

		private UIButton						_enterBattle					= null;

		/// <summary>
		/// Resolves every widget from the inherited parts before the view is shown. The list
		/// parents and tab buttons must have children named Grid and Check, which FindChild looks
		/// up. Both the close button and the backdrop shadow close the reward window. The method
		/// ends by resetting labels to placeholders and hiding the lists until ranking data
		/// arrives.
		/// </summary>
		protected override void OnInitialize()
		{
			_viewParts = parts;

			_myGuildBattleInfoParts = UI.GetUIChildList<GameObject>(_viewParts[(int)Parts.MyGuildBattleInfo]);
			_listPanelParts = UI.GetUIChildList<GameObject>(_viewParts[(int)Parts.RankingIngoTab]);
			_rewardInfoWindowParts = UI.GetUIChildList<GameObject>(_viewParts[(int)Parts.RewardInfoWindow]);

			_rewardInfoView = _viewParts[(int)Parts.RewardInfoWindow];
			// The reward window starts hidden; RewardInfoClick and RewardInfoCloseClick toggle it.
			_rewardInfoView.SetActive(false);

			_akeronBossTabBtn	= _myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.AkeronBossTabButton].GetComponent<UIButton>();
			EventDelegate.Add(_akeronBossTabBtn.onClick, AkeronBossTabClick);

			_jurionBossTabBtn	= _myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.JurionBossTabButton].GetComponent<UIButton>();
			EventDelegate.Add(_jurionBossTabBtn.onClick, JurionBossTabClick);

			_ganidBossTabBtn	= _myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.GanidBossTabButton].GetComponent<UIButton>();
			EventDelegate.Add(_ganidBossTabBtn.onClick, GanidBossTabClick);

			_progssBossTabBtn	= _myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.ProgssBossTabButton].GetComponent<UIButton>();
			EventDelegate.Add(_progssBossTabBtn.onClick, ProgssBossTabClick);

			_bossName			= _myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.BossNameLabel].GetComponent<UILabel>();
			_bossImage			= _myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.BossImage].GetComponent<UITexture>();
			_score				= _myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.ScoreLabel].GetComponent<UILabel>();
			_resetTime			= _myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.ResetTimeLabel].GetComponent<UILabel>();
			
			_heroLimitIcon		= UI.GetUIChildList<UISprite>(_myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.HeroLimit]);

			_rewardInfoBtn		= _myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.RewardInfoButton].GetComponent<UIButton>();
			EventDelegate.Add(_rewardInfoBtn.onClick, RewardInfoClick);

			_guildRankingTabButton		= _myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.GuildRankButton].GetComponent<UIButton>();
			EventDelegate.Add(_guildRankingTabButton.onClick, GuildRankButtonClick);

			_guildMemberRankingTabButton		= _myGuildBattleInfoParts[(int)MyGuildBattleInfoParts.GuildMemberRankButton].GetComponent<UIButton>();
			EventDelegate.Add(_guildMemberRankingTabButton.onClick, GuildMemberRankButtonClick);

			_guildRankingListParent		= _listPanelParts[(int)ListPanelParts.RankListParent].transform;
			_guildRankingGrid			= _guildRankingListParent.FindChild("Grid").GetComponent<UIGrid>();
			_gulidRankingDynamicList	= _guildRankingListParent.GetComponent<UIDynamicDragPanel>();
			// The panel calls SetRankingListItem with an index and the object stored by SetValue,
			// and that method fills the Grid child at that index.
			_gulidRankingDynamicList.SetFunc(SetRankingListItem);

			_guildMemberRankingListParent	= _listPanelParts[(int)ListPanelParts.FriendRankListParent].transform;
			_guildMemberRankingGrid        = _guildMemberRankingListParent.FindChild("Grid").GetComponent<UIGrid>();
			_gulidMemberRankingDynamicList = _guildMemberRankingListParent.GetComponent<UIDynamicDragPanel>();
			_gulidMemberRankingDynamicList.SetFunc(SetFriendRankingListItem);

			_phaseParentList = new Dictionary<PHASE, GameObject>();
			_phaseParentList.Add(PHASE.GUILDRANK, _guildRankingListParent.gameObject);
			_phaseParentList.Add(PHASE.GUILDMEMBERRANK, _guildMemberRankingListParent.gameObject);
			
			_tabCheckMarkList = new Dictionary<PHASE, GameObject>();
			_tabCheckMarkList.Add(PHASE.GUILDRANK, _guildRankingTabButton.transform.FindChild("Check").gameObject);
			_tabCheckMarkList.Add(PHASE.GUILDMEMBERRANK, _guildMemberRankingTabButton.transform.FindChild("Check").gameObject);
			
			_rankingMessage = _listPanelParts[(int)ListPanelParts.RankingMessageLabel].GetComponent<UILabel>();
			
			_rewardInfoViewParent = _rewardInfoWindowParts[(int)RankingRewardWindowParts.RewardListParent].transform;
			_rewardInfoViewGrid = _rewardInfoViewParent.FindChild("Grid").GetComponent<UIGrid>();
			_rewardInfoViewDynamicList = _rewardInfoViewParent.GetComponent<UIDynamicDragPanel>();
			_rewardInfoViewDynamicList.SetFunc(SetRewardInfoItem);
			
			_rewardInfoViewCloseBtn = _rewardInfoWindowParts[(int)RankingRewardWindowParts.CloseButton].GetComponent<UIButton>();
			EventDelegate.Add(_rewardInfoViewCloseBtn.onClick, RewardInfoCloseClick);
			_rewardInfoViewShadow = _rewardInfoWindowParts[(int)RankingRewardWindowParts.Shadow].GetComponent<UIButton>();
			EventDelegate.Add(_rewardInfoViewShadow.onClick, RewardInfoCloseClick);

			_enterBattle = _viewParts[(int)Parts.EnterBattleButton].GetComponent<UIButton>();
			EventDelegate.Add(_enterBattle.onClick, EnterBattle);
			BaseRankingViewSetting();
		}

		/// <summary>
		/// Placeholder state: dashes in the labels, with the lists and message hidden. It stays
		/// until SetListPanelUI runs during an active season.
		/// </summary>
		private void BaseRankingViewSetting()
		{
			_bossName.text 		= "-";
			_score.text 		= "-";
			_resetTime.text 	= "-";
			
			_guildRankingListParent.gameObject.SetActive(false);
			_guildMemberRankingListParent.gameObject.SetActive(false);
			
			_rankingMessage.gameObject.SetActive(false);
		}

		/// <summary>
		/// Entry point that loads nothing without a guild and shows string 7205 instead; otherwise
		/// it starts the table load and ranking request, which ends in OpenView.
		/// </summary>
		public void OpenGuildBattleViewWithUpdateRanking()
		{
			if (!SelfInfo.Instance.GuildInfo.HasGuild)	//길드 없음
			{
				MessagePopup.OK(_Lang.Str(7205), "확인", null, "OnOKClicked");
				return;
			}

			RankingBaseDataSetting();
		}

		/// <summary>
		/// Turns the fixed UI's AP mode off, undoing the AP mode set by OpenView and
		/// SetCurrentBoss.
		/// </summary>
		public override void CloseView()
		{
            base.CloseView();

            MonoSingleton<FixedUI>.Instance.ChangeAPMode(false);
		}

		public override void OpenView()
		{
			// First pass: with no ranking table loaded yet, load it and request the ranking.
			// RankingInfoResponse calls back into this method once _currentRanking is set.
			if (_currentRankingInfoTableData == null)
			{
				OpenGuildBattleViewWithUpdateRanking();
				return;
			}

			// The guild check repeats here because this path skips
			// OpenGuildBattleViewWithUpdateRanking once the table data is loaded.
			if (!SelfInfo.Instance.GuildInfo.HasGuild)	//길드 없음
			{
				MessagePopup.OK(_Lang.Str(7205), "확인", null, "OnOKClicked");
				return;
			}

			base.OpenView();
			
			// Each opening starts on the guild ranking tab. ChangePhase runs here before
			// SetListPanelUI and runs again after the lists are activated.
			_currentPhase = PHASE.GUILDRANK;
			ChangePhase();

			// Keeps the boss of the selected dungeon when it is a guild battle act and otherwise
			// falls back to the first boss. Example: an ActID of 602 selects GANID, and any act
			// that is not a guild battle selects AKERON.
			if (BaseData.Act.IsGuildBattle(SelfInfo.Instance.SelDungeonKey.ActID))
			{
				_currBoss = (BOSS)SelfInfo.Instance.SelDungeonKey.ActID;
			}
			else
			{
				_currBoss = BOSS.AKERON;
			}
			
			SetCurrentBoss(_currBoss);
			
			Util.UpdateMainBar(0);
            MonoSingleton<FixedUI>.Instance.ChangeAPMode(true, SelfInfo.Instance.SelDungeonKey.ActID);

			// The lists, score and countdown are filled only during a season. Without one the
			// placeholders stay and SeasonCheck closes the view.
			if (_currentRanking.IsSeasonOn())
			{
				SetListPanelUI();
			}

			// Last season's reward popup opens at most once per Ranking object, guarded by
			// LastRewardPopupOn. SeasonCheck runs as the popup's callback, or at once when no
			// reward is pending (rewardID of 0 or below).
			UserRankingReward  userRankingReward = _currentRanking.MyLastSeasonRankingReward;
			if (userRankingReward.rewardID > 0 && !_currentRanking.LastRewardPopupOn)
			{
				_currentRanking.LastRewardPopupOn = true;				
				string textureName = string.Empty;
				string quantity = string.Empty;

				SetRewardTextureNameAndQuantityString(userRankingReward.rewardID, out textureName, out quantity);
				
				PopupBase.GetPopup<RankingRewardPopup>(PopupUINo.kRankingRewardPopup).OpenRankingRewardPopup(userRankingReward, _Lang.Str(7230), textureName, quantity, SeasonCheck);
			}
			else
			{
				SeasonCheck();
			}
		}

		/// <summary>
		/// When no season is running, shows string 5021 and on OK sends CloseCurrentView to this
		/// GameObject; otherwise it does nothing.
		/// </summary>
		private void SeasonCheck()
		{
			if (!_currentRanking.IsSeasonOn())	//시즌 없음
			{
				MessagePopup.OK(_Lang.Str(5021), _Lang.Str(55), gameObject, "CloseCurrentView");
				return;
			}
		}

		/// <summary>
		/// Only coupon items yield a texture name, looked up by ItemID, and a quantity of "x " plus
		/// the formatted CommonValue. Every other sale type returns two empty strings. A missing
		/// texture entry logs an error and leaves the name empty, but the quantity is still set.
		/// </summary>
		private void SetRewardTextureNameAndQuantityString(int rewardID, out string textureName, out string quantity)
		{
			ShopData.ShopItemData shopItemData = Singleton<ShopData>.Instance.GetShopItem(rewardID);
			string textureName_ = string.Empty;
			string quantity_ = string.Empty;

			if (shopItemData.SaleType == ShopData.SALE_TYPE.COUPON)
			{
				if (BaseData.RewardGoodsTextureImageName.ContainsKey((int)shopItemData.ItemID))
				{
					textureName_ = BaseData.RewardGoodsTextureImageName[(int)shopItemData.ItemID];
				}
				else
				{
					Debug.LogError("GuildBattleView : Item ID is Not Contain To BaseData RewardGoodsImageName");
				}
				quantity_ = Util.StringFormat("x ", Util.GetPriceStringFromValue(shopItemData.CommonValue));
			}

			textureName = textureName_;
			quantity = quantity_;
		}

		/// <summary>
		/// Activates both list parents, fills all three lists, then calls ChangePhase, which hides
		/// the parent that does not match the current tab. The countdown coroutine starts last.
		/// </summary>
		private void SetListPanelUI()
		{						
			SetBattleInfoUI();
			
			_guildRankingListParent.gameObject.SetActive(true);
			_guildMemberRankingListParent.gameObject.SetActive(true);
			_rankingMessage.gameObject.SetActive(true);
			
			SetGuildRankingItemList();
			SetGuildMemberRankingItemList();
			SetRewardInfoItemList();
			
			ChangePhase();
			
			StartCoroutine(SeasonEndTimer());
		}
		
		/// <summary>
		/// Shows the time left until one second past SeasonEndTime, then waits only the millisecond
		/// part of that span before running again. Example: with 4.250s left it waits 0.25s; the
		/// next run sees just under 4s, such as 3.990s, and waits 0.99s, so the text updates about
		/// once a second. Rescheduling stops once the span measured at the start of a run is no
		/// longer positive. Each SetListPanelUI call starts another coroutine.
		/// </summary>
		private IEnumerator SeasonEndTimer()
		{
			System.TimeSpan timeSpan = _currentRanking.SeasonEndTime.AddMilliseconds(1000) - ServerTime.Now;
			SetEndTime(timeSpan);
			yield return new WaitForSeconds(timeSpan.Milliseconds * 0.001f);
			if (timeSpan.TotalMilliseconds > 0)
			{
				StartCoroutine(SeasonEndTimer());
			}
		}
		
		/// <summary>
		/// Picks a format by size. One or more whole days uses string 1208 with days, hours,
		/// minutes and seconds; under a day but positive uses string 1000 without days; zero or
		/// negative shows string 5021. Example: 1 day 5 hours uses 1208 with 1 and 5, while 23h 59m
		/// uses 1000.
		/// </summary>
		private void SetEndTime(System.TimeSpan timeSpan)
		{
			var t = timeSpan;
			
			if (((int)t.TotalDays) > 0)
			{
				_resetTime.text = string.Format(_Lang.Str(1208), (int)t.TotalDays, t.Hours, t.Minutes, t.Seconds);
			}
			else if (t.TotalSeconds > 0)
			{
				_resetTime.text = string.Format(_Lang.Str(1000), t.Hours, t.Minutes, t.Seconds);
			}
			else
			{
				_resetTime.text = _Lang.Str(5021);
			}
		}
		
		/// <summary>
		/// Loads WorldRanking into the panel in server order under keys 0, 1, 2 and so on;
		/// Initialize and Reposition then lay out the Grid.
		/// </summary>
		private void SetGuildRankingItemList()
		{
			_gulidRankingDynamicList.ClearValue();
			
			int idx = 0;
			OtherUserRanking userInfo = null;
			for (int i = 0; i < _currentRanking.WorldRanking.Count; ++i)
			{
				userInfo = _currentRanking.WorldRanking[i];
				_gulidRankingDynamicList.SetValue(idx++, userInfo);
			}
			
			_gulidRankingDynamicList.Initialize();
			_guildRankingGrid.Reposition();
		}

		private void SetGuildMemberRankingItemList()
		{
			_gulidMemberRankingDynamicList.ClearValue();
			
			int idx = 0;
			// Sorts a copy, so FriendRanking itself keeps its order; Sorting puts unranked members
			// (Rank 0) last.
			List<OtherUserRanking> list = new List<OtherUserRanking>(_currentRanking.FriendRanking);
			list.Sort(Sorting);		
			
			OtherUserRanking userInfo = null;
			for (int i = 0; i < list.Count; ++i)
			{
				userInfo = list[i];
				_gulidMemberRankingDynamicList.SetValue(idx++, userInfo);
			}
			
			_gulidMemberRankingDynamicList.Initialize();
			_guildMemberRankingGrid.Reposition();
		}
		
		/// <summary>
		/// Adds only reward rows whose ranking_id matches _currentRankingID, keyed consecutively
		/// from 0 so that skipped rows leave no gaps.
		/// </summary>
		private void SetRewardInfoItemList()
		{
			_rewardInfoViewDynamicList.ClearValue();
			
			int index = 0;
			BaseData.RankingRewardData rewardData = null;
			for (int i = 0; i < _currentRankingRewardTableData.Count; ++i)
			{
				rewardData = _currentRankingRewardTableData[i];
				if (rewardData.ranking_id == _currentRankingID)
				{
					_rewardInfoViewDynamicList.SetValue(index++, rewardData);
				}
			}
			
			_rewardInfoViewDynamicList.Initialize();
			_rewardInfoViewGrid.Reposition();
		}
		
		#region Ranking Request, Setting (in OpenView)

		/// <summary>
		/// The ranking ID is fixed here. Table loading must succeed before the request, because
		/// RankingInfoRequest reads VisibleRank from the loaded row.
		/// </summary>
		private void RankingBaseDataSetting()
		{
			_currentRankingID = 4;

			if (!SetRankingData())
			{
				return;
			}

			RankingInfoRequest(_currentRankingID);
		}
		
		/// <summary>
		/// Asks for ranks 1 through VisibleRank of the current ranking, with RankingInfoResponse as
		/// the handler.
		/// </summary>
		private void RankingInfoRequest(int rankingID)
		{
			HTTPRequest request = new HTTPRequest("getRanking");
			request.EncodeInt64("RankingID", _currentRankingID);
			request.EncodeInt64("RangeMin", 1);
			request.EncodeInt64("RangeMax", _currentRankingInfoTableData.VisibleRank);
			
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, RankingInfoResponse);
		}
		
		/// <summary>
		/// Hands the raw response to RankingManager first, because SetCurrentRanking reads the
		/// ranking back from there. It then rebuilds the guild battle deck's used-character list
		/// from HeroList: the list is cleared first so earlier responses do not accumulate, and
		/// each ID is decoded as UInt64 in order.
		/// </summary>
		private void RankingInfoResponse(HTTPResponse res, params object[] param)
		{
			MonoSingleton<RankingManager>.Instance.SetRankingInfo(_currentRankingID, res);
			
			if (!SetCurrentRanking())
			{
				return;
			}

			var hl = res.DecodeArr("HeroList");

			SelfInfo.Instance.SpecialDeckUsingCharList[SelfInfo.DeckName.GuildBattle].Clear();
			ulong charId = 0;

			for (int i = 0; i < hl.Length; ++i)
			{
				charId = hl[i].DecodeUInt64();
				SelfInfo.Instance.SpecialDeckUsingCharList[SelfInfo.DeckName.GuildBattle].Add(charId);
			}

			Debug.Log("GuildBattleView [RankingInfoResponse] - SpecialDeckUsingCharList Setting Complete, ArrCnt = " + SelfInfo.Instance.SpecialDeckUsingCharList[SelfInfo.DeckName.GuildBattle].Count);

			// Reopens now that both the table data and _currentRanking are set, so OpenView takes
			// its second pass.
			OpenView();
		}
		
		/// <summary>
		/// Returns false and logs when RankingManager has no entry for the ID. This stops
		/// RankingInfoResponse before it touches the deck.
		/// </summary>
		private bool SetCurrentRanking()
		{
			_currentRanking = MonoSingleton<RankingManager>.Instance.GetRanking(_currentRankingID);
			if (_currentRanking == null)
			{
				Debug.LogError("GuildBattleView [SetCurrentRanking] : _currentRanking is NULL");
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Needs both an info row and at least one reward row. On failure it logs an error, and the
		/// caller sends no request.
		/// </summary>
		private bool SetRankingData()
		{
			_currentRankingInfoTableData = Singleton<BaseData>.Instance.GetRankingInfoData(_currentRankingID);	
			if (_currentRankingInfoTableData == null)
			{
				Debug.LogError("GuildBattleView [SetRankingData] : _currentRankingInfoData is NULL");
				return false;
			}
			
			_currentRankingRewardTableData = Singleton<BaseData>.Instance.GetRankingRewardData(_currentRankingID);
			if (_currentRankingRewardTableData.Count <= 0)
			{
				Debug.LogError("GuildBattleView [SetRankingData] : _currentRankingRewardTableData Count is 0");
				return false;
			}
			
			return true;
		}

		#endregion	//Ranking Request, Setting (in OpenView)
		
		/// <summary>
		/// Dynamic panel callbacks: param[0] is the object given to SetValue, and idx selects the
		/// Grid child whose item component is filled.
		/// </summary>
		private void SetRewardInfoItem(int idx, params object[] param)
		{
			BaseData.RankingRewardData data = param[0] as BaseData.RankingRewardData;
			_rewardInfoViewGrid.transform.GetChild(idx).GetComponent<RankingRewardItem>().SetData(data);
		}
		
		/// <summary>
		/// Guild ranking rows get OpenGuild as their click handler; member rows filled by
		/// SetFriendRankingListItem get none.
		/// </summary>
		private void SetRankingListItem(int idx, params object[] param)
		{
			OtherUserRanking data = param[0] as OtherUserRanking;
			_guildRankingGrid.transform.GetChild(idx).GetComponent<RankingInfoListItem>().SetData(data.USN, data.Rank, data.Nick, data.GuildName, data.Score, data.Lv, data.FaceCharID, OpenGuild);
		}
		
		private void SetFriendRankingListItem(int idx, params object[] param)
		{
			OtherUserRanking data = param[0] as OtherUserRanking;
			_guildMemberRankingGrid.transform.GetChild(idx).GetComponent<RankingInfoListItem>().SetData(data.USN, data.Rank, data.Nick, data.GuildName, data.Score, data.Lv, data.FaceCharID);
		}

		private void EnterBattle()
		{
			GetView(ViewNo.kBattleReadyView).OpenView();
		}

		/// <summary>
		/// Stores the boss both in _currBoss and in the selected dungeon key (act ID from the boss
		/// value, 0, easy). It then refreshes the main bar and AP mode for that act, reloads the
		/// sandbag data, redraws the info and animates the tab buttons. _currentRanking must
		/// already be set, because SetBattleInfoUI reads MyRanking.
		/// </summary>
		private void SetCurrentBoss(BOSS boss)
		{
			_currBoss = boss;
			SelfInfo.Instance.SelDungeonKey = new BaseData.PvEDungeon.Key((int)_currBoss, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY);
			Util.UpdateMainBar(0);
			MonoSingleton<FixedUI>.Instance.ChangeAPMode(true, SelfInfo.Instance.SelDungeonKey.ActID);
			
			GuildBattleBaseDataSetting();
			
			SetBattleInfoUI();
			
			SetBossSelectButtonScale();
		}
		
		/// <summary>
		/// Always returns true. A missing dungeon row is only logged and leaves the field null,
		/// which SetBattleInfoUI checks. Hero-limit rows are looked up by the key's string form.
		/// </summary>
		private bool GuildBattleBaseDataSetting()
		{
			_currentSandbagDungeonData = Singleton<BaseData>.Instance.GetSandbagBossDungeon(SelfInfo.Instance.SelDungeonKey);
			if (_currentSandbagDungeonData == null)
			{
				Debug.LogError("GuildBattleView [GuildBattleBaseDataSetting] : _currentSandbagDungeonData is NULL, DungeonKey : " + SelfInfo.Instance.SelDungeonKey.ToString());
			}
			_currentSandbagDungeonHeroLimitDataList = Singleton<BaseData>.Instance.GetSandbagDungeonHeroLimitData(SelfInfo.Instance.SelDungeonKey.ToString());
			
			return true;
		}
		
		/// <summary>
		/// The score is written before the null check, so it updates even when dungeon data is
		/// missing, while the boss name, image and hero icons keep their earlier state.
		/// </summary>
		private void SetBattleInfoUI()
		{
			UserRanking myRank = _currentRanking.MyRanking;
			_score.text = Util.GetNumberStr(myRank.Score);
			
			if (_currentSandbagDungeonData == null)
			{
				Debug.LogError("GuildBattleView [SetBattleInfoUI] : Sandbag Dungeon Data is NULL");
				return;
			}
			
			SetBossInfoUI();
			SetBattleLimitHeroIcon();
		}

		/// <summary>
		/// Collects the PlacementLimitValue of elemental rows only, dims every icon, then sets the
		/// icons at those values to white. Example: rows with elemental values 1 and 3 leave icons
		/// 1 and 3 white and all others dimmed.
		/// </summary>
		private void SetBattleLimitHeroIcon()
		{	
			List<int> heroLimitData = new List<int>();
			
			BaseData.SandbagBossDungeonHeroLimitTableData heroLimitTableData = null;
			for (int i = 0; i < _currentSandbagDungeonHeroLimitDataList.Count; ++i)
			{
				heroLimitTableData = _currentSandbagDungeonHeroLimitDataList[i];
				BaseData.SandbagBossDungeonHeroLimitTableData.HeroLimitType limitType = (BaseData.SandbagBossDungeonHeroLimitTableData.HeroLimitType)heroLimitTableData.PlacementLimitType;
				switch (limitType)
				{
				case BaseData.SandbagBossDungeonHeroLimitTableData.HeroLimitType.kElemental:
				{
					heroLimitData.Add(heroLimitTableData.PlacementLimitValue);
				}
					break;
				}
			}
			
			foreach(var item in _heroLimitIcon)
			{
				item.Value.color = Util.DimColor;
			}
			
			for (int i = 0; i < heroLimitData.Count; ++i)
			{
				int index = heroLimitData[i];
				_heroLimitIcon[index].color = Color.white;
			}
			
			heroLimitData.Clear();
		}

		private void SetBossInfoUI()
		{
			_bossName.text = _currentSandbagDungeonData.DungeonName;
			_bossImage.mainTexture = Util.GetBackgroundTexture(Singleton<BaseData>.Instance.GetSandbagBossBackgroundImageName((int)_currBoss));
		}

		/// <summary>
		/// The selected button scales to full size and the others to 0.8, over 0.5s. Rotation is
		/// reset before adding a full 360-degree z spin, so the button ends upright.
		/// </summary>
		private void ButtonUnitDirection(GameObject button, bool isSelected)
		{
			Vector3 changeScale = (isSelected) ? Vector3.one : Vector3.one * 0.8f;
			iTween.ScaleTo(button, iTween.Hash("scale", changeScale, "time", 0.5f, "ignoretimescale", false,
			                                   "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
			button.transform.localRotation = Quaternion.identity;
			Vector3 vector3 = Vector3.zero;
			vector3.z = 360;
			iTween.RotateAdd(button, vector3, 0.5f);
		}
		
		/// <summary>
		/// Animates all four tabs on every change, so the unselected ones also spin while
		/// shrinking.
		/// </summary>
		private void SetBossSelectButtonScale()
		{
			bool selected = false;
			
			selected = (_currBoss == BOSS.AKERON);
			ButtonUnitDirection(_akeronBossTabBtn.gameObject, selected);
			
			selected = (_currBoss == BOSS.JURION);
			ButtonUnitDirection(_jurionBossTabBtn.gameObject, selected);
			
			selected = (_currBoss == BOSS.GANID);
			ButtonUnitDirection(_ganidBossTabBtn.gameObject, selected);
			
			selected = (_currBoss == BOSS.PROGSS);
			ButtonUnitDirection(_progssBossTabBtn.gameObject, selected);
		}
		
		#region ItemList click event

		/// <summary>
		/// Your own guild (matching GSN) opens the guild view normally; any other guild opens it in
		/// other-guild mode.
		/// </summary>
		private void OpenGuild(ulong gsn)
		{
			if (gsn == SelfInfo.Instance.GuildInfo.Info.GSN)
			{
				GetView(ViewNo.kGuildView).OpenView();
			}
			else
			{
				GetView<GuildView>(ViewNo.kGuildView).OpenOtherGuild(gsn);
			}
		}
		
		private void RewardInfoClick()
		{
			_rewardInfoView.SetActive(true);
		}
		
		private void RewardInfoCloseClick()
		{
			_rewardInfoView.SetActive(false);
		}
		
		private void AkeronBossTabClick()
		{
			SetCurrentBoss(BOSS.AKERON);
		}
		
		private void JurionBossTabClick()
		{
			SetCurrentBoss(BOSS.JURION);
		}
		
		private void GanidBossTabClick()
		{
			SetCurrentBoss(BOSS.GANID);
		}
		
		private void ProgssBossTabClick()
		{
			SetCurrentBoss(BOSS.PROGSS);
		}
		
		private void GuildRankButtonClick()
		{
			_currentPhase = PHASE.GUILDRANK;
			ChangePhase();
		}
		
		private void GuildMemberRankButtonClick()
		{
			_currentPhase = PHASE.GUILDMEMBERRANK;
			ChangePhase();
		}

		#endregion	//ItemList click event

		/// <summary>
		/// Sorts ascending by rank, with Rank 0 mapped to int.MaxValue so that unranked entries go
		/// last. Example: ranks 3, 0, 1 sort to 1, 3, 0; two unranked entries compare equal.
		/// </summary>
		public int Sorting(OtherUserRanking x, OtherUserRanking y)
		{
			int x_score = 0;
			if (x.Rank == 0)
				x_score = int.MaxValue;
			else
				x_score = x.Rank;
			int y_score = 0;
			if (y.Rank == 0)
				y_score = int.MaxValue;
			else
				y_score = y.Rank;
			
			if (x_score > y_score)
				return 1;
			else if (x_score < y_score)
				return -1;
			return 0;
		}
		
		/// <summary>
		/// Shows only the check mark and list parent whose key equals _currentPhase, then sets the
		/// message. It is empty on the guild tab and shows string 7231 on the member tab when
		/// FriendRanking is empty. _currentRanking is read only on the member tab.
		/// </summary>
		private void ChangePhase()
		{
			foreach (var pair in _tabCheckMarkList)
			{
				pair.Value.SetActive(pair.Key == _currentPhase);
			}
			
			foreach (var pair in _phaseParentList)
			{
				pair.Value.SetActive(pair.Key == _currentPhase);
			}

			System.Text.StringBuilder tempStringBuilder = new System.Text.StringBuilder();

			switch (_currentPhase)
			{
			case PHASE.GUILDRANK:
			{
			}
				break;

			case PHASE.GUILDMEMBERRANK:
			{
				if (_currentRanking.FriendRanking.Count <= 0)
				{
					tempStringBuilder.Append(_Lang.Str(7231));
				}
			}
				break;
			}

			_rankingMessage.text = tempStringBuilder.ToString();
		}
	}
}
