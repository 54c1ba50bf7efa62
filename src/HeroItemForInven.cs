/*
 * Renders a hero card in the hero inventory and, through HeroItemWithEquipment, the same card with
 * its equipped items. OnInitialize caches child widgets by the Parts keys. SetData resets the
 * name, sell and selection overlays and fills every widget from the hero's table data and from
 * shared player state in SelfInfo: leader face, reservations, new-hero flags, deck membership and
 * library max-level flags. A null hero deactivates the whole card object. The derived class runs
 * the base setup first, then creates one EquipItem slot per child of its equipment parent and
 * fills them part by part in its SetData.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace MELNERIO
{
    public class HeroItemForInven : SlotBase
    {
        private GameObject _background;
        private UILabel _name;
        private UILabel _level;
        private UISprite _mainFrame;
        private UISprite _class;
        private UISprite _bgRarity;
        private UISprite _frameRarity;
        private UISprite _starRarity;
        private UISprite _elemental;
        private GameObject _deckIconParent;
        private Dictionary<int, UISprite> _deckIconSprites;
        private GameObject _maxLevel;
        private UILabel _reinforceLevel;
        private UISprite _leaderSymbol;
        private GameObject _newHeroIcon;
        private UITexture _thumbnail;
        private GameObject _select;
        private GameObject _disable;
        private UISprite _reserved;
        private UISprite _subClassIcon;
        private GameObject _garrisonPlacement;

        private SelfInfo.Character _heroData;

        private bool _isSellState = false;
        private Vector3 _starOriginPos = Vector3.zero;

        public static HeroItemForInven current
        {
            get { return (HeroItemForInven)SlotBase._current; }
        }

        public SelfInfo.Character heroData
        {
            get { return _heroData; }
        }

        /// <summary>
        /// Members without an explicit value continue from the previous one, so kName is 1 and
        /// kSubClass is 15, while kSelect and kDisable are 20 and 21 and kReserved and
        /// kGarrisonPlacement are 30 and 31.
        /// </summary>
        private enum Parts
        {
             kBackground = 0
            ,kName
            ,kLevel
            ,kFrame
            ,kClass

            ,kBgRarity
            ,kFrameRarity
            ,kElemental
            ,kMaxLevel

            ,kReinforceLevel
            ,kLeaderSymbol
            ,kNewHeroIcon
            ,kThumbnail
            ,kStarRarity
            
            ,kDeckIcon
            ,kSubClass
            
            ,kSelect = 20
            ,kDisable  
            
            ,kReserved = 30
            ,kGarrisonPlacement
        }
        
        public void SetName(string name)
        {
            _name.text = name;
        }

        protected override void OnInitialize()
        {
            var ui = UI.GetUIChildList<GameObject>(gameObject);

            _background = ui[(int)Parts.kBackground];
            _name = ui[(int)Parts.kName].GetComponent<UILabel>();
            _level = ui[(int)Parts.kLevel].GetComponent<UILabel>();
            _mainFrame = ui[(int)Parts.kFrame].GetComponent<UISprite>();
            _class = ui[(int)Parts.kClass].GetComponent<UISprite>();

            _frameRarity = ui[(int)Parts.kFrameRarity].GetComponent<UISprite>();
            _elemental = ui[(int)Parts.kElemental].GetComponent<UISprite>();

            _maxLevel = ui[(int)Parts.kMaxLevel];
            _reinforceLevel = ui[(int)Parts.kReinforceLevel].GetComponent<UILabel>();
            _leaderSymbol = ui[(int)Parts.kLeaderSymbol].GetComponent<UISprite>();

            _newHeroIcon = ui[(int)Parts.kNewHeroIcon];

            _thumbnail = ui[(int)Parts.kThumbnail].GetComponent<UITexture>();

            _starRarity = ui[(int)Parts.kStarRarity].GetComponent<UISprite>();
            _starOriginPos = _starRarity.transform.localPosition;

            _deckIconParent = ui[(int)Parts.kDeckIcon];
            // Deck icons come from a separate child list under their own parent;
            // SettingDeckorderInfo reads them by keys 0 to 2.
            _deckIconSprites = UI.GetUIChildList<UISprite>(_deckIconParent);
            
            _select = ui[(int)Parts.kSelect];
            _disable = ui[(int)Parts.kDisable];
            
            _reserved = ui[(int)Parts.kReserved].GetComponent<UISprite>();            
            
            _subClassIcon = ui[(int)Parts.kSubClass].GetComponent<UISprite>();
            
            _garrisonPlacement = ui[(int)Parts.kGarrisonPlacement];
        }

        protected override void OnSelectSlot(bool isSelect)
        {
            // The same _select object is also driven by SetActiveSellSlot and reset in SetData, so
            // it serves as both the selection and the sell-mode highlight.
            _select.gameObject.SetActive(isSelect);
        }

        public virtual void SetDisable(bool isDisable)
        {
            _disable.SetActive(isDisable);
        }
        
        public void SetTexture(Texture texture)
        {   
            _thumbnail.mainTexture = texture;
        }
        
        /// <summary>
        /// Re-reads shared state for the current hero; with no hero set it hides the card.
        /// </summary>
        public void Refresh()
        {
            SetData(_heroData);
        }               

        /// <summary>
        /// Virtual so HeroItemWithEquipment can add its equipment after the base fill; a null hero
        /// makes the card inactive rather than blank.
        /// </summary>
        public virtual void SetData(SelfInfo.Character heroData)
        {
            _heroData = heroData;

            if(_heroData == null)
            {
                gameObject.SetActive(false);
                return;
            }
            else
            {
                gameObject.SetActive(true);
            }

            // These resets run on every fill, so the name label, sell state and highlight always
            // start hidden; callers that want the name must call SetNameLabelActive(true)
            // afterwards.
            SetNameLabelActive(false);
            SetActiveSellSlot(false);
            _select.gameObject.SetActive(false);
            
            UI.SetGradeStarSpriteTempFunc(_starRarity, _starOriginPos, _heroData.tableData.Grade, 12, false, true, false, _heroData.tableData.AwakenType);
            _thumbnail.mainTexture = Util.GetThumbnailTexture(_heroData.tableData.ImageName);
            _name.text = _heroData.tableData.NameWithNextLine;
            _name.color = Util.GetGradeColor(_heroData.tableData.GradeStar);

            SettingDeckorderInfo();
            
            SettingNewHeroIcon();

            // The leader symbol appears only for the hero whose CSN equals the user's FaceCSN.
            _leaderSymbol.gameObject.SetActive(_heroData.CSN == SelfInfo.Instance.UserInfo.FaceCSN);

            _reserved.gameObject.SetActive(SelfInfo.Instance.IsReservedCSN(_heroData.CSN));

            // A reinforce level of 3 shows as +3; zero or less leaves the label empty.
            _reinforceLevel.text = _heroData.ReinforceLv > 0 ? Util.StringFormat("+{0}", _heroData.ReinforceLv) : string.Empty;
            _level.color = heroData.Transcendence != 0 ? new Color(0.95f, 0.2f, 0.04f) : new Color(0.9f, 0.47f, 0.04f);
            _level.text = Util.StringFormat("{0} {1}", _Lang.Str(125), _heroData.Lv);
            
            _class.spriteName = Util.StringFormat("class_", _heroData.tableData.Class.ToString().ToLower());
            // Nonzero Transcendence switches both the level colour and the card frame.
            _mainFrame.spriteName = ( _heroData.Transcendence != 0 ) ? "card_awaken" : "card_frame";
            _frameRarity.spriteName = Util.StringFormat("card_", _heroData.tableData.GradeStar.ToString().ToLower());
            _elemental.spriteName = _heroData.tableData.Element.ToString().ToLower();
            bool isMaxLevel = false;
            // Heroes absent from CharLib count as not at max level; present entries supply the
            // flag directly.
            if (SelfInfo.Instance.CharLib.ContainsKey(_heroData.ID))
                isMaxLevel = SelfInfo.Instance.CharLib[_heroData.ID];
            else
                isMaxLevel = false;
            _maxLevel.SetActive(isMaxLevel);

            _subClassIcon.spriteName = Util.StringFormat("genii_{0}", heroData.GeniiID);

            SettingGarrisonPlacement();
        }

        public void SetNameLabelActive(bool isActive)
        {
            _name.gameObject.SetActive(isActive);
        }

        public void SetRarityStarActive(bool isActive)
        {
            _starRarity.gameObject.SetActive(isActive);
        }

        public void SetActiveSellSlot(bool isSlot)
        {
            _isSellState = isSlot;

            _select.SetActive(isSlot);
        }

        public void DeactivateDeckorder()
        {
            _deckIconParent.SetActive(false);
        }

        public void SetBackgroundActive(bool isActive)
        {
            _background.SetActive(isActive);
        }  

        /// <summary>
        /// Reads _heroData.CSN, so it needs a non-null hero from SetData before being called.
        /// </summary>
        public void SettingNewHeroIcon()
        {
            if(SelfInfo.Instance.IsNewCharCSN(_heroData.CSN))
                _newHeroIcon.SetActive(true);
            else
                _newHeroIcon.SetActive(false);
        } 

        /// <summary>
        /// Example: with two Normal decks and the hero in deck 1, icons 0 and 1 show deck_off, icon
        /// 2 is hidden, and then icon 1 switches to deck_on.
        /// </summary>
        public void SettingDeckorderInfo()
        {
            if(SelfInfo.Instance.IsUsingChar(_heroData.CSN))
            {
                _deckIconParent.SetActive(true);
                var index = SelfInfo.Instance.UsingCharDeckIndex(_heroData.CSN);

                // Keys 0 to 2 are read without a ContainsKey check, so the deck-icon parent must
                // provide sprites under at least those three keys.
                for(var i = 0; i < 3; ++i)
                {
                    if(i < SelfInfo.Instance.HeroDeckInfoList[SelfInfo.DeckName.Normal].CharDeckList.Count)
                    {
                        _deckIconSprites[i].gameObject.SetActive(true);
                        _deckIconSprites[i].spriteName = "deck_off";
                    }
                    else
                    {
                        _deckIconSprites[i].gameObject.SetActive(false);
                    }                
                }
                
                // The loop stops after as many entries as there are icon sprites, and a deck index
                // with no matching sprite key is skipped.
                for(int i = 0; i < index.Count; ++i)
                {                
                    if(i >= _deckIconSprites.Count)
                        break;
                        
                    var deckIndex = index[i];
                    if(_deckIconSprites.ContainsKey(deckIndex))
                        _deckIconSprites[deckIndex].spriteName = "deck_on";
                }
            }
            else
            {
                _deckIconParent.SetActive(false);
            }
        }

        private void SettingGarrisonPlacement()
        {
            _garrisonPlacement.SetActive(_heroData.IsWorkingHero());
        }        
    }

    /// <summary>
    /// Extends the inventory card with one EquipItem per equipment part; initialization and data
    /// fill both run the base version first.
    /// </summary>
    public class HeroItemWithEquipment : HeroItemForInven
    {
        private GameObject _equipmentParent;
        /// <summary>
        /// Keyed by the creation order of the slots, which SetData reads back as the integer value
        /// of each Item.EPART.
        /// </summary>
        private Dictionary<int, EquipItem> _equipmentItemList = new Dictionary<int, EquipItem>();

        private enum ChildParts
        {
            /// <summary>
            /// Lies outside the base Parts range and is read from the inherited _parts collection
            /// rather than from a fresh child list.
            /// </summary>
            kEquipmentParent = 41
        }

        public HeroItemWithEquipment() { }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            _equipmentParent = _parts[(int)ChildParts.kEquipmentParent];

            var ui = UI.GetUIChildList<GameObject>(_equipmentParent);
            for(int i = 0; i < ui.Count; ++i)
            {
                // One prefab instance is created for each child of the equipment parent, given
                // that child's transform, so the parent's child count sets how many slots exist.
                GameObject item = ResourceLoader.CreatePrefab("RenewalPrefab/EquipItem", ui[i].transform);
                EquipItem equip = item.GetComponent<EquipItem>();

                _equipmentItemList.Add(i, equip);
            }          
        }

        protected override void OnSelectSlot(bool isSelect)
        {
            base.OnSelectSlot(isSelect);
        }

        public override void SetDisable(bool isDisable)
        {
            base.SetDisable(isDisable);
        }

        public override void SetData(SelfInfo.Character heroData)
        {
            base.SetData(heroData);

            // Parts are visited from WEAPON while their integer value is below 4, each using the
            // slot stored under that value, so the equipment parent needs a child for every such
            // value.
            for(Item.EPART part = Item.EPART.WEAPON; (int)part < 4; ++part)
            {
                // A null hero still clears every equipment slot, even though the base call has
                // already hidden the card.
                if(heroData == null)
                {
                    _equipmentItemList[(int)part].SetData(null, part);
                }
                else
                {
                    ulong equipItemISN = heroData.GetEquipISN(part);

                    Debug.LogWarning(" isnisnisnisnisn : " + equipItemISN);

                    // An ISN of 0 is treated as nothing equipped in that part, and the slot is
                    // cleared.
                    if (equipItemISN > 0)
                    {
                        var isn = equipItemISN;

                        // The hero's own EquipInven is used when present; otherwise the lookup
                        // falls back to the player's ItemInven.
                        Item.Equipment item = (heroData.EquipInven ?? SelfInfo.Instance.ItemInven).GetEquipment(isn);
                        _equipmentItemList[(int)part].SetData(item, part);
                    }
                    else
                    {
                        _equipmentItemList[(int)part].SetData(null, part);
                    }
                }
            }
        }
    }    
}
