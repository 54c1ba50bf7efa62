/*
 * Sets up a screen with a button that opens the shop view and two lists of child objects. On
 * initialization it finds its parts by enum id, wires the button's click handler and collects the
 * tab and benefit entries into lists. Opening and closing just pass through to the base view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
    public class VipView : ContentsViewBase
    {
        /// <summary>
        /// Numbering starts at 1, so TabListParent is 2 and BenefitListParent is 3; GetPart looks
        /// parts up by these values.
        /// </summary>
        private enum Parts
        {
            ShopOpenButton = 1,
            TabListParent,
            BenefitListParent,
        }

        UIButton _shopOpenBtn;
        Transform _tabListParent;
        Transform _benefitListParent;
        List<GameObject> _tabItemList = new List<GameObject>();
        List<GameObject> _benefitItemList = new List<GameObject>();

        protected override void OnInitialize()
        {
            this._shopOpenBtn = this.GetPart<UIButton>(Parts.ShopOpenButton);

            EventDelegate.Add(this._shopOpenBtn.onClick, ShopOpenClick);

            this._tabListParent = this.GetPart<Transform>(Parts.TabListParent);

            // Tab entries come from a child named "Grid" under the tab parent, while benefit
            // entries come straight from the benefit parent; a value that is not a GameObject is
            // added as null by the as cast.
            IDictionaryEnumerator emu = UI.GetUIChildList<GameObject>(this._tabListParent.FindChild("Grid").gameObject).GetEnumerator();

            while (emu.MoveNext())
            {
                this._tabItemList.Add(emu.Value as GameObject);
            }

            this._benefitListParent = this.GetPart<Transform>(Parts.BenefitListParent);

            emu = UI.GetUIChildList<GameObject>(this._benefitListParent.gameObject).GetEnumerator();

            while (emu.MoveNext())
            {
                this._benefitItemList.Add(emu.Value as GameObject);
            }
        }

        public override void OpenView()
        {
            base.OpenView();
        }

        public override void CloseView()
        {
            base.CloseView();
        }

        void ShopOpenClick()
        {
            // Opens the shop view on top of this one without closing this view.
            GetView(ViewNo.kShopView).OpenView();
        }
    }
}
