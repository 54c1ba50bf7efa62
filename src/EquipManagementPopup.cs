/*
 * Wraps the equipment management prefab, which OnInitialize creates once and which is kept between
 * openings. OpenPopupWithSetData opens the popup, then passes an item ISN and a starting phase to
 * the prefab's PopupEquipManagement component. On close, the craft panel's recipe equipment ISN is
 * zeroed when that panel exists. The base popup then closes and the mission popup is refreshed.
 */
using UnityEngine;

namespace MELNERIO
{
    public class EquipManagementPopup : PopupBase
    {
        #region [ 변수 ]

        // 프리팹 루트.
        Transform _prefabRoot;
        PopupEquipManagement _equipManagement;

        #endregion  //! [ 변수 ]

        public EquipManagementPopup() : base() { }

        #region [ 함수 ]

        protected override void OnInitialize()
        {
            _prefabRoot = ResourceLoader.CreatePrefab("RenewalPrefab/EquipManagementPopup", this.transform).transform;
            _equipManagement = _prefabRoot.GetComponent<PopupEquipManagement>();

            EventDelegate.Add(_prefabRoot.FindChild("BtnClose").GetComponent<UIButton>().onClick, this.ClosePopup);
        }

        public override void OpenPopup(bool isIndependent)
        {
            base.OpenPopup(isIndependent);

            // The prefab persists between openings, so it is only re-activated here.
            _prefabRoot.gameObject.SetActive(true);
        }

        public override void ClosePopup()
        {
            // The craft panel may be null, so its recipe equipment ISN is zeroed only when the
            // panel exists.
            if (_equipManagement.panelCraft != null)
            {
                _equipManagement.panelCraft.SetRecipeEquipISNToZero();
            }

            base.ClosePopup();

            SelfInfo.Instance.UpdateMissionPopup();
        }

        /// <summary>
        /// 데이터와 함께 팝업을 연다.
        /// </summary>
        public void OpenPopupWithSetData(ulong ISN, PopupEquipManagement.EPHASE currPhase)
        {
            OpenDefaultPopup();

            // The ISN and phase are passed only after the popup has been opened.
            _equipManagement.Initialize(ISN, currPhase);
        }

        #endregion  //! [ 함수 ]
    }
}
