/*
 * Plays the visual sequence for a skill that may include a shooter action. It loads the effect XML
 * and builds the hit effect sets, then plays the casting effect and branches on the XML's action
 * type. Swing, Missile and Bomb run their action scene and wait out the action effect. They then
 * show hits per affected character and run the reflect, absorb, DoT and auto-heal displays before
 * finishing the turn. With no action type, an optional action effect plays on the shooter and the
 * same hit and follow-up steps run. For Other, only its own scene runs in this method.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO {
    public class DGWSkillEffectVisual_FireAttack : DGWSkillEffectVisual {
        /// <summary>
        /// Cached waits that are reused on every run instead of allocating a new wait for each
        /// yield.
        /// </summary>
        WaitForSeconds waitForSeconds_1 = new WaitForSeconds(0.1f);
        WaitForSeconds waitForSeconds_15 = new WaitForSeconds(Util.FrameToTime(15));
        public DGWSkillEffectVisual_FireAttack() {
        }

        public override IEnumerator SkillEffectDirection(DGWAffectVisualizer.Tool tool) {
            yield return Util.RunCoroutine(base.SkillEffectDirection(tool));

            DGWSkillEffectController SkillEffectInfo = new DGWSkillEffectController();
            // Stays empty unless the XML asset exists, and is passed to HitAddSequence as is.
            Dictionary<int, List<DGWSkillEffectController.EffectPack>> hiteffectorderSetList = new Dictionary<int, List<DGWSkillEffectController.EffectPack>>();

            DGWVisualChar heroVisualInfo = null;
            DGWVisualChar useVisualInfo = null;
            DGWVisualChar hitVisualInfo = null;

            if (tool.GetData().DataList.Count == 0) {
                yield return null;
            }
            string effectname = tool.GetData().skillObj.BaseSkill.Effect;
            TextAsset text = Util.GetSkillEffectController(effectname + ".xml");
            if (text != null) {
                yield return Util.RunCoroutine(SkillEffectInfo.EffectXmlLoad(text));
                if (SkillEffectInfo._hitOrderType == DGWSkillEffectController.OrderType.Custom) {
                    IDictionaryEnumerator iter = SkillEffectInfo._hitEffectSetList.GetEnumerator();

                    // Rebuilds the hit sets so that key i holds the set whose order entry is i.
                    // For example, order list [1,0] puts set 1 under key 0 and set 0 under key 1.
                    for (int i = 0; i < SkillEffectInfo._hitEffectOrderList.Count; i++) {
                        iter.Reset();
                        while (iter.MoveNext()) {
                            int _key = (int)iter.Key;
                            List<DGWSkillEffectController.EffectPack> _value = (List<DGWSkillEffectController.EffectPack>)iter.Value;

                            if (SkillEffectInfo._hitEffectOrderList[_key] == i) {
                                hiteffectorderSetList.Add(i, _value);
                                break;
                            }
                        }
                    }
                }
                else {
                    // Shares the controller's own dictionary rather than a copy.
                    hiteffectorderSetList = SkillEffectInfo._hitEffectSetList;
                }
            }

            yield return waitForSeconds_1;

            // On a reflected skill the casting effect plays on the target instead of the shooter.
            if(tool.GetData().IsSkillReflect) {
                heroVisualInfo 	= tool.GetTargetVisual();
            }
            else {
                heroVisualInfo 	= tool.GetShooterVisual();
            }

            yield return Util.RunCoroutine(CastingScene(heroVisualInfo, SkillEffectInfo._castingEffect));

            yield return new WaitForSeconds(SkillEffectInfo.GetEffectPackPlayTime(SkillEffectInfo._castingEffect));

            // Created once before the branch. Only one branch enumerates it, so each affected
            // character is visited once.
            IDictionaryEnumerator affectDataIter = tool.GetData().GetAffectDataByChr().GetEnumerator();
            if(SkillEffectInfo._actionType != DGWSkillEffectController.ActionType.None) {
                // Shooter and target are captured for the action scenes. Bomb and Other use the
                // shooter, and Swing later uses it to walk back.
                useVisualInfo    = tool.GetShooterVisual();
                hitVisualInfo    = tool.GetTargetVisual();
                switch (SkillEffectInfo._actionType) {
                    case DGWSkillEffectController.ActionType.Swing:
                        // Each action scene is awaited, so hits cannot start before that scene's
                        // coroutine completes.
                        yield return Util.RunCoroutine(HeroSwingActionScene(tool, SkillEffectInfo._actionEffect));
                        break;
                    case DGWSkillEffectController.ActionType.Missile:
                        yield return Util.RunCoroutine(HeroLaunchVehicleActionScene(tool, SkillEffectInfo._actionEffect));
                        break;
                    case DGWSkillEffectController.ActionType.Bomb:
                        yield return Util.RunCoroutine(HeroBobmActionScene(useVisualInfo, SkillEffectInfo._actionEffect));
                        break;
                    case DGWSkillEffectController.ActionType.Other:
                        yield return Util.RunCoroutine(HeroOtherActionScene(tool, useVisualInfo));
                        break;
                }//end switch

                // With the Other action the method ends after its scene, so no hit display,
                // follow-up effects or TurnFinished call happen here.
                if(SkillEffectInfo._actionType != DGWSkillEffectController.ActionType.Other)
                {
                    // The action effect's own play time is then waited out, so hits start only
                    // after that effect ends.
                    yield return new WaitForSeconds(SkillEffectInfo.GetEffectPackPlayTime(SkillEffectInfo._actionEffect));

                    // Affected characters are processed one at a time, and each HitAddSequence
                    // finishes before the next entry starts.
                    while(affectDataIter.MoveNext()) {
                        int key = (int)affectDataIter.Key;
                        List<DGWAffectData> dataValue = (List<DGWAffectData>)affectDataIter.Value;
                        DGWVisualChar targetHero = DGWGameRule_Visual.Instance.GetVisualChar(key);

                        bool isSkillRes = false;
                        int index = 0;
                        for(int i=0;i<dataValue.Count;++i) {
                            // One resisted entry is enough to show a single Resistance effect for
                            // that character after all its hits.
                            if(dataValue[i].IsSkillResistant) {
                                isSkillRes = true;
                            }
                            yield return Util.RunCoroutine(HitAddSequence(targetHero, hiteffectorderSetList, dataValue[i], 1, index, 0));
                        }
                        if(isSkillRes) {
                            // Spawns the resistance effect at the target's hit pivot, draws it at
                            // depth 80 and destroys it after 2 seconds. A resist label with value
                            // 0 is shown alongside it.
                            GameObject preEffect = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + "Resistance");
                            Util.SetXY(preEffect, targetHero.GetPivotPos(DGWVisualChar.Pivot.HIT_POS).x, targetHero.GetPivotPos(DGWVisualChar.Pivot.HIT_POS).y);
                            DGWInGameDepth.SetDepth(preEffect, 80);
                            Object.Destroy(preEffect, 2.0f);
                            DGWAffectVisualizer.ShowDamageLabel(targetHero, 0, DGWAffectVisualizer.LabelType.Resist);                        
                        }
                    }//end while

                    // Reflect and absorb are shown only after every hit has played.
                    yield return Util.RunCoroutine(DGWAffectVisualizer.ExpressReflect(tool));
                    yield return Util.RunCoroutine(DGWAffectVisualizer.ExpressAbsorb(tool));
                
                    if(SkillEffectInfo._actionType == DGWSkillEffectController.ActionType.Swing) {
                        // Not awaited, so the swing attacker's return runs while the remaining
                        // steps continue.
                        Util.RunCoroutine(DGWAffectVisualizer.GoBack(useVisualInfo));
                    }

                    // A dead victim on side 0 triggers a thumbnail refresh before DoT and
                    // auto-heal are shown.
                    if (tool.AffectInfo.Victim != null &&
                        tool.AffectInfo.Victim.Side == 0 && //hero
                        tool.AffectInfo.Victim.IsDead) {
                        DGWGameRule_Visual.Instance.OnGameEvent(DGWGameRule_Visual.GameEvent.UpdatePlayerThumbnail, null);
                    }

                    yield return Util.RunCoroutine(DGWAffectVisualizer.ExpressDot(tool));
                    yield return Util.RunCoroutine(DGWAffectVisualizer.ExpressAutoHeal(tool));

                    yield return waitForSeconds_15;

                    // Started without yield, so this coroutine ends here while the turn-finish
                    // sequence runs separately.
                    Util.RunCoroutine(DGWAffectVisualizer.TurnFinished(tool));
                }
            }
            else {
                // With no action type, the action effect plays on the shooter only if the XML
                // listed packs for it. Its play time is waited out before the hits start.
                if (SkillEffectInfo._actionEffect.Count > 0) {
                    yield return Util.RunCoroutine(ActionEffectScene(tool.GetShooterVisual(), SkillEffectInfo._actionEffect, tool));
                    yield return new WaitForSeconds(SkillEffectInfo.GetEffectPackPlayTime(SkillEffectInfo._actionEffect));
                }

                // Uses the same per-character hit and resistance handling as the action branch.
                while (affectDataIter.MoveNext()) {
                    int key = (int)affectDataIter.Key;
                    List<DGWAffectData> dataValue = (List<DGWAffectData>)affectDataIter.Value;
                    DGWVisualChar targetHero = DGWGameRule_Visual.Instance.GetVisualChar(key);

                    bool isSkillRes = false;
                    int index = 0;
                    for (int i = 0; i < dataValue.Count; ++i) {
                        if (dataValue[i].IsSkillResistant) {
                            isSkillRes = true;
                        }
                        yield return Util.RunCoroutine(HitAddSequence(targetHero, hiteffectorderSetList, dataValue[i], 1, index, 0));
                    }
                    if (isSkillRes) {
                        GameObject preEffect = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + "Resistance");
                        Util.SetXY(preEffect, targetHero.GetPivotPos(DGWVisualChar.Pivot.HIT_POS).x, targetHero.GetPivotPos(DGWVisualChar.Pivot.HIT_POS).y);
                        DGWInGameDepth.SetDepth(preEffect, 80);
                        Object.Destroy(preEffect, 2.0f);
                        DGWAffectVisualizer.ShowDamageLabel(targetHero, 0, DGWAffectVisualizer.LabelType.Resist);
                    }
                }//end while

                yield return Util.RunCoroutine(DGWAffectVisualizer.ExpressReflect(tool));
                yield return Util.RunCoroutine(DGWAffectVisualizer.ExpressAbsorb(tool));

                if (SkillEffectInfo._actionType == DGWSkillEffectController.ActionType.Swing) {
                    Util.RunCoroutine(DGWAffectVisualizer.GoBack(useVisualInfo));
                }

                if (tool.AffectInfo.Victim != null &&
                    tool.AffectInfo.Victim.Side == 0 && //hero
                    tool.AffectInfo.Victim.IsDead) {
                    DGWGameRule_Visual.Instance.OnGameEvent(DGWGameRule_Visual.GameEvent.UpdatePlayerThumbnail, null);
                }
                yield return Util.RunCoroutine(DGWAffectVisualizer.ExpressDot(tool));
                yield return Util.RunCoroutine(DGWAffectVisualizer.ExpressAutoHeal(tool));

                yield return waitForSeconds_15;

                // Ends this branch the same way as the action branch.
                Util.RunCoroutine(DGWAffectVisualizer.TurnFinished(tool));
           }
        }

    }//end of class
}//end of namespace
