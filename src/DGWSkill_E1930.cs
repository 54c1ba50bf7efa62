/*
 * Attaches the 1930_Loop effect to the owner when the buff starts and removes the stored object
 * when it ends. VBType is set to BuffVisual.E1930_Loop after base initialization.
 */
using UnityEngine;

namespace MELNERIO
{ 
    public class DGWSkill_E1930 : DGWVisualBuff
    {
        GameObject effect;

        public DGWSkill_E1930()
        {
        }       

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            this.VBType = BuffVisual.E1930_Loop;
        }

        public override void OnBuffStarted()
        {
            effect = AttachBuffToChar("1930_Loop");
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
