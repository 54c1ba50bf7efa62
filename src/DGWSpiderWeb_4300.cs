/*
 * When the buff starts, plays the 4300_Enemy effect at the owner's XY position and attaches the
 * 4300_Loop effect. DGWDeathSign uses the same pair, but here VBType is SpiderWeb_4300. The loop
 * object is removed when the buff ends.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWSpiderWeb_4300 : DGWVisualBuff
    {
        GameObject effectObj;

        public DGWSpiderWeb_4300() : base()
        {
        }

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            this.VBType = BuffVisual.SpiderWeb_4300;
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
