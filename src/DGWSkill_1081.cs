/*
 * Attaches the 1081_Loop effect to the owner when the buff starts and removes it when the buff
 * ends, if an object was stored.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWSkill_1081 : DGWVisualBuff
    {
        GameObject effect;

        public DGWSkill_1081()
        {
        }

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            // Set after base.Initialize, so this value replaces any the base assigns.
            this.VBType = BuffVisual.E1081_Loop;
        }

        public override void OnBuffStarted()
        {
            effect = AttachBuffToChar("1081_Loop");
        }

        public override void OnBuffEnded()
        {
            if (effect != null)
            {
                RemoveBuffFromChar(effect);
            }
        }
    }
}
