/*
 * Wraps a battle result panel in a popup: OnInitialize creates the panel under this popup, SetData
 * passes it the pre-battle values and the rewards, and the panel's OK button closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO {
    public class BattleResultPopup : PopupBase {
        private Transform _prefabRoot;
        private DGWPanelBattleResult _battleResult;

        protected override void OnInitialize() {
            _prefabRoot = ResourceLoader.CreatePrefab("InGamePrefab/Global/DGWPanelBattleResult", transform).transform;
            _battleResult = _prefabRoot.GetComponent<DGWPanelBattleResult>();
        }

        public override void OpenPopup(bool isIndependent) {
            base.OpenPopup(isIndependent);
        }

        /// <summary>
        /// Needs OnInitialize to have run first, because _battleResult is set only there.
        /// </summary>
        public void SetData(int prevUserLv, long prevUserEXP, long prevGold,
            Dictionary<ulong, SelfInfo.Character> prevCharInven, List<DGWGameRewardManager.Item> rewardList) {

            _battleResult.InitializeMasterOrb(prevUserLv, prevUserEXP, prevGold, prevCharInven, rewardList);
            // Routes the panel's OK button through this class's ClosePopup, so the main bar and
            // mission popup update before the base close.
            _battleResult.onOkClickedDelegate = ClosePopup;
        }

        public override void ClosePopup() {
            Util.UpdateMainBar(0);
            SelfInfo.Instance.UpdateMissionPopup();
            base.ClosePopup();
        }
    }
}
