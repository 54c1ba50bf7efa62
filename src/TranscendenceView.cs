/*
 * Runs the screen where the player picks one hero to transcend and then picks copies of that hero
 * as materials. One shared hero inventory view serves both steps. OfferHeroes fills it with every
 * owned hero and sends clicks to ChooseTargetHero. When the chosen hero qualifies, SetTargetHero
 * refills it with eligible copies and sends clicks to SelectHeroItemFromInventory. The table row
 * for the hero's grade and current transcendence level, kept in _heroTranscendenceTableData, sets
 * the material count, the cost and whether transcendence is possible. Once the chosen copies match
 * that count, the decide button sends the request, and the response removes the spent heroes,
 * charges the cost and reloads the target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
    public class TranscendenceView : ContentsViewBase
    {
        /// <summary>
        /// Number of material slots built in OnInitialize. The number the player must actually fill
        /// comes from RecipeHeroQty in the table row, not from this constant.
        /// </summary>
        private const int STUFF_HERO_ITEM_COUNT = 4;

        private GameObject _targetHeroSlotParent;
        private UIGrid _stuffHeroItemBackgroundGrid;
        private UIGrid _stuffHeroesGrid;
        private UISprite _costTypeIcon;
        private UILabel _costValue;
        private UIButton _decideButton;
        private GameObject _decideButtonLock;
        private Transform _heroInventoryParent;
        private UILabel _transcendenceLevelInfo;
        private UILabel _infoLabel;

        /// <summary>
        /// Filled from the background grid's children, so its length follows the layout rather than
        /// STUFF_HERO_ITEM_COUNT. SetTargetHero tints these backgrounds according to RecipeHeroQty.
        /// </summary>
        private List<UISprite> _stuffHeroItemBackgrounds = new List<UISprite>();
        private List<HeroItemForInven> _stuffHeroItems = new List<HeroItemForInven>();
        private HeroInventoryView _heroInventoryView;
        /// <summary>
        /// CSNs of the chosen materials, in click order. Slot i of _stuffHeroItems shows entry i,
        /// and this list is sent as the request's Recipe.
        /// </summary>
        private List<ulong> _stuffHeroCsnList = new List<ulong>();
        private HeroItemForInven _targetHeroItem;
        private BaseData.HeroTranscendenceTableData _heroTranscendenceTableData;
        /// <summary>
        /// Stays 0 until a hero is chosen. OpenView and OfferHeroesUnlessTargetCanTranscend check
        /// it against the owned CSN list, so a hero that has left the inventory counts as no
        /// choice.
        /// </summary>
        private ulong _targetHeroCsn;
        /// <summary>
        /// Reason text set by TargetHeroPossibleTranscendence or GetAbleToTranscendenceHeroList. It
        /// reaches _infoLabel only through SetInfoLabel.
        /// </summary>
        private string _infoText = string.Empty;

        /// <summary>
        /// Values are indices into the parts array (see the cast at the kStuffHeroSlots lookup), so
        /// they must match the order in which parts are assigned to this view.
        /// </summary>
        enum Parts
        {
            kTargetHeroSlotParent = 1,
            kStuffHeroSlots = 2,
            kCostType = 10,
            kCostValue,
            kDecideButton,
            kDecideButtonLock,
            kHeroInventoryParent = 20,
            kTranscendenceLevelInfo = 30,
            kInfoLabel,

        }

        /// <summary>
        /// Indices into the UIGrid children found under the stuff slots part, so the background
        /// grid must come before the slot grid.
        /// </summary>
        enum StuffHeroSlotsPart
        {
            kBackgroundGrid = 0,
            kHeroSlotGrid = 1,
        }

        protected override void OnInitialize()
        {
            _targetHeroSlotParent = GetPart<GameObject>(Parts.kTargetHeroSlotParent);
            var tempList = UI.GetUIChildList<UIGrid>(parts[(int)Parts.kStuffHeroSlots].gameObject);
            _stuffHeroItemBackgroundGrid = tempList[(int)StuffHeroSlotsPart.kBackgroundGrid];
            _stuffHeroesGrid = tempList[(int)StuffHeroSlotsPart.kHeroSlotGrid];
            _costTypeIcon = GetPart<UISprite>(Parts.kCostType);
            _costValue = GetPart<UILabel>(Parts.kCostValue);
            _decideButton = GetPart<UIButton>(Parts.kDecideButton);
            EventDelegate.Add(_decideButton.onClick, ClickDecideButton);
            _decideButtonLock = GetPart<GameObject>(Parts.kDecideButtonLock);
            _heroInventoryParent = GetPart<Transform>(Parts.kHeroInventoryParent);
            _transcendenceLevelInfo = GetPart<UILabel>(Parts.kTranscendenceLevelInfo);
            _infoLabel = GetPart<UILabel>(Parts.kInfoLabel);
            _heroInventoryView = AttachUIBase.GetView<HeroInventoryView>(AttachUINo.HeroInventory);
            _heroInventoryView.Initialize();

            UISprite itemBackground = null;
            // One background per child of the grid, each read as a UISprite.
            for (int i = 0; i < _stuffHeroItemBackgroundGrid.transform.childCount; i++)
            {
                itemBackground = _stuffHeroItemBackgroundGrid.transform.GetChild(i).GetComponent<UISprite>();
                _stuffHeroItemBackgrounds.Add(itemBackground);
            }

            GameObject itemObject = null;
            // The target slot gets its own item instance under the target parent, separate from
            // the material slots.
            itemObject = ResourceLoader.CreatePrefab("RenewalPrefab/HeroItemForInven", _targetHeroSlotParent.transform);
            _targetHeroItem = itemObject.GetComponent<HeroItemForInven>();
            // The chosen hero, clicked, offers every hero again, so that another can be chosen.
            EventDelegate.Add(itemObject.GetComponent<UIButton>().onClick, OfferHeroes);
            for (int i = 0; i < STUFF_HERO_ITEM_COUNT; i++)
            {
                itemObject = ResourceLoader.CreatePrefab("RenewalPrefab/HeroItemForInven", _stuffHeroesGrid.transform);
                _stuffHeroItems.Add(itemObject.GetComponent<HeroItemForInven>());                
            }
            // Lays out the newly created material slot objects inside the grid.
            _stuffHeroesGrid.Reposition();
        }

        public override void OpenView()
        {
            base.OpenView();
            // Material slots and the inventory selection are cleared before the target is shown
            // again, so a reopened view always starts with no materials.
            ResetStuffList();
            _heroInventoryView.SelectedHeroesClear();
            // The stored hero item is re-applied only if that hero is still owned, which refreshes
            // cost, labels and inventory from its current data.
            if (SelfInfo.Instance.CharCSNList.Contains(_targetHeroCsn))
            {
                SetTargetHero(_targetHeroItem.heroData);
            }
            OfferHeroesUnlessTargetCanTranscend();
        }

        /// <summary>
        /// The hero inventory offers every hero to choose the one to transcend.
        /// </summary>
        private void OfferHeroes()
        {
            _heroInventoryView.Attach(_heroInventoryParent);
            _heroInventoryView.SelectedHeroesClear();
            // From here on, clicks choose a target rather than a material. ChooseTargetHero reads
            // the clicked item from HeroItemForInven.current.
            _heroInventoryView.SetSelectEventDelegate(new EventDelegate(ChooseTargetHero));
            _heroInventoryView.SetItemList(SelfInfo.Instance.CharCSNList.ConvertAll(SelfInfo.Instance.GetCharFromCharInven));
            // In this mode the count shows owned heroes against the inventory capacity.
            _heroInventoryView.SetHeroCountText(false, SelfInfo.Instance.CharInven.Count, SelfInfo.Instance.UserInfo.HeroInventoryCount);
        }

        /// <summary>
        /// Every hero stays offered while none is chosen or the chosen one cannot transcend now; one
        /// that can has its copies offered as materials instead.
        /// </summary>
        private void OfferHeroesUnlessTargetCanTranscend()
        {
            // The conditions are checked left to right. Ownership and the null row come first
            // because TargetHeroPossibleTranscendence reads both the row and the target item's
            // data. That call also resets _infoText, but SetTargetHero has already copied the text
            // to the label by then.
            if (!SelfInfo.Instance.CharCSNList.Contains(_targetHeroCsn) || _heroTranscendenceTableData == null || !TargetHeroPossibleTranscendence())
            {
                OfferHeroes();
            }
        }

        private void ChooseTargetHero()
        {
            // Materials picked for the previous target are dropped before switching to the new
            // one.
            ResetStuffList();
            SetTargetHero(HeroItemForInven.current.heroData);
            OfferHeroesUnlessTargetCanTranscend();
        }

        public override void CloseView()
        {
            base.CloseView();
        }

        public void ResetStuffList()
        {
            for (int i = 0; i < _stuffHeroItems.Count; i++)
            {
                _stuffHeroItems[i].SetData(null);
            }
            _stuffHeroCsnList.Clear();
        }

        public void SetTargetHero(SelfInfo.Character heroData)
        {
            _targetHeroCsn = heroData.CSN;
            _targetHeroItem.SetData(heroData);
            _targetHeroItem.SetNameLabelActive(true);
            _targetHeroItem.DeactivateDeckorder();

            _transcendenceLevelInfo.text = string.Empty;
            // Decide stays off until SelectHeroItemFromInventory reaches the exact required count.
            SetDecideEnable(false);

            // The row is looked up by grade and current transcendence level. If it is missing, the
            // error is logged and cost, info label and backgrounds are left as they were.
            _heroTranscendenceTableData = Singleton<BaseData>.Instance.GetHeroTranscendenceTableData((int)heroData.tableData.Grade, heroData.Transcendence);
            if (_heroTranscendenceTableData == null)
            {
                Debug.LogError("TranscendenceView - SetTargetHero : No Hero Transcendence Table Data, Grade: " + heroData.tableData.Grade + " TranscendenceLevel: " + heroData.Transcendence);
                return;
            }

            // Only a qualifying hero gets its copies listed. Otherwise the inventory is detached
            // and only the info message is shown.
            if (TargetHeroPossibleTranscendence() == true)
            {
                _heroInventoryView.Attach(_heroInventoryParent);
                _heroInventoryView.SelectedHeroesClear();
                _heroInventoryView.SetSelectEventDelegate(new EventDelegate(SelectHeroItemFromInventory));
                var targetHeroList = GetAbleToTranscendenceHeroList();
                _heroInventoryView.SetItemList(targetHeroList);
                // Here the count shows eligible copies against all owned heroes.
                // SelectHeroItemFromInventory later replaces it with chosen against required.
                _heroInventoryView.SetHeroCountText(false, targetHeroList.Count, SelfInfo.Instance.CharInven.Count);
            }
            else
            {
                _heroInventoryView.Detach();
            }
            // Runs after the list is built, so the empty-list message from
            // GetAbleToTranscendenceHeroList is the one shown.
            SetInfoLabel();

            if (_heroTranscendenceTableData.TranscendencePossible != 0)
            {
                // Shows the ExpansionLevel of this row and of the next row, each plus 30, through
                // string 7001. Nothing is shown when there is no row for the next level.
                var nextTranscendenceLevelTableData = Singleton<BaseData>.Instance.GetHeroTranscendenceTableData((int)heroData.tableData.Grade, heroData.Transcendence + 1);
                if (nextTranscendenceLevelTableData != null)
                {
                    _transcendenceLevelInfo.text = string.Format(_Lang.Str(7001), _heroTranscendenceTableData.ExpansionLevel + 30, nextTranscendenceLevelTableData.ExpansionLevel + 30);
                }
            }

            int costType = _heroTranscendenceTableData.CostType;
            int costValue = _heroTranscendenceTableData.CostValue;
            // If the cost type has no sprite name, the cost shows "-" and the method returns
            // before the backgrounds are tinted.
            if (UserGoodsManagementBridge.GoodsSpriteName.ContainsKey(costType) == false)
            {
                Debug.LogError("TranscendenceView - SelectHeroItemFromInventory : Cannot Find Cost Type Sprite Name, CostType: " + costType);
                _costValue.text = "-";
                return;
            }
            _costTypeIcon.spriteName = UserGoodsManagementBridge.GoodsSpriteName[costType];
            _costValue.text = Util.GetPriceStringFromValue(costValue);

            Color color = Color.white;
            // The first RecipeHeroQty backgrounds are white and the rest are dark. Example: with
            // RecipeHeroQty 2 and four backgrounds, 0 and 1 are white and 2 and 3 are dark.
            for (int i = 0; i < _stuffHeroItemBackgrounds.Count; i++)
            {
                if (i < _heroTranscendenceTableData.RecipeHeroQty)
                {
                    color = Color.white;
                }
                else
                {
                    color = new Color(0.1f, 0.1f, 0.1f);
                }
                _stuffHeroItemBackgrounds[i].color = color;
            }
        }

        /// <summary>
        /// Returns false and leaves a reason in _infoText if the row forbids transcendence or the
        /// hero is below MAX_LEVEL. The first failing check decides the text. Example: a row with
        /// TranscendencePossible 0 gives string 7006 even for a max-level hero.
        /// </summary>
        private bool TargetHeroPossibleTranscendence()
        {
            _infoText = string.Empty;
            if (_heroTranscendenceTableData.TranscendencePossible == 0)
            {
                _infoText = _Lang.Str(7006);
            }
            else if (_targetHeroItem.heroData.Lv < _targetHeroItem.heroData.MAX_LEVEL)
            {
                _infoText = _Lang.Str(7007);
            }

            if (string.IsNullOrEmpty(_infoText) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keeps only heroes with the target's ID, in the order of the owned CSN list. It skips the
        /// target itself, the face hero, and any hero that is in use, reserved or working.
        /// </summary>
        private List<SelfInfo.Character> GetAbleToTranscendenceHeroList()
        {
            var heroList = new List<SelfInfo.Character>();
            for (int i = 0; i < SelfInfo.Instance.CharCSNList.Count; i++)
            {
                var csn = SelfInfo.Instance.CharCSNList[i];
                if (csn == _targetHeroCsn)
                {
                    continue;
                }
                if (csn == SelfInfo.Instance.UserInfo.FaceCSN)
                {
                    continue;
                }
                if (SelfInfo.Instance.IsUsingChar(csn))
                {
                    continue;
                }
                if (SelfInfo.Instance.IsReservedCSN(csn))
                {
                    continue;
                }
                SelfInfo.Character hero = SelfInfo.Instance.GetCharFromCharInven(csn);
                if (hero.IsWorkingHero())
                {
                    continue;
                }
                if (hero.ID != _targetHeroItem.heroData.ID)
                {
                    continue;
                }
                heroList.Add(SelfInfo.Instance.GetCharFromCharInven(csn));
            }
            // An empty result sets string 7005 as the reason. SetTargetHero then shows it through
            // SetInfoLabel.
            if (heroList.Count <= 0)
            {
                _infoText = _Lang.Str(7005);
            }
            return heroList;
        }

        private void SetInfoLabel()
        {
            _infoLabel.text = _infoText;
        }

        /// <summary>
        /// The lock object is shown exactly when the button is disabled.
        /// </summary>
        private void SetDecideEnable(bool isEnable)
        {
            _decideButton.isEnabled = isEnable;
            _decideButtonLock.SetActive(!isEnable);
        }

        private void SelectHeroItemFromInventory()
        {
            HeroItemForInven heroItem = HeroItemForInven.current;

            if (_heroTranscendenceTableData.TranscendencePossible == 0)
            {
                return;
            }

            int stuffHeroPossibleCount = _heroTranscendenceTableData.RecipeHeroQty;
            // A new hero is refused only when the list is already full. A hero that is already
            // chosen passes this check so it can be toggled off.
            if (_stuffHeroCsnList.Count >= stuffHeroPossibleCount
                && _stuffHeroCsnList.Contains(heroItem.heroData.CSN) == false)
            {
                MessagePopup.OK(_Lang.Str(7003), "확인", null, "OnOKClicked");
                return;
            }

            // Clicking toggles the hero: an unchosen one is added and highlighted, a chosen one is
            // removed and unhighlighted.
            if (_stuffHeroCsnList.Contains(heroItem.heroData.CSN) == false)
            {
                _stuffHeroCsnList.Add(heroItem.heroData.CSN);
                _heroInventoryView.SetSelect(heroItem, true);
            }
            else
            {
                _stuffHeroCsnList.Remove(heroItem.heroData.CSN);
                _heroInventoryView.SetSelect(heroItem, false);
            }

            SelfInfo.Character temp = null;
            // Slots are refilled from the list, so removing a hero shifts later ones left.
            // Example: with A and B chosen, clicking A again leaves B in slot 0 and slot 1 empty.
            for (int i = 0; i < _stuffHeroItems.Count; i++)
            {
                if (i >= _stuffHeroCsnList.Count)
                {
                    temp = null;
                }
                else
                {
                    temp = SelfInfo.Instance.CharInven[_stuffHeroCsnList[i]];
                }
                _stuffHeroItems[i].SetData(temp);
            }

            _heroInventoryView.SetHeroCountText(false, _stuffHeroCsnList.Count, stuffHeroPossibleCount);

            // Decide is enabled only when the count equals RecipeHeroQty exactly, not merely when
            // it is at or above it.
            SetDecideEnable(_stuffHeroCsnList.Count == stuffHeroPossibleCount);
        }

        private void ClickDecideButton()
        {
            // The row and the exact material count are checked again here rather than relying on
            // the button's state.
            if (_heroTranscendenceTableData.TranscendencePossible == 0)
            {
                return;
            }
            if (_stuffHeroCsnList.Count != _heroTranscendenceTableData.RecipeHeroQty)
            {
                return;
            }

            // Check Costs
            if (MonoSingleton<UserGoodsManagementBridge>.Instance.HasEnoughGoods(_heroTranscendenceTableData.CostType, _heroTranscendenceTableData.CostValue) == false)
            {
                int costType = _heroTranscendenceTableData.CostType;
                if (UserGoodsManagementBridge.GoodsSpriteName.ContainsKey(costType) == false)
                {
                    Debug.LogError("TranscendenceView - ClickDecideButton : Cannot Find Cost Type Sprite Name, CostType: " + costType);
                    _costValue.text = "-";
                    return;
                }

                string costIconName = UserGoodsManagementBridge.GoodsSpriteName[costType];
                // Offers a move to the shop instead of sending the request. The popup is given
                // this object, the name MoveToShop and costType, so the shop can open on the tab
                // for the missing goods.
                MessagePopup.IconAndAmountYesNoSpritePopup(
                    _Lang.Str(4092),
                    costIconName,
                    _heroTranscendenceTableData.CostValue,
                    _Lang.Str(55),
                    _Lang.Str(54),
                    gameObject,
                    "MoveToShop",
                    costType,
                    null,
                    "OnCancelClick");                
                return;
            }

            // Sends the target CSN and the chosen material CSNs. The response is handled by
            // CharacterTransendenceResponse.
            HTTPRequest req = new HTTPRequest("charTranscendence");
            req.EncodeUInt64("Target", _targetHeroCsn);
            req.EncodeList("Recipe", _stuffHeroCsnList);
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, CharacterTransendenceResponse);
        }

        private void CharacterTransendenceResponse(HTTPResponse res, params object[] param)
        {
            int costType = res.DecodeInt("CostType");
            // The cost is made absolute and then negated, so goods always go down whatever sign
            // the response carries. Example: a CostValue of -500 or 500 both deduct 500.
            int costValue = Mathf.Abs(res.DecodeInt("CostValue"));
            MonoSingleton<UserGoodsManagementBridge>.Instance.CalculateGoods(costType, -costValue);
            MonoSingleton<FixedUI>.Instance.UpdateUIData();

            // The heroes removed are the ones the response lists as Recipe, not the local
            // selection.
            var responseStuffHeroCsnList = res.DecodeArr("Recipe");
            ulong removeCsn = 0;
            for (int i = 0; i < responseStuffHeroCsnList.Length; i++)
            {
                removeCsn = responseStuffHeroCsnList[i].DecodeUInt64();
                SelfInfo.Instance.RemoveCharacter(removeCsn);
            }
            ResetStuffList();


            ulong csn = res.DecodeUInt64("Target");
            // If the target is no longer owned, a message is shown and the back button is run
            // instead of refreshing the view.
            if (SelfInfo.Instance.CharCSNList.Contains(csn) == false)
            {
                MessagePopup.OK(_Lang.Str(1276), "확인", null, "OnOKClicked");
                MonoSingleton<BackButton>.Instance.RunBackButton();
                return;
            }

            var character = SelfInfo.Instance.GetCharFromCharInven(csn);
            // Only the transcendence level is updated here. SetTargetHero then looks up the row
            // for the new level, so cost, material count and the copy list follow it.
            character.Transcendence = res.DecodeInt("Transcendence");
            SetTargetHero(character);

            // Popup Successful Transcendence
            var popup = PopupBase.GetPopup<TranscendenceDirectionPopup>(MELNERIO.PopupUINo.kTranscendenceDirectionPopup);
            popup.OpenDefaultPopup();
            popup.SetData(csn);
        }

        private void MoveToShop(int costType)
        {
            // The shop view is opened first and then switched to the tab that sells this cost
            // type.
            ShopData.CATEGORY category = UserGoodsManagementBridge.GetGoodsShopCategory(costType);
            ContentsViewBase.GetView<ShopView>(MELNERIO.ViewNo.kShopView).OpenView();
            ContentsViewBase.GetView<ShopView>(MELNERIO.ViewNo.kShopView).ChangeTab(category);
        }
    }
}
