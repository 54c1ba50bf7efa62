/*
 * Plays the on-screen sequence for a skill that removes bad effects, as a coroutine that waits for
 * the base direction first. It loads the skill's effect XML and arranges its hit effect sets, then
 * plays the casting effect on the chosen character. It then plays every hit effect pack on each
 * affected character in turn, waits out the effects plus a short tail, and finally starts the
 * turn-finished coroutine.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace MELNERIO
{
    public class DGWSkillEffectVisual_RemoveBadEffect : DGWSkillEffectVisual
    {
        /// <summary>
        /// The waits are built once per instance and reused on every run: 0.1 seconds before
        /// casting, and 15 frames converted by Util.FrameToTime after the hits.
        /// </summary>
        private WaitForSeconds waitForSeconds_1 = new WaitForSeconds(0.1f),
            waitForSeconds_15 = new WaitForSeconds(Util.FrameToTime(15));

        public DGWSkillEffectVisual_RemoveBadEffect() { }

        public override IEnumerator SkillEffectDirection(DGWAffectVisualizer.Tool tool)
        {
            yield return Util.RunCoroutine(base.SkillEffectDirection(tool));

            DGWVisualChar heroVisualInfo = null;

            DGWSkillEffectController SkillEffectInfo = new DGWSkillEffectController();

            Dictionary<int, List<DGWSkillEffectController.EffectPack>> hiteffectorderSetList
                = new Dictionary<int, List<DGWSkillEffectController.EffectPack>>();

            var effectname = tool.GetData().skillObj.BaseSkill.Effect;

            TextAsset text = Util.GetSkillEffectController(effectname + ".xml");
            if (text != null)
            {
                yield return Util.RunCoroutine(SkillEffectInfo.EffectXmlLoad(text));

                // Custom order rebuilds the sets keyed by slot, so each set lands in the slot its
                // order entry gives. For example, order entries {3:0, 5:1} put set 3 in slot 0 and
                // set 5 in slot 1.
                if (SkillEffectInfo._hitOrderType == DGWSkillEffectController.OrderType.Custom)
                {
                    IDictionaryEnumerator orderIter 
                        = (IDictionaryEnumerator)SkillEffectInfo._hitEffectSetList.GetEnumerator();

                    for (var i = 0; i < SkillEffectInfo._hitEffectOrderList.Count; i++)
                    {
                        // The enumerator is reset for each slot, so the search for slot i
                        // covers every loaded set.
                        orderIter.Reset();
                        while (orderIter.MoveNext())
                        {
                            var key = (int)orderIter.Key;
                            List<DGWSkillEffectController.EffectPack> value 
                                = (List<DGWSkillEffectController.EffectPack>)orderIter.Value;
                            // Only the first set whose order matches slot i is taken, and the
                            // break keeps Add from seeing a duplicate slot. A slot that no set
                            // matches is left out of the result.
                            if (SkillEffectInfo._hitEffectOrderList[key] == i)
                            {
                                hiteffectorderSetList.Add(i, value);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Without custom order, the controller's own dictionary is used as it stands,
                    // in its own enumeration order.
                    hiteffectorderSetList = SkillEffectInfo._hitEffectSetList;
                }
            }
            yield return waitForSeconds_1;

            //탈주, 환영함정, 조종술, 강령술 카드의 반사 지원에 관해 heroVisualInfo는 탈주, 환영함정,
            //조종술, 강령술 카드를 사용한 캐릭터로 해야함
            if (tool.GetData().IsSkillReflect)
            {
                heroVisualInfo = tool.GetTargetVisual();
            }
            else
            {
                heroVisualInfo = tool.GetShooterVisual();
            }

            //캐스팅
            yield return Util.RunCoroutine(CastingScene(heroVisualInfo, SkillEffectInfo._castingEffect));
            yield return new WaitForSeconds(SkillEffectInfo.GetEffectPackPlayTime(SkillEffectInfo._castingEffect));

            //타격
            IDictionaryEnumerator affectDataIter = (IDictionaryEnumerator)tool.GetData().GetAffectDataByChr().GetEnumerator();
            while (affectDataIter.MoveNext())
            {
                var index = (int)affectDataIter.Key;
                List<DGWAffectData> affectData = (List<DGWAffectData>)affectDataIter.Value;
                DGWVisualChar vc = DGWGameRule_Visual.Instance.GetVisualChar(index);

                // When no XML was found, this dictionary stays empty, so no hit effects play and
                // the following wait is computed from an empty set.
                if (hiteffectorderSetList != null && hiteffectorderSetList.Count != 0)
                {
                    IDictionaryEnumerator effectInfoIter 
                        = (IDictionaryEnumerator)hiteffectorderSetList.GetEnumerator();
                    while (effectInfoIter.MoveNext())
                    {
                        List<DGWSkillEffectController.EffectPack> value 
                            = (List<DGWSkillEffectController.EffectPack>)effectInfoIter.Value;
                        if (value.Count != 0)
                        {
                            for (var i = 0; i < value.Count; i++)
                            {
                                // Start delays run one after another inside the per-character
                                // loop. With two characters and packs delayed 0.2 and 0.3 seconds,
                                // the delays alone take 1.0 second.
                                yield return new WaitForSeconds(value[i]._startDelayTime);
                                LoadHittingEffect(vc, value[i]._effectName, value[i]._soundName,
                                    value[i].isLocal, value[i]._aliveTime, true); //debuff default 딜레이 값은 false..
                            }
                        }
                    }
                }
            }

            // The player thumbnail is refreshed only when a victim exists, is on side 0 and is
            // dead.
            if(tool.AffectInfo.Victim!=null &&  tool.AffectInfo.Victim.Side ==0 &&  tool.AffectInfo.Victim.IsDead)
            {
                DGWGameRule_Visual.Instance.OnGameEvent(DGWGameRule_Visual.GameEvent.UpdatePlayerThumbnail, null);
            }

            yield return new WaitForSeconds(SkillEffectInfo.GetEffectPackDicPlayTime(hiteffectorderSetList));
            yield return waitForSeconds_15;

            // TurnFinished is started without a yield, so this coroutine ends without waiting for
            // it.
            Util.RunCoroutine(DGWAffectVisualizer.TurnFinished(tool));
        }
    }
}
