/*
 * Attaches one fixed looping effect to the owner when the buff starts, with VBType set to
 * BuffVisual.Stun_1090. The stored object is removed when the buff ends.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWSandwormLoop90009 : DGWVisualBuff
    {
        GameObject effectObj;

        public DGWSandwormLoop90009() : base()
        {
        }

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            this.VBType = BuffVisual.Stun_1090;
        }

        public override void OnBuffStarted()
        {
            effectObj = AttachBuffToChar("SandwormBoss_Skill_4");
        }

        public override void OnBuffEnded()
        {
            if (effectObj != null)
            {
                RemoveBuffFromChar(effectObj);
            }
        }
    }
}
