/*
 * Drives the home screen that shows one master per deck slot, the heroes in that slot's deck, and
 * buttons to unlock a master, switch slots, resume the last dungeon or go to the lobby.
 * OnInitialize looks up the UI parts by Parts keys, creates the hero and user-info prefabs and
 * wires every button. OpenView picks the starting slot and calls RefreshView, which redraws from
 * _currentDeckIndex and then animates in DeckSetDirection. Slot changes and unlocks go to the
 * server; their responses update SelfInfo and refresh again. A master tutorial chains
 * OpenMasterDescription, CloseMasterDescriptionForTutorial, NextDeck and UnlockMaster through
 * TutorialProcessInfo callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO
{
    public class MyHomeView : ContentsViewBase {
        /// <summary>
        /// Each value is the int key of a child in the dictionary that UI.GetUIChildList returns in
        /// OnInitialize, so a value must match that child's key. The numbers 9, 15 to 20 and 23 to
        /// 29 are not used.
        /// </summary>
        public enum Parts
        {
            kMasterImage    = 1,
            kMasterLock     = 2,
            kMasterBuyButton= 3,
            kMasterSkillSideButtonParent = 4,
            kMasterName     = 5,
            kMasterInfoButton= 6,
            kHeroListInCurrentDeck = 7,
            kMasterDescription = 8,
            kDeckActiveToggleBG = 10,
            kDeckActiveToggleList = 11,
            kMasterChangeLeft = 12,
            kMasterChangeRight = 13,
            kUnlockDescription = 14,

            kUserInfoParent = 21,
            kMyRecord = 22,

            kLastDungeonButton = 30,
            kLobbyButton = 31,
        }
        private UITexture                   _masterTexture;
        private UISprite                    _masterLockImage;
        private UIButton                    _masterBuyButton;
        private GameObject                  _masterSkillSideButtonParent;
        /// <summary>
        /// Keyed by int; OnInitialize, RefreshView and OpenAbilityTooltip use keys 0 to Count - 1,
        /// and key i is skill order i.
        /// </summary>
        private Dictionary<int, UITexture>          _masterSkillList;
        private UILabel                     _masterName;
        private UIButton                    _masterDescriptionButton;


        private GameObject                  _heroListParent;
        /// <summary>
        /// Slot containers under the hero list parent, each holding one HeroItemWithEquipment
        /// prefab instance.
        /// </summary>
        private Dictionary<int, GameObject> _heroSlotParentList;
        /// <summary>
        /// Hero items keyed the same way as _heroSlotParentList. RefreshHeroListInDeck and
        /// DeckSetDirection index them from 0, one per entry of the deck's CharInvenCSNs.
        /// </summary>
        private Dictionary<int,HeroItemWithEquipment>  _heroItemInDeckList = new Dictionary<int, HeroItemWithEquipment>();

        private UILabel                     _masterDescription;
        private UILabel                     _masterUnlockDescription;
        private Dictionary<int, GameObject> _deckActiveToggleBG;
        /// <summary>
        /// One object per deck slot. Its Count sets how many slots NextDeck and PrevDeck cycle
        /// through, and only the entry for _currentDeckIndex is shown.
        /// </summary>
        private Dictionary<int, GameObject> _deckActiveToggleList;
        private UIButton                    _masterChangeLeft;
        private UIButton                    _masterChangeRight;

        private GameObject                  _userInfoParent;
        private LobbyUserInfo                      _userInfo;
        private GameObject                  _myRecord;

        private UIButton                    _lastDungeonButton;
        private UIButton                    _lobbyButton;

        /// <summary>
        /// Created on the first unlock and reactivated on later unlocks, so only one instance
        /// exists.
        /// </summary>
        private GameObject                  _masterUnlockEffect;
        private const string                MASTER_UNLOCK = "BundleResources/0_ART_FX_ui_Fx/Fx_Myhome_Unlock";

        /// <summary>
        /// Keyed by MasterId, not by deck slot. RefreshView looks up an owned master's MasterId
        /// here, so an owned master needs an entry.
        /// </summary>
        public static Dictionary<int, string>       MasterStandingEffectName    = new Dictionary<int, string>()
        {
            {100, "BundleResources/0_ART_FX_ui_Fx/Fx_Myhome_Hero_01"},
            {200, "BundleResources/0_ART_FX_ui_Fx/Fx_Myhome_Hero_02"},
            {300, "BundleResources/0_ART_FX_ui_Fx/Fx_Myhome_Hero_03"},
        };
        
        /// <summary>
        /// One standing effect per MasterId, created on first display. RefreshView hides them all
        /// and then shows the current one.
        /// </summary>
        private Dictionary<int, GameObject> _masterStandingEffect       = new Dictionary<int, GameObject>();
        /// <summary>
        /// -1 means no slot chosen yet; RefreshView and RefreshHeroListInDeck then fall back to the
        /// server-selected SelCharDeckIdx. Slot N shows master table row N + 1, so slot 0 uses
        /// GetMasterData(1).
        /// </summary>
        private int                         _currentDeckIndex           = -1;

        /// <summary>
        /// Whether the story label is shown. OpenMasterDescription flips it, and both description
        /// buttons share that one handler.
        /// </summary>
        private bool                        _isOpenMasterDescription;

        protected override void OnInitialize()
        {
            // The parts dictionary is keyed by Parts values, so each lookup below casts the enum
            // to int.
            var parts = UI.GetUIChildList<GameObject>(gameObject);
            _masterTexture  = parts[(int)Parts.kMasterImage].GetComponent<UITexture>();
            _masterLockImage= parts[(int)Parts.kMasterLock].GetComponent<UISprite>();
            _masterBuyButton= parts[(int)Parts.kMasterBuyButton].GetComponent<UIButton>();
            EventDelegate.Add(_masterBuyButton.onClick, UnlockMaster);

            _masterSkillSideButtonParent
                            = parts[(int)Parts.kMasterSkillSideButtonParent];
            _masterSkillList= UI.GetUIChildList<UITexture>(_masterSkillSideButtonParent);
            // Each skill button gets a delegate bound by method name with parameter i, so a click
            // calls OpenAbilityTooltip(i) with that slot's skill order.
            for (int i = 0; i < _masterSkillList.Count; i++)
            {
                EventDelegate ev    = new EventDelegate(this, "OpenAbilityTooltip");
                ev.parameters[0]    = new EventDelegate.Parameter(i);
                EventDelegate.Add(_masterSkillList[i].GetComponent<UIButton>().onClick, ev);
            }
            _masterName     = parts[(int)Parts.kMasterName].GetComponent<UILabel>();

            _masterDescriptionButton
                            = parts[(int)Parts.kMasterInfoButton].GetComponent<UIButton>();
            EventDelegate.Add(_masterDescriptionButton.onClick, OpenMasterDescription);


            _heroListParent = parts[(int)Parts.kHeroListInCurrentDeck];

            _heroSlotParentList = UI.GetUIChildList<GameObject>(_heroListParent);
            // Creates one HeroItemWithEquipment in each slot under the same key, so a click can
            // read heroData from the clicked button in OpenHeroInfo.
            foreach (KeyValuePair<int, GameObject> item in _heroSlotParentList)
            {
                GameObject parentObj    = (GameObject)item.Value;
                GameObject obj          = ResourceLoader.CreatePrefab("RenewalPrefab/HeroItemWithEquipment", parentObj.transform);
                HeroItemWithEquipment script   = obj.GetComponent<HeroItemWithEquipment>();
                _heroItemInDeckList[(int)item.Key] = script;


                var button  = _heroItemInDeckList[(int)item.Key].GetComponent<UIButton>();
                EventDelegate.Add(button.onClick, OpenHeroInfo);
                
            }


            _masterDescription  = parts[(int)Parts.kMasterDescription].GetComponent<UILabel>();
            // The description label is also a button, so clicking the open text calls the same
            // toggle and closes it.
            EventDelegate.Add(_masterDescription.gameObject.GetComponent<UIButton>().onClick, OpenMasterDescription);
            _masterDescription.gameObject.SetActive(false);

            _masterUnlockDescription
                                = parts[(int)Parts.kUnlockDescription].GetComponent<UILabel>();
            _masterUnlockDescription.gameObject.SetActive(false);

            GameObject  deckActiveToggleParent
                                = parts[(int)Parts.kDeckActiveToggleBG];
            // The background objects are stored, but in this class only the list version is
            // changed later.
            _deckActiveToggleBG = UI.GetUIChildList<GameObject>(deckActiveToggleParent);

            deckActiveToggleParent
                                = parts[(int)Parts.kDeckActiveToggleList];
            _deckActiveToggleList
                                = UI.GetUIChildList<GameObject>(deckActiveToggleParent);

            _masterChangeLeft   = parts[(int)Parts.kMasterChangeLeft].GetComponent<UIButton>();
            EventDelegate.Add(_masterChangeLeft.onClick, PrevDeck);
            _masterChangeRight  = parts[(int)Parts.kMasterChangeRight].GetComponent<UIButton>();
            EventDelegate.Add(_masterChangeRight.onClick, NextDeck);

            _userInfoParent = parts[(int)Parts.kUserInfoParent];
            // The user info prefab is created once and refreshed through UpdateThumbnail in
            // RefreshView.
            GameObject obj5 = ResourceLoader.CreatePrefab("Prefab/UserInfo", _userInfoParent.transform);
            _userInfo       = obj5.GetComponent<LobbyUserInfo>();

            _myRecord       = parts[(int)Parts.kMyRecord];

            _lastDungeonButton  = parts[(int)Parts.kLastDungeonButton].GetComponent<UIButton>();
            EventDelegate.Add(_lastDungeonButton.onClick, OnLastDungeonClick);

            _lobbyButton = parts[(int)Parts.kLobbyButton].GetComponent<UIButton>();
            EventDelegate.Add(_lobbyButton.onClick, LobbyButtonClick);
        }

        public override void OpenView()
        {
            base.OpenView();
            // The back button is hidden while this view is open; Update handles Escape instead.
            MonoSingleton<BackButton>.Instance.ActiveBackButton(false);
            // Shown only when a previous dungeon was saved, because OnLastDungeonClick reads that
            // key without checking for it.
            _lastDungeonButton.gameObject.SetActive(DGWPlayerPrefs.FlammableDic.ContainsKey("PreviousPlayedDungeon"));

            // Each open restarts at the deck slot the server has selected.
            _currentDeckIndex    = SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].SelCharDeckIdx;
            // Until the master tutorial is cleared, the view is forced to slot 0 and the
            // description closed, and the first tutorial speech will call OpenMasterDescription
            // when it ends.
            if (MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kMasterTutorialComplete) == false)
            {
                _currentDeckIndex   = 0;
                _isOpenMasterDescription = false;
                EventDelegate ev = new EventDelegate(OpenMasterDescription);
                MonoSingleton<TutorialProcessInfo>.Instance
                    .StartTutorial(TutorialProcessInfo.SpeechFlag.kMasterDescription, ev);
                //tutorial start
            }
            RefreshView();
        }

        /// <summary>
        /// Fills the hero items from the deck at _currentDeckIndex. When that slot has no deck,
        /// every item is hidden instead.
        /// </summary>
        public void RefreshHeroListInDeck()
        {
            if (_currentDeckIndex < 0)
            {
                _currentDeckIndex
                        = SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].SelCharDeckIdx;
            }
            // Slots beyond CharDeckList.Count have no deck. NextDeck and PrevDeck can land there
            // because they cycle by the toggle count.
            if (SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].CharDeckList.Count <= _currentDeckIndex)
            {
                //hide texture
                for (int i = 0; i < _heroItemInDeckList.Count; i++)
                {
                    _heroItemInDeckList[i].gameObject.SetActive(false);
                }
                return;
            }
            SelfInfo.CharDeck currentSelectedDeck
                    = SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].CharDeckList[_currentDeckIndex];
            // Each item is pushed 500 units right before its data is set, so DeckSetDirection can
            // slide it back to x = 0 one frame later.
            for (int i = 0; i < currentSelectedDeck.CharInvenCSNs.Length; i++)
            {
                SelfInfo.Character selfCharData   = currentSelectedDeck.GetCharacter(i);
                _heroItemInDeckList[i].transform.localPosition = Vector3.right * 500;
                _heroItemInDeckList[i].SetData(selfCharData);
            }
        }

        /// <summary>
        /// Toggles the story text of the current slot's master. While the close-description
        /// tutorial step is pending, the flag is kept true and that step's speech then calls
        /// CloseMasterDescriptionForTutorial.
        /// </summary>
        public void OpenMasterDescription()
        {
            BaseData.MasterTableData masterTableData 
                                    = Singleton<BaseData>.Instance.GetMasterData(_currentDeckIndex + 1);
            _isOpenMasterDescription = !_isOpenMasterDescription;
            _masterDescription.gameObject.SetActive(_isOpenMasterDescription);
            _masterDescription.text = masterTableData.StringMasterStory;

            if (MonoSingleton<TutorialProcessInfo>.Instance.IsTutorialComplete(TutorialProcessInfo.TutorialFlag.kMasterTutorialComplete,
                    TutorialProcessInfo.SpeechFlag.kMasterCloseDescription) == false)
            {
                _isOpenMasterDescription = true;
                EventDelegate ev = new EventDelegate(CloseMasterDescriptionForTutorial);
                MonoSingleton<TutorialProcessInfo>.Instance
                    .StartTutorial(TutorialProcessInfo.SpeechFlag.kMasterCloseDescription, ev);
                //tutorial start
            }
        }
        /// <summary>
        /// Hides the story label during the tutorial and resets the flag to match. If the first
        /// deck-change step is still pending, it queues NextDeck as that speech's callback.
        /// </summary>
        public void CloseMasterDescriptionForTutorial()
        {
            _isOpenMasterDescription = false;
            _masterDescription.gameObject.SetActive(false);
            if (MonoSingleton<TutorialProcessInfo>.Instance
                                .IsTutorialComplete(TutorialProcessInfo.TutorialFlag.kMasterTutorialComplete,
                                TutorialProcessInfo.SpeechFlag.kMasterChangeMasterDeck_01) == false)
            {
                EventDelegate ev = new EventDelegate(NextDeck);
                MonoSingleton<TutorialProcessInfo>.Instance
                    .StartTutorial(TutorialProcessInfo.SpeechFlag.kMasterChangeMasterDeck_01, ev);
                //tutorial start
            }
    }
        /// <summary>
        /// UIButton.current is the button that raised the click, so this works for any hero item
        /// without a per-item parameter.
        /// </summary>
        public void OpenHeroInfo()
        {
            SelfInfo.Character selfCharData =  UIButton.current.GetComponent<HeroItemWithEquipment>().heroData;

            HeroInfoView heroInfoView   
                                    = ContentsViewBase.GetView<HeroInfoView>(MELNERIO.ViewNo.kHeroInfoView);
            // The view is opened before SetViewData is called, and it gets the whole current deck
            // as its list.
            heroInfoView.OpenView();
            List<SelfInfo.Character> currentDeckCharacterList
                                    = SelfInfo.Instance.GetHeroListByDeckIdx(_currentDeckIndex);
            heroInfoView.SetViewData(selfCharData, currentDeckCharacterList, bShowButton: false);

        }
        /// <summary>
        /// Maps skill order 0, 1 or 2 to the master's first, second or third ability index, then
        /// fills that skill button's Tooltip with the ability name and description.
        /// </summary>
        private void OpenAbilityTooltip(int skillOrder)
        {
            int index       = -1;
            switch (skillOrder)
            {
            case 0:
                index
                            = Singleton<BaseData>.Instance.GetMasterData(_currentDeckIndex + 1).MasterAbilityIndex1;
                break;
            case 1:
                index
                            = Singleton<BaseData>.Instance.GetMasterData(_currentDeckIndex + 1).MasterAbilityIndex2;
                break;
            case 2:
                index
                            = Singleton<BaseData>.Instance.GetMasterData(_currentDeckIndex + 1).MasterAbilityIndex3;
                break;
            default:
                break;
            }
            BaseData.MasterAbilityTableData masterAbility
                                    = Singleton<BaseData>.Instance.GetMasterAbilityData(index);
            Tooltip tooltip         = _masterSkillList[skillOrder].GetComponent<Tooltip>();
            tooltip.InitParam();
            tooltip.SetParam(new object[2] {masterAbility.StringMasterAbilityName,
                                            masterAbility.StringMasterAbilityDescription});
        }


        /// <summary>
        /// Opens the confirmation popup for buying the current slot's master. It shows the goods
        /// sprite, the master image and two labels: a price, or string 3544 when MasterSaleValue is
        /// 0 or less, followed by string 3545.
        /// </summary>
        public void UnlockMaster()
        {
            BaseData.MasterTableData masterTableData 
                                    = Singleton<BaseData>.Instance.GetMasterData(_currentDeckIndex + 1);
            
            ImagePopup p     = PopupBase.GetPopup<ImagePopup>(PopupUINo.kMasterUnlockPopup);
            p.OpenDefaultPopup();
            string spriteStr = UserGoodsManagementBridge.GoodsSpriteName[masterTableData.MasterSaleType];
            p.SetSprite(spriteStr);
            Texture t      = Util.GetPathTexture(masterTableData.MasterImage);
            p.SetTexture(t);
            var list        = new List<string>();
            if (masterTableData.MasterSaleValue <= 0)
            {
                list.Add(_Lang.Str(3544));
            }
            else
            {
                string priceStr = Util.GetPriceStringFromValue(masterTableData.MasterSaleValue);
                list.Add(priceStr);
            }
            list.Add(_Lang.Str(3545));

            p.SetLabels(list);
            // The Yes button and the tutorial callback below both lead to RequestUnlockMaster.
            p.SetYesClickAction(RequestUnlockMaster);

            // During the unlock tutorial step, the speech callback calls RequestUnlockMaster
            // directly, without waiting for Yes.
            if (MonoSingleton<TutorialProcessInfo>.Instance.IsTutorialComplete(TutorialProcessInfo.TutorialFlag.kMasterTutorialComplete,
                    TutorialProcessInfo.SpeechFlag.kMasterUnlock) == false)
            {
                EventDelegate ev = new EventDelegate(RequestUnlockMaster);
                MonoSingleton<TutorialProcessInfo>.Instance
                    .StartTutorial(TutorialProcessInfo.SpeechFlag.kMasterUnlock, ev);
                //tutorial start
            }
        }

        /// <summary>
        /// Checks that the player can pay, then sends unlock_master with the slot index and
        /// MasterId. The reply goes to ResponseUnlockMaster.
        /// </summary>
        private void RequestUnlockMaster()
        {
            // When the tutorial invoked this instead of the Yes button, the unlock popup is still
            // open, so it is closed here.
            if (MonoSingleton<TutorialProcessInfo>.Instance.IsTutorialComplete(TutorialProcessInfo.TutorialFlag.kMasterTutorialComplete,
                    TutorialProcessInfo.SpeechFlag.kMasterUnlock) == false)
            {
                PopupBase.current.ClosePopup();
            }

            BaseData.MasterTableData masterTableData 
                                    = Singleton<BaseData>.Instance.GetMasterData(_currentDeckIndex + 1);

            // If goods are short, no request is sent. Sale type 3 only gets an OK message; the
            // other types get a yes/no popup that can lead to the shop.
            if (false == MonoSingleton<UserGoodsManagementBridge>.Instance.HasEnoughGoods(masterTableData.MasterSaleType, masterTableData.MasterSaleValue))
            {
                if (masterTableData.MasterSaleType == 3)
                {
                    MessagePopup.OK(_Lang.Str(944), "확인", null, "OnOKClicked");
                    return;
                }

                string spriteStr = UserGoodsManagementBridge.GoodsSpriteName[masterTableData.MasterSaleType];
                // The positive choice names MoveToShop on this object and passes MasterSaleType,
                // which matches MoveToShop's int parameter.
                MessagePopup.IconAndAmountYesNoSpritePopup(
                    _Lang.Str(4092),
                    spriteStr,
                    masterTableData.MasterSaleValue,
                    _Lang.Str(55),
                    _Lang.Str(54),
                    this.gameObject,
                    "MoveToShop",
                    masterTableData.MasterSaleType,
                    null,
                    DefaultNegativeCB: "OnCancelClick");

                return;
            }

            HTTPRequest request = new HTTPRequest("unlock_master");
            request.EncodeInt("DeckIdx", _currentDeckIndex);
            request.EncodeInt("MasterId", masterTableData.MasterId);
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, ResponseUnlockMaster);
        }

        /// <summary>
        /// The server reports the goods type and cost it charged, and the client subtracts that
        /// same amount locally rather than using the table values. The new master is added to
        /// SelfInfo before the unlock animation refreshes the view.
        /// </summary>
        private void ResponseUnlockMaster(HTTPResponse res, params object[] param)
        {
            int goodsType       = res.DecodeInt("SaleType");
            int cost            = res.DecodeInt("Cost");
            HTTPResponse masterDataRes
                                = new HTTPResponse(res.GetData("MasterData"));
            
            SelfInfo.MasterData  newMasterOwningData 
                                = new SelfInfo.MasterData(masterDataRes);
            SelfInfo.Instance.AddMasterData(newMasterOwningData);
            
            // The negated cost turns CalculateGoods into a deduction. For example, Cost 300
            // becomes -300.
            MonoSingleton<UserGoodsManagementBridge>.Instance.CalculateGoods(goodsType, -cost);
            MonoSingleton<FixedUI>.Instance.UpdateUIData();


            StartCoroutine(UnlockDirection());
        }
        
        /// <summary>
        /// Plays the unlock effect on the master image, blocks input for one second, then redraws
        /// so the master appears owned. If the guide book tutorial is not cleared, the
        /// contract-complete speech then runs the back button.
        /// </summary>
        private IEnumerator UnlockDirection()
        {
            if (_masterUnlockEffect == null)
            {
                 _masterUnlockEffect = ResourceLoader.CreatePrefab(MASTER_UNLOCK, _masterTexture.transform);
            }
            else
            {
                _masterUnlockEffect.SetActive(true);
            }
            // Input is blocked during the effect so the slot cannot change before RefreshView
            // runs.
            MonoSingleton<EventBlocker>.Instance.SetEventBlocker(true);
            yield return new WaitForSeconds(1);
            MonoSingleton<EventBlocker>.Instance.SetEventBlocker(false);

            RefreshView();

            if (MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kGuideBookTutorialComplete) == false)
            {
                EventDelegate ev = new EventDelegate(MonoSingleton<BackButton>.Instance.RunBackButton);
                MonoSingleton<TutorialProcessInfo>.Instance
                    .StartTutorial(TutorialProcessInfo.SpeechFlag.kMasterContractComplete, ev);
                //tutorial start
            }
        }

        /// <summary>
        /// Moves one slot right, wrapping to 0 after the last toggle. With 3 toggles, slot 2
        /// becomes 0.
        /// </summary>
        public void NextDeck()
        {
            if (_currentDeckIndex < _deckActiveToggleList.Count - 1)
            {
                _currentDeckIndex++;
            }
            else
            {
                _currentDeckIndex = 0;
            }
            // The server is asked to switch only when the slot has a deck and differs from the
            // selected one. Otherwise, for example on a slot with no deck or on the already
            // selected deck, the view only redraws locally.
            if (_currentDeckIndex < SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].CharDeckList.Count
                &&
                _currentDeckIndex != SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].SelCharDeckIdx)
            {
                RequestChangeDeck(_currentDeckIndex);
            }
            else
            {
                RefreshView();
            }

            // Continues the tutorial chain from the slot just reached. Slots 1 and 2 queue another
            // NextDeck, and slot 0 queues UnlockMaster. With 3 toggles, the chain goes 1, 2, 0 and
            // ends at the unlock.
            if (MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kMasterTutorialComplete) == false)
            {
                switch (_currentDeckIndex)
                {
                case 0:
                    {
                        EventDelegate ev = new EventDelegate(UnlockMaster);
                        MonoSingleton<TutorialProcessInfo>.Instance
                            .StartTutorial(TutorialProcessInfo.SpeechFlag.kMasterUnlockStart, ev);
                        //tutorial start
                    }
                    break;
                case 1:
                    {
                        EventDelegate ev = new EventDelegate(NextDeck);
                        MonoSingleton<TutorialProcessInfo>.Instance
                            .StartTutorial(TutorialProcessInfo.SpeechFlag.kMasterChangeMasterDeck_02, ev);
                        //tutorial start
                    }
                    break;
                case 2:
                    {
                        EventDelegate ev = new EventDelegate(NextDeck);
                        MonoSingleton<TutorialProcessInfo>.Instance
                            .StartTutorial(TutorialProcessInfo.SpeechFlag.kMasterChangeMasterDeck_03, ev);
                        //tutorial start
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of NextDeck without the tutorial steps. Slot 0 wraps to the last toggle, so with
        /// 3 toggles it becomes 2.
        /// </summary>
        public void PrevDeck()
        {
            if (_currentDeckIndex > 0)
            {
                _currentDeckIndex--;
            }
            else
            {
                _currentDeckIndex = _deckActiveToggleList.Count - 1;
            }

            if (_currentDeckIndex < SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].CharDeckList.Count
                &&
                _currentDeckIndex != SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].SelCharDeckIdx)
            {
                RequestChangeDeck(_currentDeckIndex);
            }
            else
            {
                RefreshView();
            }
        }

        /// <summary>
        /// Turns the goods type into a shop category, opens the shop view, then switches its tab.
        /// The tab change comes after OpenView.
        /// </summary>
        void MoveToShop(int garrisonGoodsType) {
            ShopData.CATEGORY shopCategory = UserGoodsManagementBridge.GetGoodsShopCategory(garrisonGoodsType);
            ContentsViewBase.GetView<ShopView>(MELNERIO.ViewNo.kShopView).OpenView();
            ContentsViewBase.GetView<ShopView>(MELNERIO.ViewNo.kShopView).ChangeTab(shopCategory);
        }

        /// <summary>
        /// Redraws the current slot: master image, lock, buy button or unlock hint, first ability
        /// icon, standing effect, name, hero list and slot toggle. It then starts DeckSetDirection
        /// for the slide-in and the colour fade.
        /// </summary>
        public void RefreshView()
        {
            if (_currentDeckIndex < 0)
            {
                _currentDeckIndex
                        = SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].SelCharDeckIdx;
            }
            int masterDataIndex     = _currentDeckIndex + 1;
            BaseData.MasterTableData masterTableData 
                                    = Singleton<BaseData>.Instance.GetMasterData(masterDataIndex);
            // A null result means the player does not own this slot's master.
            SelfInfo.MasterData masterOwningData 
                                    = SelfInfo.Instance.GetMasterDataByMasterId(masterTableData.MasterId);
            _masterTexture.mainTexture
                                    = Util.GetPathTexture(masterTableData.MasterImage);
            bool hasMaster          = masterOwningData != null;
            _masterLockImage.gameObject.SetActive(!hasMaster);
            // The buy button needs an unowned master and an existing deck in the slot. The unlock
            // hint below covers the other unowned case, when the slot has no deck.
            _masterBuyButton.gameObject.SetActive(hasMaster == false && SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].CharDeckList.Count > _currentDeckIndex);

            if (hasMaster == false && SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].CharDeckList.Count <= _currentDeckIndex)
            {
                _masterUnlockDescription.gameObject.SetActive(true);
                _masterUnlockDescription.text
                                    = masterTableData.StringMasterUnlockDesc;
            }
            else
            {
                _masterUnlockDescription.gameObject.SetActive(false);
            }

            // All skill buttons and standing effects are hidden first, so nothing from the
            // previous slot stays visible.
            for (int i = 0; i < _masterSkillList.Count; i++)
            {
                _masterSkillList[i].gameObject.SetActive(false);
            }
            foreach (KeyValuePair<int, GameObject> item in _masterStandingEffect)
            {
                GameObject obj = (GameObject)item.Value;
                obj.SetActive(false);
            }


            // Only the first ability slot is shown, with MasterAbilityIndex1's icon.
            _masterSkillList[0].gameObject.SetActive(true);
            int index               = masterTableData.MasterAbilityIndex1;
            BaseData.MasterAbilityTableData masterAbility
                                    = Singleton<BaseData>.Instance.GetMasterAbilityData(index);
            _masterSkillList[0].mainTexture
                                    = Util.GetPathTexture(masterAbility.MasterAbilityIcon);
            // The image always starts dark grey. DeckSetDirection fades it to white only when the
            // master is owned.
            _masterTexture.color    = new Color(0.2f, 0.2f, 0.2f, 1f);

            //master standing effect
            if (hasMaster)
            {
                // The effect is created on first display of this master. Its UISortBehavior
                // components are pointed at the master texture, and later displays only reactivate
                // the cached object.
                if (_masterStandingEffect.ContainsKey(masterTableData.MasterId) == false)
                {
                    Debug.LogWarning("MasterStandingEffectName Length : " + MasterStandingEffectName.Count);
                    Debug.LogWarning("masterTableData.MasterId : " + masterTableData.MasterId);
                    GameObject obj
                                = ResourceLoader.CreatePrefab(MasterStandingEffectName[masterTableData.MasterId], _masterTexture.transform);
                    _masterStandingEffect.Add(masterTableData.MasterId, obj);
                    UISortBehavior[]     unitTextureRenderQueue  = obj.GetComponentsInChildren<UISortBehavior>();
                    for (int j = 0; j < unitTextureRenderQueue.Length; j++)
                    {
                        unitTextureRenderQueue[j].widgetInFrontOfMe = _masterTexture;
                    }
                }
                else
                {
                    _masterStandingEffect[masterTableData.MasterId].SetActive(true);
                }
            }

            _masterName.text        = masterTableData.StringMasterName;
            RefreshHeroListInDeck();

            for (int i = 0; i < _deckActiveToggleList.Count; i++)
            {
                bool active         = (_currentDeckIndex == i);
                _deckActiveToggleList[i].SetActive(active);
            }

            _userInfo.UpdateThumbnail();

            // The record panel is kept hidden on every refresh.
            _myRecord.SetActive(false);

            StartCoroutine(DeckSetDirection(hasMaster));
        }

        /// <summary>
        /// Waits one frame, then slides each hero item from x 500 to local x 0 in 0.15 s. The delay
        /// is (Length - i) * 0.03, so with 4 heroes slot 3 starts at 0.03 s and slot 0 at 0.12 s.
        /// </summary>
        private IEnumerator DeckSetDirection(bool hasMaster)
        {
            yield return null;
            if (SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].CharDeckList.Count > _currentDeckIndex)
            {
                SelfInfo.CharDeck currentSelectedDeck
                        = SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].CharDeckList[_currentDeckIndex];

                int i= 0;
                while (i < currentSelectedDeck.CharInvenCSNs.Length)
                {
                    iTween.MoveTo(_heroItemInDeckList[i].gameObject,
                            iTween.Hash("x", 0f, 
                                        "islocal", true, 
                                        "time", 0.15f,
                                        "delay", (currentSelectedDeck.CharInvenCSNs.Length - i)*0.03f,
                                        "easetype",iTween.EaseType.easeOutCirc));
                    i++;
                }
            }

            // An owned master replays the existing TweenColor, or creates one that fades to white
            // over 1 s. Otherwise, any tween is disabled so it cannot undo the dark grey set here.
            TweenColor	tween   = _masterTexture.gameObject.GetComponent<TweenColor>();
            if (hasMaster)
            {
                if (tween != null)
                {
                    tween.ResetToBeginning();
                    tween.PlayForward();
                }
                else
                {
                    tween = TweenColor.Begin(_masterTexture.gameObject, 1f, Color.white);
                }
            }
            else
            {
                if (tween != null)
                {
                    tween.enabled = false;
                }
                _masterTexture.color    = new Color(0.2f, 0.2f, 0.2f, 1f);
            }
        }

        /// <summary>
        /// Input stays blocked from sending the request until OnCharDeckUpdateResponse clears it,
        /// so the slot cannot change again while the request is pending.
        /// </summary>
        private void RequestChangeDeck(int deckIdx)
        {
            HTTPRequest request = new HTTPRequest("chardeckupdate");
            request.EncodeInt("DeckIdx", deckIdx);
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, OnCharDeckUpdateResponse);

            MonoSingleton<EventBlocker>.Instance.SetEventBlocker(true, true);
        }

        /// <summary>
        /// The deck index the server returns becomes the selected deck. DeckUpdated is set on
        /// LobbyUserInfo, and the view redraws after input is unblocked.
        /// </summary>
        private void OnCharDeckUpdateResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.SetCharacterDeckIndex(res.DecodeInt("DeckIdx"));
            LobbyUserInfo.DeckUpdated   = true;
            MonoSingleton<EventBlocker>.Instance.SetEventBlocker(false);

            RefreshView();
        }

        public override void CloseView()
        {
            base.CloseView();
        }

        /// <summary>
        /// Parses the saved dungeon as three '_'-separated tokens: act, workbench and difficulty,
        /// where the last is read by Enum.Parse as a name or number. For "2_5_1" this gives act 2,
        /// workbench 5 and difficulty value 1, then opens the adventure map.
        /// </summary>
        private void OnLastDungeonClick()
        {
            string[] tokens     = DGWPlayerPrefs.FlammableDic["PreviousPlayedDungeon"]
                                    .Split('_');
            int actIdx          = System.Convert.ToInt32(tokens[0]);
            int workbenchIdx    = System.Convert.ToInt32(tokens[1]);
            BaseData.PvEDungeon.EDIFFICULTY      difficulty;
            difficulty          = (BaseData.PvEDungeon.EDIFFICULTY)System.Enum.Parse(typeof(BaseData.PvEDungeon.EDIFFICULTY), tokens[2]);
            
            BaseData.PvEDungeon.Key dungeonKey  = new BaseData.PvEDungeon.Key(actIdx, 
                                                                        workbenchIdx,
                                                                        difficulty);
            SelfInfo.Instance.SelDungeonKey     = dungeonKey;

            SelfInfo.Instance.SelActID          = actIdx;
            //adventure map
            ContentsViewBase.GetView(MELNERIO.ViewNo.kAdventureMapView).OpenView();
        }

        /// <summary>
        /// Closes every open view before opening the main contents view.
        /// </summary>
        private void LobbyButtonClick()
        {
            MonoSingleton<BackButton>.Instance.CloseAllOpenView();
            ContentsViewBase.GetView(MELNERIO.ViewNo.kContentsMainView).OpenView();
        }

        /// <summary>
        /// Escape goes to the lobby, but not while a popup is open, the PopupManager reports one,
        /// or a tutorial is playing.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (PopupBase.isOpenPopup)
                {
                    return;
                }
                if (MonoSingleton<PopupManager>.Instance.PopupOn())
                {
                    return;
                }
                if (MonoSingleton<TutorialProcessInfo>.Instance.isPlayTutorial == true)
                {
                    return;
                }
                LobbyButtonClick();
            }

        }
    }
}
