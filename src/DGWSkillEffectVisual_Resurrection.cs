/*
 * Shows a resurrection skill. After the base direction, it loads the skill's effect XML, orders
 * the hit effect sets, and plays the casting effect. Each revived character is moved back to its
 * formation slot, receives every hit effect pack in turn, and then plays its alive animation. The
 * turn ends with waits on the total hit-set play time around a thumbnail refresh check, a 15-frame
 * wait and a started TurnFinished.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWSkillEffectVisual_Resurrection : DGWSkillEffectVisual
	{
		private WaitForSeconds waitForSeconds_1 = new WaitForSeconds (0.1f);
		private WaitForSeconds waitForSeconds_15 = new WaitForSeconds (Util.FrameToTime (15));

		public DGWSkillEffectVisual_Resurrection ()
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
				// Slot i gets the first set whose key maps to i in _hitEffectOrderList. Each set
				// key must be a valid index there, and other order types reuse the controller's
				// dictionary as it is.
				if (SkillEffectInfo._hitOrderType == DGWSkillEffectController.OrderType.Custom) {
					IDictionaryEnumerator iter = (IDictionaryEnumerator)SkillEffectInfo._hitEffectSetList.GetEnumerator ();
					for (int i = 0; i < SkillEffectInfo._hitEffectOrderList.Count; i++) {
						// The enumerator starts over for each order slot, so every set is checked
						// against every slot.
						iter.Reset ();
						while (iter.MoveNext ()) {
							int key = (int)iter.Key;
							List<DGWSkillEffectController.EffectPack> value = (List<DGWSkillEffectController.EffectPack>)iter.Value;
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

			// Targets are handled one after another, so a later character's effects start only
			// after all of the earlier one's delays have passed.
			for (int i = 0; i < tool.GetData ().DataList.Count; i++) {

				DGWCharacter resChar = tool.GetData ().DataList [i].Victim;
				DGWVisualChar resVisualChar = DGWGameRule_Visual.Instance.GetVisualChar (resChar);
				// Side 1 uses enemy slots and side 0 uses ally slots, both computed from the
				// character's index and the team's current round position. Any other side keeps
				// its current position.
				if (resChar.Side == 1) {
					resVisualChar.Pos = PosCalculator.Instance.GetEnemyPos (resChar.Idx, resVisualChar.CurrentTeam.GetActualRoundPos ());
				}
				if (resChar.Side == 0) {
					resVisualChar.Pos = PosCalculator.Instance.GetAllyPos (resChar.Idx, resVisualChar.CurrentTeam.GetActualRoundPos ());
				}

				if (hiteffectorderSetList != null && hiteffectorderSetList.Count != 0) {
					IDictionaryEnumerator effectInfoIter = (IDictionaryEnumerator)hiteffectorderSetList.GetEnumerator ();
					while (effectInfoIter.MoveNext ()) {
						List<DGWSkillEffectController.EffectPack> value = (List<DGWSkillEffectController.EffectPack>)effectInfoIter.Value;
						if (value.Count != 0) {
							for (int j = 0; j < value.Count; j++) {
								yield return new WaitForSeconds (value [j]._startDelayTime);
								LoadHittingEffect (resVisualChar, value [j]._effectName, value [j]._soundName, value [j].isLocal, value [j]._aliveTime, true);
							}
						}
					}
				}
				// The revive animation plays only after every hit effect pack for this character
				// has been started.
				resVisualChar.PlayAlive ();
			}
			// The total hit-set play time is waited once before the thumbnail check and once after
			// it.
			yield return new WaitForSeconds (SkillEffectInfo.GetEffectPackDicPlayTime (hiteffectorderSetList));
			if (tool.AffectInfo.Victim != null && tool.AffectInfo.Victim.Side == 0 && tool.AffectInfo.Victim.IsDead) { 
				DGWGameRule_Visual.Instance.OnGameEvent (DGWGameRule_Visual.GameEvent.UpdatePlayerThumbnail); 
			}
			yield return new WaitForSeconds (SkillEffectInfo.GetEffectPackDicPlayTime (hiteffectorderSetList));
			yield return waitForSeconds_15;
			// Not awaited. This coroutine ends once TurnFinished has been started.
			Util.RunCoroutine (DGWAffectVisualizer.TurnFinished (tool));

		}
	}
}
