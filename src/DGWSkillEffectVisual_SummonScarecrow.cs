/*
 * Shows a summon skill by creating a new visual character for each victim in the skill data. After
 * the base direction, effect XML load and casting effect, each new visual is initialized from its
 * character and registered by ID. It is then added to the shooter's team at the entry's
 * goingPosition, placed by side, and marked with a spawn effect prefab at its centre. The turn
 * ends with a 15-frame wait and a started TurnFinished.
 */
using UnityEngine;

using System;

using System.Collections;

using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWSkillEffectVisual_SummonScarecrow : DGWSkillEffectVisual
	{
		private WaitForSeconds waitForSeconds_1 = new WaitForSeconds (0.1f);
		private WaitForSeconds waitForSeconds_15 = new WaitForSeconds (Util.FrameToTime (15));

		public DGWSkillEffectVisual_SummonScarecrow ()
		{
		}

		public override IEnumerator SkillEffectDirection (DGWAffectVisualizer.Tool tool)
		{
			if (tool.GetData ().DataList.Count == 0) {
				yield return null;
			}
			yield return Util.RunCoroutine (base.SkillEffectDirection (tool));
			DGWVisualChar heroVisualInfo = new DGWVisualChar ();
			string effectname = tool.GetData ().skillObj.BaseSkill.Effect;
			DGWSkillEffectController SkillEffectInfo = new DGWSkillEffectController ();
			Dictionary<int, List<DGWSkillEffectController.EffectPack>> hiteffectorderSetList = new Dictionary<int, List<DGWSkillEffectController.EffectPack>> ();
			TextAsset text = Util.GetSkillEffectController (effectname + ".xml");
			if (text != null) {
				yield return Util.RunCoroutine (SkillEffectInfo.EffectXmlLoad (text));
				IDictionaryEnumerator hitSetIter = (IDictionaryEnumerator)SkillEffectInfo._hitEffectSetList.GetEnumerator ();
				// Custom order gives slot i the first set whose key maps to i in
				// _hitEffectOrderList. Each set key must be a valid index there.
				if (SkillEffectInfo._hitOrderType == DGWSkillEffectController.OrderType.Custom) {
					for (int i = 0; i < SkillEffectInfo._hitEffectOrderList.Count; i++) {
						hitSetIter.Reset ();
						while (hitSetIter.MoveNext ()) {
							int key = (int)hitSetIter.Key;
							List<DGWSkillEffectController.EffectPack> value = (List<DGWSkillEffectController.EffectPack>)hitSetIter.Value;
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
			// A reflected skill plays its casting effect on the target's visual instead of the
			// shooter's.
			if (tool.GetData ().IsSkillReflect) {
				heroVisualInfo = tool.GetTargetVisual ();
			} else {
				heroVisualInfo = tool.GetShooterVisual ();
			}

			yield return Util.RunCoroutine (CastingScene (heroVisualInfo, SkillEffectInfo._castingEffect));

			yield return new WaitForSeconds (SkillEffectInfo.GetEffectPackPlayTime (SkillEffectInfo._castingEffect));

			for (int i = 0; i < tool.GetData ().DataList.Count; i++) {

				DGWCharacter chr = tool.GetData ().DataList [i].Victim;

				// A fresh visual is built for every entry, so the same character listed twice
				// would get two visuals and two registrations.
				DGWVisualChar vChar = DGWVisualChar.CreateCharPrefab (chr.BaseDataCharacter, 0);
				vChar.Initialize (chr);
				DGWGameRule_Visual.Instance.AddVisualCharInfo (chr.ID, vChar);
				// The new visual joins the shooter's team at the slot given by this entry's
				// goingPosition.
				tool.GetShooterVisual ().CurrentTeam.Add (tool.GetData ().DataList [i].goingPosition, vChar);
				// Side 1 takes an enemy slot and side 0 takes an ally slot. Any other side leaves
				// Pos unchanged.
				switch (chr.Side) {
				case 1:
					vChar.Pos = PosCalculator.Instance.GetEnemyPos (chr.Idx, vChar.CurrentTeam.GetActualRoundPos ());
					break;
				case 0:
					vChar.Pos = PosCalculator.Instance.GetAllyPos (chr.Idx, vChar.CurrentTeam.GetActualRoundPos ());
					break;
				}
				vChar.SetTotalActive (false);
				// The effect prefab sits at the character's centre pivot on its z layer and is
				// destroyed after 2 seconds. No yield happens between the two SetTotalActive
				// calls.
				GameObject someEff = Util.CreatePrefabOnGameWorld (Util.INGAME_EFFECT_POS + "4210");
				Util.SetXY (someEff, vChar.GetPivotPos (DGWVisualChar.Pivot.CENTER_POS).x, vChar.GetPivotPos (DGWVisualChar.Pivot.CENTER_POS).y);
				Util.SetZLayer (someEff, vChar.Pos.z);
				UnityEngine.Object.Destroy (someEff, 2);
				vChar.SetTotalActive (true);

				// The thumbnail refresh is checked per summoned character: side 0 and dead.
				if (tool.GetData ().DataList [i].Victim != null && tool.GetData ().DataList [i].Victim.Side == 0 && tool.GetData ().DataList [i].Victim.IsDead) {
					DGWGameRule_Visual.Instance.OnGameEvent (DGWGameRule_Visual.GameEvent.UpdatePlayerThumbnail); 
				};
			}
			yield return waitForSeconds_15;
			// Not awaited. TurnFinished is started and this coroutine ends.
			Util.RunCoroutine (DGWAffectVisualizer.TurnFinished (tool));

		}
	}
}
