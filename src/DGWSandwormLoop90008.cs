/*
 * When the buff starts, the owner's base character key chooses a looping effect, which is attached
 * to the owner and stored. When the buff ends, the stored object is removed if there is one.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWSandwormLoop90008 : DGWVisualBuff
    {
        GameObject silence;

        public DGWSandwormLoop90008() : base()
        {
        }

        public override void Initialize(DGWVisualChar buffOwner)
        {
            base.Initialize(buffOwner);
            this.VBType = BuffVisual.Stun_1090;
        }

        public override void OnBuffStarted()
        {
            // Any unlisted key attaches nothing and silence stays null, so nothing is removed when
            // the buff ends.
            switch (buffOwner.orig.BaseDataCharacter.Key)
            {
                // 910000 falls through to the 910010 case, so both keys attach the same effect.
                case 910000:
                case 910010:
                    silence = AttachBuffToChar("SandwormMid_Tanker_Skill_3");
                    break;
                case 910020:
                    silence = AttachBuffToChar("SandwormMid_Skill_3");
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
