/*
 * When the buff starts, the owner's base character key chooses which looping effect to attach to
 * the owner. The attached object is stored so that the buff's end can remove it.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWSandwormLoop90007 : DGWVisualBuff
    {
        GameObject silence;

        public DGWSandwormLoop90007() : base()
        {
        }

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            this.VBType = BuffVisual.Stun_1090;
        }

        public override void OnBuffStarted()
        {
            // A key other than the three listed attaches nothing and leaves silence null, so
            // OnBuffEnded removes nothing.
            switch(buffOwner.orig.BaseDataCharacter.Key)
            {
                case 910010:
                    silence = AttachBuffToChar("SandwormMid_Tanker_Skill_2");
                    break;
                case 910020:
                    silence = AttachBuffToChar("SandwormMid_Skill_2");
                    break;
                case 910030:
                    silence = AttachBuffToChar("SandwormBoss_Skill_3");
                    break;
            }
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
