/*
 * Runs only the base skill direction followed by a one-frame yield. The action-start hook is
 * empty, and Update does nothing beyond an early return when the owner is dead.
 */
using UnityEngine;

namespace MELNERIO {
    public class DGWSkillEffectVisual_NormalBuff : DGWSkillEffectVisual {
        public DGWSkillEffectVisual_NormalBuff() {
        }

        public override System.Collections.IEnumerator SkillEffectDirection(DGWAffectVisualizer.Tool tool) {
            yield return Util.RunCoroutine(base.SkillEffectDirection(tool));
            yield return null;
        }

        public override void OnActionStart() {
        }

        public override void Update() {
            if (Owner.orig.IsDead) {
                return;
            }
        }
    }
}
