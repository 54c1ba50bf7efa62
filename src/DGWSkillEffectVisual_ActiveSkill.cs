/*
 * Plays the on-screen sequence for an active skill during a battle turn. It runs the base
 * direction, loads the skill's effect XML into a fresh DGWSkillEffectController, and builds a
 * table of hit effect sets keyed by play order. It then plays the casting effect and, when the
 * controller sets an action type, an action scene chosen by that type. Except for the Other type,
 * each affected character's damage, heal and buff visuals follow in list order. Reflect, absorb,
 * damage-over-time and auto-heal steps come next in a fixed order, and TurnFinished is started
 * last.
 */
using UnityEngine;

using System;

using System.Collections;

using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWSkillEffectVisual_ActiveSkill : DGWSkillEffectVisual
	{
		/// <summary>
		/// Cached waits reused across yields: 0.1 seconds, and 15 frames converted to seconds by
		/// Util.FrameToTime.
		/// </summary>
		private WaitForSeconds waitForSeconds_1 = new WaitForSeconds (0.1f);
		private WaitForSeconds waitForSeconds_15 = new WaitForSeconds (Util.FrameToTime (15));

		public DGWSkillEffectVisual_ActiveSkill ()
		{
		}

		public override IEnumerator SkillEffectDirection (DGWAffectVisualizer.Tool tool)
		{
			yield return Util.RunCoroutine (base.SkillEffectDirection (tool));
			DGWVisualChar heroVisualInfo = null;
			DGWVisualChar useVisualInfo = null;
			DGWVisualChar hitVisualInfo = null;
			DGWSkillEffectController SkillEffectInfo = new DGWSkillEffectController ();
			// Hit effect sets keyed by play order. HitAddSequence, HealSequence and the buff
			// branch all play from this table, and its total play time sets the wait after the
			// targets.
			Dictionary<int, List<DGWSkillEffectController.EffectPack>> hiteffectorderSetList = new Dictionary<int, List<DGWSkillEffectController.EffectPack>> ();
			float cameraAndDamageEffectStartTime = 0;

			if (tool.GetData ().DataList.Count == 0) {
				yield return null;
			}
			string effectName = tool.GetData ().skillObj.BaseSkill.Effect;
			TextAsset text = Util.GetSkillEffectController (effectName + ".xml");
			// When no XML asset is found, loading is skipped and the steps below use the
			// controller as constructed.
			if (text != null) {
				yield return Util.RunCoroutine (SkillEffectInfo.EffectXmlLoad (text));
				// The enumerator is shared across all passes of the outer loop and reset at the
				// start of each order slot, so every slot scans all sets from the beginning.
				IDictionaryEnumerator iter = (IDictionaryEnumerator)SkillEffectInfo._hitEffectSetList.GetEnumerator ();
				// Custom order: slot i receives the first set whose key maps to i in
				// _hitEffectOrderList. For example, an order list [1, 0] with sets keyed 0 and 1
				// gives slot 0 the set keyed 1 and slot 1 the set keyed 0. Each set key must be a
				// valid index into the order list, and a slot that no set maps to is left out.
				if (SkillEffectInfo._hitOrderType == DGWSkillEffectController.OrderType.Custom) {
					for (int i = 0; i < SkillEffectInfo._hitEffectOrderList.Count; i++) {
						iter.Reset ();
						while (iter.MoveNext ()) {
							int index = (int)iter.Key;
							List<DGWSkillEffectController.EffectPack> value = (List<DGWSkillEffectController.EffectPack>)iter.Value;
							if (SkillEffectInfo._hitEffectOrderList [index] == i) {
								hiteffectorderSetList.Add (i, value);
								break;
							}
						}
					}
				} else {
					// Any other order type reuses the controller's own dictionary, so the sets
					// play in whatever order that dictionary enumerates.
					hiteffectorderSetList = SkillEffectInfo._hitEffectSetList;
				}
				// Each pass overwrites the start time, so only the last entry's value is kept:
				// entries with 0.2 and 0.5 leave 0.5.
				for (int i = 0; i < SkillEffectInfo._cameraAndDamageEffect.Count; i++) {
					cameraAndDamageEffectStartTime = SkillEffectInfo._cameraAndDamageEffect [i]._startTime;
				}
			}

			yield return waitForSeconds_1;
			// A reflected skill is shown as cast by the target's visual rather than the shooter's.
			if (tool.GetData ().IsSkillReflect) {
				heroVisualInfo = tool.GetTargetVisual ();
			} else {
				heroVisualInfo = tool.GetShooterVisual ();
			}
			yield return Util.RunCoroutine (CastingScene (heroVisualInfo, SkillEffectInfo._castingEffect));
			yield return new WaitForSeconds (SkillEffectInfo.GetEffectPackPlayTime (SkillEffectInfo._castingEffect));
			// Affect data grouped by character key. Each value lists that character's entries in
			// the order they are displayed.
			IDictionaryEnumerator affectDataIter = (IDictionaryEnumerator)tool.GetData ().GetAffectDataByChr ().GetEnumerator ();
			// A set action type plays an action scene between casting and the per-target visuals.
			// None goes to the else branch, which plays only the optional action effect.
			if (SkillEffectInfo._actionType != DGWSkillEffectController.ActionType.None) {
				useVisualInfo = tool.GetShooterVisual ();
				hitVisualInfo = tool.GetTargetVisual ();
				switch (SkillEffectInfo._actionType) {
				case DGWSkillEffectController.ActionType.Swing:
					yield return Util.RunCoroutine (HeroSwingActionScene (tool, SkillEffectInfo._actionEffect, tool.GetData ().skillObj.BaseSkill));
					break;
				case DGWSkillEffectController.ActionType.Missile:
					yield return Util.RunCoroutine (HeroLaunchVehicleActionScene (tool, SkillEffectInfo._actionEffect));
					break;
				case DGWSkillEffectController.ActionType.Bomb:
					yield return Util.RunCoroutine (HeroBobmActionScene (useVisualInfo, SkillEffectInfo._actionEffect));
					break;
				case DGWSkillEffectController.ActionType.Other:
					yield return Util.RunCoroutine (HeroOtherActionScene (tool, useVisualInfo));
					break;
				}
				// For Other, this method ends after HeroOtherActionScene. None of the per-target,
				// follow-up or TurnFinished steps below run here.
				if (SkillEffectInfo._actionType != DGWSkillEffectController.ActionType.Other) {
					yield return new WaitForSeconds (SkillEffectInfo.GetEffectPackPlayTime (SkillEffectInfo._actionEffect));
					while (affectDataIter.MoveNext ()) {
						int key = (int)affectDataIter.Key;
						List<DGWAffectData> affectData = (List<DGWAffectData>)affectDataIter.Value;
						DGWVisualChar targetHero = DGWGameRule_Visual.Instance.GetVisualChar (key);
						int index = 0;
						bool isSkillRes = false;
						int attackCountIndex = 0;
						int totalAttackCount = 0;
						DGWAffectData tempAffectData = null;

						// Damaging entries are counted first so each HitAddSequence call gets the
						// total and its own position. Three damaging entries yield calls with (3,
						// 0), (3, 1) and (3, 2).
						for (int i = 0; i < affectData.Count; i++) {
							tempAffectData = affectData [i];
							if (tempAffectData.Action == DGWAffectData.Type.Damaging) {
								totalAttackCount++;
							}
						}

						for (int i = 0; i < affectData.Count; i++) {

							// Resistance is sticky for the rest of this character's list. Once it
							// is set, later buffs are not shown, though buffs added before it
							// stay.
							if (affectData [i].IsSkillResistant) {
								isSkillRes = true;
							}

							switch (affectData [i].Action) {
							case DGWAffectData.Type.Damaging:
								// continue skips the buff code below. index counts the entries
								// already shown for this character.
								yield return Util.RunCoroutine (HitAddSequence (targetHero, hiteffectorderSetList, affectData [i], totalAttackCount, attackCountIndex, cameraAndDamageEffectStartTime));
								attackCountIndex++;
								index++;
								continue;
							case DGWAffectData.Type.Healing:
								yield return Util.RunCoroutine (HealSequence (targetHero, hiteffectorderSetList, affectData [i]));
								index++;
								continue;
							// Only BuffActive falls through to the buff display. Any other action
							// is skipped without advancing index.
							case DGWAffectData.Type.BuffActive:
								break;
							default:
								continue;
							}
							// The hit effect sets play on a buff only when it is the character's
							// first shown entry, so a buff that follows a hit or heal adds no
							// extra effects. Each pack waits its own start delay before loading,
							// so the packs play one after another.
							if (index == 0 && hiteffectorderSetList != null && hiteffectorderSetList.Count != 0) {
								IDictionaryEnumerator iter = (IDictionaryEnumerator)hiteffectorderSetList.GetEnumerator ();
								while (iter.MoveNext ()) {
									List<DGWSkillEffectController.EffectPack> value = (List<DGWSkillEffectController.EffectPack>)iter.Value;
									if (value.Count != 0) {
										for (int j = 0; j < value.Count; j++) {
											yield return new WaitForSeconds (value [j]._startDelayTime);
											LoadHittingEffect (targetHero, value [j]._effectName, value [j]._soundName, value [j].isLocal, value [j]._aliveTime, true);
										}
									}
								}
							}
							if (!affectData [i].IsBuffFailed && !isSkillRes) {
								// Enum.Parse needs BuffName to match a BuffVisual member name;
								// otherwise it throws.
								BuffVisual typeOfVisualBuff = (BuffVisual)Enum.Parse (typeof(BuffVisual), affectData [i].BuffName);
								targetHero.VBuffManager.AddVisibleBuff (typeOfVisualBuff);
							}

							index++;
						}
						// Resistance is shown once per character, after its list: a Resistance
						// prefab at the hit pivot with depth 80, removed after 2 seconds, plus a
						// Resist label with value 0.
						if (isSkillRes) {
							GameObject preEffect = Util.CreatePrefabOnGameWorld (Util.INGAME_EFFECT_POS + "Resistance");
							Util.SetXY (preEffect, targetHero.GetPivotPos (DGWVisualChar.Pivot.HIT_POS).x, targetHero.GetPivotPos (DGWVisualChar.Pivot.HIT_POS).y);
							DGWInGameDepth.SetDepth (preEffect, 80);
							UnityEngine.Object.Destroy (preEffect, 2);
							DGWAffectVisualizer.ShowDamageLabel (targetHero, 0, DGWAffectVisualizer.LabelType.Resist, false);
						}
					}

	
					// Follow-up steps run in order: reflect, absorb, then a wait equal to the
					// total play time of the hit effect sets.
					yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressReflect (tool));
					yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressAbsorb (tool));
					yield return new WaitForSeconds (SkillEffectInfo.GetEffectPackDicPlayTime (hiteffectorderSetList));
					if (SkillEffectInfo._actionType == DGWSkillEffectController.ActionType.Swing) {
						// Started without yield, so the swinging character returns while the steps
						// below continue.
						Util.RunCoroutine (DGWAffectVisualizer.GoBack (useVisualInfo));
					}
					// Refreshes player thumbnails when the turn's main victim is on side 0 and now
					// dead.
					if (tool.AffectInfo.Victim != null && tool.AffectInfo.Victim.Side == 0 && tool.AffectInfo.Victim.IsDead) { 
						DGWGameRule_Visual.Instance.OnGameEvent (DGWGameRule_Visual.GameEvent.UpdatePlayerThumbnail); 
					}
					yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressDot (tool));
					yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressAutoHeal (tool));

					yield return waitForSeconds_15;
					// Not awaited. This coroutine ends once TurnFinished has been started.
					Util.RunCoroutine (DGWAffectVisualizer.TurnFinished (tool));
				}
			} else {
				// With no action type, the action effect plays on the shooter only if the
				// controller lists any.
				if (SkillEffectInfo._actionEffect.Count > 0) {
					yield return Util.RunCoroutine (ActionEffectScene (tool.GetShooterVisual (), SkillEffectInfo._actionEffect, tool));
					yield return new WaitForSeconds (SkillEffectInfo.GetEffectPackPlayTime (SkillEffectInfo._actionEffect));
				}

				// Same per-character handling as the action branch: damaging hits with their count
				// and position, heals, first-entry hit effects on buffs, sticky resistance and the
				// Resistance marker.
				while (affectDataIter.MoveNext ()) {
					int key = (int)affectDataIter.Key;
					List<DGWAffectData> affectData = (List<DGWAffectData>)affectDataIter.Value;
					DGWVisualChar targetHero = DGWGameRule_Visual.Instance.GetVisualChar (key);
					bool isSkillRes = false;
					int index = 0;
					int attackCountIndex = 0;
					int totalAttackCount = 0;
					DGWAffectData tempAffectData = null;

					for (int i = 0; i < affectData.Count; i++) {
						tempAffectData = affectData [i];
						if (tempAffectData.Action == DGWAffectData.Type.Damaging) {
							totalAttackCount++;
						}
					}

					for (int i = 0; i < affectData.Count; i++) {

						if (affectData [i].IsSkillResistant) {
							isSkillRes = true;
						}

						switch (affectData [i].Action) {
						case DGWAffectData.Type.Damaging:
							yield return Util.RunCoroutine (HitAddSequence (targetHero, hiteffectorderSetList, affectData [i], totalAttackCount, attackCountIndex, cameraAndDamageEffectStartTime));
							attackCountIndex++;
							index++;
							continue;
						case DGWAffectData.Type.Healing:
							yield return Util.RunCoroutine (HealSequence (targetHero, hiteffectorderSetList, affectData [i]));
							index++;
							continue;
						case DGWAffectData.Type.BuffActive:
							break;
						default:
							continue;
						}
						if (index == 0 && hiteffectorderSetList != null && hiteffectorderSetList.Count != 0) {
							IDictionaryEnumerator iter = (IDictionaryEnumerator)hiteffectorderSetList.GetEnumerator ();
							while (iter.MoveNext ()) {
								List<DGWSkillEffectController.EffectPack> value = (List<DGWSkillEffectController.EffectPack>)iter.Value;
								if (value.Count != 0) {
									for (int j = 0; j < value.Count; j++) {
										yield return new WaitForSeconds (value [j]._startDelayTime);
										LoadHittingEffect (targetHero, value [j]._effectName, value [j]._soundName, value [j].isLocal, value [j]._aliveTime, true);
									}
								}
							}
						}

						if (!affectData [i].IsBuffFailed && !isSkillRes) {
							BuffVisual typeOfVisualBuff = (BuffVisual)Enum.Parse (typeof(BuffVisual), affectData [i].BuffName);
							targetHero.VBuffManager.AddVisibleBuff (typeOfVisualBuff);
						}
						index++;
					}
					if (isSkillRes) {
						GameObject preEffect = Util.CreatePrefabOnGameWorld (Util.INGAME_EFFECT_POS + "Resistance");
						Util.SetXY (preEffect, targetHero.GetPivotPos (DGWVisualChar.Pivot.HIT_POS).x, targetHero.GetPivotPos (DGWVisualChar.Pivot.HIT_POS).y);
						DGWInGameDepth.SetDepth (preEffect, 80);
						UnityEngine.Object.Destroy (preEffect, 2);
						DGWAffectVisualizer.ShowDamageLabel (targetHero, 0, DGWAffectVisualizer.LabelType.Resist, false);
					}
				}

				// Same follow-up order as the action branch, ending with the 15-frame wait and a
				// started TurnFinished.
				yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressReflect (tool));
				yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressAbsorb (tool));
				yield return new WaitForSeconds (SkillEffectInfo.GetEffectPackDicPlayTime (hiteffectorderSetList));
				if (SkillEffectInfo._actionType == DGWSkillEffectController.ActionType.Swing) {
					Util.RunCoroutine (DGWAffectVisualizer.GoBack (useVisualInfo));
				}
				if (tool.AffectInfo.Victim != null && tool.AffectInfo.Victim.Side == 0 && tool.AffectInfo.Victim.IsDead) {
					DGWGameRule_Visual.Instance.OnGameEvent (DGWGameRule_Visual.GameEvent.UpdatePlayerThumbnail); 
				} 
				yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressDot (tool));
				yield return Util.RunCoroutine (DGWAffectVisualizer.ExpressAutoHeal (tool));
				yield return waitForSeconds_15;
				Util.RunCoroutine (DGWAffectVisualizer.TurnFinished (tool));
			}
		}
	}
}
