/*
 * Attaches the SandwormMid_Skill_0_Loop effect to the owner when the buff starts and removes the
 * stored object when it ends. VBType is set to BuffVisual.Stun_1090 after base initialization.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWSandwormMid_Skill_0_Loop : DGWVisualBuff
    {
        GameObject silence;

        public DGWSandwormMid_Skill_0_Loop() : base()
        {
        }

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            this.VBType = BuffVisual.Stun_1090;
        }

        public override void OnBuffStarted()
        {
            silence = AttachBuffToChar("SandwormMid_Skill_0_Loop");
        }

        public override void OnBuffEnded()
        {
            if (silence != null)
            {
                RemoveBuffFromChar(silence);
            }
        }
    }
}
