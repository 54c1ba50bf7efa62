/*
 * Declares a contract: report whether a sprite collection is used, and rebuild on request.
 */
#region 사용하는 네임스페이스

using UnityEngine;

#endregion 사용하는 네임스페이스

namespace tk2dRuntime
{
    public interface ISpriteCollectionForceBuild
    {
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
        void ForceBuild();
    }
}
