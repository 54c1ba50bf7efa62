/*
 * Shows a position-switch skill. After the base direction and casting effect, the caster's move
 * toward the target and a sacrifice sequence start together. Twelve frames later, a near attack
 * animation is picked from the shooter's attack action. When the data holds at least two entries,
 * the second one drives a position exchange. Reflect, absorb, the return move, damage-over-time
 * and auto-heal follow before TurnFinished is started.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;
using System;

namespace MELNERIO
{
	public class DGWSkillEffectVisual_SwitchPosition : DGWSkillEffectVisual
	{
		private WaitForSeconds waitForSeconds_1 = new WaitForSeconds (0.1f);
		private WaitForSeconds waitForSeconds_15 = new WaitForSeconds (Util.FrameToTime (15));

		public DGWSkillEffectVisual_SwitchPosition ()
		{
		}

		public override IEnumerator SkillEffectDirection (DGWAffectVisualizer.Tool tool)
		{
			DGWVisualChar heroVisualInfo = null;
			DGWSkillEffectController SkillEffectInfo = new DGWSkillEffectController ();
			Dictionary<int, List<DGWSkillEffectController.EffectPack>> hiteffectorderSetList = new Dictionary<int, List<DGWSkillEffectController.EffectPack>> ();
			if (tool.GetData ().DataList.Count == 0) {
				yield return null;
			}
			yield return Util.RunCoroutine (base.SkillEffectDirection (tool));
			string effectname = tool.GetData ().skillObj.BaseSkill.Effect;
			TextAsset text = Util.GetSkillEffectController (effectname + ".xml");
			if (text != null) {
				yield return Util.RunCoroutine (SkillEffectInfo.EffectXmlLoad (text));
				IDictionaryEnumerator effectInfoIter = (IDictionaryEnumerator)SkillEffectInfo._hitEffectSetList.GetEnumerator ();
				if (SkillEffectInfo._hitOrderType == DGWSkillEffectController.OrderType.Custom) {
					for (int i = 0; i < SkillEffectInfo._hitEffectOrderList.Count; i++) {
						effectInfoIter.Reset ();
						while (effectInfoIter.MoveNext ()) {
							int key = (int)effectInfoIter.Key;
							List<DGWSkillEffectController.EffectPack> value = (List<DGWSkillEffectController.EffectPack>)effectInfoIter.Value;
							if (SkillEffectInfo._hitEffectOrderList [key] == i) {
								hiteffectorderSetList.Add (i, value);
								break;
							}
						}
					}
				} else {
					hiteffectorderSetList = SkillEffectInfo._hitEffectSetList;
				}
			}
			yield return waitForSeconds_1;
			// A reflected skill uses the target's visual as the caster, which then also makes the
			// move toward the target below.
			if (tool.GetData ().IsSkillReflect) {
				heroVisualInfo = tool.GetTargetVisual ();
			} else {
				heroVisualInfo = tool.GetShooterVisual ();
			}

			yield return Util.RunCoroutine (CastingScene (heroVisualInfo, SkillEffectInfo._castingEffect));

			yield return new WaitForSeconds (SkillEffectInfo.GetEffectPackPlayTime (SkillEffectInfo._castingEffect));
			string actionName = tool.GetShooter ().BaseDataCharacter.AttackAction;
			// Both coroutines are started without waiting, so they run alongside the 12-frame wait
			// and the steps after it.
			Util.RunCoroutine (DGWAffectVisualizer.GotoEnemy (heroVisualInfo, tool.GetTargetVisual ()));
			Util.RunCoroutine (DGWAffectVisualizer.SacrificeSequence (tool, Util.FrameToTime (31)));
			yield return new WaitForSeconds (Util.FrameToTime (12));
			// Blunt is checked first, so an action name containing both words uses the punch
			// attack. A name with neither word plays no attack animation.
			if (actionName.Contains ("Blunt")) {
				Util.RunCoroutine (DGWAffectVisualizer.NormalNearAttackSequence (tool, "ElementalATK_Blunt", "punch", 1, 0));
			} else if (actionName.Contains ("Slash")) {
				Util.RunCoroutine (DGWAffectVisualizer.NormalNearAttackSequence (tool, "ElementalATK_Slash", "slash", 1, 0));
			}
			// Only the entry at index 1 is passed to PositionExchange, and it is started without
			// waiting.
			if (tool.GetData ().DataList.Count >= 2) {
				Util.RunCoroutine (DGWAffectVisualizer.PositionExchange (tool.GetData ().DataList [1], null, true));
			}

			yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressReflect (tool));
			yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressAbsorb (tool));
			// The return move starts without waiting and runs while damage-over-time and auto-heal
			// play.
			Util.RunCoroutine (DGWAffectVisualizer.GoBack (tool.GetShooterVisual ()));
			yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressDot (tool));
			yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressAutoHeal (tool));
			yield return waitForSeconds_15;
			Util.RunCoroutine (DGWAffectVisualizer.TurnFinished (tool));
			yield return null;
		}

	}
}
