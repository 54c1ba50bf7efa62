/*
 * Attaches the 1510_Loop effect to the owner when the buff starts and stores it in silence.
 * OnBuffEnded removes it if it is not null.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWSkill_1510 : DGWVisualBuff
    {
        GameObject silence;

        public DGWSkill_1510() : base()
        {
        }

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            // Assigned after base.Initialize, so it is the value left in VBType.
            this.VBType = BuffVisual.Skill_1510;
        }

        public override void OnBuffStarted()
        {
            silence = AttachBuffToChar("1510_Loop");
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
