/*
 * Shows an equipment catalogue screen: a scrolling list of every catalogue entry filtered by one
 * equipment part, four part tabs, and a detail panel for the chosen entry. OnInitialize wires
 * every widget once and fills the list with one {part, key} pair per catalogue entry. OpenView
 * then picks a random entry, refreshes the detail panel and reapplies the current tab. Tab clicks
 * go through ChangePhase, which sets the title, filter and check marks. List clicks go through
 * ListItemClickAction, which moves the selection and redraws the details.
 */
namespace MELNERIO
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class EquipBookView : ContentsViewBase
    {
        /// <summary>
        /// Catalogue key whose details are on screen; OpenView replaces the -1 start value before
        /// any detail lookup happens.
        /// </summary>
        private int _currentSelectedEquipBookKey = -1;
        private UIButton _weaponTabBtn;
        private UIButton _armorTabBtn;
        private UIButton _helmetTabBtn;
        private UIButton _accesoryTabBtn;
        private GameObject _weaponTabCheck;
        private GameObject _armorTabCheck;
        private GameObject _helmetTabCheck;
        private GameObject _accesoryTabCheck;
        private UIDynamicDragPanel _equipItemDynamicList;
        private UIGrid _equipItemListGrid;
        private UIButton _charBookBtn;
        private UILabel _title;
        /// <summary>
        /// Children of the ItemData part, indexed with the int values of ItemDataParts.
        /// </summary>
        private Dictionary<int, GameObject> _itemData;

        /// <summary>
        /// Starts at the enum's zero value, so the first opening shows that part's tab. Later
        /// openings keep the last tab chosen.
        /// </summary>
        private Item.EPART _phase;
        /// <summary>
        /// Maps each part to its tab check mark; ChangePhase walks it to show exactly one mark.
        /// </summary>
        Dictionary<Item.EPART, GameObject> _tabCheckMarkList;

        enum Parts
        {
            WeaponTabButton      = 1,
            ArmorTabButton       = 2,
            HelmetTabButton      = 3,
            AccesoryTabButton    = 4,

            WeaponTabCheckMark   = 5,
            ArmorTabCheckMark    = 6,
            HelmetTabCheckMark   = 7,
            AccesoryTabCheckMark = 8,

            EquipItemListTrans   = 9,

            CharBookButton       = 10,
            TitleLabel           = 11,
            ItemData             = 12,
        }

        enum ItemDataParts
        {
            Icon                 = 1,
            GradeIcon            = 2,
            Name                 = 3,
            StarIcon             = 4,
            EquipmentDescription = 5,
            AbilityParent        = 6,
        }

        /// <summary>
        /// Every GetPart lookup and handler hookup happens here once. The check-mark map must be
        /// filled before any ChangePhase call.
        /// </summary>
        protected override void OnInitialize()
        {
            this._weaponTabBtn = base.GetPart<UIButton>(Parts.WeaponTabButton);
            EventDelegate.Add(this._weaponTabBtn.onClick, new EventDelegate.Callback(this.WeaponTabClick));
            this._armorTabBtn = base.GetPart<UIButton>(Parts.ArmorTabButton);
            EventDelegate.Add(this._armorTabBtn.onClick, new EventDelegate.Callback(this.ArmorTabClick));
            this._helmetTabBtn = base.GetPart<UIButton>(Parts.HelmetTabButton);
            EventDelegate.Add(this._helmetTabBtn.onClick, new EventDelegate.Callback(this.HelmetTabClick));
            this._accesoryTabBtn = base.GetPart<UIButton>(Parts.AccesoryTabButton);
            EventDelegate.Add(this._accesoryTabBtn.onClick, new EventDelegate.Callback(this.AccesoryTabClick));

            this._weaponTabCheck = base.GetPart<GameObject>(Parts.WeaponTabCheckMark);
            this._armorTabCheck = base.GetPart<GameObject>(Parts.ArmorTabCheckMark);
            this._helmetTabCheck = base.GetPart<GameObject>(Parts.HelmetTabCheckMark);
            this._accesoryTabCheck = base.GetPart<GameObject>(Parts.AccesoryTabCheckMark);

            this._equipItemDynamicList = base.GetPart<UIDynamicDragPanel>(Parts.EquipItemListTrans);
            this._equipItemListGrid = this._equipItemDynamicList.transform.FindChild("Grid").GetComponent<UIGrid>();
            // The grid holds a fixed set of pre-made rows; each one gets the same click callback
            // here.
            var listItem = null as EquipBookListItem;
            for (int i = 0; i < this._equipItemListGrid.transform.childCount; i++)
            {
                listItem = this._equipItemListGrid.transform.GetChild(i).GetComponent<EquipBookListItem>();
                listItem.SetClickAction(this.ListItemClickAction);
            }

            this._charBookBtn = base.GetPart<UIButton>(Parts.CharBookButton);
            EventDelegate.Add(this._charBookBtn.onClick, new EventDelegate.Callback(this.CharBookOpenClick));
            this._title = base.GetPart<UILabel>(Parts.TitleLabel);

            this._itemData = base.GetPart<GameObject>(Parts.ItemData).GetUIChildList<GameObject>();

            this._tabCheckMarkList = new Dictionary<Item.EPART, GameObject>();
            this._tabCheckMarkList.Add(Item.EPART.WEAPON, this._weaponTabCheck);
            this._tabCheckMarkList.Add(Item.EPART.ARMOR, this._armorTabCheck);
            this._tabCheckMarkList.Add(Item.EPART.HELMET, this._helmetTabCheck);
            this._tabCheckMarkList.Add(Item.EPART.ACCESSORY, this._accesoryTabCheck);

            // Registers the callback that fills a grid row from its stored parameters.
            this._equipItemDynamicList.SetFunc(this.SetEquipBookItemData, null);

            int index = 0;
            // Stores one entry per catalogue item in dictionary order as {part as int, key}.
            // SetEquipBookItemData reads the key back from slot 1.
            foreach (KeyValuePair<int, BaseData.EquipDictionary> pair in Singleton<BaseData>.Instance.GetEquipDictionary())
            {
                this._equipItemDynamicList.SetValue(index++, new object[] { (int)pair.Value.Part, pair.Key });
            }
            this._equipItemDynamicList.Initialize(0f);
            this._equipItemListGrid.Reposition();
        }

        public override void OpenView()
        {
            base.OpenView();
            // Copies the keys into a list so one can be drawn at random. Random.Range with ints
            // excludes the upper bound, so every index from 0 to Count-1 can be drawn.
            IDictionaryEnumerator dicKeyEnum = (IDictionaryEnumerator)Singleton<BaseData>.Instance.GetEquipDictionary().GetEnumerator();
            List<int> keyList = new List<int>();
            while (dicKeyEnum.MoveNext())
            {
                keyList.Add((int)dicKeyEnum.Key);
            }
            this._currentSelectedEquipBookKey = keyList[UnityEngine.Random.Range(0, keyList.Count)];

            // Clears stale highlights left over from the previous visit. Rows bound later light up
            // only when their key matches the newly drawn one.
            this.TurnOffAllEquipBookListSelectIcon();
            this.SetItemDataUI();
            // Reapplies the remembered tab so the title, filter and check marks agree with _phase.
            this.ChangePhase(this._phase);
        }

        public override void CloseView()
        {
            base.CloseView();
        }

        /// <summary>
        /// idx is a grid child index and param is one of the arrays stored in OnInitialize. A row
        /// is marked selected only when its key equals the current selection, so rebound rows never
        /// keep an old highlight.
        /// </summary>
        private void SetEquipBookItemData(int idx, object[] param)
        {
            int equipBookMid = (int)param[1];

            var listItem = this._equipItemListGrid.transform.GetChild(idx).GetComponent<EquipBookListItem>();
            listItem.SetData(equipBookMid);
            if (equipBookMid == this._currentSelectedEquipBookKey)
            {
                listItem.SetSelectIconAction(true);
            }
            else
                listItem.SetSelectIconAction(false);
        }


        private void WeaponTabClick()
        {
            this.ChangePhase(Item.EPART.WEAPON);
        }
        private void ArmorTabClick()
        {
            this.ChangePhase(Item.EPART.ARMOR);
        }
        private void HelmetTabClick()
        {
            this.ChangePhase(Item.EPART.HELMET);
        }
        private void AccesoryTabClick()
        {
            this.ChangePhase(Item.EPART.ACCESSORY);
        }


        /// <summary>
        /// Parts outside the four handled cases leave the title unchanged, but the filter and check
        /// marks are still updated.
        /// </summary>
        void ChangePhase (Item.EPART phase)
        {
            this._phase = phase;

            switch (this._phase)
            {
                case Item.EPART.WEAPON:
                    this._title.text = _Lang.Str(78);
                    break;
                case Item.EPART.ARMOR:
                    this._title.text = _Lang.Str(79);
                    break;
                case Item.EPART.HELMET:
                    this._title.text = _Lang.Str(80);
                    break;
                case Item.EPART.ACCESSORY:
                    this._title.text = _Lang.Str(81);
                    break;
            }

            // Passes the part as an int, the same value stored in slot 0 of every list entry.
            this._equipItemDynamicList.Filtering(0f, "0", (int)this._phase);

            var enumer = this._tabCheckMarkList.GetEnumerator();
            while (enumer.MoveNext())
            {
                // Exactly the mark keyed by the new part becomes active; the other three are
                // hidden.
                enumer.Current.Value.SetActive(enumer.Current.Key == _phase);
            }
        }

        /// <summary>
        /// Opens the character catalogue view, then updates the back-button handling with both view
        /// numbers.
        /// </summary>
        private void CharBookOpenClick()
        {
            ContentsViewBase.GetView<CharacterBookView>(ViewNo.kCharacterBookView).OpenView();
            MonoSingleton<BackButton>.Instance.RemoveView(ViewNo.kCharacterBookView, ViewNo.kEquipBookView);
        }


        void TurnOffAllEquipBookListSelectIcon()
        {
            EquipBookListItem listItem;
            for (int i = 0; i < this._equipItemListGrid.transform.childCount; i++)
            {
                listItem = this._equipItemListGrid.transform.GetChild(i).GetComponent<EquipBookListItem>();
                listItem.SetSelectIconAction(false);
            }
        }

        /// <summary>
        /// Clears every highlight before setting the new one, so only the clicked row stays marked.
        /// It then redraws the details for the new key.
        /// </summary>
        private void ListItemClickAction(EquipBookListItem listItem)
        {
            this.TurnOffAllEquipBookListSelectIcon();
            this._currentSelectedEquipBookKey = listItem.EquipBookKey;
            listItem.SetSelectIconAction(true);
            this.SetItemDataUI();
        }

        /// <summary>
        /// Uses two lookups: the catalogue entry supplies EquipmentID and the description, and the
        /// equipment record supplies the image, grade, name and stats.
        /// </summary>
        private void SetItemDataUI()
        {
            var currentEquipmentDictionary = Singleton<BaseData>.Instance.GetEquipDictionaryItem(this._currentSelectedEquipBookKey);
            var currentEquipment = Singleton<BaseData>.Instance.GetEquipment(currentEquipmentDictionary.EquipmentID);
            this._itemData[(int)ItemDataParts.Icon].GetComponent<UITexture>().mainTexture = Util.GetEquipmentTexture(currentEquipment.ImageName);
            // GradeStar is appended to the prefix, e.g. GradeStar 3 gives the sprite name
            // "light_3".
            this._itemData[(int)ItemDataParts.GradeIcon].GetComponent<UISprite>().spriteName = Util.StringFormat("light_", currentEquipment.GradeStar.ToString());
            this._itemData[(int)ItemDataParts.Name].GetComponent<UILabel>().text = currentEquipment.GetName;
            var grade = this._itemData[(int)ItemDataParts.StarIcon].GetComponent<UISprite>();
            UI.SetGradeStarSpriteTempFunc(grade, grade.transform.localPosition, currentEquipment.Grade, 17, true, false, false, BaseData.Character.EAWAKEN_TYPE.NORMAL);
            this._itemData[(int)ItemDataParts.EquipmentDescription].GetComponent<UILabel>().text = currentEquipmentDictionary.GetDesc;
            this.SetEquipmentStat(currentEquipment, this._itemData[(int)ItemDataParts.AbilityParent].transform);
        }

        /// <summary>
        /// Hides every ability slot, then turns one on per stat in the dictionary's order. This
        /// stops a previous item's extra rows from staying visible.
        /// </summary>
        private void SetEquipmentStat(BaseData.Equipment equipment, Transform abilityTrans)
        {
            var stat = new Stat();
            stat = equipment.GetStat();

            var statDic = stat.ToDic();

            for (int i = 0; i < abilityTrans.childCount; i++)
            {
                NGUITools.SetActive(abilityTrans.GetChild(i).gameObject, false);
            }

            int count = 0;
            int statTypeIndex = 0;
            int statValue = 0;
            string percentStringValue = string.Empty;
            foreach (KeyValuePair<Stat.Type, int> statPair in statDic)
            {
                statTypeIndex = (int)statPair.Key;
                statValue = statPair.Value;
                Transform trans = abilityTrans.GetChild(count);

                trans.gameObject.SetActive(true);
                // Percent stats get a trailing "%", so a value of 12 shows as "+12%"; flat stats
                // show as "+12".
                percentStringValue = (Stat.IsPercentStat(statTypeIndex) ? "%" : string.Empty);

                trans.FindChild("Text").GetComponent<UILabel>().text = Util.StringFormat("[BDB76B]", Stat.EquipStatNames[statTypeIndex], " [FFA500]+", statValue.ToString(), percentStringValue);
                // The icon sprite name is built from the numeric stat type, e.g. type 4 gives
                // "ability_4".
                trans.FindChild("Icon").GetComponent<UISprite>().spriteName = Util.StringFormat("ability_", statTypeIndex.ToString());

                ++count;
                // Stops when the slots run out: with 3 slots and 5 stats, only the first 3 stats
                // are shown.
                if (count >= abilityTrans.childCount)
                {
                    break;
                }
            }

            // Re-lays out the grid after slots were switched on or off.
            abilityTrans.GetComponent<UIGrid>().Reposition();
        }
    }
}
