/*
 * Attaches the 2014_Loop effect to the owner when the buff starts and keeps it in silence so
 * OnBuffEnded can remove it. If the field is null, nothing is removed.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWSkill_2014 : DGWVisualBuff
    {
        GameObject silence;

        public DGWSkill_2014() : base()
        {
        }

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            this.VBType = BuffVisual.Skill_2014;
        }

        public override void OnBuffStarted()
        {
            silence = AttachBuffToChar("2014_Loop");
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
