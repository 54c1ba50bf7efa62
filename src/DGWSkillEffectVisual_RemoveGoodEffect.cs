/*
 * Plays a skill's visual sequence. It loads the effect XML and builds the hit effect sets,
 * reordered when custom order is set. It plays the casting effect on the caster, then plays every
 * hit pack on each affected character. It then refreshes the player thumbnail if a side-0 victim
 * died, waits out the hit sets' play time plus a short pause, and starts the turn-finished
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO {
    public class DGWSkillEffectVisual_RemoveGoodEffect : DGWSkillEffectVisual {
        /// <summary>
        /// Cached waits that are reused on every run instead of allocating a new wait for each
        /// yield.
        /// </summary>
        WaitForSeconds waitForSeconds_1 = new WaitForSeconds(0.1f);
        WaitForSeconds waitForSeconds_15 = new WaitForSeconds(Util.FrameToTime(15));
        public DGWSkillEffectVisual_RemoveGoodEffect() {
        }

        public override IEnumerator SkillEffectDirection(DGWAffectVisualizer.Tool tool) {
            yield return Util.RunCoroutine(base.SkillEffectDirection(tool));
            DGWVisualChar heroVisualInfo = null;
            DGWSkillEffectController SkillEffectInfo = new DGWSkillEffectController();
            // Stays empty when no XML asset is found, so the hit loop below plays nothing.
            Dictionary<int, List<DGWSkillEffectController.EffectPack>> hiteffectorderSetList = new Dictionary<int, List<DGWSkillEffectController.EffectPack>>();
            string effectname = tool.GetData().skillObj.BaseSkill.Effect;
            TextAsset text = Util.GetSkillEffectController(effectname + ".xml");
            if (text != null) {
                yield return Util.RunCoroutine(SkillEffectInfo.EffectXmlLoad(text));
                if (SkillEffectInfo._hitOrderType == DGWSkillEffectController.OrderType.Custom) {
                    IDictionaryEnumerator iter = SkillEffectInfo._hitEffectSetList.GetEnumerator();

                    // Renumbers the hit sets by play order, so key i gets the set whose order
                    // entry is i. With order list [2,0,1], key 0 gets set 1, key 1 gets set 2 and
                    // key 2 gets set 0.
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
            if (tool.GetData().IsSkillReflect) {
                heroVisualInfo 	= tool.GetTargetVisual();
            }
            else {
                heroVisualInfo 	= tool.GetShooterVisual();
            }

            yield return Util.RunCoroutine(CastingScene(heroVisualInfo, SkillEffectInfo._castingEffect));

            yield return new WaitForSeconds(SkillEffectInfo.GetEffectPackPlayTime(SkillEffectInfo._castingEffect));

            IDictionaryEnumerator affectDataIter = tool.GetData().GetAffectDataByChr().GetEnumerator();
            // Characters are handled one after another, and each pack's start delay is awaited
            // before that pack plays. The delays therefore add up across packs and characters.
            while (affectDataIter.MoveNext()) {
                int index = (int)affectDataIter.Key;
                DGWVisualChar vc = DGWGameRule_Visual.Instance.GetVisualChar(index);

                //히트 이펙트 출력
                if (hiteffectorderSetList != null && hiteffectorderSetList.Count != 0) {
                    IDictionaryEnumerator iter = hiteffectorderSetList.GetEnumerator();
                    while (iter.MoveNext()) {
                        int key = (int)iter.Key;
                        List<DGWSkillEffectController.EffectPack> value = (List<DGWSkillEffectController.EffectPack>)iter.Value;

                        if (value.Count != 0) {
                            for (int i = 0; i < value.Count; ++i) {
                                yield return new WaitForSeconds(value[i]._startDelayTime);
                                LoadHittingEffect(vc, value[i]._effectName, value[i]._soundName, value[i].isLocal, value[i]._aliveTime, true);
                            }
                        }
                    }
                }
            }


            // Checked right after the last hit is started, before waiting for the hit sets to
            // finish playing.
            if (tool.AffectInfo.Victim != null &&
                tool.AffectInfo.Victim.Side == 0 && //hero
                tool.AffectInfo.Victim.IsDead) {
                DGWGameRule_Visual.Instance.OnGameEvent(DGWGameRule_Visual.GameEvent.UpdatePlayerThumbnail, null);
            }

            yield return new WaitForSeconds(SkillEffectInfo.GetEffectPackDicPlayTime(hiteffectorderSetList));

            yield return waitForSeconds_15;

            // Started without yield, so this coroutine ends right away while the turn-finish
            // sequence runs on its own.
            Util.RunCoroutine(DGWAffectVisualizer.TurnFinished(tool));
        }
    }
}
