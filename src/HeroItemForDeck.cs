/*
 * Shows one hero in a deck lineup as a portrait, class icon, level, grade stars and an optional
 * sub-class mark. OnInitialize caches the child widgets by Parts key. SetData initializes on first
 * use, then either hides every registered part for an empty position or fills the widgets from the
 * hero's table data. The position stays readable through order.
 */
using System;

using UnityEngine;

namespace MELNERIO
{
    public class HeroItemForDeck : SlotBase
    {    
        private UITexture _illustTexture;
        private UISprite _class;
        private UILabel _levelLabel;
        private UISprite _rarityStar;
        private GameObject _subClassObj;
        private UISprite _subClassMark;
        private int _order;
        private SelfInfo.Character _heroData;
        private ulong _selectedHeroCSN;
        /// <summary>
        /// Captured from the prefab in OnInitialize and passed to the star helper on every SetData,
        /// so each call starts from the same authored position.
        /// </summary>
        private Vector3 _starOriginPos = Vector3.zero;
        
        public static HeroItemForDeck current
        {
            get { return (HeroItemForDeck)SlotBase._current; }
        }
        
        public int order                
        {
            get { return _order; }
        }
        
        public SelfInfo.Character heroData
        {
            get { return _heroData; }
        }
        
        /// <summary>
        /// Integer keys into the child list from UI.GetUIChildList, starting at 1; they must match
        /// the keys the prefab's children produce for the lookups in OnInitialize to succeed.
        /// </summary>
        private enum Parts
        {
            kIllust = 1,

            kClass = 2,

            kLevelLabel = 3,

            kRarity = 4,

            kSubClass = 5
        }    
        
        protected override void OnInitialize()
        {
            var ui = UI.GetUIChildList<GameObject>(gameObject);
            
            _illustTexture = ui[(int)Parts.kIllust].GetComponent<UITexture>();
            _class = ui[(int)Parts.kClass].GetComponent<UISprite>();
            _levelLabel = ui[(int)Parts.kLevelLabel].GetComponent<UILabel>();
            _rarityStar = ui[(int)Parts.kRarity].GetComponent<UISprite>();
            _subClassObj = ui[(int)Parts.kSubClass];
            _subClassMark = ui[(int)Parts.kSubClass].GetComponent<UISprite>();
            
            _starOriginPos = _rarityStar.transform.localPosition;
        }
        
        protected override void OnSelectSlot(bool isSelect)
        {
        }        
        
        public void SetActiveSlot(bool isActive)
        {
            // _parts is walked as a dictionary and each value is treated as a GameObject; only the
            // parts are toggled, while the slot's own object stays active.
            var iterator = (System.Collections.IDictionaryEnumerator)_parts.GetEnumerator();
            while(iterator.MoveNext() == true)
            {
                GameObject obj = iterator.Value as GameObject;
                obj.SetActive(isActive);
            }
        }
        
        public void SetActiveSubClass(SelfInfo.Character heroData, bool isActive)
        {
            // A null hero hides the mark even when isActive is true; otherwise the sprite name is
            // built from GeniiID, so GeniiID 4 selects genii_4.
            if (heroData == null || !isActive)
                _subClassObj.SetActive(false);
            else
            {
                _subClassObj.SetActive(isActive);
                _subClassMark.spriteName = Util.StringFormat("genii_{0}", heroData.GeniiID);
            }
        }
        
        public void SetData(SelfInfo.Character heroData, int order, bool isManagingView)
        {
            if (!_isInitialize)
                Initialize();
                
            _order = order;
            _heroData = heroData;
                        
            // order and heroData are stored before this check, so an empty slot still reports its
            // position and a null hero.
            if (_heroData == null)
            {
                SetActiveSlot(false);
                return;
            }
            
            SetActiveSlot(true);              

            _illustTexture.mainTexture = Util.GetCharacterTexture(_heroData.tableData.ImageName);
            // The class enum name is lowercased, so a value named Mage would give the sprite
            // class_mage.
            _class.spriteName = "class_" + _heroData.tableData.Class.ToString().ToLower();
            // Any nonzero Transcendence picks the first level colour; HeroItemForInven uses the
            // same pair of colours.
            _levelLabel.color = heroData.Transcendence != 0 ? new Color(0.95f, 0.2f, 0.04f) : new Color(0.9f, 0.47f, 0.04f);
            _levelLabel.text = _heroData.Lv.ToString();
                        
            UI.SetGradeStarSpriteTempFunc(_rarityStar, _starOriginPos, _heroData.tableData.Grade, 12, false, true, false, _heroData.tableData.AwakenType);
        }
    }
}
