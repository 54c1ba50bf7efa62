/*
 * Builds its content from a prefab when it opens and destroys it when it closes. OpenPopup creates
 * the prefab under this transform only while _prefabRoot is null, then wires the prefab's close
 * button to ClosePopup. ClosePopup destroys the instance.
 */
using UnityEngine;

namespace MELNERIO
{
    public class EnemyInfoPopup : PopupBase
    {
        #region [ 변수 ]
        
        // 프리팹 루트.
        Transform _prefabRoot;

        #endregion  //! [ 변수 ]

        public EnemyInfoPopup() : base() { }

        #region [ 함수 ]
        protected override void OnInitialize()
        {
        
        }

        public override void OpenPopup(bool isIndependent)
        {
            base.OpenPopup(isIndependent);

            // This check stops a second copy from being created when an instance already exists.
            if (_prefabRoot != null)
                return;

            _prefabRoot = ResourceLoader.CreatePrefab("RenewalPrefab/EnemyInfoPopup", transform).transform;
            EventDelegate.Add(_prefabRoot.FindChild("BtnClose").GetComponent<UIButton>().onClick, this.ClosePopup);
        }

        public override void ClosePopup()
        {
            base.ClosePopup();

            // Nothing to destroy if the popup closes before it was ever opened.
            if (_prefabRoot == null)
                return;

            Destroy(_prefabRoot.gameObject);
        }

        #endregion  //! [ 함수 ]
    }
}
