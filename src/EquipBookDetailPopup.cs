/*
 * Shows one equipment book entry in a popup. OnInitialize fetches the widgets and remembers the
 * star icon's starting position. SetData then looks up the equipment by the entry's ID and fills
 * in the icon, grade sprite, stars, name and description. SetData relies on OnInitialize having
 * run first.
 */
using UnityEngine;

namespace MELNERIO
{
    public class EquipBookDetailPopup : PopupBase
    {
        /// <summary>
        /// Values start at 1 and are the keys GetPart uses to fetch each widget.
        /// </summary>
        private enum Parts
        {
            EquipIcon = 1,
            GradeIcon,
            StarIcon,
            NameLabel,
            StatDescLabel,
        }

        UITexture _equipIcon;
        UISprite _gradeIcon;
        UISprite _starIcon;
        UILabel _nameLabel;
        UILabel _statDescLabel;

        Vector3 _starOriginPos = Vector3.zero;

        public EquipBookDetailPopup() : base() { }

        protected override void OnInitialize()
        {
            _equipIcon = GetPart<UITexture>(Parts.EquipIcon);
            _gradeIcon = GetPart<UISprite>(Parts.GradeIcon);
            _starIcon = GetPart<UISprite>(Parts.StarIcon);
            _nameLabel = GetPart<UILabel>(Parts.NameLabel);
            _statDescLabel = GetPart<UILabel>(Parts.StatDescLabel);

            // Stored once so each SetData call passes the same original position to the star
            // helper.
            _starOriginPos = _starIcon.transform.localPosition;
        }

        public override void OpenPopup(bool isIndependent)
        {
            base.OpenPopup(isIndependent);
        }

        public override void ClosePopup()
        {
            base.ClosePopup();
        }

        public void SetData(BaseData.EquipDictionary equipBookData)
        {
            // The texture, grade and name come from this equipment record, while the description
            // comes from the book entry itself.
            BaseData.Equipment equipData = Singleton<BaseData>.Instance.GetEquipment(equipBookData.EquipmentID);

            _equipIcon.mainTexture = Util.GetEquipmentTexture(equipData.ImageName);
            // The sprite name is built from the "light_" prefix and the equipment's GradeStar
            // value.
            _gradeIcon.spriteName = Util.StringFormat("light_", equipData.GradeStar.ToString());
            UI.SetGradeStarSpriteTempFunc(_starIcon, _starOriginPos, equipData.Grade, 20, true, true, false, BaseData.Character.EAWAKEN_TYPE.NORMAL);

            _nameLabel.text = equipData.GetName;
            _statDescLabel.text = equipBookData.GetDesc;
        }
    }
}
