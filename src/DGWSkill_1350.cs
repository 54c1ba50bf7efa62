/*
 * When the buff starts, plays the one-off 1350_BeAttack effect at the owner's XY position, then
 * attaches the 1350_Loop effect. Only the attached loop object is kept, and it is removed when the
 * buff ends.
 */
using UnityEngine;

namespace MELNERIO
{ 
    public class DGWSkill_1350 : DGWVisualBuff
    {
        GameObject silence;

        public DGWSkill_1350() : base()
        {
        }

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            this.VBType = BuffVisual.Skill_1350;
        }

        public override void OnBuffStarted()
        {
            ShowBuff("1350_BeAttack", buffOwner.XYPos);
            silence = AttachBuffToChar("1350_Loop");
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
