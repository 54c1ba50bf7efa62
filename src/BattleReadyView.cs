/*
 * Runs the pre-battle screen: it shows the chosen stage's title, cost and options, lets the player
 * toggle gold-priced battle items, choose normal or repeated auto play, or spend master orbs to
 * clear a stage at once, and then sends the start request that matches the act type. OpenView only
 * asks the server to switch views, and the screen is shown and filled by RefreshView from that
 * response. Most branches test the selected dungeon key with the BaseData.Act predicates in a
 * fixed order, and BattleStart and OnBattleEnterOK treat any act none of them match as adventure.
 * Item toggles keep a signed gold total in _consumedGold and mirror their state into
 * SelfInfo.Instance.BattleItems, which the request encoders read. Each start response updates
 * SelfInfo and ends in BattleStart, which sets PanelBattle's static start mode and loads the
 * battle scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO
{
    public class BattleReadyView : ContentsViewBase
	{
		/// <summary>
		/// _currPlayType holds NORMAL_PLAY or REPEAT_PLAY so that clicking the tab that is already
		/// selected does nothing.
		/// </summary>
		enum PLAY_TYPE
        {
            NORMAL_PLAY = 0,
            REPEAT_PLAY,
            RUSH_PLAY,
            NUM
        }

        /// <summary>
        /// Ids handed to GetPart; the explicit values leave gaps, so kDeckParent through
        /// kRepeatBattle run 1 to 12, the battle-item parts 21 to 25, kBattleTypeDesc and
        /// kBattleEnter 31 and 32, then 34, 35, 41 and 42, and changing a value changes which part
        /// is fetched.
        /// </summary>
        public enum Parts
        {
            kDeckParent = 1,
            kBtnHome,
            kDungeonTitle,
            kDungeonStory,

            kFullAutoOn,
            kFullAutoOff,

            kMasterOrbTrans,
            kMasterOrbDefault,
            kMasterOrbMulti,
            kMasterOrbCount,

            kNormalBattle,
            kRepeatBattle,

            kAttackUp = 21,
            kDefenseUp,
            kFriendTurnUp,
            kRandomItemView,
            kRandomItem,

            kBattleTypeDesc = 31,
            kBattleEnter,

            kOpenFriendHero = 34,
            kOpenEnemyInfo = 35,

            kHeroManageViewOpenBtn   = 41,
            kSpecialHeroManageViewOpenBtn = 42,
        }

        const int MAX_ARENA_TURN = 10;

        /// <summary>
        /// Parent the shared deck view is attached under in OnSceneSwitchResponse and detached from
        /// in CloseView.
        /// </summary>
        Transform _deckParent;
        HeroDeckView _deckView;

        /// <summary>
        /// AP for one entry; RefreshView resets it to 0 and sets it only for adventure stages,
        /// CheckMasterOrbUse multiplies it by the run count, and OnBattleEnterClick can zero it for
        /// one specific random item.
        /// </summary>
        int _totalAPCost;
        int totalRepairCost;

		UIButton _goHome;

		UILabel _dungeonTitle;
		UILabel _dungeonDesc;

        GameObject _fullAutoOnObj;
        UIButton _fullAutoOffBtn;

		UIButton _normalCheck;
		UIButton _repeatCheck;

		GameObject _masterOrbTrans;
		UIButton _masterOrbDefaultBtn;
		UIButton _masterOrbMultiBtn;
		UILabel _masterOrbCount;
		/// <summary>
		/// Runs asked for by the last master-orb button: 1, or the first value of the
		/// MasterOrbMultiple constant; it is sent as RepeatCnt and shown in the confirm popup.
		/// </summary>
		int _masterOrbUseCount;

        UIButton _attackUpCheck;
        UIButton _defenseUpCheck;
        UIButton _friendTurnUpCheck;
        Transform _randomItemView;
        UIButton _randomItemCheck;

        UILabel _battleTypeDesc;
        UIButton _battleEnter;

        UIButton _openHeroFriend;
        UIButton _openEnemyInfo;

		UIButton _heroManageOpenBtn;
        UIButton _specialHeroManageOpenBtn;

		Transform _dungeonInfoTrans;
		Transform _enemyListTrans;

		/// <summary>
		/// Copy of SelfInfo.Instance.SelDungeonKey taken in RefreshView; handlers and encoders read
		/// this copy, while GetTitleName, OnEnable and BattleStart read SelfInfo directly.
		/// </summary>
		BaseData.PvEDungeon.Key _dungeonKey;
   
		string _randomItemText = string.Empty;

		bool _isFirstAttackUpClicked;
		bool _isFirstDefenseUpClicked;

		bool _isFirstFriendTurnUpClicked;

		/// <summary>
		/// Toggle states of the three fixed items; LockBattleItemBtn reads them to switch every
		/// active item off, which also refunds its price into _consumedGold.
		/// </summary>
		bool _isAttackItemOn;
		bool _isDefenseItemOn;
		bool _isFriendItemOn;

        /// <summary>
        /// Signed gold pending for toggled items: each switch-on subtracts the item's price and
        /// each switch-off adds it back, so Gold + _consumedGold is what remains; the toggles pass
        /// this value to FixedUI for the gold display and CloseView passes 0.
        /// </summary>
        int _consumedGold;

        /// <summary>
        /// Prices set in RefreshView: 5000 each, minus a per-item discount while a battle-item cost
        /// event applies; the friend-turn price stays 5000.
        /// </summary>
        int _randomItemCost;
        int _attackItemCost;
        int _defenceItemCost;
        int _friendItemCost;

        PLAY_TYPE _currPlayType;


		/// <summary>
		/// Tests act types in a fixed order and returns a localized string for each special act; an
		/// act that none of the tests claim shows the act's own name from BaseData.
		/// </summary>
		protected override string GetTitleName()
		{
            if (BaseData.Act.IsHades(SelfInfo.Instance.SelDungeonKey.ActID))
            {
                return _Lang.Str(333); // 지옥의 탑
            }
            else if (BaseData.Act.IsDaily(SelfInfo.Instance.SelDungeonKey.ActID))
            {
                return _Lang.Str(383); // 일일 도전
            }
			else if (BaseData.Act.IsArena(SelfInfo.Instance.SelDungeonKey.ActID))
			{
				return _Lang.Str(716); // PvP
			}
			else if (BaseData.Act.IsHonor(SelfInfo.Instance.SelDungeonKey.ActID))
			{
				return _Lang.Str(15035);
			}
            else if (BaseData.Act.IsEquip(SelfInfo.Instance.SelDungeonKey.ActID))
            {
                return _Lang.Str(6002);
            }
            else if (BaseData.Act.IsGuildBattle(SelfInfo.Instance.SelDungeonKey.ActID))
            {
                return _Lang.Str(7200);
            }
            else
            {
                return Singleton<BaseData>.Instance.GetAct(SelfInfo.Instance.SelDungeonKey.ActID).GetName;
            }
		}

		/// <summary>
		/// Fetches every part and binds its click handler; RefreshView and all handlers below rely
		/// on these fields being set here.
		/// </summary>
		protected override void OnInitialize()
		{
			_deckParent = GetPart<Transform>(Parts.kDeckParent);
			_deckView = AttachUIBase.GetView<HeroDeckView>(AttachUINo.HeroDeck);            

			_goHome = GetPart<UIButton>(Parts.kBtnHome);
			EventDelegate.Add(_goHome.onClick, OnHomeClick);

            _dungeonTitle = GetPart<UILabel>(Parts.kDungeonTitle);
            _dungeonDesc = GetPart<UILabel>(Parts.kDungeonStory);

            _fullAutoOnObj = GetPart<GameObject>(Parts.kFullAutoOn);
            _fullAutoOffBtn = GetPart<UIButton>(Parts.kFullAutoOff);
            EventDelegate.Add(_fullAutoOffBtn.onClick, FullAutoOffBtnClick);

			_normalCheck = GetPart<UIButton>(Parts.kNormalBattle);
			EventDelegate.Add(_normalCheck.onClick, OnNormalClick);

			_repeatCheck = GetPart<UIButton>(Parts.kRepeatBattle);
			EventDelegate.Add(_repeatCheck.onClick, OnRepeatClick);

			_masterOrbTrans = GetPart<GameObject>(Parts.kMasterOrbTrans);
			_masterOrbDefaultBtn = GetPart<UIButton>(Parts.kMasterOrbDefault);
			EventDelegate.Add(_masterOrbDefaultBtn.onClick, MasterOrbDefaultButtonClick);
			_masterOrbMultiBtn = GetPart<UIButton>(Parts.kMasterOrbMulti);
			EventDelegate.Add(_masterOrbMultiBtn.onClick, MasterOrbMultiButtonClick);
			_masterOrbCount = GetPart<UILabel>(Parts.kMasterOrbCount);

			
			_attackUpCheck = GetPart<UIButton>(Parts.kAttackUp);
            EventDelegate.Add(_attackUpCheck.onClick, OnAttackUpActivate);

			_defenseUpCheck = GetPart<UIButton>(Parts.kDefenseUp);
			EventDelegate.Add(_defenseUpCheck.onClick, OnDefenseUpActivate);

			_friendTurnUpCheck = GetPart<UIButton>(Parts.kFriendTurnUp);
			EventDelegate.Add(_friendTurnUpCheck.onClick, OnFriendTurnActivate);

            _randomItemView = GetPart<Transform>(Parts.kRandomItemView);
            _randomItemCheck = GetPart<UIButton>(Parts.kRandomItem);
            EventDelegate.Add(_randomItemCheck.onClick, OnRandomItemClick);
           
			_battleTypeDesc = GetPart<UILabel>(Parts.kBattleTypeDesc);
			_battleEnter = GetPart<UIButton>(Parts.kBattleEnter);
			EventDelegate.Add(_battleEnter.onClick, OnBattleEnterClick);

            _openHeroFriend = GetPart<UIButton>(Parts.kOpenFriendHero);
			EventDelegate.Add(_openHeroFriend.onClick, OnFriendHelperChange);

            _openEnemyInfo = GetPart<UIButton>(Parts.kOpenEnemyInfo);
            EventDelegate.Add(_openEnemyInfo.onClick, OnDetailClick);

			_heroManageOpenBtn = GetPart<UIButton>(Parts.kHeroManageViewOpenBtn);
			EventDelegate.Add(_heroManageOpenBtn.onClick, OpenManageView);

            _specialHeroManageOpenBtn = GetPart<UIButton>(Parts.kSpecialHeroManageViewOpenBtn);
			EventDelegate.Add(_specialHeroManageOpenBtn.onClick, OpenSpecialManageView);

			// 전술 아이템 사용 아이콘
			_attackUpCheck.transform.FindChild("Image").GetComponent<UITexture>().mainTexture = Util.GetSpendItemTexture("10000");
			_defenseUpCheck.transform.FindChild("Image").GetComponent<UITexture>().mainTexture = Util.GetSpendItemTexture("10001");
			_friendTurnUpCheck.transform.FindChild("Image").GetComponent<UITexture>().mainTexture = Util.GetSpendItemTexture("10007");

            // The enemy-info button is hidden for arena here and again in RefreshView, which shows
            // it for every other act.
            if (BaseData.Act.IsArena(SelfInfo.Instance.SelDungeonKey.ActID))
            {
                _openEnemyInfo.gameObject.SetActive(false);
            }

            // Starts in normal play, which also resets PanelBattle's static repeat flag and total
            // repeat count.
            SetPlayType();
            
            // Until the dungeon-clear tutorial is done, a tutorial speech starts with
            // OnBattleEnterClick as its callback, so the tutorial goes through the same entry
            // checks as pressing the enter button.
            if (!MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kDungeonClear))
            {
                EventDelegate callback = new EventDelegate(OnBattleEnterClick);
                MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kBattleReady, callback);
            }
		}

        /// <summary>
        /// Does not show the screen itself: it sends a view-change message, and base.OpenView runs
        /// in OnSceneSwitchResponse, so the screen appears only after the server answers.
        /// </summary>
        public override void OpenView()
        {
            MonoSingleton<NetHandler>.Instance.SendViewChangeMessage(OnSceneSwitchResponse, new object[] { REQUEST_KEY.BATTLEPREP });
        }

        /// <summary>
        /// Detaches the deck view attached in OnSceneSwitchResponse, then sets the gold amount
        /// shown by FixedUI to 0 and turns its alternate AP mode off before the base close.
        /// </summary>
        public override void CloseView()
        {
            _deckView.Detach();
            
            MonoSingleton<FixedUI>.Instance.UpdateUISingleData(FixedUI.InfoType.kGold, 0);
            MonoSingleton<FixedUI>.Instance.ChangeAPMode(false, -1);
            
            base.CloseView();
        }

        /// <summary>
        /// Shows the screen, then attaches the deck view: guild battle uses the GuildBattle deck at
        /// index 0 and the special manage view, every other act uses the Normal deck at its
        /// selected index and the ordinary manage view.
        /// </summary>
        void OnSceneSwitchResponse(HTTPResponse res)
        {
            base.OpenView();

            if (BaseData.Act.IsGuildBattle(SelfInfo.Instance.SelDungeonKey.ActID))
            {
                _heroManageOpenBtn.gameObject.SetActive(false);
                _specialHeroManageOpenBtn.gameObject.SetActive(true);
                
                _deckView.Attach(_deckParent);
                _deckView.SetDeckView(SelfInfo.DeckName.GuildBattle, 0);

                _deckView.SetSelectEventDelegate(new EventDelegate(OpenSpecialManageView));
            }
            else
            {
                _heroManageOpenBtn.gameObject.SetActive(true);
                _specialHeroManageOpenBtn.gameObject.SetActive(false);

                _deckView.Attach(_deckParent);
                _deckView.SetDeckView(SelfInfo.DeckName.Normal, SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].SelCharDeckIdx);

                _deckView.SetSelectEventDelegate(new EventDelegate(OpenManageView));
            }

            // Passing false switches off any item still on, refunding it into _consumedGold, and
            // re-enables all item buttons before RefreshView redraws prices and labels.
            LockBattleItemBtn(false);
            RefreshView();
        }

        /// <summary>
        /// Single-run master orb; all checks and the popup happen in CheckMasterOrbUse.
        /// </summary>
        void MasterOrbDefaultButtonClick()
        {
			_masterOrbUseCount = 1;
			CheckMasterOrbUse();
        }

        void MasterOrbMultiButtonClick()
        {
			// The run count comes from the MasterOrbMultiple constant, the same value
			// SetMasterOrbTrans writes on the button label.
			_masterOrbUseCount = Singleton<BaseData>.Instance.GetConstantValueDefinition("MasterOrbMultiple").Value[0];
			CheckMasterOrbUse();
        }

		/// <summary>
		/// Runs its checks in order and stops at the first failure with its own popup: stage
		/// cleared, enough orbs, enough AP for every run, within the user's orb limit, then
		/// inventory space. Example: NeedAP 6 and a run count of 10 give useAP 60, which must not
		/// exceed TotalAP.
		/// </summary>
		void CheckMasterOrbUse()
		{
			if( false == Util.DidClearDungeon(_dungeonKey.ActID, _dungeonKey.DungeonID, _dungeonKey.Difficulty) )
			{
                MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.MASTER_ORB_DUNGEON_NOT_CLEAR_YET), "확인", null, "OnOKClicked", null);
				return;
			}
			
			// The orb and AP shortages offer the ticket tab of the shop through MoveToShop; the no
			// path is named OnCancelClick.
			if( SelfInfo.Instance.UserInfo.MasterOrb < _masterOrbUseCount )
			{
                string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_MASTER_ORB), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.TICKET, null, "OnCancelClick");
				return;
			}
            
			int useAP = _totalAPCost * _masterOrbUseCount;
			if( useAP > SelfInfo.Instance.UserInfo.TotalAP )
			{
                string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_AP), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.TICKET, null, "OnCancelClick");
				return;
			}

			// MasterOrbUseLimit caps the runs per request, so a multi-run larger than the
			// remaining limit is refused even with enough orbs and AP.
			if( SelfInfo.Instance.UserInfo.MasterOrbUseLimit < _masterOrbUseCount )
			{
                MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.EXCEED_MASTER_ORB_LIMIT), "확인", null, "OnOKClicked", null);
				return;
			}
			
			int leftItemSlot = SelfInfo.Instance.ItemInven.GetItemSlotLeft(SelfInfo.Instance.UserInfo.Lv);
			int itemSlot     = SelfInfo.Instance.ItemInven.GetCapacity(SelfInfo.Instance.UserInfo.Lv);
			// Five or fewer free slots does not block: a yes/no popup shows item count over
			// capacity, and yes calls OpenMasterOrbUsePopup with the useAP already computed.
			if( 5 >= leftItemSlot )
			{
				string msg = DGWMsg.INVENTORY_ALMOST_FULL + string.Format("\n({0}/{1})", SelfInfo.Instance.ItemInven.GetInventoryItemCount(), itemSlot) + "\n" + _Lang.Str(1328);

                MessagePopup.YesNo(msg, _Lang.Str(58), _Lang.Str(54), this.gameObject, "OpenMasterOrbUsePopup", useAP, null, "OnCancelClick");
				return;
			}

			OpenMasterOrbUsePopup(useAP);
		}

		/// <summary>
		/// Shows the confirmation popup with the run count and AP; MasterOrbUsed is handed over as
		/// the callback that sends the request.
		/// </summary>
		void OpenMasterOrbUsePopup(int useAP)
		{
			MasterOrbUsePopup popup = PopupBase.GetPopup<MasterOrbUsePopup>(PopupUINo.kMasterOrbUsePopup);
			popup.OpenDefaultPopup();
			popup.SetData(_masterOrbUseCount, useAP, MasterOrbUsed);
		}

		/// <summary>
		/// Sends pvepass for the stage with RepeatCnt runs. Before sending it snapshots level and
		/// EXP of each character of the selected Normal deck that is still in CharInven, plus the
		/// user's level, EXP and gold, and passes them to SendRequest so MasterOrbUsedResponse gets
		/// them back as param[0] to param[3].
		/// </summary>
		void MasterOrbUsed()
		{
			// 마스터 오브 사용시 HTTPResponse가 늦게 오는 현상이 있어, Request에서 캐릭터 정보 초기화
			Dictionary<ulong, SelfInfo.Character> usedChar = new Dictionary<ulong, SelfInfo.Character>();
			foreach( ulong charCSN in SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].CharDeckList[SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].SelCharDeckIdx].CharInvenCSNs )
			{
				if( SelfInfo.Instance.CharInven.ContainsKey(charCSN) )
				{
					SelfInfo.Character charInfo = SelfInfo.Instance.CharInven[charCSN];
					// Only level and EXP come from the inventory entry; the other constructor
					// arguments are fixed values.
					usedChar[charCSN] = new SelfInfo.Character(-1, charInfo.Lv, charInfo.EXP, 0, 0, 0, -1, null);
				}
			}

			HTTPRequest req = new HTTPRequest("pvepass");
			
			req.EncodeInt("ActID", _dungeonKey.ActID);
			req.EncodeInt("DungeonID", _dungeonKey.DungeonID);
			req.EncodeInt("Difficulty", (int)_dungeonKey.Difficulty);
			req.EncodeInt("RepeatCnt", _masterOrbUseCount);

			// The extra arguments after the callback are the pre-run snapshot, in the order the
			// response reads them: level, EXP, gold, character dictionary.
			GameHTTPHandler_Clone.instance.SendRequest(req, MasterOrbUsedResponse,
			                                           SelfInfo.Instance.UserInfo.Lv,
			                                           SelfInfo.Instance.UserInfo.EXP,
                                                       SelfInfo.Instance.UserInfo.Gold,
			                                           usedChar);
		}

		/// <summary>
		/// Builds the reward list for the result popup from three arrays of the PvEInfo response,
		/// in the order cubic energy, character pieces, items. MasterOrbUsedResponse calls it
		/// before SetMasterOrbInfo and EndPvE, so the subtraction below reads SelfInfo.CubicEnergy
		/// as it was before those calls.
		/// </summary>
		List<DGWGameRewardManager.Item> GetMasterOrbRewardManagerList(HTTPResponse res)
		{
			List<DGWGameRewardManager.Item> rewardItemList = new List<DGWGameRewardManager.Item>();

			// 큐빅
			HTTPResponse[] cubicEnergyResArr = res.DecodeArr(2);
			for( int i = 0; i < cubicEnergyResArr.Length; ++i )
			{
				DGWGameRewardManager.Item cubicReward = new DGWGameRewardManager.Item();
				cubicReward.Type = BaseData.PvEDungeon.EREWARD.CUBIC_ENERGY;
				cubicReward.Kind = cubicEnergyResArr[i].DecodeInt( new object[]{ "CubicID" } );
				cubicReward.Amount = cubicEnergyResArr[i].DecodeInt( new object[]{ "Cnt" } );
				// The response count is reduced by the amount already held for that CubicID to
				// give the gain; example: Cnt 15 with 10 held gives 5, and an ID not held keeps
				// 15.
				if( SelfInfo.Instance.CubicEnergy.ContainsKey(cubicEnergyResArr[i].DecodeInt(new object[]{"CubicID"})) )
				{
					cubicReward.Amount -= SelfInfo.Instance.CubicEnergy[cubicEnergyResArr[i].DecodeInt(new object[]{"CubicID"})];
				}

				rewardItemList.Add(cubicReward); 
			}

			// 캐릭터 조각
			HTTPResponse[] charPieceResArr = res.DecodeArr(6);
			// Entries with the same ID are merged; example: ID 7 with Cnt 2 and ID 7 with Cnt 3
			// become one reward of 5.
			Dictionary<int, int> summedCharPieceList = new Dictionary<int, int>();

			for( int i = 0; i < charPieceResArr.Length; ++i )
			{
				int charID  = charPieceResArr[i].DecodeInt( new object[]{ "ID" } );
				int charAmt = charPieceResArr[i].DecodeInt( new object[]{ "Cnt" } );

				if( summedCharPieceList.ContainsKey(charID) )
				{
					summedCharPieceList[charID] += charAmt;
				}
				else
				{
					summedCharPieceList[charID] = charAmt;
				}
			}
			// Piece rewards follow dictionary enumeration, so their order can differ from the
			// response order.
			IDictionaryEnumerator charEnum = summedCharPieceList.GetEnumerator();
			while( charEnum.MoveNext() )
			{
				DGWGameRewardManager.Item charPieceReward = new DGWGameRewardManager.Item();
				charPieceReward.Type = BaseData.PvEDungeon.EREWARD.CHARACTER_PIECE;
				charPieceReward.Kind = (int)charEnum.Key;
				charPieceReward.Amount = (int)charEnum.Value;

				rewardItemList.Add(charPieceReward);
			}

			// 아이템
			HTTPResponse[] itemResArr =  res.DecodeArr(5);
			for( int i = 0; i < itemResArr.Length; ++i )
			{
				DGWGameRewardManager.Item itemReward = new DGWGameRewardManager.Item();

				// Starts as INVALID; an item type outside the four mapped cases is still added to
				// the list with that INVALID type.
				BaseData.PvEDungeon.EREWARD rewardType = BaseData.PvEDungeon.EREWARD.INVALID;
				Item.ETYPE itemType = (Item.ETYPE)itemResArr[i].DecodeInt( new object[]{ "Type" } );
				switch( itemType )
				{
				case Item.ETYPE.EQUIPMENT       : rewardType = BaseData.PvEDungeon.EREWARD.EQUIPMENT; break;
				case Item.ETYPE.ENCHANT_SCROLL  : rewardType = BaseData.PvEDungeon.EREWARD.ENCHANT_SCROLL; break;
				case Item.ETYPE.ENCHANT_STONE   : rewardType = BaseData.PvEDungeon.EREWARD.ENCHANT_STONE; break;
				case Item.ETYPE.EQUIP_RECIPE    : rewardType = BaseData.PvEDungeon.EREWARD.EQUIP_RECIPE; break;
				default                         : break;
				}

				itemReward.Type = rewardType;
				itemReward.Kind = itemResArr[i].DecodeInt( new object[]{ "ID" } );
				itemReward.Amount = itemResArr[i].DecodeInt( new object[]{ "Cnt" } );

				rewardItemList.Add(itemReward);
			}

			return rewardItemList;
		}

		/// <summary>
		/// Builds the reward list first, then applies orb and PvE results to SelfInfo, opens
		/// BattleResultPopup with the snapshot taken in MasterOrbUsed, and refreshes the screen and
		/// deck view.
		/// </summary>
		void MasterOrbUsedResponse(HTTPResponse res, params object[] param)
		{
			Dictionary<string, HTTPResponse> rewardRes = res.DecodeDic();

			List<DGWGameRewardManager.Item> rewardList = GetMasterOrbRewardManagerList( rewardRes["PvEInfo"] );

			SelfInfo.Instance.SetMasterOrbInfo(rewardRes["OrbInfo"]);
			SelfInfo.Instance.EndPvE(rewardRes["PvEInfo"], true);

			Dictionary<ulong, SelfInfo.Character> prevCharList = param[3] as Dictionary<ulong, SelfInfo.Character>;

			BattleResultPopup popup = PopupBase.GetPopup<BattleResultPopup>(PopupUINo.kBattleResultPopup);
			popup.OpenDefaultPopup();
			// The unboxing casts must match the types boxed in MasterOrbUsed: int for the level,
			// long for EXP and for gold.
			popup.SetData((int)param[0], (long)param[1], (long)param[2], prevCharList, rewardList);

            RefreshView();
            _deckView.RefreshDeckView();
            LobbyUserInfo.DeckUpdated = true;
		}

        /// <summary>
        /// The off button is shown only while full auto is unavailable; clicking it shows a single
        /// message popup.
        /// </summary>
        void FullAutoOffBtnClick()
        {
             MessagePopup.OK(_Lang.Str(2046), "확인", null, "OnOKClicked", null);
        }

        /// <summary>
        /// Decides whether full auto is available and which battle mode the battle starts in. Acts
        /// other than adventure and equip allow it and use the other-mode setting; adventure needs
        /// the stage cleared and uses its own mode, equip needs the equip dungeon cleared and its
        /// own mode. A saved FullAuto that is not allowed falls back to Manual before being stored
        /// in PanelBattle.initialBattleMode.
        /// </summary>
        void CheckFullAutoPossible()
        {
            bool fullAutoPossible = true;
            // Default for every act that is neither adventure nor equip, cast from SelfInfo's
            // stored value.
            PanelBattle.BattleMode batMode = (PanelBattle.BattleMode)SelfInfo.Instance.GetOtherBattleMode();

            if (BaseData.Act.IsAdventure(_dungeonKey.ActID))
            {
                fullAutoPossible = Util.DidClearDungeon(_dungeonKey.ActID, _dungeonKey.DungeonID, _dungeonKey.Difficulty);
                batMode = (PanelBattle.BattleMode)SelfInfo.Instance.GetAdventureBattleMode();
            }

            if (BaseData.Act.IsEquip(_dungeonKey.ActID))
            {
                fullAutoPossible = SelfInfo.Instance.ChallengeInfo.EquipDungeonInfo.IsClear(_dungeonKey);
                batMode = (PanelBattle.BattleMode)SelfInfo.Instance.GetEquipBattleMode();
            }

            bool isFullAutoOn = fullAutoPossible;

            _fullAutoOnObj.SetActive(isFullAutoOn);
            _fullAutoOffBtn.gameObject.SetActive(!isFullAutoOn);

            if (!fullAutoPossible && batMode == PanelBattle.BattleMode.FullAuto)
            {
                batMode = PanelBattle.BattleMode.Manual;
            }

            PanelBattle.initialBattleMode = batMode;
        }

        void OpenManageView()
        {
			HeroManageView view = GetView<HeroManageView>( MELNERIO.ViewNo.kHeroManageView );
			view.OpenView();
        }

		void OpenSpecialManageView()
		{
			SpecialHeroManageView view = GetView<SpecialHeroManageView>( MELNERIO.ViewNo.kSpecialHeroManageView );
			view.OpenView();
		}

		/// <summary>
		/// Master orb controls exist only for adventure stages; on an uncleared stage the buttons
		/// stay visible but lose their colliders and their icons turn gray. Entries 1 and 2 of each
		/// button's child list must be the sprite and the count label.
		/// </summary>
		void SetMasterOrbTrans()
		{
			bool isAdventure = BaseData.Act.IsAdventure(_dungeonKey.ActID);

			_masterOrbTrans.SetActive(isAdventure);
			_masterOrbDefaultBtn.gameObject.SetActive(isAdventure);
			_masterOrbMultiBtn.gameObject.SetActive(isAdventure);
			_masterOrbCount.gameObject.SetActive(isAdventure);

			if( true == isAdventure )
			{
				bool didClear = Util.DidClearDungeon(_dungeonKey.ActID, _dungeonKey.DungeonID, _dungeonKey.Difficulty);
				_masterOrbDefaultBtn.GetComponent<BoxCollider>().enabled = didClear;
				_masterOrbMultiBtn.GetComponent<BoxCollider>().enabled = didClear;
				Dictionary<int, GameObject> objList = null;
				objList = UI.GetUIChildList<GameObject>(_masterOrbDefaultBtn.gameObject);
				objList[1].GetComponent<UISprite>().color = (didClear ? Color.white : Color.gray);
				objList[2].GetComponent<UILabel>().text = "x 1";
				objList = UI.GetUIChildList<GameObject>(_masterOrbMultiBtn.gameObject);
				objList[1].GetComponent<UISprite>().color = (didClear ? Color.white : Color.gray);
				// Label shows the same MasterOrbMultiple value MasterOrbMultiButtonClick uses,
				// e.g. "x 10" for a value of 10.
				objList[2].GetComponent<UILabel>().text = "x " + Singleton<BaseData>.Instance.GetConstantValueDefinition("MasterOrbMultiple").Value[0];
				_masterOrbCount.text = Util.GetNumberStr(SelfInfo.Instance.UserInfo.MasterOrb);
			}
		}

		/// <summary>
		/// Redraws the whole screen for the selected stage and resets per-visit state. Order
		/// matters: the random slot is reset to the question icon before CheckAlreadyHasBattleItem
		/// restores a held item, prices are computed before being written on the buttons, and
		/// SetPlayType runs last so every refresh returns to normal play.
		/// </summary>
		public void RefreshView()
		{
			// Only adventure sets a non-zero AP cost; other acts pay with tickets or diamonds
			// shown through SetDisplayDungeonCost.
			_totalAPCost = 0;
			_dungeonKey = SelfInfo.Instance.SelDungeonKey;

            _dungeonDesc.gameObject.SetActive(false);

			if (BaseData.Act.IsAdventure(SelfInfo.Instance.SelDungeonKey.ActID))
			{
				_totalAPCost = Singleton<BaseData>.Instance.GetPvEDungeon(_dungeonKey).NeedAP;
                _battleEnter.transform.FindChild("Ap").gameObject.SetActive(true);
                _battleEnter.transform.FindChild("Ap/Text").GetComponent<UILabel>().text = _totalAPCost.ToString();

                // Keeps the AP child shown with the cost just written and hides the ApFree child.
                SetDisplayDungeonCost(false, string.Empty, 0);

                MonoSingleton<FixedUI>.Instance.ChangeAPMode(false, -1);
			}
			else if (BaseData.Act.IsDaily(SelfInfo.Instance.SelDungeonKey.ActID))
			{
                // Each non-adventure branch passes FixedUI the same number its ticket is counted
                // with in OnBattleEnterClick and shows a cost of one ticket.
                MonoSingleton<FixedUI>.Instance.ChangeAPMode(true, 200);
                SetDisplayDungeonCost(true, MonoSingleton<FixedUI>.Instance.GetTicketIconName(SelfInfo.Instance.SelDungeonKey.ActID), 1);
			}
            else if (BaseData.Act.IsHades(SelfInfo.Instance.SelDungeonKey.ActID))
            {
                MonoSingleton<FixedUI>.Instance.ChangeAPMode(true, 100);
                SetDisplayDungeonCost(true, MonoSingleton<FixedUI>.Instance.GetTicketIconName(SelfInfo.Instance.SelDungeonKey.ActID), 1);
            }
			else if (BaseData.Act.IsArena(SelfInfo.Instance.SelDungeonKey.ActID))
			{
				MonoSingleton<FixedUI>.Instance.ChangeAPMode(true, 300);
                SetDisplayDungeonCost(true, MonoSingleton<FixedUI>.Instance.GetTicketIconName(SelfInfo.Instance.SelDungeonKey.ActID), 1);
			}
			else if (BaseData.Act.IsHonor(SelfInfo.Instance.SelDungeonKey.ActID))
			{
				MonoSingleton<FixedUI>.Instance.ChangeAPMode(true, 400);
                BaseData.HonorDungeon honorDungeon = Singleton<BaseData>.Instance.GetHonorDungeon(_dungeonKey);
                // With no tickets the honor stage is priced in diamonds, otherwise in its ticket
                // amount, matching the diamond entry path in OnBattleEnterClick.
                if (MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(400) <= 0)
                {   // 보유 티켓 0개일때
                    SetDisplayDungeonCost(true, "diamond_S", honorDungeon.HonorDungeonDia);
                }
                else
                {   // 보유 티켓이 있을때
                    SetDisplayDungeonCost(true, MonoSingleton<FixedUI>.Instance.GetTicketIconName(SelfInfo.Instance.SelDungeonKey.ActID), honorDungeon.HonorDungeonTicket);
                }
			}
            else if (BaseData.Act.IsEquip(SelfInfo.Instance.SelDungeonKey.ActID))
            {
                MonoSingleton<FixedUI>.Instance.ChangeAPMode(true, 500);
                SetDisplayDungeonCost(true, MonoSingleton<FixedUI>.Instance.GetTicketIconName(SelfInfo.Instance.SelDungeonKey.ActID), 1);
            }
            else if (BaseData.Act.IsGuildBattle(SelfInfo.Instance.SelDungeonKey.ActID))
            {
                // Guild battle passes its ActID as the mode number, the same value its ticket is
                // counted with.
                MonoSingleton<FixedUI>.Instance.ChangeAPMode(true, SelfInfo.Instance.SelDungeonKey.ActID);
                SetDisplayDungeonCost(true, MonoSingleton<FixedUI>.Instance.GetTicketIconName(SelfInfo.Instance.SelDungeonKey.ActID), 1);
            }

			// Resets the random slot to the question icon; CheckAlreadyHasBattleItem below
			// replaces it when an item is already held.
			_randomItemView.FindChild("Item").GetComponent<UITexture>().mainTexture = Util.GetSpendItemTexture("question");
            _randomItemView.FindChild("Item").GetComponent<UITexture>().MakePixelPerfect();

			string dungeonTitleText = string.Empty;
            string dungeonStoryText = string.Empty;
			if (BaseData.Act.IsHades(_dungeonKey.ActID))
			{
				BaseData.HadesDungeon hadesDungeon = Singleton<BaseData>.Instance.GetHadesDungeon(_dungeonKey, 0);
				dungeonTitleText = hadesDungeon.GetDesc;
                dungeonStoryText = hadesDungeon.GetDesc2;
			}
			else if (BaseData.Act.IsDaily(_dungeonKey.ActID))
			{
				BaseData.DailyDungeon dailyDungeon = Singleton<BaseData>.Instance.GetDailyDungeon(_dungeonKey);
				dungeonTitleText = dailyDungeon.GetDesc;
                dungeonStoryText = dailyDungeon.GetDesc2;
			}
			else if( BaseData.Act.IsHonor(_dungeonKey.ActID) )
			{
				BaseData.HonorDungeon dungeon = Singleton<BaseData>.Instance.GetHonorDungeon(_dungeonKey);
				dungeonTitleText = dungeon.DungeonName;
                dungeonStoryText = string.Empty;
			}
            else if (BaseData.Act.IsEquip(_dungeonKey.ActID))
            {
                BaseData.EquipDungeon dungeon = Singleton<BaseData>.Instance.GetEquipDungeon(_dungeonKey);
                dungeonTitleText = dungeon.DungeonName;
                dungeonStoryText = string.Empty;
            }
            else if (BaseData.Act.IsGuildBattle(_dungeonKey.ActID))
            {
                BaseData.SandbagBossDungeon dungeon = Singleton<BaseData>.Instance.GetSandbagBossDungeon(_dungeonKey);
                dungeonTitleText = dungeon.DungeonName;
                dungeonStoryText = string.Empty;
            }
			else if (BaseData.Act.IsArena(_dungeonKey.ActID))
			{
				// While the season runs, the arena title joins the season start year and the
				// localized season text with seasonNum filled in; otherwise it is a fixed text.
				Ranking ranking = MonoSingleton<RankingManager>.Instance.GetRanking(2);

				if( null != ranking && ranking.IsSeasonOn() )
				{
					DateTime seasonStart = ranking.SeasonStartTime;
					int seasonNum = ranking.MyRankingReward.seasonNum;
					dungeonTitleText = Util.StringFormat(new string[] { seasonStart.Year.ToString(), " ", _Lang.Str(56), " ", string.Format(_Lang.Str(9), seasonNum) });
				}
				else
				{
					dungeonTitleText = _Lang.Str(1985);
				}
                dungeonStoryText = _Lang.Str(1623);
			}
			else
			{
				BaseData.PvEDungeon dungeon = Singleton<BaseData>.Instance.GetPvEDungeon(_dungeonKey);
                // Adventure and any unmatched act: difficulty name in brackets before the stage
                // name, e.g. "[<difficulty>] <name>", with no story text.
                dungeonTitleText = Util.StringFormat(new string[] { "[", _dungeonKey.DifficultyName, "] ", dungeon.GetName });
			}

			_dungeonTitle.GetComponent<UILabel>().text = dungeonTitleText;
            _dungeonDesc.GetComponent<UILabel>().text = dungeonStoryText;

            if (BaseData.Act.IsArena(SelfInfo.Instance.SelDungeonKey.ActID))
            {
                _openEnemyInfo.gameObject.SetActive(false);
            }
            else
            {
                _openEnemyInfo.gameObject.SetActive(true);
            }


            CheckAlreadyHasBattleItem();
      		
            SetBattleRepeatTab();
            CheckAutoPlayStoped();
            SetMasterOrbTrans();

			_dungeonKey = SelfInfo.Instance.SelDungeonKey;

			// During a battle-item cost event the discounts come from costDic keys 1, 2 and 3 for
			// attack, defense and random and are subtracted from 5000; example: 1000 under key 1
			// makes attack cost 4000. All three keys must be present, as the dictionary indexer
			// throws KeyNotFoundException otherwise.
			if (SelfInfo.Instance.AdminEvents.IsEventApplied(AdminEvent.Type.BATTLEITEM_COST, 
			                                                 new object[]{_dungeonKey}))
			{
				Dictionary<int, int> costDic = SelfInfo.Instance.AdminEvents.GetBattleItemCostValueDic(_dungeonKey);
                _attackItemCost = 5000 - costDic[1];
                _defenceItemCost = 5000 - costDic[2];
                _randomItemCost = 5000 - costDic[3];
                _friendItemCost = 5000;
            }
			else
			{
                _attackItemCost = 5000;
                _defenceItemCost = 5000;
                _randomItemCost = 5000;
                _friendItemCost = 5000;
			}
			
			
            // Friend-turn is usable only on adventure stages once stage (0, 4, EASY) is cleared;
            // otherwise its collider is off, its label says it cannot be used and its image is
            // tinted black.
            if (!BaseData.Act.IsAdventure(SelfInfo.Instance.SelDungeonKey.ActID) || (!Util.DidClearDungeon(0, 4, BaseData.PvEDungeon.EDIFFICULTY.EASY)))
            {
                _friendTurnUpCheck.GetComponent<BoxCollider>().enabled = false;
                _friendTurnUpCheck.transform.FindChild("Text").GetComponent<UILabel>().text = DGWMsg.CANNOT_USE_ON_BUTTON;
                _friendTurnUpCheck.transform.FindChild("Image").GetComponent<UITexture>().color = new Color(0, 0, 0, 1);
            }
            else
            {
                _friendTurnUpCheck.GetComponent<BoxCollider>().enabled = true;
				_friendTurnUpCheck.transform.FindChild("Text").GetComponent<UILabel>().text = _Lang.Str(742);
                _friendTurnUpCheck.transform.FindChild("Image").GetComponent<UITexture>().color = new Color(1, 1, 1, 1);
            }

            _attackUpCheck.transform.FindChild("Cost/Text").GetComponent<UILabel>().text = Util.GetNumberStr(_attackItemCost);
            _defenseUpCheck.transform.FindChild("Cost/Text").GetComponent<UILabel>().text = Util.GetNumberStr(_defenceItemCost); ;
            _randomItemCheck.transform.FindChild("Cost/Text").GetComponent<UILabel>().text = Util.GetNumberStr(_randomItemCost);
            _friendTurnUpCheck.transform.FindChild("Cost/Text").GetComponent<UILabel>().text = Util.GetNumberStr(_friendItemCost);

			_isFirstAttackUpClicked = true;
			_isFirstDefenseUpClicked = true;
			_isFirstFriendTurnUpClicked = true;
			_consumedGold = 0;

            // Full-auto state and play type are recomputed last, after the stage key and clear
            // data above are settled.
            CheckFullAutoPossible();
            SetPlayType();
		}

        /// <summary>
        /// Switches the enter button between the Ap child and the ApFree child; only when apFree is
        /// true does it write the icon sprite name and formatted cost, otherwise the ApFree
        /// contents are left as they were.
        /// </summary>
        void SetDisplayDungeonCost(bool apFree, string costIconName = "", int cost = 0)
        {
            _battleEnter.transform.FindChild("Ap").gameObject.SetActive(!apFree);

            _battleEnter.transform.FindChild("ApFree").gameObject.SetActive(apFree);
            if (!apFree)
            {
                return;
            }
            _battleEnter.transform.FindChild("ApFree/Icon").GetComponent<UISprite>().spriteName = costIconName;
            _battleEnter.transform.FindChild("ApFree/Text").GetComponent<UILabel>().text = Util.GetNumberStr(cost);
        }

		/// <summary>
		/// Turns off the colliders of the attack and defense buttons, the random-item button and
		/// the random-item view; the friend-turn and enter buttons stay as they are.
		/// </summary>
		public void DisableUnnessesaryBtnForTutorial()
		{
			_attackUpCheck.GetComponent<Collider>().enabled = false;
			_defenseUpCheck.GetComponent<Collider>().enabled = false;
			_randomItemCheck.GetComponent<Collider>().enabled = false;
			_randomItemView.GetComponent<Collider>().enabled = false;
		}

        /// <summary>
        /// Sends OnCustomTriggerWithValue with "ShowHand" to this GameObject's components;
        /// DontRequireReceiver means nothing happens when none of them handles it.
        /// </summary>
        void OnTutorialEnd()
        {
            base.SendMessage("OnCustomTriggerWithValue", "ShowHand", SendMessageOptions.DontRequireReceiver);
        }

		void OnItemInvenoryClick()
		{
			ContentsViewBase.GetView(MELNERIO.ViewNo.kInventoryView).OpenView();
		}

        void OnTacticsClick()
        {
			ContentsViewBase.GetView(MELNERIO.ViewNo.kHeroManageView).OpenView();
        }

        /// <summary>
        /// The normal and repeat tabs appear only on adventure stages while the BattleRepeat buff
        /// is held; the battle-type text appears for every non-adventure act instead.
        /// </summary>
        void SetBattleRepeatTab()
		{
			bool can = BaseData.Act.IsAdventure(_dungeonKey.ActID) && SelfInfo.Instance.IBManager.HasBuff(SelfInfo.ItemBuffManager.Type.BattleRepeat);
			_normalCheck.gameObject.SetActive(can);
			_repeatCheck.gameObject.SetActive(can);
			_battleTypeDesc.gameObject.SetActive((false == BaseData.Act.IsAdventure(_dungeonKey.ActID)));

			SetBattleTypeDesc();
		}

		/// <summary>
		/// Picks the description with the same act tests; an act none of them match leaves the
		/// label empty.
		/// </summary>
		void SetBattleTypeDesc()
		{
            string text = string.Empty;
            if (BaseData.Act.IsAdventure(_dungeonKey.ActID))
            {
                text = _Lang.Str(10020);
            }
            else if (BaseData.Act.IsArena(_dungeonKey.ActID))
            {
                text = _Lang.Str(1841);
            }
            else if (BaseData.Act.IsDaily(_dungeonKey.ActID))
            {
                text = _Lang.Str(1842);
            }
            else if (BaseData.Act.IsHades(_dungeonKey.ActID))
            {
                text = _Lang.Str(1843);
            }
            else if (BaseData.Act.IsHonor(_dungeonKey.ActID))
            {
                text = _Lang.Str(21601);
            }
            else if (BaseData.Act.IsEquip(_dungeonKey.ActID))
            {
                text = Singleton<BaseData>.Instance.GetEquipDungeon(_dungeonKey).DungeonDesc;
            }
            else if (BaseData.Act.IsGuildBattle(_dungeonKey.ActID))
            {
                text = Singleton<BaseData>.Instance.GetSandbagBossDungeon(_dungeonKey).DungeonDesc;
            }
            _battleTypeDesc.text = text;
		}

        /// <summary>
        /// Runs on each enable: an arena visit outside a PvP season shows a popup whose button
        /// returns to the main view and skips the rest. The friend-helper button is shown only on
        /// adventure stages after stage (0, 0, EASY) is cleared, and only then is friend data
        /// loaded.
        /// </summary>
        void OnEnable()
        {
            if (BaseData.Act.IsArena(SelfInfo.Instance.SelDungeonKey.ActID) && !IsPVPSeasonOn())
            {
                MessagePopup.OK(_Lang.Str(5021), _Lang.Str(55), this.gameObject, "MoveToMainView");
                return;
            }

			bool hasFriend = false;
			
			if( BaseData.Act.IsAdventure(SelfInfo.Instance.SelDungeonKey.ActID) )
			{
				hasFriend = Util.DidClearDungeon(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY);	
			}

			_openHeroFriend.gameObject.SetActive(hasFriend);

			if( true == hasFriend )
			{
				initializeFriendInfo();
			}
        }

        /// <summary>
        /// Forces normal play: normal tab checked, repeat tab unchecked, and PanelBattle's static
        /// repeat flag and total count cleared.
        /// </summary>
        void SetPlayType()
        {
            _normalCheck.transform.FindChild("Check").gameObject.SetActive(true);
            _repeatCheck.transform.FindChild("Check").gameObject.SetActive(false);
  
            PanelBattle.AutoPlayRepeat = false;
            PanelBattle.TotalAutoPlayCount = 0;
            _currPlayType = PLAY_TYPE.NORMAL_PLAY;
        }

        /// <summary>
        /// AUTOPLAY_STOPTYPE.NUM means no pending stop reason; otherwise the matching message is
        /// shown once and the reason is reset to NUM so later refreshes stay silent.
        /// </summary>
        void CheckAutoPlayStoped()
        {
            if (SelfInfo.Instance.AutoPlayStopType == SelfInfo.AUTOPLAY_STOPTYPE.NUM)
            {
                return;
            }

            switch (SelfInfo.Instance.AutoPlayStopType)
            {
                case SelfInfo.AUTOPLAY_STOPTYPE.AP_ALL_USED:
                    MessagePopup.OK(_Lang.Str(1506), "확인", null, "OnOKClicked", null);
                    break;

                case SelfInfo.AUTOPLAY_STOPTYPE.INVENTORY_FULL:
                    MessagePopup.OK(_Lang.Str(1394), "확인", null, "OnOKClicked", null);
                    break;

                case SelfInfo.AUTOPLAY_STOPTYPE.NOT_CLEARED_DUNGEON:
                    MessagePopup.OK(_Lang.Str(1482), "확인", null, "OnOKClicked", null);
                    break;

                case SelfInfo.AUTOPLAY_STOPTYPE.THIRTY_TIME_PLAY:
                    MessagePopup.OK(_Lang.Str(1406), "확인", null, "OnOKClicked", null);
                    break;

                case SelfInfo.AUTOPLAY_STOPTYPE.THREETIME_DEFEAT:
                    MessagePopup.OK(_Lang.Str(1470), "확인", null, "OnOKClicked", null);
                    break;

                case SelfInfo.AUTOPLAY_STOPTYPE.EXPIRED_ITEM:
                    MessagePopup.OK(_Lang.Str(1529), "확인", null, "OnOKClicked", null);
                    break;

                case SelfInfo.AUTOPLAY_STOPTYPE.CHARPIECE_FULL:
                    MessagePopup.OK(_Lang.Str(1420), "확인", null, "OnOKClicked", null);
                    break;

                default: break;
            }

            SelfInfo.Instance.AutoPlayStopType = SelfInfo.AUTOPLAY_STOPTYPE.NUM;
        }

		/// <summary>
		/// Switches back from repeat play and re-enables the item buttons that repeat play locked,
		/// friend-turn only if stage (0, 4, EASY) is cleared; TotalAutoPlayCount is left as it is.
		/// </summary>
		void OnNormalClick()
		{
			if (PLAY_TYPE.NORMAL_PLAY == _currPlayType)
			{
				return;
			}
            
            _normalCheck.transform.FindChild("Check").gameObject.SetActive(true);
			_repeatCheck.transform.FindChild("Check").gameObject.SetActive(false);

            PanelBattle.AutoPlayRepeat = false;
            _currPlayType = PLAY_TYPE.NORMAL_PLAY;

            _attackUpCheck.GetComponent<BoxCollider>().enabled = true;
            _defenseUpCheck.GetComponent<BoxCollider>().enabled = true;
            _friendTurnUpCheck.GetComponent<BoxCollider>().enabled =  Util.DidClearDungeon(0, 4, BaseData.PvEDungeon.EDIFFICULTY.EASY);
            _randomItemCheck.GetComponent<BoxCollider>().enabled = true;
		}

		/// <summary>
		/// Repeat play requires, checked in this order, an adventure stage, that stage cleared and
		/// the BattleRepeat buff; each failure shows its own message and changes nothing.
		/// </summary>
		void OnRepeatClick()
		{
			// 자동전투 반복 선택
			if (PLAY_TYPE.REPEAT_PLAY == _currPlayType)
			{
				return;
			}

			if (!BaseData.Act.IsAdventure(_dungeonKey.ActID))
			{
                MessagePopup.OK(_Lang.Str(1100), "확인", null, "OnOKClicked", null);
				return;
			}

			if (!SelfInfo.Instance.isPvEDungeonClear(SelfInfo.Instance.SelDungeonKey.ActID,
				                                         SelfInfo.Instance.SelDungeonKey.DungeonID,
				                                         SelfInfo.Instance.SelDungeonKey.Difficulty))
			{
                MessagePopup.OK(_Lang.Str(1471), "확인", null, "OnOKClicked", null);
				return;
			}

            if (!SelfInfo.Instance.IBManager.HasBuff(SelfInfo.ItemBuffManager.Type.BattleRepeat))
			{
                MessagePopup.OK(_Lang.Str(1790), "확인", null, "OnOKClicked", null);
				return;
			}
            
            _normalCheck.transform.FindChild("Check").gameObject.SetActive(false);
            _repeatCheck.transform.FindChild("Check").gameObject.SetActive(true);
            _currPlayType = PLAY_TYPE.REPEAT_PLAY;
            PanelBattle.AutoPlayRepeat = true;

            // Battle items cannot be used with repeat play: active ones are switched off with
            // refunds and every item button loses its collider.
            LockBattleItemBtn(true);
		}

        /// <summary>
        /// Closes all open views through BackButton before opening the main contents view, the same
        /// steps as MoveToMainView.
        /// </summary>
        void OnHomeClick()
        {
            MonoSingleton<BackButton>.Instance.CloseAllOpenView();
			ContentsViewBase.GetView(MELNERIO.ViewNo.kContentsMainView).OpenView();
        }

        /// <summary>
        /// Checks entry requirements in order and stops at the first failure: arena ticket, then AP
        /// (only recorded), then daily, hades, honor, equip and guild-battle tickets, then the AP
        /// shortfall, then inventory space. An honor stage without tickets offers a diamond entry
        /// through HonorDungeonDiaEnter instead. Passing everything leads to OnBattleEnterOK,
        /// directly or after the inventory warning.
        /// </summary>
        void OnBattleEnterClick()
        {
            bool canDungeonStart = true;

            if (BaseData.Act.IsArena(_dungeonKey.ActID) && MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(300) <= 0)
            {   // 티켓 부족
                string okMessage = Util.StringFormat(new string[] { _Lang.Str(1828), "\n\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.TICKET);

                return;
            }

            // With item 10008 in the random slot the AP requirement is set to 0, and it stays 0
            // until RefreshView recomputes it.
            if (SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.RAND_ID) == 10008)
            {
                _totalAPCost = 0;
            }

            // The AP shortfall is only noted here and reported after the ticket checks, so a
            // missing-ticket message takes precedence.
            if (SelfInfo.Instance.UserInfo.TotalAP < _totalAPCost && BaseData.Act.IsAdventure(_dungeonKey.ActID))
            {
                canDungeonStart = false;
            }

            if (BaseData.Act.IsDaily(_dungeonKey.ActID) && MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(200) <= 0)
            {
                string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_TICKET), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.TICKET);

                return;
            }

            if (BaseData.Act.IsHades(_dungeonKey.ActID) && MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(100) <= 0)
            {
                string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_TICKET), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.TICKET);

                return;
            }
			
			// Diamond price is read from the honor dungeon data; the popup's confirm target is
			// HonorDungeonDiaEnter.
			if( BaseData.Act.IsHonor(_dungeonKey.ActID) && MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(400) <= 0 )
			{
				// 티켓이 없으면 다이아로 이용 가능
				int useDia = Singleton<BaseData>.Instance.GetHonorDungeon(_dungeonKey).HonorDungeonDia;
				string okMessage = _Lang.Str(21602);

				MessagePopup.IconAndAmountYesNoPopup(okMessage, "diamond", false, useDia, _Lang.Str(55), _Lang.Str(54), this.gameObject, "HonorDungeonDiaEnter");

				return;
			}

            if (BaseData.Act.IsEquip(_dungeonKey.ActID) && MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(500) <= 0)
            {
                MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_TICKET), "확인", null, "OnOKClicked", null);
                return;
            }

            if (BaseData.Act.IsGuildBattle(_dungeonKey.ActID) && MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(_dungeonKey.ActID) <= 0)
            {
                MessagePopup.OK(_Lang.Str(7221), "확인", null, "OnOKClicked", null);
                return;
            }

            if (!canDungeonStart)
            {
                string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_AP), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.TICKET);

                return;
            }

            int leftItemSlot = SelfInfo.Instance.ItemInven.GetItemSlotLeft(SelfInfo.Instance.UserInfo.Lv);
            int itemSlot = SelfInfo.Instance.ItemInven.GetCapacity(SelfInfo.Instance.UserInfo.Lv);

            // Five or fewer free slots asks for confirmation instead of refusing; yes continues to
            // OnBattleEnterOK.
            if (5 >= leftItemSlot)
            {
                string msg = DGWMsg.INVENTORY_ALMOST_FULL + string.Format("\n({0}/{1})", SelfInfo.Instance.ItemInven.GetInventoryItemCount(), itemSlot) + "\n" + _Lang.Str(1328);

                MessagePopup.YesNo(msg, _Lang.Str(58), _Lang.Str(54), this.gameObject, "OnBattleEnterOK", null);
                return;
            }

            OnBattleEnterOK();
        }

		/// <summary>
		/// Diamond entry for an honor stage without tickets: ignored while another request is
		/// pending; with too few diamonds it offers the diamond shop, otherwise it sends
		/// startPvEHonor with UseDia true.
		/// </summary>
		void HonorDungeonDiaEnter()
		{
			if( NetSingleton<GameHTTPHandler_Clone>.instance.IsWaitingForResponse )
			{
				return;
			}
			
			if( SelfInfo.Instance.UserInfo.Diamond < Singleton<BaseData>.Instance.GetHonorDungeon(_dungeonKey).HonorDungeonDia )
			{
				int useDia = Singleton<BaseData>.Instance.GetHonorDungeon(_dungeonKey).HonorDungeonDia;
				string okMessage = _Lang.Str(21603);
				MessagePopup.IconAndAmountYesNoPopup(okMessage, "diamond", false, useDia, _Lang.Str(55), _Lang.Str(54), this.gameObject, "MoveToShop", ShopData.CATEGORY.DIAMOND);

				return;
			}
			
			HTTPRequest req = new HTTPRequest("startPvEHonor");
			HonorDungeonRequestEncode(req, true);
			GameHTTPHandler_Clone.instance.SendRequest(req, HonorDungeonStartResponse);
		}

        /// <summary>
        /// hasChar starts true and turns false at the first owned character found in the deck the
        /// act uses, so true after the loop means that deck holds none of CharCSNList, which also
        /// happens when the list is empty; that case shows a message and stops.
        /// </summary>
        void OnBattleEnterOK()
        {
            bool hasChar = true;
            int charCnt = SelfInfo.Instance.CharCSNList.Count;

            for (int i = 0; i < charCnt; ++i)
            {
                if (BaseData.Act.IsGuildBattle(_dungeonKey.ActID))
                {
                    // Guild battle tests the guild-battle deck; every other act tests the selected
                    // normal deck.
                    if (SelfInfo.Instance.GetGuildBattleCharDeck().CharExists(SelfInfo.Instance.CharCSNList[i]))
                    {
                        hasChar = false;
                        break;
                    }
                }
                else
                {
                    if (SelfInfo.Instance.GetNormalSelCharDeck().CharExists(SelfInfo.Instance.CharCSNList[i]))
                    {
                        hasChar = false;
                        break;
                    }
                }
            }

            if (hasChar)
            {
                MessagePopup.OK(_Lang.Str(1436), "확인", null, "OnOKClicked", null);
                return;
            }

			// The arena season is checked again at entry, as OnEnable did when the screen was
			// shown.
			if( BaseData.Act.IsArena(_dungeonKey.ActID) && (false == IsPVPSeasonOn()) )
			{
				MessagePopup.OK(_Lang.Str(5021), _Lang.Str(55), this.gameObject, "MoveToMainView");
				return;
			}

			// While an earlier request is still pending the press is dropped, so one press cannot
			// send a second start request.
			if( NetSingleton<GameHTTPHandler_Clone>.instance.IsWaitingForResponse )
			{
				return;
			}

            // Each act has its own request and response; anything not matched earlier falls
            // through to pvestart.
            HTTPRequest req = null;
            if (BaseData.Act.IsHades(_dungeonKey.ActID))
            {
                req = new HTTPRequest("missionhadesdungeonstart");
                InfinityBattleEncode(req);
                GameHTTPHandler_Clone.instance.SendRequest(req, OnMissionHadesDungeonStartResponse);
            }
            else if (BaseData.Act.IsDaily(_dungeonKey.ActID))
            {
                req = new HTTPRequest("missiondailydungeonstart");
                BattleEncode(req);
                GameHTTPHandler_Clone.instance.SendRequest(req, OnMissionDailyDungeonStartResponse);
            }
			else if (BaseData.Act.IsArena(_dungeonKey.ActID))
			{
				req = new HTTPRequest("pvpstart");

				// Arena sends only the two fixed-item flags and the normal deck's battle point;
				// its friend-turn flag is always false.
				req.EncodeBool("IsATTUpItemUsed", SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_ATT_ID) != -1);
                req.EncodeBool("IsDEFUpItemUsed", SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_DEF_ID) != -1);
                req.EncodeBool("IsFriendTurnItemUsed", false);
				req.EncodeInt("BattlePoint", Util.GetUserStatPoint(SelfInfo.Instance.GetNormalSelCharDeck()));
				GameHTTPHandler_Clone.instance.SendRequest(req, OnPvPStartResponse);
			}
			else if( BaseData.Act.IsHonor(_dungeonKey.ActID) )
			{
				req = new HTTPRequest("startPvEHonor");
				HonorDungeonRequestEncode(req);
				GameHTTPHandler_Clone.instance.SendRequest(req, HonorDungeonStartResponse);
			}
            else if( BaseData.Act.IsEquip(_dungeonKey.ActID) )
            {
                req = new HTTPRequest("startPvEEquip");
                EquipDungeonRequestEncode(req);
                GameHTTPHandler_Clone.instance.SendRequest(req, EquipDungeonStartResponse);
            }
            else if (BaseData.Act.IsGuildBattle(_dungeonKey.ActID))
            {
                // Reads six slots of the guild-battle deck; any slot holding 0 asks for
                // confirmation first, and yes calls OnGuildBattleStartRequest.
                ulong[] guildBattleCharInvenCSNs = SelfInfo.Instance.GetGuildBattleCharDeck().CharInvenCSNs;
                for (int i = 0; i < 6; ++i )
                {
                    if( 0 == guildBattleCharInvenCSNs[i])
                    {
                        MessagePopup.YesNo(_Lang.Str(7217), _Lang.Str(58), _Lang.Str(54), this.gameObject, "OnGuildBattleStartRequest", null);
                        return;
                    }
                }

                OnGuildBattleStartRequest();
            }
            else
            {
                OnPvEStartRequest();
            }
        }

        void OnGuildBattleStartRequest()
        {
            HTTPRequest req = new HTTPRequest("startSandbagBoss");
            GuildBattleDungeonRequestEncode(req);
            GameHTTPHandler_Clone.instance.SendRequest(req, GuildBattleStartResponse);
        }

        void GuildBattleStartResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.StartGuildBattleDungeon(res);
            BattleStart();
        }

        /// <summary>
        /// Sends the whole guild-battle deck as HeroList, the stage key, the fixed-item flags and a
        /// battle point taken from the guild-battle deck rather than the normal one.
        /// </summary>
        void GuildBattleDungeonRequestEncode(HTTPRequest req)
        {
            List<ulong> charInvenCSNs = new List<ulong>(SelfInfo.Instance.GetGuildBattleCharDeck().CharInvenCSNs);

            req.EncodeList<ulong>("HeroList", charInvenCSNs);
            req.EncodeInt("ActID", _dungeonKey.ActID);
            req.EncodeInt("DungeonID", _dungeonKey.DungeonID);
            req.EncodeInt("Difficulty", (int)_dungeonKey.Difficulty);
            req.EncodeBool("IsATTUpItemUsed", SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_ATT_ID) != -1);
            req.EncodeBool("IsDEFUpItemUsed", SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_DEF_ID) != -1);
            req.EncodeInt("BattlePoint", Util.GetUserStatPoint(SelfInfo.Instance.GetGuildBattleCharDeck()));
        }

        /// <summary>
        /// Named as the yes target of the shortage popups, each passing the shop category to open:
        /// tickets, gold or diamonds.
        /// </summary>
        void MoveToShop(ShopData.CATEGORY category)
        {
			GetView<ShopView>( MELNERIO.ViewNo.kShopView).OpenView();
			GetView<ShopView>( MELNERIO.ViewNo.kShopView).ChangeTab(category);
        }

        /// <summary>
        /// Calls the toggle handler for each active item, which flips it off, refunds its price
        /// into _consumedGold and sets its BattleItems id to -1, then sets all four item colliders
        /// to the opposite of Lock; the random item is only locked, not cleared.
        /// </summary>
        void LockBattleItemBtn(bool Lock)
        {
            if (_isAttackItemOn)
            {
                OnAttackUpActivate();
            }

            if (_isDefenseItemOn)
            {
                OnDefenseUpActivate();
            }

            if (_isFriendItemOn)
            {
                OnFriendTurnActivate();
            }

            _attackUpCheck.GetComponent<BoxCollider>().enabled = !Lock;
            _defenseUpCheck.GetComponent<BoxCollider>().enabled = !Lock;
            _friendTurnUpCheck.GetComponent<BoxCollider>().enabled = !Lock;
            _randomItemCheck.GetComponent<BoxCollider>().enabled = !Lock;
        }

        /// <summary>
        /// Starts a plain pvestart without the entry checks of OnBattleEnterClick.
        /// </summary>
        void OnKeepStart()
        {
            OnPvEStartRequest();
        }

        /// <summary>
        /// Used for adventure and any act not matched before it in OnBattleEnterOK; BattleEncode
        /// supplies the stage, friend and item fields.
        /// </summary>
        void OnPvEStartRequest()
        {
            HTTPRequest req = new HTTPRequest("pvestart");
            BattleEncode(req);
            GameHTTPHandler_Clone.instance.SendRequest(req, OnPvEStartResponse);
        }

        void OnPvEStartResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.StartPvE(res);
            BattleStart();
        }

        void OnMissionDailyDungeonStartResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.StartPvE(res);

            // Lowers the local daily ticket count by one after the start succeeds, only while it
            // is above zero, so it cannot go negative here.
            if (MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(200) > 0)
            {
                MonoSingleton<DungeonTicketManager>.Instance.UseTicket(200, 1);
            }

            BattleStart();
        }

        void OnMissionHadesDungeonStartResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.StartPvE(res);

            // Same step as the daily response, on the hades ticket count.
            if (MonoSingleton<DungeonTicketManager>.Instance.GetTicketCount(100) > 0)
            {
                MonoSingleton<DungeonTicketManager>.Instance.UseTicket(100, 1);
            }

            BattleStart();
        }

		/// <summary>
		/// useDia is true only from HonorDungeonDiaEnter; the normal ticket path leaves it false.
		/// </summary>
		void HonorDungeonRequestEncode(HTTPRequest req, bool useDia = false)
		{
			req.EncodeInt("ActID", _dungeonKey.ActID);
			req.EncodeInt("DungeonID", _dungeonKey.DungeonID);
			req.EncodeInt("Difficulty", (int)_dungeonKey.Difficulty);
			req.EncodeBool("UseDia", useDia);
            
            // Battle items
            req.EncodeBool("IsATTUpItemUsed", (SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_ATT_ID) != -1));
            req.EncodeBool("IsDEFUpItemUsed", (SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_DEF_ID) != -1));
            req.EncodeInt("BattlePoint", Util.GetUserStatPoint(SelfInfo.Instance.GetNormalSelCharDeck()));
		}
		
		void HonorDungeonStartResponse(HTTPResponse res, params object[] param)
		{
			SelfInfo.Instance.StartHonorDungeon(res);
			
			BattleStart();
		}

        void EquipDungeonRequestEncode(HTTPRequest req)
        {
            req.EncodeInt("ActID", _dungeonKey.ActID);
            req.EncodeInt("DungeonID", _dungeonKey.DungeonID);
            req.EncodeInt("Difficulty", (int)_dungeonKey.Difficulty);

            // Battle items
            req.EncodeBool("IsATTUpItemUsed", (SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_ATT_ID) != -1));
            req.EncodeBool("IsDEFUpItemUsed", (SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_DEF_ID) != -1));
            req.EncodeInt("BattlePoint", Util.GetUserStatPoint(SelfInfo.Instance.GetNormalSelCharDeck()));
        }

        void EquipDungeonStartResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.StartEquipDungeon(res);

            BattleStart();
        }

        /// <summary>
        /// Stores the enemy's brief deck and base info in PanelBattle.initialEtcInfo under
        /// EnemyInfo and EnemyDeckInfo; the dictionary is cleared first, so Add does not throw on
        /// keys left from an earlier battle.
        /// </summary>
        void OnPvPStartResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.StartPvP( res );
			
			OtherUserInfo.BriefInfo enemyDeckInfo = new OtherUserInfo.BriefInfo();
			// Brief deck info is decoded from element 1 of the response and base info from the
			// path 1, 2, 0.
			enemyDeckInfo.OnBriefInfoGetResponse( res, 1, true );
            OtherUserInfo.Base enemyInfo = res.Decode<OtherUserInfo.Base>( 1, 2, 0 );
			PanelBattle.initialGameMode = PanelBattle.GameMode.PvPArena;
			PanelBattle.initialEtcInfo.Clear();
			PanelBattle.initialEtcInfo.Add("EnemyInfo", enemyInfo );
			PanelBattle.initialEtcInfo.Add("EnemyDeckInfo", enemyDeckInfo );

			// One arena ticket is used locally without a zero check; OnBattleEnterClick already
			// required at least one.
			MonoSingleton<DungeonTicketManager>.Instance.UseTicket(300, 1);

			BattleStart();
        }

        /// <summary>
        /// Shared by pvestart and the daily start: FriendUSN and UseGuardDeck carry the choices
        /// made in SetFriendHelperBtn, and each item flag is true when its BattleItems id is not
        /// -1, the id the toggles store when off.
        /// </summary>
        void BattleEncode(HTTPRequest req)
        {
            req.EncodeBool("UseGuardDeck", SelfInfo.Instance.ShouldBringOriginalGuardDeck);
            req.EncodeUInt64("FriendUSN", SelfInfo.Instance.FriendListInfo.TogetherUsn);
			req.EncodeInt("ActID", _dungeonKey.ActID);
			req.EncodeInt("DungeonID", _dungeonKey.DungeonID);
			req.EncodeInt("Difficulty", (int)_dungeonKey.Difficulty);
            req.EncodeBool("IsATTUpItemUsed", (SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_ATT_ID) != -1));
            req.EncodeBool("IsDEFUpItemUsed", (SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_DEF_ID) != -1));
            req.EncodeBool("IsFriendTurnItemUsed", (SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_FRIENDTURN_ID) != -1));
            req.EncodeInt("BattlePoint", Util.GetUserStatPoint(SelfInfo.Instance.GetNormalSelCharDeck()));
        }

        /// <summary>
        /// Same fields as BattleEncode, but the stage is sent under PlayDungeonID for the hades
        /// request.
        /// </summary>
        void InfinityBattleEncode(HTTPRequest req)
        {
            req.EncodeBool("UseGuardDeck", SelfInfo.Instance.ShouldBringOriginalGuardDeck);
            req.EncodeUInt64("FriendUSN", SelfInfo.Instance.FriendListInfo.TogetherUsn);
            req.EncodeInt("ActID", _dungeonKey.ActID);
            req.EncodeInt("PlayDungeonID", _dungeonKey.DungeonID);
            req.EncodeInt("Difficulty", (int)_dungeonKey.Difficulty);
            req.EncodeBool("IsATTUpItemUsed", (SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_ATT_ID) != -1));
            req.EncodeBool("IsDEFUpItemUsed", (SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_DEF_ID) != -1));
            req.EncodeBool("IsFriendTurnItemUsed", (SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.FIXED_FRIENDTURN_ID) != -1));
            req.EncodeInt("BattlePoint", Util.GetUserStatPoint(SelfInfo.Instance.GetNormalSelCharDeck()));
        }

        /// <summary>
        /// Blocks events, waits 0.01 seconds through CoroutineHelper, then sets
        /// PanelBattle.initialGameMode from the selected act, lifts the blocker and loads the
        /// battle scene. The act tests run inside the callback, so they read SelDungeonKey as it is
        /// when the wait ends.
        /// </summary>
        void BattleStart()
        {
            MonoSingleton<EventBlocker>.Instance.SetEventBlocker( true, true );
            MonoSingleton<CoroutineHelper>.Instance.WaitForSomeSeconds(this.gameObject, 0.01f, false, () =>
                {
                    if (BaseData.Act.IsDaily(SelfInfo.Instance.SelDungeonKey.ActID))
                    {
                        PanelBattle.initialGameMode = PanelBattle.GameMode.Daily;
                    }
                    else if (BaseData.Act.IsHades(SelfInfo.Instance.SelDungeonKey.ActID))
                    {
                        PanelBattle.initialGameMode = PanelBattle.GameMode.Hades;
                    }
					else if( BaseData.Act.IsHonor(SelfInfo.Instance.SelDungeonKey.ActID) )
					{
						PanelBattle.initialGameMode = PanelBattle.GameMode.Honor;
					}
                    else if (BaseData.Act.IsEquip(SelfInfo.Instance.SelDungeonKey.ActID))
                    {
                        PanelBattle.initialGameMode = PanelBattle.GameMode.Equip;
                    }
					else if (BaseData.Act.IsArena(SelfInfo.Instance.SelDungeonKey.ActID))
					{
						PanelBattle.initialGameMode = PanelBattle.GameMode.PvPArena;
					}
                    else if (BaseData.Act.IsGuildBattle(SelfInfo.Instance.SelDungeonKey.ActID))
                    {
                        PanelBattle.initialGameMode = PanelBattle.GameMode.SandbagBoss;
                    }
                    else
                    {
                        PanelBattle.initialGameMode = PanelBattle.GameMode.Adventure;
                    }

                    MonoSingleton<EventBlocker>.Instance.SetEventBlocker(false, true);
                    SceneChanger.ChangeScene(SceneList.Battle, ViewNo.kNone);
                });
        }

		/// <summary>
		/// Toggles the attack item. Switching on needs the price within Gold + _consumedGold;
		/// example: 9000 gold with defense already on at 5000 leaves _consumedGold at -5000, so
		/// 5000 &gt; 4000 and the gold-shortage popup opens instead. On stores id 10000 and
		/// subtracts the price, off stores -1 and adds it back; both paths refresh team effects and
		/// the gold display.
		/// </summary>
		void OnAttackUpActivate()
		{
            if (!_isAttackItemOn && (_attackItemCost > SelfInfo.Instance.UserInfo.Gold + _consumedGold))
            {
                // FindObjectOfType finds an active MessagePopup anywhere in the scene; if one is
                // open the click is ignored instead of opening a second popup.
                MessagePopup popup = FindObjectOfType(typeof(MessagePopup)) as MessagePopup;
                if (popup != null)
                {
                    return;
                }

                string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.GOLD);

                return;
            }

			_isAttackItemOn = !_isAttackItemOn;
			UILabel text = _attackUpCheck.transform.FindChild("Text").GetComponent<UILabel>();
			
			if( _isAttackItemOn )
			{
                if (SelfInfo.Instance.UserInfo.Gold < _attackItemCost)
                {
                    string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                    MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.GOLD);

                    return;
                }

				// Red label outline while the item is on, black when off.
				text.effectColor = new Color(0.8862745f, 0.17254902f, 0.13333334f);
				_consumedGold -= _attackItemCost;
                SelfInfo.Instance.BattleItems.SetID(SelfInfo.BattleItemList.TYPE.FIXED_ATT_ID, 10000);
			}
			else
			{
				text.effectColor = Color.black;
				_consumedGold += _attackItemCost;
                SelfInfo.Instance.BattleItems.SetID(SelfInfo.BattleItemList.TYPE.FIXED_ATT_ID, -1);
			}

            _attackUpCheck.transform.FindChild("On").gameObject.SetActive(_isAttackItemOn);

            // Team effects are redrawn because the deck view reflects the item ids just stored in
            // BattleItems.
            _deckView.RefreshTeamEffect();
            MonoSingleton<FixedUI>.Instance.UpdateUISingleData(FixedUI.InfoType.kGold, _consumedGold);
		}

		/// <summary>
		/// Same flow as the attack toggle, with _defenceItemCost and id 10001.
		/// </summary>
		void OnDefenseUpActivate()
		{
            if (!_isDefenseItemOn && (_defenceItemCost > SelfInfo.Instance.UserInfo.Gold + _consumedGold))
            {
                MessagePopup popup = FindObjectOfType(typeof(MessagePopup)) as MessagePopup;
                if (popup != null)
                {
                    return;
                }

                string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.GOLD);

                return;
            }

			_isDefenseItemOn = !_isDefenseItemOn;
			UILabel text = _defenseUpCheck.transform.FindChild("Text").GetComponent<UILabel>();
			
			if( _isDefenseItemOn )
			{
                if (SelfInfo.Instance.UserInfo.Gold < _defenceItemCost)
                {
                    string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                    MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.GOLD);

                    return;
                }

				text.effectColor = new Color(0.8862745f, 0.17254902f, 0.13333334f);
				_consumedGold -= _defenceItemCost;
                SelfInfo.Instance.BattleItems.SetID(SelfInfo.BattleItemList.TYPE.FIXED_DEF_ID, 10001);
			}
			else
			{
				text.effectColor = Color.black;
				_consumedGold += _defenceItemCost;
                SelfInfo.Instance.BattleItems.SetID(SelfInfo.BattleItemList.TYPE.FIXED_DEF_ID, -1);
			}

            _defenseUpCheck.transform.FindChild("On").gameObject.SetActive(_isDefenseItemOn);           

            _deckView.RefreshTeamEffect();
            MonoSingleton<FixedUI>.Instance.UpdateUISingleData(FixedUI.InfoType.kGold, _consumedGold);
		}

		/// <summary>
		/// Same flow as the attack toggle, with a literal 5000 price and id 10007.
		/// </summary>
		void OnFriendTurnActivate()
		{
            if (!_isFriendItemOn && (5000 > SelfInfo.Instance.UserInfo.Gold + _consumedGold))
            {
                MessagePopup popup = FindObjectOfType(typeof(MessagePopup)) as MessagePopup;
                if (popup != null)
                {
                    return;
                }

                string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.GOLD);

                return;
            }

            _isFriendItemOn = !_isFriendItemOn;
            UILabel text = _friendTurnUpCheck.transform.FindChild("Text").GetComponent<UILabel>();
			
			if( _isFriendItemOn )
			{
                if (SelfInfo.Instance.UserInfo.Gold < 5000)
                {
                    string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                    MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.GOLD);

                    return;
                }

				text.effectColor = new Color(0.8862745f, 0.17254902f, 0.13333334f);
				_consumedGold -= 5000;
                SelfInfo.Instance.BattleItems.SetID(SelfInfo.BattleItemList.TYPE.FIXED_FRIENDTURN_ID, 10007);
			}
			else
			{
				text.effectColor = Color.black;
				_consumedGold += 5000;
                SelfInfo.Instance.BattleItems.SetID(SelfInfo.BattleItemList.TYPE.FIXED_FRIENDTURN_ID, -1);
			}

            _friendTurnUpCheck.transform.FindChild("On").gameObject.SetActive(_isFriendItemOn);

            _deckView.RefreshTeamEffect();
            MonoSingleton<FixedUI>.Instance.UpdateUISingleData(FixedUI.InfoType.kGold, _consumedGold);
		}

        /// <summary>
        /// Buys a random item from the server when the remaining gold, Gold + _consumedGold, covers
        /// the price; the item and the gold change arrive in OnBattleItemBuyResponse.
        /// </summary>
        void OnRandomItemClick()
        {
            if (SelfInfo.Instance.UserInfo.Gold + _consumedGold < _randomItemCost)
            {
                string okMessage = Util.StringFormat(new string[] { MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP });
                MessagePopup.YesNo(okMessage, _Lang.Str(57), _Lang.Str(200), this.gameObject, "MoveToShop", ShopData.CATEGORY.GOLD);

                return;
            }

            HTTPRequest req = new HTTPRequest("battleitembuy");
            req.EncodeBool("IsSpecial", false);
            // The stage, whose battle-item events the server prices the item by, as the screen does.
            req.EncodeInt("ActID", _dungeonKey.ActID);
            req.EncodeInt("DungeonID", _dungeonKey.DungeonID);
            req.EncodeInt("Difficulty", (int)_dungeonKey.Difficulty);
            GameHTTPHandler_Clone.instance.SendRequest(req, OnBattleItemBuyResponse);
        }

        void SetItemShopUI(int itemKey)
        {
            // Ids of 0 or below leave the slot as RefreshView set it; a positive id replaces icon,
            // size, background and name.
            if (itemKey <= 0) return;

            Transform _item = _randomItemView.FindChild("Item");
            _item.GetComponent<UITexture>().RemoveSerializedInfo();
			_item.GetComponent<UITexture>().mainTexture = Util.GetSpendItemTexture(itemKey.ToString());
			_item.GetComponent<UITexture>().Size = new Vector3(106, 102, -1);
            _randomItemView.transform.FindChild("bg").GetComponent<UISprite>().spriteName = "btn_yellow02";
			_randomItemView.transform.FindChild("Text").GetComponent<UILabel>().text = Singleton<BaseData>.Instance.GetBattleItem(itemKey).GetName;
        }

        /// <summary>
        /// Restores the random slot on each refresh from the id already held in BattleItems.
        /// </summary>
        void CheckAlreadyHasBattleItem()
        {
            int itemKey = SelfInfo.Instance.BattleItems.GetID(SelfInfo.BattleItemList.TYPE.RAND_ID);
            SetItemShopUI(itemKey);
        }

        /// <summary>
        /// Applies the server's DeltaGold to the stored gold, stores ItemID in the special or
        /// random slot chosen by IsSpecial and reads it back to redraw the slot; the gold display
        /// gets the unchanged _consumedGold because the purchase is already in Gold.
        /// </summary>
        void OnBattleItemBuyResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.UserInfo.Gold += res.DecodeInt("DeltaGold");
            SelfInfo.Instance.BattleItems.SetID((res.DecodeBool("IsSpecial") ? SelfInfo.BattleItemList.TYPE.SPECIAL_ID : SelfInfo.BattleItemList.TYPE.RAND_ID),
                res.DecodeInt("ItemID"));

            int item = SelfInfo.Instance.BattleItems.GetID((res.DecodeBool("IsSpecial") ? SelfInfo.BattleItemList.TYPE.SPECIAL_ID : SelfInfo.BattleItemList.TYPE.RAND_ID));
            SetItemShopUI(item);

            MonoSingleton<FixedUI>.Instance.UpdateUISingleData(FixedUI.InfoType.kGold, _consumedGold);
			_deckView.RefreshTeamEffect();
        }

        void OnDetailClick()
        {
            EnemyInfoPopup popup = PopupBase.GetPopup<EnemyInfoPopup>(PopupUINo.kEnemyInfoPopup);
            popup.OpenDefaultPopup();
        }

        /// <summary>
        /// Does nothing unless UsedDeck is set. It picks an automatic friend USN and, with one,
        /// shows that friend's face character on the button; with none, the seconds since
        /// GuardDeckUsedTime decide: over 3601 selects the original guard deck, otherwise that flag
        /// and UsedDeck are cleared. Example: 4000 seconds sets ShouldBringOriginalGuardDeck, 1200
        /// clears it.
        /// </summary>
        void SetFriendHelperBtn()
        {
            //  소환석 혹은 가디언의 가호 사용 설정
            bool usedUSN = SelfInfo.Instance.FriendListInfo.UsedDeck;
            // 소환석 세팅
            if (usedUSN)
            {
                SelfInfo.Instance.FriendListInfo.TogetherUsn = SelfInfo.Instance.FriendListInfo.GetAutoTogetherFriendUsn();
                if (SelfInfo.Instance.FriendListInfo.TogetherUsn != 0)  // 소환석 있을 경우 
                {
                    // A non-zero USN must be a key of GameFriendsDic, as the dictionary indexer
                    // throws otherwise.
                    OtherUserInfo.Friend friend = SelfInfo.Instance.FriendListInfo.GameFriendsDic[SelfInfo.Instance.FriendListInfo.TogetherUsn];
                    int faceCharId = friend.FaceCharID;
                    _openHeroFriend.transform.FindChild("Character").GetComponent<UITexture>().mainTexture = Util.GetThumbnailTexture(Singleton<BaseData>.Instance.GetCharacter(faceCharId).ImageName);
                }
                else // 소환석 없이 이용할 가호 캐릭터 가져오기
                {
                    // Whole seconds, truncated by the int cast; example: 3601.9 seconds becomes
                    // 3601, which fails the > 3601 test.
                    int lastElapsedTime = (int)(ServerTime.Now - SelfInfo.Instance.UserInfo.GuardDeckUsedTime).TotalSeconds;

                    if (lastElapsedTime > 3601)
                    {
                        SelfInfo.Instance.ShouldBringOriginalGuardDeck = true;
                        FriendDeckInfo.Instance.InitializeWithGuardInfoInfo();
                    }
                    else
                    {
                        SelfInfo.Instance.ShouldBringOriginalGuardDeck = false;
                        SelfInfo.Instance.FriendListInfo.UsedDeck = false;
                    }
                }
            }
        }



        /// <summary>
        /// Asks FriendListInfo for brief friend info, with the same false argument
        /// initializeFriendInfo passes for its request list.
        /// </summary>
        void OnFriendHelperChange()
        {
			SelfInfo.Instance.FriendListInfo.GetBriefUserInfo(false);
        }

        /// <summary>
        /// Uses cached brief info when any exists, or when there is nothing to request; only
        /// otherwise does it send briefuserinfoget and set the button from the response.
        /// </summary>
        void initializeFriendInfo()
        {
            // 유저 정보 체크
			if (SelfInfo.Instance.FriendListInfo.BrifeInfoDic.Keys.Count != 0)
            {
                SetFriendHelperBtn();
                return;
            }

            List<ulong> willBriefRequestList = SelfInfo.Instance.FriendListInfo.GetWillBriefRequestUSNList(false);
            if (willBriefRequestList.Count == 0)
            {
                SetFriendHelperBtn();
                return;
            }

            HTTPRequest req = new HTTPRequest("briefuserinfoget");
            req.EncodeList<ulong>("InfoUSNs", willBriefRequestList);
            GameHTTPHandler_Clone.instance.SendRequest(req, OnBriefUserInfoGetResponse);
        }

        void OnBriefUserInfoGetResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.SetBriefUserInfo(res);
            SetFriendHelperBtn();
        }

		/// <summary>
		/// Popup target for the arena-season messages; same steps as OnHomeClick.
		/// </summary>
		void MoveToMainView()
		{
			MonoSingleton<BackButton>.Instance.CloseAllOpenView();
			ContentsViewBase.GetView(MELNERIO.ViewNo.kContentsMainView).OpenView();
		}

		/// <summary>
		/// True only when RankingManager returns ranking 2 and its season is on; a missing ranking
		/// counts as no season.
		/// </summary>
		bool IsPVPSeasonOn()
		{
			Ranking ranking = MonoSingleton<RankingManager>.Instance.GetRanking(2);

			if( null == ranking )
			{
				return false;
			}

			if( false == ranking.IsSeasonOn() )
			{
				return false;
			}

			return true;
		}
	}
}
