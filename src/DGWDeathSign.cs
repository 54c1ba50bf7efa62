/*
 * When the buff starts, plays a one-off effect at the owner's XY position and attaches a looping
 * effect to the owner. The stored loop object is removed again when the buff ends.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWDeathSign : DGWVisualBuff
    {
        GameObject effectObj;

        public DGWDeathSign() : base()
        {
        }

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            // Set after base.Initialize, so this value replaces anything the base assigns.
            this.VBType = BuffVisual.DeathSign;
        }

        public override void OnBuffStarted()
        {
            ShowBuff("4300_Enemy", buffOwner.XYPos);
            effectObj = AttachBuffToChar("4300_Loop");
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
