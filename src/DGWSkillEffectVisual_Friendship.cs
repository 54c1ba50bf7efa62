/*
 * Plays no effect of its own: the direction runs the base direction and yields one frame, and
 * Update returns early for a dead owner and otherwise does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO {
	public class DGWSkillEffectVisual_Friendship : DGWSkillEffectVisual {
		
		public DGWSkillEffectVisual_Friendship() {
		}

		public override IEnumerator SkillEffectDirection(DGWAffectVisualizer.Tool tool) {
			yield return Util.RunCoroutine(base.SkillEffectDirection(tool));

			yield return null;
		}

		public override void Update () {
			if(Owner.orig.IsDead) {
				return;
			}
		}
	}
}
