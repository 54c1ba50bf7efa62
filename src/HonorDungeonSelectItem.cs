/*
 * A clickable entry for choosing a dungeon. Initialize caches the children, wires the button's
 * click to the supplied callback, stores the dungeon key and writes a localized stage label from
 * its DungeonID. SetDisable must follow Initialize; it turns the button off and greys the label.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
    public class HonorDungeonSelectItem: MonoBehaviour
    {
        private Dictionary<int, GameObject> _honorDungeonSelectItemParts;
        private enum Parts
        {
            kStageLabel = 1
        }

        private UIButton _button;
        private BaseData.PvEDungeon.Key _selectDungeonKey;
        public BaseData.PvEDungeon.Key SelectDungeonKey { get { return _selectDungeonKey; } }
        private System.Action<Transform, BaseData.PvEDungeon.Key> _clickAction;

        /// <summary>
        /// buttonAction must not be null, since ButtonClick invokes it directly with this item's
        /// transform and key.
        /// </summary>
        public void Initialize(BaseData.PvEDungeon.Key dungeonKey, System.Action<Transform, BaseData.PvEDungeon.Key> buttonAction)
        {
            _honorDungeonSelectItemParts = UI.GetUIChildList<GameObject>(this.gameObject);

            _button = gameObject.transform.GetComponent<UIButton>();
            EventDelegate.Add(_button.onClick, ButtonClick);

            _selectDungeonKey = dungeonKey;
            _clickAction = buttonAction;
            _honorDungeonSelectItemParts[(int)Parts.kStageLabel].GetComponent<UILabel>().text = string.Format(_Lang.Str(21607), _selectDungeonKey.DungeonID.ToString());
        }

        public void SetDisable()
        {
            _button.isEnabled = false;
            _honorDungeonSelectItemParts[(int)Parts.kStageLabel].GetComponent<UILabel>().color = new Color(0.3529412f, 0.3529412f, 0.3529412f);
        }

        void ButtonClick()
        {
            _clickAction.Invoke(transform, _selectDungeonKey);
        }
    }
}
