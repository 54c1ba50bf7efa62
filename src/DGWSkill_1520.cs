/*
 * When the buff starts, plays the one-off 1520 effect at the owner's XY position and attaches the
 * 1520_Loop effect. Only the attached loop is tracked, and it is removed when the buff ends.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWSkill_1520 : DGWVisualBuff
    {
        GameObject silence;

        public DGWSkill_1520() : base()
        {
        }

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            this.VBType = BuffVisual.Skill_1520;
        }

        public override void OnBuffStarted()
        {
            ShowBuff("1520", buffOwner.XYPos);
            silence = AttachBuffToChar("1520_Loop");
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
