#region 사용하는 네임스페이스

using UnityEngine;

#endregion 사용하는 네임스페이스

namespace MELNERIO
{
    #region 씬

    // 씬 리스트
    public enum SceneList
    {
        /// <summary>
        /// None sits below Logo at -1, so it is never a real scene index and Count stays equal to
        /// the number of real scenes.
        /// </summary>
        None = -1,
        Logo = 0,
        StartUp,
        Login,
        Lobby,
        Battle,
        /// <summary>
        /// Count must remain last; it equals the number of scenes listed before it.
        /// </summary>
        Count,
    }
    #endregion 씬

    #region 전투

    internal enum ServerType
    {
        LoginServer = 0,
        GameServer,
        BillingServer,
        CouponServer
    }

    public delegate void SkillAffectDataReceived(DGWSkillAffectData affectData);
    #endregion 전투

    #region 장착 슬롯 상태
    // 슬롯 상태 값
    public enum SlotState
    {
        /// <summary>
        /// Empty is zero, so a default SlotState reads as an empty slot.
        /// </summary>
        kEmpty = 0,        // 비어있는 슬롯
        kUnknown = 1,      // 아직 슬롯이 오픈되지 않은 상태
        kNormal = 2,       // 이미 액세서리 혹은 장비가 착용된 슬롯
    };
    #endregion 장착 슬롯 상태
}
