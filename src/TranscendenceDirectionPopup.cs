/*
 * Shows a transcendence result screen. OnInitialize instantiates the direction prefab under this
 * popup and caches its portrait texture, level label and back button. SetData then fills those
 * widgets from the CharInven entry keyed by csn, so it must run after initialization. Pressing
 * back closes the popup and then refreshes the mission popup.
 */
using UnityEngine;

namespace MELNERIO
{
    public class TranscendenceDirectionPopup : PopupBase
    {
        /// <summary> 방향 프리팹 </summary>
        private Transform _directionPrefab;
        private UITexture _characterTexture;
        private UILabel _characterMaxLevel;
        private UIButton _closeButton;

        /// <summary> 초월 방향 UI 팝업 </summary>
        public TranscendenceDirectionPopup()
            : base()
        {

        }

        protected override void OnInitialize()
        {
            _directionPrefab = ResourceLoader.CreatePrefab("RenewalPrefab/TranscendenceSuccessDirection", transform).transform;
            // Each FindChild path must match the prefab's hierarchy, including its spelling, or
            // the lookup will not find the widget.
            _characterTexture = _directionPrefab.FindChild("CharactarUpGrade/Img/Img_Char/Img_Char_Center/Char_Center/Char").GetComponent<UITexture>();
            _characterMaxLevel = _directionPrefab.FindChild("CharactarUpGrade/Info/Level").GetComponent<UILabel>();
            _closeButton = _directionPrefab.FindChild("CharactarUpGrade/Btn/BtnBack").GetComponent<UIButton>();

            EventDelegate.Add(_closeButton.onClick, new EventDelegate.Callback(CloseButtonClick ));
        }
     
        public override void OpenPopup(bool isIndependent)
        {
            base.OpenPopup(isIndependent);
        }

        private void CloseButtonClick()
        {
            ClosePopup();
            SelfInfo.Instance.UpdateMissionPopup();
        }

        public void SetData(ulong csn)
        {
            SelfInfo.Character charInfo = SelfInfo.Instance.CharInven[csn];
            _characterTexture.mainTexture = Util.GetCharacterTexture(charInfo.tableData.ImageName);
            // The label shows the character's maximum level, not its current level.
            _characterMaxLevel.text = charInfo.MAX_LEVEL.ToString();
        }
    }
}
